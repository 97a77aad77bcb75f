<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_ArticleList" %>
<script type="text/javascript">
    function SelectAll() {
        var all = document.getElementById('CheckboxAll').checked, boxes = document.getElementsByName('Checkbox');
        for (var i = 0; i < boxes.length; i++) boxes[i].checked = all;
    }
    function xBlogPopup(id) {
        var link = document.getElementById(id);
        if (link) link.onclick = function () {
            var ids = [], boxes = document.getElementsByName('Checkbox');
            for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) ids.push(boxes[i].value);
            window.open(link.getAttribute('data-href') + (link.id == '<%= hlAllNewsletter.ClientID %>' ? '&ArticleIDs=' + ids.join(',') : ''), 'xblog_popup', 'width=900,height=600,scrollbars=yes');
            return false;
        };
    }
    window.onload = function () { xBlogPopup('<%= hlAllNewsletter.ClientID %>'); };
</script>
<div class="xblog-tabs">
    <asp:HyperLink ID="hlAllArticle" runat="server" CssClass="btn btn-default" />
    <asp:HyperLink ID="hlPublishedArticle" runat="server" CssClass="btn btn-default" />
    <asp:HyperLink ID="hlPendingArticle" runat="server" CssClass="btn btn-default" />
    <asp:HyperLink ID="hlDraftsArticle" runat="server" CssClass="btn btn-default" />
    <asp:HyperLink ID="hlRecycleBinArticle" runat="server" CssClass="btn btn-default" />
    <asp:HyperLink ID="hlAddNewLink" runat="server" CssClass="btn btn-primary">Add new</asp:HyperLink>
    <asp:HyperLink ID="hlAllNewsletter" runat="server" NavigateUrl="#" CssClass="btn btn-default xblog-popup">Newsletter of the checked articles</asp:HyperLink>
</div>
<div class="xblog-toolbar">
    <asp:DropDownList ID="ddlStatus" runat="server">
        <asp:ListItem Value="-1">Bulk status</asp:ListItem>
        <asp:ListItem Value="2">Pending</asp:ListItem>
        <asp:ListItem Value="1">Published</asp:ListItem>
        <asp:ListItem Value="0">Drafts</asp:ListItem>
        <asp:ListItem Value="4">Recycle Bin</asp:ListItem>
    </asp:DropDownList>
    <asp:Button ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
    <asp:TextBox ID="txtSearch" runat="server" />
    <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
    <asp:Label ID="lblRecordCount" runat="server" />
</div>
<asp:GridView ID="gvArticleList" runat="server" AutoGenerateColumns="false" AllowSorting="true" EmptyDataText="No articles."
    OnRowCreated="gvArticleList_RowCreated" OnRowDataBound="gvArticleList_RowDataBound" OnSorting="gvArticleList_Sorting">
    <Columns>
        <asp:TemplateField HeaderText="Title" SortExpression="Title">
            <ItemTemplate>
                <asp:HyperLink ID="HLArticleTitle" runat="server" Target="_blank" />
                <div class="visible-xs"><asp:HyperLink ID="hlMobileEdit" runat="server">Edit</asp:HyperLink> <asp:LinkButton ID="btnMobileRemove" runat="server" OnClick="btnRemove_Click">Delete</asp:LinkButton></div>
            </ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField><ItemTemplate><asp:HyperLink ID="hlEdit" runat="server">Edit</asp:HyperLink></ItemTemplate></asp:TemplateField>
        <asp:TemplateField>
            <ItemTemplate>
                <asp:LinkButton ID="btnRemove" runat="server" OnClick="btnRemove_Click">Delete</asp:LinkButton>
                <asp:HyperLink ID="hlNewsletter" runat="server" NavigateUrl="#">Newsletter</asp:HyperLink>
                <script type="text/javascript">xBlogPopup('<asp:Literal ID="liNewsletterClientID" runat="server" />');</script>
            </ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="Author" SortExpression="CreateUser"><ItemTemplate></ItemTemplate></asp:TemplateField>
        <asp:TemplateField HeaderText="Published" SortExpression="PublishTime"><ItemTemplate></ItemTemplate></asp:TemplateField>
        <asp:TemplateField HeaderText="Ends" SortExpression="EndTime"><ItemTemplate></ItemTemplate></asp:TemplateField>
        <asp:TemplateField HeaderText="Created" SortExpression="CreateTime"><ItemTemplate></ItemTemplate></asp:TemplateField>
        <asp:TemplateField HeaderText="Status" SortExpression="Status"><ItemTemplate></ItemTemplate></asp:TemplateField>
    </Columns>
</asp:GridView>
<div>
    <% if (PageIndex > 1) { %><a href="<%= CurrentUrl %>&amp;PageIndex=<%= PageIndex - 1 %>">Previous</a><% } %>
    <% if (PageIndex < RecordPages) { %><a href="<%= CurrentUrl %>&amp;PageIndex=<%= PageIndex + 1 %>">Next</a><% } %>
</div>
