<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Setting_DashBoardOptionEffect" %>
<p>Number of articles: <asp:TextBox ID="txtDisplaySize" runat="server" Width="60" /></p>
<p>Categories: <asp:ListBox ID="lboxChooseCategories" runat="server" SelectionMode="Multiple" Rows="6" /></p>
<p>Tags (comma separated): <asp:TextBox ID="txtChooseTags" runat="server" /></p>
<p>Sort by: <asp:RadioButtonList ID="rblSequence" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></p>
<p>Order: <asp:RadioButtonList ID="rblOrder" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></p>
<p>Featured only: <asp:RadioButtonList ID="rblFeature" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></p>
<p>Hide old articles: <asp:RadioButtonList ID="rblHideOldArticles" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></p>
<p><asp:CheckBox ID="cbOnlyDisplayExpiredArticles" runat="server" Text="Only expired articles" /></p>
