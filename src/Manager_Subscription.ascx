<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Subscription" %>
<div class="dnnForm">
    <div id="divRole" runat="server" class="dnnFormItem">
        <label>Role</label>
        <asp:DropDownList ID="ddlRoleList" runat="server" />
    </div>
    <div id="divEmail" runat="server" class="dnnFormItem">
        <label>E-mail</label>
        <asp:TextBox ID="txtUserEmail" runat="server" />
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
    <asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" CausesValidation="false" />
    <asp:Button ID="cmdDelete" runat="server" Text="Delete" OnClick="cmdDelete_Click" Visible="false" />
</div>
