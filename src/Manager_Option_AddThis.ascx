<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Option_AddThis" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<div class="dnnForm">
    <div class="dnnFormItem"><dnn:Label ID="plSharingToolEnable" runat="server" ControlName="cbSharingToolEnable" ResourceKey="plSharingToolEnable" /><asp:CheckBox ID="cbSharingToolEnable" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plSharingTool" runat="server" ControlName="rblSharingTool" ResourceKey="plSharingTool" /><asp:RadioButtonList ID="rblSharingTool" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plCustomSharingTool" runat="server" ControlName="txtCustomSharingTool" ResourceKey="plCustomSharingTool" /><asp:TextBox ID="txtCustomSharingTool" runat="server" TextMode="MultiLine" Rows="4" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plAddThisProfileID" runat="server" ControlName="txtAddThisProfileID" ResourceKey="plAddThisProfileID" /><asp:TextBox ID="txtAddThisProfileID" runat="server" /></div>
    <div class="dnnFormItem">
        <asp:Button ID="cmdUpdate" runat="server" Text="Update" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click" />
        <asp:Button ID="cmdCancel" runat="server" Text="Cancel" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" />
    </div>
</div>
