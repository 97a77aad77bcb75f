<%@ Page Language="C#" AutoEventWireup="true" Inherits="DotNetNuke.HostSite.LoginPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title><link rel="stylesheet" href="Site.css" /></head>
<body>
  <form id="Form" runat="server">
    <h2>Sign in</h2>
    <p><label for="txtUsername">User name</label> <asp:TextBox ID="txtUsername" runat="server" /></p>
    <p><label for="txtPassword">Password</label> <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
    <p><asp:Button ID="cmdLogin" runat="server" Text="Sign in" OnClick="cmdLogin_Click" /> <asp:Label ID="lblMessage" runat="server" /></p>
  </form>
</body>
</html>
