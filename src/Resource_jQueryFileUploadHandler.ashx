<%@ WebHandler Language="C#" Class="NorteNor.Modules.xBlog.Resource_jQueryFileUploadHandler" %>
