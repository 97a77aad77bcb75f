<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_TopList" %>
<asp:Literal ID="liContent" runat="server" />
