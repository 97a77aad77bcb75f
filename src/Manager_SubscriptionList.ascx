<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_SubscriptionList" %>
<p>
    <asp:HyperLink ID="hlLinkAddEmail" runat="server" Text="Add an e-mail" />
    <asp:HyperLink ID="hlLinkAddRole" runat="server" Text="Add a role" />
    <asp:LinkButton ID="LinkButton1" runat="server" Text="Export to Excel" OnClick="btnExport_Click" />
</p>
<p>
    <asp:HyperLink ID="hlAllSubscriptions" runat="server" CssClass="btn btn-default" />
    <asp:HyperLink ID="hlApprovedSubscription" runat="server" CssClass="btn btn-default" />
    <asp:HyperLink ID="hlPendingSubscription" runat="server" CssClass="btn btn-default" />
    <asp:HyperLink ID="hlLockSubscription" runat="server" CssClass="btn btn-default" />
    <asp:HyperLink ID="hlRecycleSubscription" runat="server" CssClass="btn btn-default" />
</p>
<p>
    <asp:TextBox ID="txtSearch" runat="server" />
    <asp:LinkButton ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
    <asp:DropDownList ID="ddlStatus" runat="server">
        <asp:ListItem Value="-1" Text="Bulk action" />
        <asp:ListItem Value="1" Text="Approved" />
        <asp:ListItem Value="2" Text="Pending" />
        <asp:ListItem Value="3" Text="Locked" />
        <asp:ListItem Value="4" Text="Delete" />
    </asp:DropDownList>
    <asp:Button ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
    <asp:Label ID="lblRecordCount" runat="server" />
</p>
<asp:GridView ID="gvSubscriptionList" runat="server" AutoGenerateColumns="false" AllowSorting="true" EmptyDataText="No subscriptions."
    OnRowCreated="gvSubscriptionList_RowCreated" OnRowDataBound="gvSubscriptionList_RowDataBound" OnSorting="gvSubscriptionList_Sorting">
    <Columns>
        <asp:BoundField DataField="SubscriptionEmail" HeaderText="E-mail" SortExpression="SubscriptionEmail" />
        <asp:BoundField DataField="SubscriptionName" HeaderText="Name" SortExpression="SubscriptionName" />
        <asp:TemplateField HeaderText="User" />
        <asp:TemplateField HeaderText="Role" />
        <asp:TemplateField HeaderText="Start" SortExpression="StartTime" />
        <asp:TemplateField HeaderText="End" SortExpression="EndTime" />
        <asp:TemplateField HeaderText="Type" SortExpression="SubscriptionType" />
        <asp:TemplateField HeaderText="Status" SortExpression="Status" />
        <asp:TemplateField>
            <ItemTemplate>
                <asp:HyperLink ID="hlEdit" runat="server" Text="Edit" />
                <asp:LinkButton ID="btnRemove" runat="server" Text="Delete" OnClick="btnRemove_Click" />
                <span class="mobile"><asp:HyperLink ID="hlMobileEdit" runat="server" Text="Edit" />
                <asp:LinkButton ID="btnMobileRemove" runat="server" Text="Delete" OnClick="btnRemove_Click" /></span>
            </ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
<script type="text/javascript">
    function SelectAll() {
        var all = document.getElementById('CheckboxAll').checked, boxes = document.getElementsByName('Checkbox');
        for (var i = 0; i < boxes.length; i++) boxes[i].checked = all;
    }
</script>
