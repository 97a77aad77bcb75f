<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_ArticleDetail_Settings" %>
<div class="dnnForm">
    <div class="dnnFormItem">
        <label for="<%= ddlTabModule.ClientID %>" title="<%= ViewHelp("plTabModule", "") %>"><%= ViewResourceText("plTabModule", "Blog") %></label>
        <asp:DropDownList ID="ddlTabModule" runat="server" />
    </div>
    <p>
        <asp:Button ID="cmdUpdate" runat="server" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click" Text="Update" />
        <asp:Button ID="cmdCancel" runat="server" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" Text="Cancel" CausesValidation="false" />
    </p>
</div>
