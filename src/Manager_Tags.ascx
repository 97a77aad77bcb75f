<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Tags" %>
<div class="dnnForm">
    <div class="dnnFormItem"><label for="<%= txtName.ClientID %>">Name</label><asp:TextBox ID="txtName" runat="server" MaxLength="50" /></div>
    <div class="dnnFormItem"><label for="<%= txtContentText.ClientID %>">Description</label><asp:TextBox ID="txtContentText" runat="server" TextMode="MultiLine" Rows="3" /></div>
    <asp:Button ID="cmdUpdate" runat="server" Text="Save" OnClick="cmdUpdate_Click" />
    <asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" />
    <asp:Button ID="cmdDelete" runat="server" Text="Delete" OnClick="cmdDeleteCategory_Click" Visible="false" />
</div>
<div>
    <asp:TextBox ID="txtSearch" runat="server" /> <asp:LinkButton ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
    <asp:DropDownList ID="ddlStatus" runat="server">
        <asp:ListItem Value="-1" Text="Bulk actions" />
        <asp:ListItem Value="1" Text="Delete" />
    </asp:DropDownList>
    <asp:Button ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
    <asp:Label ID="lblRecordCount" runat="server" />
</div>
<asp:GridView ID="gvArticleList" runat="server" AutoGenerateColumns="false" AllowSorting="true" OnRowCreated="gvArticleList_RowCreated" OnRowDataBound="gvArticleList_RowDataBound" OnSorting="gvArticleList_Sorting">
    <Columns>
        <asp:TemplateField HeaderText="Name" SortExpression="ContentText">
            <ItemTemplate>
                <asp:HyperLink ID="hlTagName" runat="server" />
                <span><asp:HyperLink ID="hlMobileEdit" runat="server" Text="Edit" /> <asp:LinkButton ID="btnMobileRemove" runat="server" Text="Delete" OnClick="btnRemove_Click" /></span>
            </ItemTemplate>
        </asp:TemplateField>
        <asp:BoundField HeaderText="Description" DataField="Description" />
        <asp:BoundField HeaderText="Articles" DataField="QuoteCount" SortExpression="QuoteCount" />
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
