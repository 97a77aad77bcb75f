<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Skins" %>
<asp:GridView ID="gvSkinList" runat="server" AutoGenerateColumns="false" GridLines="None" ShowHeader="false" OnRowDataBound="gvSkinList_RowDataBound">
    <Columns>
        <asp:TemplateField>
            <ItemTemplate>
                <asp:Image ID="imgPicture" runat="server" Width="120" />
                <strong><asp:Label ID="labName" runat="server" /></strong> <asp:Label ID="labVersion" runat="server" />
                <p><asp:Label ID="labDescription" runat="server" /></p>
                <asp:Literal ID="LiDemoUrl" runat="server" />
                <asp:LinkButton ID="btnApply" runat="server" OnClick="btnApply_Click" />
            </ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
