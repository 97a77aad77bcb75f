<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Article_Details" %>
<asp:PlaceHolder ID="phScript" runat="server" />
<asp:Label ID="lblMessages" runat="server" CssClass="dnnFormMessage dnnFormWarning" Visible="false" />
<asp:PlaceHolder ID="phContainer" runat="server" />
<asp:Panel ID="plLicense" runat="server" CssClass="xblog-license">
    <asp:Panel ID="pnlTrial" runat="server" CssClass="dnnFormMessage dnnFormInfo" Visible="false"><%= string.Format(DotNetNuke.Services.Localization.Localization.GetString("Trial", DotNetNuke.Services.Localization.Localization.GetResourceFile(this, "License.ascx.resx")), ExpirationDays) %></asp:Panel>
    <asp:Literal ID="litTrial" runat="server" Visible="false" />
</asp:Panel>
