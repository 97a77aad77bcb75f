<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_DashBoardInfo" %>
<asp:Literal ID="liContent" runat="server" />
<asp:PlaceHolder ID="PhContent" runat="server" />
