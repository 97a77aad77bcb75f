<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Author" %>
<asp:Literal ID="liContent" runat="server" />
