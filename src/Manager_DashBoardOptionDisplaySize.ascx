<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Setting_DashBoardOptionCategory" %>
<p>Number of items: <asp:TextBox ID="txtDisplaySize" runat="server" Width="60" /></p>
