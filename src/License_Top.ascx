<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.License_Top" %>
<asp:HyperLink ID="hlVersion" runat="server" CssClass="btn" />
