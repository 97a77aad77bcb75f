<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Extend_Settings" %>
<div class="dnnForm">
    <h3><%= ExtendConfig.Alias %></h3>
    <p><%= ExtendConfig.Description %></p>
    <div id="divOptions" runat="server" visible="false">
        <asp:Repeater ID="RepeaterGroup" runat="server" OnItemDataBound="RepeaterGroup_ItemDataBound">
            <ItemTemplate>
                <fieldset>
                    <legend><%# Eval("Key") %></legend>
                    <asp:Repeater ID="RepeaterOptions" runat="server" OnItemDataBound="RepeaterOptions_ItemDataBound">
                        <ItemTemplate>
                            <div class="dnnFormItem">
                                <asp:Literal ID="liTitle" runat="server" />
                                <asp:PlaceHolder ID="ThemePH" runat="server" />
                                <asp:Literal ID="liHelp" runat="server" />
                            </div>
                        </ItemTemplate>
                    </asp:Repeater>
                </fieldset>
            </ItemTemplate>
        </asp:Repeater>
    </div>
    <div class="dnnFormItem">
        <asp:Button ID="cmdUpdate" runat="server" Text="Update" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click" />
        <asp:Button ID="cmdCancel" runat="server" Text="Cancel" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" />
    </div>
</div>
