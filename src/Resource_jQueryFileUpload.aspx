<%@ Page Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Resource_jQueryFileUpload" %>
<!DOCTYPE html>
<html>
<head><title>Upload files</title></head>
<body>
    <asp:PlaceHolder ID="phDropzoneUpload" runat="server" />
</body>
</html>
