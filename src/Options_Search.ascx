<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Options_Search" %>
<p><%= ViewResourceText("NoOptions", "The search box has no options: it searches the bound blog.") %></p>
