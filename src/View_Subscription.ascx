<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Subscription" %>
<asp:Literal ID="liContent" runat="server" />
<asp:Label ID="lblMessage" runat="server" Visible="false" />
<asp:Panel ID="pNotsubscribed" runat="server" CssClass="xblog-subscription" Visible="false">
    <asp:HiddenField ID="hfGoogleRecaptchaResponse" runat="server" />
    <p><asp:TextBox ID="txtUserName" runat="server" placeholder="Name" /></p>
    <p><asp:TextBox ID="txtUserEmail" runat="server" placeholder="E-mail" /></p>
    <asp:Panel ID="pConfirmDIV" runat="server"><asp:Literal ID="liConfirmCheckBox" runat="server" /> <asp:Literal ID="liConfirmText" runat="server" /></asp:Panel>
    <asp:Button ID="butNoLoginSubscription" runat="server" Text="Subscribe" OnClick="butSubscription_Click" />
    <% if (UserId > 0) { %><asp:Button ID="butUnsubscribe" runat="server" Text="Unsubscribe" OnClick="butUnsubscribe_Click" /><% } %>
</asp:Panel>
<asp:Panel ID="pSubscribed" runat="server" Visible="false" />
<% if (ViewSettingT("xBlog_Recaptcha_v3_Enable", false)) { %>
<script type="text/javascript">
    (function () {
        var button = document.getElementById('<%= butNoLoginSubscription.ClientID %>');
        if (!button) return;
        button.onclick = function () {
            if (button.getAttribute('data-token')) return true;
            grecaptcha.ready(function () {
                grecaptcha.execute('<%= ViewSettingT("xBlog_Recaptcha_v3_SiteKey", "") %>', { action: 'subscribe' }).then(function (token) {
                    document.getElementById('<%= hfGoogleRecaptchaResponse.ClientID %>').value = token;
                    button.setAttribute('data-token', '1');
                    button.click();
                });
            });
            return false;
        };
    })();
</script>
<% } %>
