<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Options_Tags" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<%@ Register TagPrefix="dnn" TagName="SectionHead" Src="~/controls/SectionHeadControl.ascx" %>
<dnn:SectionHead ID="dshSettings" runat="server" Section="tbSettings" ResourceKey="dshSettings" />
<table id="tbSettings" runat="server">
    <tr>
        <td><dnn:Label ID="lblDisplayNumber" runat="server" ControlName="txtDisplayNumber" ResourceKey="lblDisplayNumber" /></td>
        <td><asp:TextBox ID="txtDisplayNumber" runat="server" Columns="5" /></td>
    </tr>
</table>
<p>
    <asp:LinkButton ID="cmdUpdate" runat="server" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click"><%= ViewResourceText("cmdUpdate", "Update") %></asp:LinkButton>
    <asp:LinkButton ID="cmdCancel" runat="server" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" CausesValidation="false"><%= ViewResourceText("cmdCancel", "Cancel") %></asp:LinkButton>
</p>
