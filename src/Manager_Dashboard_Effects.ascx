<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Dashboard_Effects" %>
<p id="full_version_title" runat="server" visible="false">The full version lists every effect.</p>
<asp:GridView ID="gvEffectList" runat="server" AutoGenerateColumns="false" GridLines="None" ShowHeader="false" OnRowDataBound="gvEffectList_RowDataBound">
    <Columns>
        <asp:TemplateField>
            <ItemTemplate>
                <asp:Image ID="imgPicture" runat="server" Width="120" />
                <strong><asp:Label ID="labName" runat="server" /></strong> <asp:Label ID="labVersion" runat="server" />
                <p><asp:Label ID="labDescription" runat="server" /></p>
                <asp:Literal ID="LiDemoUrl" runat="server" />
                <asp:LinkButton ID="btnApply" runat="server" OnClick="btnApply_Click" />
                <asp:HyperLink ID="hlThemeName" runat="server" />
            </ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
