<%@ Page Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Resource_ArticleAuthors" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>xBlog</title></head>
<body>
    <script type="text/javascript">
        function ReturnUser(name, id, avatar) { window.opener.ReturnUser(name, id, avatar); window.close(); }
    </script>
    <form id="form1" runat="server">
        <asp:PlaceHolder ID="phArticleAuthors" runat="server" />
    </form>
</body>
</html>
