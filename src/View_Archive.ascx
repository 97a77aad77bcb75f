<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Archive" %>
<asp:Literal ID="liContent" runat="server" />
