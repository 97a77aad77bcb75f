<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Skin_Install" %>
<p>Skin package (.zip holding the skin's folder): <asp:FileUpload ID="fuThemeFile" runat="server" /></p>
<asp:Button ID="cmdUpdate" runat="server" Text="Install" OnClick="cmdUpdate_Click" />
<asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" />
<asp:Button ID="cmdExport" runat="server" Text="Export the current skin" OnClick="cmdExport_Click" />
