<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Library" %>
<div>
    <asp:HyperLink ID="hlAddNewLink" runat="server" NavigateUrl="#" Text="Upload files" onclick="window.open(this.getAttribute('data-href'), 'xblogupload', 'width=640,height=480'); return false;" />
    <asp:HyperLink ID="hlSynchronizeFiles" runat="server" Text="Synchronize files" />
</div>
<div>
    <asp:HyperLink ID="hlFileMateAll" runat="server" /> |
    <asp:HyperLink ID="hlFileMateImage" runat="server" /> |
    <asp:HyperLink ID="hlFileMateZip" runat="server" /> |
    <asp:HyperLink ID="hlFileMateVideo" runat="server" /> |
    <asp:HyperLink ID="hlFileMateDoc" runat="server" />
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
<asp:GridView ID="gvCommentList" runat="server" AutoGenerateColumns="false" AllowSorting="true" EmptyDataText="No files." OnRowCreated="gvCommentList_RowCreated" OnRowDataBound="gvCommentList_RowDataBound" OnSorting="gvCommentList_Sorting">
    <Columns>
        <asp:TemplateField HeaderText="File" SortExpression="Name">
            <ItemTemplate>
                <asp:Image ID="imgFileName" runat="server" Height="40" />
                <asp:HyperLink ID="hlFileName" runat="server" Target="_blank" />
                <span><asp:HyperLink ID="hlMobileEdit" runat="server" Text="Edit" /> <asp:LinkButton ID="btnMobileRemove" runat="server" Text="Delete" OnClick="btnRemove_Click" /></span>
            </ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="Type" SortExpression="FileSize">
            <ItemTemplate><asp:Label ID="lblFileExtension" runat="server" /> <asp:Label ID="lblSize" runat="server" /></ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="User" SortExpression="LastUser" />
        <asp:TemplateField HeaderText="Date" SortExpression="LastTime" />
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
