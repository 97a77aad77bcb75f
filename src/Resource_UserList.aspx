<%@ Page Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Resource_UserList" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>xBlog</title></head>
<body>
    <script type="text/javascript">
        function ReturnUser(name, id) { window.opener.ReturnUser(name, id); window.close(); }
    </script>
    <form id="form1" runat="server">
        <asp:Label ID="lblSearchUser" runat="server" /> <asp:TextBox ID="txtTitle" runat="server" />
        <asp:Button ID="lbSearch" runat="server" OnClick="lbSearch_Click" /> <asp:Button ID="lbCancel" runat="server" OnClick="lbCancel_Click" />
        <asp:Literal ID="ctlPagingControl" runat="server" />
        <asp:GridView ID="gvArticleList" runat="server" AutoGenerateColumns="false" OnRowDataBound="gvArticleList_RowDataBound">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Image ID="imgUserPhoto" runat="server" Width="32" /> <asp:Label ID="labUserName" runat="server" /> (<asp:Label ID="labDisplayName" runat="server" />)
                        <asp:HyperLink ID="hlAdditional" runat="server" NavigateUrl="#" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="ctlPagingControl2" runat="server" />
    </form>
</body>
</html>
