<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_CommentList" %>
<div>
    <asp:HyperLink ID="hlAllComments" runat="server" /> |
    <asp:HyperLink ID="hlApprovedComment" runat="server" /> |
    <asp:HyperLink ID="hlPendingComment" runat="server" /> |
    <asp:HyperLink ID="hlSpamComment" runat="server" />
    <asp:HyperLink ID="hlRecycleBinComment" runat="server" Visible="false" />
    <asp:HyperLink ID="hlLinkCommentSettings" runat="server" Text="Comment settings" />
</div>
<div>
    <asp:TextBox ID="txtSearch" runat="server" /> <asp:LinkButton ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
    <asp:DropDownList ID="ddlStatus" runat="server">
        <asp:ListItem Value="-1" Text="Bulk actions" />
        <asp:ListItem Value="1" Text="Approve" />
        <asp:ListItem Value="0" Text="Pending" />
        <asp:ListItem Value="2" Text="Spam" />
        <asp:ListItem Value="3" Text="Delete" />
    </asp:DropDownList>
    <asp:Button ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
    <asp:Label ID="lblRecordCount" runat="server" />
</div>
<asp:GridView ID="gvCommentList" runat="server" AutoGenerateColumns="false" AllowSorting="true" EmptyDataText="No comments." OnRowCreated="gvCommentList_RowCreated" OnRowDataBound="gvCommentList_RowDataBound" OnSorting="gvCommentList_Sorting">
    <Columns>
        <asp:TemplateField HeaderText="Comment" SortExpression="ContentText">
            <ItemTemplate>
                <asp:Label ID="lblContent" runat="server" /><br />
                <asp:HyperLink ID="HLCommentTitle" runat="server" />
                <span><asp:HyperLink ID="hlMobileEdit" runat="server" Text="Edit" /> <asp:LinkButton ID="btnMobileRemove" runat="server" Text="Delete" OnClick="btnRemove_Click" /></span>
            </ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="Author" SortExpression="UserName" />
        <asp:TemplateField HeaderText="Date" SortExpression="CreateTime" />
        <asp:TemplateField HeaderText="Status" SortExpression="Status" />
        <asp:TemplateField>
            <ItemTemplate><asp:HyperLink ID="hlEdit" runat="server" Text="Edit" /> <asp:LinkButton ID="btnRemove" runat="server" Text="Delete" OnClick="btnRemove_Click" /></ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
<div>
    <% if (PageIndex > 1) { %><a href="<%= CurrentUrl %>&amp;PageIndex=<%= PageIndex - 1 %>">Previous</a><% } %>
    <% if (PageIndex < RecordPages) { %><a href="<%= CurrentUrl %>&amp;PageIndex=<%= PageIndex + 1 %>">Next</a><% } %>
</div>
<script type="text/javascript">
    function SelectAll() {
        var all = document.getElementById('CheckboxAll').checked, boxes = document.getElementsByName('Checkbox');
        for (var i = 0; i < boxes.length; i++) boxes[i].checked = all;
    }
</script>
