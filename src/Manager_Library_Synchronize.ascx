<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Library_Synchronize" %>
<div class="dnnForm">
    <p><asp:Label ID="labShowWebFolderPath" runat="server" /></p>
    <p><asp:Label ID="labShowFolderPath" runat="server" /></p>
    <p><asp:Label ID="labShowFileCount" runat="server" /></p>
    <asp:Literal ID="liShowFileList" runat="server" />
    <asp:Button ID="cmdSynchronizeFiles" runat="server" Text="Synchronize" OnClick="cmdSynchronizeFiles_Click" />
    <asp:HyperLink ID="hlReturnLibrary" runat="server" Text="Back to the library" />
</div>
