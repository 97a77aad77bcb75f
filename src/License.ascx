<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.License" %>
<div class="dnnForm">
    <div class="dnnFormItem"><label>Machine key</label> <asp:TextBox ID="txtMachineKey" runat="server" ReadOnly="true" /></div>
    <div class="dnnFormItem"><label>Edition</label> <asp:Literal ID="lblVersionStatusShow" runat="server" /></div>
    <div class="dnnFormItem"><label>Trial started</label> <asp:Label ID="lblBuyTimeShow" runat="server" /></div>
    <div class="dnnFormItem"><label>Expires</label> <asp:Label ID="lblExpirationTimeShow" runat="server" /></div>
    <div class="dnnFormItem"><label>Last verified</label> <asp:Label ID="lblVerificationTimeShow" runat="server" /></div>
    <div class="dnnFormItem"><label>Licence server</label> <asp:Label ID="lblReturnMessageShow" runat="server" /></div>
    <asp:LinkButton ID="lbActive" runat="server" CssClass="dnnPrimaryAction" OnClick="lbActive_Click">Activate</asp:LinkButton>
    <asp:LinkButton ID="lkbReturn" runat="server" CssClass="dnnSecondaryAction" OnClick="lkbReturn_Click">Return</asp:LinkButton>
</div>
