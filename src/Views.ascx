<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Views" %>
<asp:Literal ID="liContent" runat="server" />
