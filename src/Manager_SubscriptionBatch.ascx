<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_SubscriptionBatch" %>
<div class="dnnForm">
    <div class="dnnFormItem">
        <label>E-mails (one "email;name" a line)</label>
        <asp:TextBox ID="txtEamils" runat="server" TextMode="MultiLine" Rows="10" Columns="60" />
    </div>
    <div class="dnnFormItem">
        <label>Begin date (MM/dd/yyyy)</label>
        <asp:TextBox ID="txtBeginDate" runat="server" />
    </div>
    <div class="dnnFormItem">
        <label>End date (MM/dd/yyyy)</label>
        <asp:TextBox ID="txtEndDate" runat="server" />
    </div>
    <asp:Button ID="cmdUpdate" runat="server" Text="Save" OnClick="cmdUpdate_Click" />
    <asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" />
</div>
