<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Option_Comment" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<div class="dnnForm">
    <div class="dnnFormItem"><dnn:Label ID="plEnabledComment" runat="server" ControlName="rblEnabledComment" ResourceKey="plEnabledComment" /><asp:RadioButtonList ID="rblEnabledComment" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plLoginComment" runat="server" ControlName="rblLoginComment" ResourceKey="plLoginComment" /><asp:RadioButtonList ID="rblLoginComment" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plCommentNotification" runat="server" ControlName="rblCommentNotification" ResourceKey="plCommentNotification" /><asp:RadioButtonList ID="rblCommentNotification" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plNumberComments" runat="server" ControlName="txtNumberComments" ResourceKey="plNumberComments" /><asp:TextBox ID="txtNumberComments" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plCommentInitialstate" runat="server" ControlName="ddlCommentInitialstate" ResourceKey="plCommentInitialstate" /><asp:DropDownList ID="ddlCommentInitialstate" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plCommentService" runat="server" ControlName="rblCommentService" ResourceKey="plCommentService" /><asp:RadioButtonList ID="rblCommentService" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plDisqusShortname" runat="server" ControlName="txtDisqusShortname" ResourceKey="plDisqusShortname" /><asp:TextBox ID="txtDisqusShortname" runat="server" /></div>
    <div class="dnnFormItem">
        <asp:Button ID="cmdUpdate" runat="server" Text="Update" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click" />
        <asp:Button ID="cmdCancel" runat="server" Text="Cancel" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" />
    </div>
</div>
