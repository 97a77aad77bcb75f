<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Options_Views" %>
<asp:Label ID="lblMessage" runat="server" Visible="false" />
<div class="dnnForm">
    <div class="dnnFormItem">
        <label><%= ViewResourceText("ThemeFile", "Theme file") %></label>
        <asp:DropDownList ID="ddlThemeFile" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlThemeFile_SelectedIndexChanged" />
    </div>
    <p><strong><asp:Label ID="lblXmlName" runat="server" /></strong> <asp:Label ID="lblXmlDescription" runat="server" /></p>
    <div id="divThumbnails" runat="server" visible="false"><asp:Image ID="imgXmlThumbnails" runat="server" /></div>
    <asp:Repeater ID="RepeaterTheme" runat="server" OnItemDataBound="RepeaterTheme_ItemDataBound">
        <ItemTemplate>
            <div class="dnnFormItem">
                <asp:HiddenField ID="hfClientID" runat="server" />
                <asp:HiddenField ID="hfCtlID" runat="server" />
                <asp:Literal ID="liTitle" runat="server" />
                <asp:PlaceHolder ID="ThemePH" runat="server" />
                <asp:Literal ID="liHelp" runat="server" />
            </div>
        </ItemTemplate>
    </asp:Repeater>
    <p>
        <asp:Button ID="cmdUpdate" runat="server" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click" Text="Update" />
        <asp:Button ID="cmdCancel" runat="server" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" Text="Cancel" CausesValidation="false" />
    </p>
</div>
