<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Popup_Authors" %>
<script type="text/javascript">
    function ReturnUser(name, id, avatar) { window.opener.ReturnUser(name, id, avatar); window.close(); }
</script>
<asp:Label ID="lblRecordCount" runat="server" />
<asp:GridView ID="gvArticleList" runat="server" AutoGenerateColumns="false" AllowSorting="true" EmptyDataText="No users."
    OnRowCreated="gvArticleList_RowCreated" OnRowDataBound="gvArticleList_RowDataBound" OnSorting="gvArticleList_Sorting">
    <Columns>
        <asp:TemplateField><ItemTemplate><asp:Image ID="imgUserAvatar" runat="server" Width="32" /></ItemTemplate></asp:TemplateField>
        <asp:BoundField HeaderText="User name" DataField="Username" SortExpression="Username" />
        <asp:BoundField HeaderText="Display name" DataField="DisplayName" SortExpression="DisplayName" />
        <asp:BoundField HeaderText="E-mail" DataField="Email" SortExpression="Email" />
        <asp:TemplateField HeaderText="Created"><ItemTemplate></ItemTemplate></asp:TemplateField>
        <asp:TemplateField><ItemTemplate><asp:HyperLink ID="hlAdd" runat="server" NavigateUrl="#">Choose</asp:HyperLink></ItemTemplate></asp:TemplateField>
    </Columns>
</asp:GridView>
