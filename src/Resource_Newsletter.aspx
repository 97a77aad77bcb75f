<%@ Page Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Resource_Newsletter" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Newsletter</title></head>
<body id="Body" runat="server">
    <form id="Form" runat="server">
        <asp:Label ID="lblMessage" runat="server" Visible="false" />
        <asp:PlaceHolder ID="phPlaceHolder" runat="server" />
    </form>
</body>
</html>
