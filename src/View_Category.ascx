<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Category" %>
<asp:Literal ID="liContent" runat="server" />
