<%@ Page Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Resource_BlogML" %>
