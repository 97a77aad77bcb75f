<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Option_SEO" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<div class="dnnForm">
    <div class="dnnFormItem"><dnn:Label ID="plSeoTitle" runat="server" ControlName="rblSeoTitle" ResourceKey="plSeoTitle" /><asp:RadioButtonList ID="rblSeoTitle" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plFriendlyUrl" runat="server" ControlName="rblFriendlyUrl" ResourceKey="plFriendlyUrl" /><asp:RadioButtonList ID="rblFriendlyUrl" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem">
        <asp:Button ID="cmdUpdate" runat="server" Text="Update" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click" />
        <asp:Button ID="cmdCancel" runat="server" Text="Cancel" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" />
    </div>
</div>
