<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Option_Email" %>
<div class="dnnForm">
    <div class="dnnFormItem">
        <label>Sender e-mail</label>
        <asp:TextBox ID="txtSenderEmail" runat="server" />
    </div>
    <div class="dnnFormItem">
        <asp:CheckBox ID="cbSubscribeEmail" runat="server" Text="Mail subscribers about new articles" />
    </div>
    <div class="dnnFormItem">
        <asp:CheckBox ID="cbSubscribeConfirm" runat="server" Text="Subscribers confirm by e-mail" />
    </div>
    <div class="dnnFormItem">
        <label>Article mail subject</label>
        <asp:TextBox ID="txtSubscriptionSubject" runat="server" Columns="80" />
    </div>
    <div class="dnnFormItem">
        <label>Article mail body</label>
        <asp:TextBox ID="txtSubscriptionTemplate" runat="server" TextMode="MultiLine" Rows="8" Columns="80" />
    </div>
    <div class="dnnFormItem">
        <label>List mail subject</label>
        <asp:TextBox ID="txtSubscriptionListSubject" runat="server" Columns="80" />
    </div>
    <div class="dnnFormItem">
        <label>List mail body</label>
        <asp:TextBox ID="txtSubscriptionListTemplate" runat="server" TextMode="MultiLine" Rows="8" Columns="80" />
    </div>
    <div class="dnnFormItem">
        <label>List mail item</label>
        <asp:TextBox ID="txtSubscriptionListTemplateItems" runat="server" TextMode="MultiLine" Rows="8" Columns="80" />
    </div>
    <asp:Button ID="cmdUpdate" runat="server" Text="Update" OnClick="cmdUpdate_Click" />
    <asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" />
</div>
