<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Resource_ArticleAuthors1" %>
<div>
    <asp:TextBox ID="txtSearch" runat="server" /> <asp:DropDownList ID="ddlUserType" runat="server" />
    <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
    <asp:Label ID="lblRecordCount" runat="server" />
</div>
<asp:GridView ID="gvArticleList" runat="server" AutoGenerateColumns="false" EmptyDataText="No users."
    OnRowCreated="gvArticleList_RowCreated" OnRowDataBound="gvArticleList_RowDataBound" OnSorting="gvArticleList_Sorting">
    <Columns>
        <asp:TemplateField><ItemTemplate><asp:Image ID="imgUserAvatar" runat="server" Width="32" /></ItemTemplate></asp:TemplateField>
        <asp:BoundField HeaderText="User name" DataField="Username" />
        <asp:BoundField HeaderText="Display name" DataField="DisplayName" />
        <asp:BoundField HeaderText="E-mail" DataField="Email" />
        <asp:TemplateField HeaderText="Created"><ItemTemplate></ItemTemplate></asp:TemplateField>
        <asp:TemplateField><ItemTemplate><asp:HyperLink ID="hlAdd" runat="server" NavigateUrl="#">Choose</asp:HyperLink></ItemTemplate></asp:TemplateField>
    </Columns>
</asp:GridView>
