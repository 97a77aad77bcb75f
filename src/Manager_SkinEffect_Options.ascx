<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_SkinEffect_Options" %>
<p><strong><asp:Label ID="lblEffectName" runat="server" /></strong> <asp:Label ID="lblEffectDescription" runat="server" /></p>
<p>Theme: <asp:DropDownList ID="ddlThemeName" runat="server" /> <asp:Image ID="imgThemeThumbnails" runat="server" Width="60" Visible="false" /></p>
<asp:HiddenField ID="hfThemeThumbnails" runat="server" />

<div id="divOptions" runat="server" visible="false">
    <asp:Repeater ID="RepeaterGroup" runat="server" OnItemDataBound="RepeaterGroup_ItemDataBound">
        <ItemTemplate>
            <fieldset>
                <legend><%# Eval("Name") %></legend>
                <asp:Repeater ID="RepeaterOptions" runat="server" OnItemDataBound="RepeaterOptions_ItemDataBound">
                    <ItemTemplate>
                        <div class="form-group"><asp:Literal ID="liTitle" runat="server" /> <asp:PlaceHolder ID="ThemePH" runat="server" /> <asp:Literal ID="liHelp" runat="server" /></div>
                    </ItemTemplate>
                </asp:Repeater>
            </fieldset>
        </ItemTemplate>
    </asp:Repeater>
</div>
<asp:Button ID="cmdUpdate" runat="server" Text="Update" OnClick="cmdUpdate_Click" />
<asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" />
