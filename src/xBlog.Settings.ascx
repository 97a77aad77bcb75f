<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Settings" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<div class="dnnForm">
    <div class="dnnFormItem">
        <dnn:Label ID="plModule" runat="server" ControlName="ddlModule" ResourceKey="plModule" />
        <asp:DropDownList ID="ddlModule" runat="server" />
    </div>
</div>
