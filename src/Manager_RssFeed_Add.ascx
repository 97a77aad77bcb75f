<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_RssFeed_Add" %>
<%@ Register TagPrefix="xblog" Namespace="NorteNor.Modules.xBlog.WebControls" Assembly="NorteNor.Modules.xBlog" %>
<p><label>Title</label> <asp:TextBox ID="txtTitle" runat="server" /></p>
<p><label>Feed URL</label> <asp:TextBox ID="txtUrl" runat="server" Columns="60" /></p>
<p><asp:CheckBox ID="cbActivation" runat="server" Text="Active" /></p>
<p><label>Category</label> <xblog:CustDropDownList ID="ddlCategories" runat="server" /></p>
<p><asp:Button ID="cmdUpdate" runat="server" Text="Update" OnClick="cmdUpdate_Click" />
    <asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" CausesValidation="false" /></p>
