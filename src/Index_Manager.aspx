<%@ Page Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Index_Manager" %>
<asp:Literal ID="skinDocType" runat="server" Text="<!DOCTYPE html>" />
<html>
<head id="Head" runat="server">
    <title></title>
    <meta id="MetaRefresh" runat="server" http-equiv="refresh" visible="false" />
    <meta id="MetaDescription" runat="server" name="description" />
    <meta id="MetaKeywords" runat="server" name="keywords" />
    <meta id="MetaCopyright" runat="server" name="copyright" />
    <meta id="MetaGenerator" runat="server" name="generator" />
    <meta id="MetaAuthor" runat="server" name="author" />
    <meta id="MetaRobots" runat="server" name="robots" content="noindex, nofollow" />
    <style id="StylePlaceholder" runat="server" visible="false"></style>
    <asp:PlaceHolder ID="CSS" runat="server" />
</head>
<body id="Body" runat="server">
    <form id="Form" runat="server" enctype="multipart/form-data">
        <asp:Label ID="SkinError" runat="server" Visible="false" />
        <div class="manager-header">
            <asp:HyperLink ID="hlHome" runat="server">Home</asp:HyperLink> |
            <asp:Literal ID="litModuleTitle" runat="server" /> <asp:Literal ID="litModuleVersion" runat="server" />
            <asp:HyperLink ID="hlModuleLink" runat="server" Visible="false"><asp:Literal ID="litUpdateVersion" runat="server" /></asp:HyperLink>
            <asp:PlaceHolder ID="phLicense" runat="server" />
            <asp:HyperLink ID="hlBuyIt" runat="server" Visible="false" />
            <asp:HyperLink ID="hlDocumentation" runat="server" Visible="false" />
            <asp:HyperLink ID="hlHelp" runat="server" Visible="false" />
        </div>
        <div class="manager-menu">
            <ul class="page-sidebar-menu"><asp:Literal ID="liLeftMenu" runat="server" /></ul>
        </div>
        <div class="manager-content">
            <asp:Label ID="lblMessage" runat="server" Visible="false" />
            <asp:PlaceHolder ID="phContainer" runat="server" />
        </div>
        <div class="manager-footer"><asp:Label ID="lblTitle_Copyright" runat="server" /></div>
        <input id="ScrollTop" runat="server" type="hidden" />
        <input id="__dnnVariable" runat="server" type="hidden" />
    </form>
</body>
</html>
