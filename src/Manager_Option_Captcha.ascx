<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Option_Captcha" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<div class="dnnForm">
    <div class="dnnFormItem"><dnn:Label ID="plCaptchaEnable" runat="server" ControlName="cbCaptchaEnable" ResourceKey="plCaptchaEnable" /><asp:CheckBox ID="cbCaptchaEnable" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plCaptchaBaseAddress" runat="server" ControlName="ddlCaptchaBaseAddress" ResourceKey="plCaptchaBaseAddress" />
        <asp:DropDownList ID="ddlCaptchaBaseAddress" runat="server">
            <asp:ListItem Value="https://www.google.com/recaptcha">https://www.google.com/recaptcha</asp:ListItem>
            <asp:ListItem Value="https://www.recaptcha.net/recaptcha">https://www.recaptcha.net/recaptcha</asp:ListItem>
        </asp:DropDownList></div>
    <div class="dnnFormItem"><dnn:Label ID="plCaptchaSiteKey" runat="server" ControlName="txtCaptchaSiteKey" ResourceKey="plCaptchaSiteKey" /><asp:TextBox ID="txtCaptchaSiteKey" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plCaptchaSecretKey" runat="server" ControlName="txtCaptchaSecretKey" ResourceKey="plCaptchaSecretKey" /><asp:TextBox ID="txtCaptchaSecretKey" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plLimitSocial" runat="server" ControlName="txtLimitSocial" ResourceKey="plLimitSocial" /><asp:TextBox ID="txtLimitSocial" runat="server" /></div>
    <div class="dnnFormItem">
        <asp:Button ID="cmdUpdate" runat="server" Text="Update" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click" />
        <asp:Button ID="cmdCancel" runat="server" Text="Cancel" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" />
    </div>
</div>
