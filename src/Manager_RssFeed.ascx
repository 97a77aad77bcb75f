<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_RssFeed" %>
<p><asp:HyperLink ID="hlAddNewLink" runat="server">Add a feed</asp:HyperLink></p>
<fieldset>
    <legend>Schedule</legend>
    <p><asp:CheckBox ID="cbScheduleEnabled" runat="server" Text="Fetch the feeds on a schedule" /></p>
    <p><label>Every (hours)</label> <asp:TextBox ID="txtTimeLapse" runat="server" /></p>
    <p><label>Retry after a failure (minutes)</label> <asp:TextBox ID="txtRetryFrequency" runat="server" /></p>
    <p><label>Runs kept in the history</label> <asp:TextBox ID="txtRetainScheduleHistory" runat="server" /></p>
    <p><asp:CheckBox ID="cbPublish" runat="server" Text="Publish the fetched articles" /></p>
    <p><asp:Button ID="cmdUpdate" runat="server" Text="Update" OnClick="cmdUpdate_Click" />
        <asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" CausesValidation="false" /></p>
</fieldset>
<asp:GridView ID="gvArticleList" runat="server" AutoGenerateColumns="false" EmptyDataText="No feeds yet." OnRowDataBound="gvArticleList_RowDataBound">
    <Columns>
        <asp:BoundField DataField="ID" HeaderText="ID" />
        <asp:BoundField DataField="Title" HeaderText="Title" />
        <asp:BoundField DataField="categories" HeaderText="Category" />
        <asp:BoundField DataField="Author" HeaderText="Author" />
        <asp:BoundField DataField="Url" HeaderText="URL" />
        <asp:BoundField DataField="ErrorNum" HeaderText="Errors" />
        <asp:BoundField DataField="GetLastTime" HeaderText="Last fetched" />
        <asp:BoundField DataField="Activation" HeaderText="Active" />
        <asp:TemplateField>
            <ItemTemplate>
                <asp:HyperLink ID="hlEdit" runat="server">Edit</asp:HyperLink>
                <asp:LinkButton ID="btnRemove" runat="server" OnClick="imbDelete_Command">Delete</asp:LinkButton>
                <asp:HyperLink ID="hlMobileEdit" runat="server" Visible="false">Edit</asp:HyperLink>
                <asp:LinkButton ID="btnMobileRemove" runat="server" OnClick="imbDelete_Command" Visible="false">Delete</asp:LinkButton>
            </ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
<p><asp:HyperLink ID="hlAddNew" runat="server">Add a feed</asp:HyperLink></p>
