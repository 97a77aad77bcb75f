<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Option_jQuery" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<div class="dnnForm">
    <div class="dnnFormItem"><dnn:Label ID="pljQueryEnable" runat="server" ControlName="cbjQueryEnable" ResourceKey="pljQueryEnable" /><asp:CheckBox ID="cbjQueryEnable" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plUseHostedjQuery" runat="server" ControlName="cbUseHostedjQuery" ResourceKey="plUseHostedjQuery" /><asp:CheckBox ID="cbUseHostedjQuery" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plHostedjQuery" runat="server" ControlName="txtHostedjQuery" ResourceKey="plHostedjQuery" /><asp:TextBox ID="txtHostedjQuery" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plHostedjQueryUI" runat="server" ControlName="txtHostedjQueryUI" ResourceKey="plHostedjQueryUI" /><asp:TextBox ID="txtHostedjQueryUI" runat="server" /></div>
    <div class="dnnFormItem">
        <asp:Button ID="cmdUpdate" runat="server" Text="Update" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click" />
        <asp:Button ID="cmdCancel" runat="server" Text="Cancel" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" />
    </div>
</div>
