<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Article_Unsubscribe" %>
<asp:Panel ID="panShowUnsubscribe" runat="server" CssClass="dnnFormMessage dnnFormWarning" Visible="false">
    <p><asp:Literal ID="liShowUnsubscribe" runat="server" /></p>
    <asp:Button ID="cmdUnsubscribe" runat="server" Text="Unsubscribe" OnClick="cmdUnsubscribe_Click" />
    <asp:HyperLink ID="cmdCancel" runat="server" Text="Cancel" />
</asp:Panel>
<asp:Panel ID="panHideUnsubscribe" runat="server" CssClass="dnnFormMessage dnnFormSuccess" Visible="false">
    <p><asp:Literal ID="liHideUnsubscribe" runat="server" /></p>
    <asp:HyperLink ID="cmdCancel1" runat="server" Text="Return" />
</asp:Panel>
