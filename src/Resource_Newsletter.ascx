<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Resource_Newsletter1" %>
<p>
    <label>Send to</label>
    <asp:DropDownList ID="ddlRoles" runat="server" DataTextField="RoleName" DataValueField="RoleID" />
    <asp:Button ID="cmdSend" runat="server" Text="Send" OnClick="cmdSend_Click" />
    <asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" OnClientClick="window.close();" />
</p>
<h3><asp:Literal ID="lbShowTitle" runat="server" /></h3>
<div><asp:Literal ID="lbShowContent" runat="server" /></div>
