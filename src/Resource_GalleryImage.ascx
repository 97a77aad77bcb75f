<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Resource_GalleryImage" %>
<script type="text/javascript">
    function SelectAll() {
        var all = document.getElementById('CheckboxAll').checked, boxes = document.getElementsByName('Checkbox');
        for (var i = 0; i < boxes.length; i++) boxes[i].checked = all;
    }
    // Hands the checked media (their data-json) to the page's xBlogPick, which gives them to the article form.
    function xBlogUseChecked() {
        var list = [], boxes = document.getElementsByName('Checkbox');
        for (var i = 0; i < boxes.length; i++) if (boxes[i].checked && boxes[i].getAttribute('data-json')) list.push(JSON.parse(boxes[i].getAttribute('data-json')));
        if (list.length) { xBlogPick(list); window.close(); }
        return false;
    }
</script>
<div>
    <asp:TextBox ID="txtSearch" runat="server" /> <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
    <asp:Label ID="lblRecordCount" runat="server" />
    <button type="button" onclick="return xBlogUseChecked();">Use the checked files</button>
</div>
<asp:GridView ID="gvArticleList" runat="server" AutoGenerateColumns="false" AllowSorting="true" EmptyDataText="No media."
    OnRowCreated="gvArticleList_RowCreated" OnRowDataBound="gvArticleList_RowDataBound" OnSorting="gvArticleList_Sorting">
    <Columns>
        <asp:TemplateField HeaderText="File" SortExpression="Name">
            <ItemTemplate>
                <asp:Image ID="imgFileName" runat="server" style="max-width:80px;max-height:80px" />
                <asp:HyperLink ID="hlFileName" runat="server" Target="_blank" /> <asp:Label ID="lblFileExtension" runat="server" />
            </ItemTemplate>
        </asp:TemplateField>
        <asp:TemplateField HeaderText="User"><ItemTemplate></ItemTemplate></asp:TemplateField>
        <asp:TemplateField HeaderText="Date" SortExpression="LastTime"><ItemTemplate></ItemTemplate></asp:TemplateField>
        <asp:TemplateField HeaderText="Status"><ItemTemplate></ItemTemplate></asp:TemplateField>
    </Columns>
</asp:GridView>
