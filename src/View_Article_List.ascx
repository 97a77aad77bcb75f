<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Article_List" %>
<asp:Literal ID="liContent" runat="server" />
