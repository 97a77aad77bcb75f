<%@ Page Language="C#" AutoEventWireup="true" Inherits="DotNetNuke.HostSite.HostToolsPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Host tools</title><link rel="stylesheet" href="Site.css" /></head>
<body>
  <form id="Form" runat="server">
    <p><a href="Default.aspx">Home</a> <asp:Label ID="lblMessage" runat="server" /></p>
    <h2>Export / import a module</h2>
    <p><asp:DropDownList ID="ddlModules" runat="server" />
      <asp:Button ID="cmdExport" runat="server" Text="Export" OnClick="cmdExport_Click" />
      <asp:Button ID="cmdImport" runat="server" Text="Import" OnClick="cmdImport_Click" /></p>
    <p><asp:TextBox ID="txtContent" runat="server" TextMode="MultiLine" Rows="12" Columns="100" /></p>
    <h2>Search</h2>
    <p><asp:TextBox ID="txtSearch" runat="server" /> <asp:Button ID="cmdSearch" runat="server" Text="Search" OnClick="cmdSearch_Click" /></p>
    <asp:Literal ID="litResults" runat="server" />
    <h2>Schedules</h2>
    <asp:Literal ID="litSchedules" runat="server" />
    <h2>Journal</h2>
    <asp:Literal ID="litJournal" runat="server" />
  </form>
</body>
</html>
