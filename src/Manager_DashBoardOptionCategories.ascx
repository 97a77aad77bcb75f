<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_DashBoardOptionCategories" %>
<p>Categories: <asp:ListBox ID="lboxChooseCategories" runat="server" SelectionMode="Multiple" Rows="6" /></p>
