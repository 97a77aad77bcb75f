<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Categories" %>
<%@ Register TagPrefix="xblog" Namespace="NorteNor.Modules.xBlog.WebControls" Assembly="NorteNor.Modules.xBlog" %>
<div class="dnnForm">
    <div class="dnnFormItem"><label for="<%= txtName.ClientID %>">Name</label><asp:TextBox ID="txtName" runat="server" MaxLength="128" /></div>
    <div class="dnnFormItem"><label for="<%= txtFriendlyUrl.ClientID %>">Friendly URL</label><asp:TextBox ID="txtFriendlyUrl" runat="server" /></div>
    <div class="dnnFormItem"><label for="<%= ddlParent.ClientID %>">Parent</label><xblog:CustDropDownList ID="ddlParent" runat="server" EditText="None" /></div>
    <div class="dnnFormItem"><label for="<%= txtContentText.ClientID %>">Description</label><asp:TextBox ID="txtContentText" runat="server" TextMode="MultiLine" Rows="3" /></div>
    <div id="divOptions" runat="server" visible="false">
        <asp:Repeater ID="RepeaterGroup" runat="server" OnItemDataBound="RepeaterGroup_ItemDataBound">
            <ItemTemplate>
                <h3><%# Eval("Name") %></h3>
                <asp:Repeater ID="RepeaterOptions" runat="server" OnItemDataBound="RepeaterOptions_ItemDataBound">
                    <ItemTemplate>
                        <div class="dnnFormItem"><asp:Literal ID="liTitle" runat="server" /><asp:PlaceHolder ID="ThemePH" runat="server" /><asp:Literal ID="liHelp" runat="server" /></div>
                    </ItemTemplate>
                </asp:Repeater>
            </ItemTemplate>
        </asp:Repeater>
    </div>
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
        <asp:TemplateField HeaderText="Name" SortExpression="Name">
            <ItemTemplate>
                <asp:HyperLink ID="hlCategorie" runat="server" />
                <span class="visible-xs"><asp:HyperLink ID="hlMobileEdit" runat="server" Text="Edit" /> <asp:LinkButton ID="btnMobileRemove" runat="server" Text="Delete" OnClick="btnRemove_Click" /> <asp:LinkButton ID="lbMobileSortUp" runat="server" Text="Up" ToolTip="up" OnClick="lbSort_Click" /> <asp:LinkButton ID="lbMobileSortDown" runat="server" Text="Down" ToolTip="down" OnClick="lbSort_Click" /></span>
            </ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="Order" SortExpression="Sort">
            <ItemTemplate><asp:LinkButton ID="lbSortUp" runat="server" Text="Up" ToolTip="up" OnClick="lbSort_Click" /> <asp:LinkButton ID="lbSortDown" runat="server" Text="Down" ToolTip="down" OnClick="lbSort_Click" /></ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="Articles" />
        <asp:TemplateField>
            <ItemTemplate><asp:HyperLink ID="hlEdit" runat="server" Text="Edit" /> <asp:LinkButton ID="btnRemove" runat="server" Text="Delete" OnClick="btnRemove_Click" /></ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
<script type="text/javascript">
    function SelectAll() {
        var all = document.getElementById('CheckboxAll').checked, boxes = document.getElementsByName('Checkbox');
        for (var i = 0; i < boxes.length; i++) boxes[i].checked = all;
    }
</script>
