<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Options_Calendar" %>
<p><%= ViewResourceText("NoOptions", "The calendar has no options: it marks the days with published articles of the bound blog.") %></p>
