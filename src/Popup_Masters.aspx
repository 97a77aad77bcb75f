<%@ Page Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.BasePage" %>
<script runat="server">
    // Hosts the popup control named by Master (Popup_Authors …) with the module of the query.
    protected void Page_Load(object sender, EventArgs e)
    {
        VerificationAuthor();
        LoadModule(System.IO.Path.GetFileName(Request.QueryString["Master"]) + ".ascx", ref phMaster);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>xBlog</title></head>
<body>
    <form id="Form" runat="server">
        <asp:PlaceHolder ID="phMaster" runat="server" />
    </form>
</body>
</html>
