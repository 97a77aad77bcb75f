<%@ Page Language="C#" AutoEventWireup="true" Inherits="DotNetNuke.HostSite.DefaultPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title></title>
  <meta id="MetaDescription" runat="server" name="description" />
  <meta id="MetaKeywords" runat="server" name="keywords" />
  <link rel="stylesheet" href="Site.css" />
  <asp:PlaceHolder ID="CSS" runat="server" />
</head>
<body>
  <form id="Form" runat="server" enctype="multipart/form-data">
    <div id="menu"><asp:PlaceHolder ID="Menu" runat="server" /></div>
    <div id="panes">
      <div id="ContentPane"><asp:PlaceHolder ID="ContentPane" runat="server" /></div>
      <div id="RightPane"><asp:PlaceHolder ID="RightPane" runat="server" /></div>
    </div>
  </form>
</body>
</html>
