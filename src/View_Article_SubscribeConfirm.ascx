<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Article_SubscribeConfirm" %>
<asp:Panel ID="panShowSubscribe" runat="server" CssClass="dnnFormMessage dnnFormWarning" Visible="false">
    <p><asp:Literal ID="liSubscribeConfirm" runat="server" /></p>
    <asp:HyperLink ID="cmdCancel" runat="server" Text="Return" />
</asp:Panel>
<asp:Panel ID="panShowSubscribeOK" runat="server" CssClass="dnnFormMessage dnnFormSuccess" Visible="false">
    <p><asp:Literal ID="liSubscribeConfirmOK" runat="server" /></p>
    <asp:HyperLink ID="cmdCancel2" runat="server" Text="Return" />
</asp:Panel>
