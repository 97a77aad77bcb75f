<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_DashBoardOptionTag" %>
<p>Number of tags: <asp:TextBox ID="txtDisplaySize" runat="server" Width="60" /></p>
<p>Sort: <asp:RadioButtonList ID="rblSorting" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></p>
