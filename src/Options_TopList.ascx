<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Options_TopList" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<%@ Register TagPrefix="dnn" TagName="SectionHead" Src="~/controls/SectionHeadControl.ascx" %>
<%@ Register TagPrefix="xblog" Namespace="NorteNor.Modules.xBlog.WebControls" Assembly="NorteNor.Modules.xBlog" %>
<dnn:SectionHead ID="dshSettings" runat="server" Section="tbSettings" ResourceKey="dshSettings" />
<table id="tbSettings" runat="server">
    <tr>
        <td><dnn:Label ID="lblDisplayNumber" runat="server" ControlName="txtDisplayNumber" ResourceKey="lblDisplayNumber" /></td>
        <td><asp:TextBox ID="txtDisplayNumber" runat="server" Columns="5" /></td>
    </tr>
    <tr>
        <td><dnn:Label ID="lblTopListType" runat="server" ControlName="rblTopListType" ResourceKey="lblTopListType" /></td>
        <td><asp:RadioButtonList ID="rblTopListType" runat="server" RepeatDirection="Horizontal" /></td>
    </tr>
    <tr>
        <td><dnn:Label ID="lblFeature" runat="server" ControlName="rblFeature" ResourceKey="lblFeature" /></td>
        <td><asp:RadioButtonList ID="rblFeature" runat="server" RepeatDirection="Horizontal" /></td>
    </tr>
    <tr>
        <td><dnn:Label ID="lblCategories" runat="server" ControlName="ddlCategories" ResourceKey="lblCategories" /></td>
        <td><xblog:CustDropDownList ID="ddlCategories" runat="server" IsAddEmpty="true" IsAddAll="true" AllText="All categories" /></td>
    </tr>
</table>
<p>
    <asp:LinkButton ID="cmdUpdate" runat="server" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click"><%= ViewResourceText("cmdUpdate", "Update") %></asp:LinkButton>
    <asp:LinkButton ID="cmdCancel" runat="server" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" CausesValidation="false"><%= ViewResourceText("cmdCancel", "Cancel") %></asp:LinkButton>
</p>
