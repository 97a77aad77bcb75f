<%@ WebHandler Language="C#" Class="NorteNor.Modules.xBlog.MetaWeblogHandler" %>
