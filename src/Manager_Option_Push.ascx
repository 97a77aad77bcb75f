<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Option_Push" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<div class="dnnForm">
    <div class="dnnFormItem"><dnn:Label ID="plPushUrl" runat="server" ControlName="hlPushUrl" ResourceKey="plPushUrl" /><asp:HyperLink ID="hlPushUrl" runat="server" Target="_blank" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plPushEnable" runat="server" ControlName="cbPushEnable" ResourceKey="plPushEnable" /><asp:CheckBox ID="cbPushEnable" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plAppVerify" runat="server" ControlName="txtAppVerify" ResourceKey="plAppVerify" /><asp:TextBox ID="txtAppVerify" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plQueryString" runat="server" ControlName="txtQueryString" ResourceKey="plQueryString" /><asp:TextBox ID="txtQueryString" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plAlreadyExists" runat="server" ControlName="ddlAlreadyExists" ResourceKey="plAlreadyExists" /><asp:DropDownList ID="ddlAlreadyExists" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plArticleReviewAuthor" runat="server" ControlName="cbArticleReviewAuthor" ResourceKey="plArticleReviewAuthor" /><asp:CheckBox ID="cbArticleReviewAuthor" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plArticleReviewAdmin" runat="server" ControlName="cbArticleReviewAdmin" ResourceKey="plArticleReviewAdmin" /><asp:CheckBox ID="cbArticleReviewAdmin" runat="server" /></div>
    <div class="dnnFormItem">
        <asp:Button ID="cmdUpdate" runat="server" Text="Update" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click" />
        <asp:Button ID="cmdCancel" runat="server" Text="Cancel" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" />
    </div>
</div>
