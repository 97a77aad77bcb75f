<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Dashboard_EffectInstall" %>
<p>Theme package (.zip holding the theme's files; its name becomes the theme's): <asp:FileUpload ID="fuThemeFile" runat="server" /></p>
<asp:Button ID="cmdUpdate" runat="server" Text="Install" OnClick="cmdUpdate_Click" />
<asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" />
