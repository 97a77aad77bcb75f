<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Resource_DropzoneUpload" %>
<form method="post" enctype="multipart/form-data" action="<%= QueryString.Replace("Resource_jQueryFileUpload.aspx", "Resource_jQueryFileUploadHandler.ashx") %>">
    <input type="file" name="files[]" multiple="multiple" />
    <input type="submit" value="Upload" />
</form>
