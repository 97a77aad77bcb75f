<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Options" %>
<%@ Register TagPrefix="dnn" TagName="Label" Src="~/controls/LabelControl.ascx" %>
<div class="dnnForm">
    <h3><%= ViewResourceText("General.Text", "General") %></h3>
    <div class="dnnFormItem"><dnn:Label ID="plPageSize" runat="server" ControlName="txtPageSize" ResourceKey="plPageSize" /><asp:TextBox ID="txtPageSize" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plListSort" runat="server" ControlName="rblListSort" ResourceKey="plListSort" /><asp:RadioButtonList ID="rblListSort" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plEnablePublishTime" runat="server" ControlName="cbEnablePublishTime" ResourceKey="plEnablePublishTime" /><asp:CheckBox ID="cbEnablePublishTime" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plEnablePingService" runat="server" ControlName="cbEnablePingService" ResourceKey="plEnablePingService" /><asp:CheckBox ID="cbEnablePingService" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plPingService" runat="server" ControlName="txtPingService" ResourceKey="plPingService" /><asp:TextBox ID="txtPingService" runat="server" TextMode="MultiLine" Rows="3" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plArticleCheck" runat="server" ControlName="cbArticleCheck" ResourceKey="plArticleCheck" /><asp:CheckBox ID="cbArticleCheck" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plReviewNotification" runat="server" ControlName="cbReviewNotification" ResourceKey="plReviewNotification" /><asp:CheckBox ID="cbReviewNotification" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plManagerModule" runat="server" ControlName="cblManagerModule" ResourceKey="plManagerModule" /><asp:CheckBoxList ID="cblManagerModule" runat="server" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plDetailPage" runat="server" ControlName="rblDetailPage" ResourceKey="plDetailPage" /><asp:RadioButtonList ID="rblDetailPage" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /> <asp:HyperLink ID="hlDetailPath" runat="server" Target="_blank" /></div>
    <h3><%= ViewResourceText("Search.Text", "Search index") %></h3>
    <div class="dnnFormItem"><dnn:Label ID="plSearchable" runat="server" ControlName="cbSearchable" ResourceKey="plSearchable" /><asp:CheckBox ID="cbSearchable" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plSearchableCount" runat="server" ControlName="txtSearchableCount" ResourceKey="plSearchableCount" /><asp:TextBox ID="txtSearchableCount" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plSearchFields" runat="server" ResourceKey="plSearchFields" />
        <asp:CheckBox ID="cbSearchTitle" runat="server" Text="Title" Checked="true" Enabled="false" />
        <asp:CheckBox ID="cbSearchSummary" runat="server" Text="Summary" />
        <asp:CheckBox ID="cbSearchContentText" runat="server" Text="Content" />
        <asp:CheckBox ID="cbSearchTags" runat="server" Text="Tags" /></div>
    <h3><%= ViewResourceText("Avatar.Text", "Avatars") %></h3>
    <div class="dnnFormItem"><dnn:Label ID="plAvatarType" runat="server" ControlName="rblAvatarType" ResourceKey="plAvatarType" /><asp:RadioButtonList ID="rblAvatarType" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plAvatarRating" runat="server" ControlName="rblAvatarRating" ResourceKey="plAvatarRating" /><asp:RadioButtonList ID="rblAvatarRating" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plDefaultAvatar" runat="server" ControlName="rblDefaultAvatar" ResourceKey="plDefaultAvatar" /><asp:RadioButtonList ID="rblDefaultAvatar" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plAvatarSize" runat="server" ControlName="txtAvatarSize" ResourceKey="plAvatarSize" /><asp:TextBox ID="txtAvatarSize" runat="server" /></div>
    <h3><%= ViewResourceText("Rss.Text", "RSS") %></h3>
    <div class="dnnFormItem"><dnn:Label ID="plFeedSize" runat="server" ControlName="txtFeedSize" ResourceKey="plFeedSize" /><asp:TextBox ID="txtFeedSize" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plFeedExcerpt" runat="server" ControlName="rblFeedExcerpt" ResourceKey="plFeedExcerpt" /><asp:RadioButtonList ID="rblFeedExcerpt" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plFeedFillExcerpt" runat="server" ControlName="cbFeedFillExcerpt" ResourceKey="plFeedFillExcerpt" /><asp:CheckBox ID="cbFeedFillExcerpt" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plFeedDisplayReadMore" runat="server" ControlName="cbFeedDisplayReadMore" ResourceKey="plFeedDisplayReadMore" /><asp:CheckBox ID="cbFeedDisplayReadMore" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plFeedDisplayPicture" runat="server" ControlName="cbFeedDisplayPicture" ResourceKey="plFeedDisplayPicture" /><asp:CheckBox ID="cbFeedDisplayPicture" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plFeedPictureLink" runat="server" ControlName="rblFeedPictureLink" ResourceKey="plFeedPictureLink" /><asp:RadioButtonList ID="rblFeedPictureLink" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plRssStylesheet" runat="server" ControlName="txtRssStylesheet" ResourceKey="plRssStylesheet" /><asp:TextBox ID="txtRssStylesheet" runat="server" /> <asp:Literal ID="liRssStylesheet" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plRssStylexsl" runat="server" ControlName="txtRssStylexsl" ResourceKey="plRssStylexsl" /><asp:TextBox ID="txtRssStylexsl" runat="server" /> <asp:Literal ID="liRssStylexsl" runat="server" /></div>
    <h3><%= ViewResourceText("Sitemap.Text", "Sitemap") %></h3>
    <div class="dnnFormItem"><dnn:Label ID="plSitemapUrl" runat="server" ResourceKey="plSitemapUrl" /><asp:Literal ID="liSitemapUrl" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plSitemapSize" runat="server" ControlName="txtSitemapSize" ResourceKey="plSitemapSize" /><asp:TextBox ID="txtSitemapSize" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plSitemapPriority" runat="server" ControlName="txtSitemapPriority" ResourceKey="plSitemapPriority" /><asp:TextBox ID="txtSitemapPriority" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plSitemapChangefreq" runat="server" ControlName="ddlSitemapChangefreq" ResourceKey="plSitemapChangefreq" /><asp:DropDownList ID="ddlSitemapChangefreq" runat="server" /></div>
    <div class="dnnFormItem"><dnn:Label ID="plSitemapIncludeCategoryURLs" runat="server" ControlName="cbSitemapIncludeCategoryURLs" ResourceKey="plSitemapIncludeCategoryURLs" /><asp:CheckBox ID="cbSitemapIncludeCategoryURLs" runat="server" /></div>
    <div class="dnnFormItem">
        <asp:Button ID="cmdUpdate" runat="server" Text="Update" CssClass="dnnPrimaryAction" OnClick="cmdUpdate_Click" />
        <asp:Button ID="cmdCancel" runat="server" Text="Cancel" CssClass="dnnSecondaryAction" OnClick="cmdCancel_Click" />
    </div>
</div>
