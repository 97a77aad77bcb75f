<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Article_Info" %>
<asp:HiddenField ID="hfGoogleRecaptchaResponse" runat="server" />
<asp:HiddenField ID="hfReply_ID" runat="server" />
<asp:HiddenField ID="hfReply_UserName" runat="server" />
<asp:Literal ID="liContent" runat="server" />
<asp:Button ID="SubmitButton" runat="server" OnClick="SubmitButton_Click" Visible="false" />
<script type="text/javascript">
    function Reply(name, id) {
        document.getElementById('<%= hfReply_ID.ClientID %>').value = id;
        document.getElementById('<%= hfReply_UserName.ClientID %>').value = name;
        var text = document.getElementById('CtlTextArea<%= Settings_ModuleID %>');
        if (text) { text.value = '@' + name + ' ' + text.value; text.focus(); }
    }
    if (window.grecaptcha) grecaptcha.ready(function () {
        grecaptcha.execute('<%= ViewSettingT("xBlog_Recaptcha_v3_SiteKey", "") %>', { action: 'comment' }).then(function (token) {
            document.getElementById('<%= hfGoogleRecaptchaResponse.ClientID %>').value = token;
        });
    });
</script>
