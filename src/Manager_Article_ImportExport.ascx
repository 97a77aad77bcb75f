<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Article_ImportExport" %>
<fieldset>
    <legend>Export</legend>
    <p><asp:Button ID="cmdExportToXml" runat="server" Text="Export to XML" OnClick="cmdExportToXml_Click" />
        <asp:HyperLink ID="hlExportToBlogML" runat="server">Export to BlogML</asp:HyperLink></p>
</fieldset>
<fieldset>
    <legend>Import</legend>
    <asp:RadioButtonList ID="rblImportType" runat="server" />
    <p><asp:FileUpload ID="fuImportFormXml" runat="server" />
        <asp:Button ID="cmdImportFormXml" runat="server" Text="Import" OnClick="cmdImportFormXml_Click" /></p>
</fieldset>
