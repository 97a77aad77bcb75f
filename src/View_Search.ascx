<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Search" %>
<asp:Literal ID="liContent" runat="server" />
<asp:Button ID="SearchButton" runat="server" OnClick="SearchButton_Click" Visible="false" />
