<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Tags" %>
<asp:Literal ID="liContent" runat="server" />
