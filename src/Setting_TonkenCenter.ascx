<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Setting_TonkenCenter" %>
<asp:Literal ID="liDisplayAdmin" runat="server" />
<asp:PlaceHolder ID="phScript" runat="server" />
<asp:Panel ID="plLicense" runat="server">
    <div>
        <asp:Literal ID="litModuleTitle" runat="server" /> <asp:Literal ID="litModuleVersion" runat="server" /> <asp:Literal ID="litUpdateVersion" runat="server" />
        <asp:Label ID="lblVersionBy" runat="server" Text="Edition:" /> <asp:Literal ID="litLicense" runat="server" />
        <span id="help_link" runat="server" class="displayadmin"><asp:Label ID="lblBuyIt" runat="server" /></span>
        <asp:LinkButton ID="lbBack" runat="server" OnClick="lbBack_Click"><asp:Label ID="lblBack" runat="server" Text="Back" /></asp:LinkButton>
    </div>
    <asp:Panel ID="pnlTrial" runat="server" Visible="false"><asp:Literal ID="litTrial" runat="server" /></asp:Panel>
    <asp:Label ID="lblMessages" runat="server" CssClass="dnnFormMessage dnnFormWarning" Visible="false" />
    <asp:Label ID="lblMessage" runat="server" Visible="false" />
    <asp:Label ID="Label2" runat="server" /><asp:Label ID="Label4" runat="server" /><asp:Label ID="Label5" runat="server" />
    <ul><asp:Literal ID="LiJqueryTabs" runat="server" /></ul>
    <asp:Repeater ID="rpJqueryPanels" runat="server" OnItemDataBound="rpJqueryPanels_OnItemDataBound">
        <ItemTemplate><asp:Literal ID="LiContainer" runat="server" /><asp:PlaceHolder ID="phContainer" runat="server" /></div></ItemTemplate>
    </asp:Repeater>
</asp:Panel>
