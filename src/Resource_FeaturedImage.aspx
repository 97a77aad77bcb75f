<%@ Page Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.BasePage" %>
<script runat="server">
    // The media picker (Resource_GalleryImage.ascx) with the module of the query.
    protected void Page_Load(object sender, EventArgs e)
    {
        VerificationAuthor();
        LoadModule("Resource_GalleryImage.ascx", ref phPicker);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>xBlog</title></head>
<body>
    <script type="text/javascript">
        function xBlogPick(list) { if (/[?&]Insert=true/.test(location.search)) { for (var i = 0; i < list.length; i++) window.opener.xBlogInsertImage(list[i]); } else window.opener.xBlogSetPicture(list[0]); }
    </script>
    <form id="Form" runat="server">
        <asp:PlaceHolder ID="phPicker" runat="server" />
    </form>
</body>
</html>
