namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Options
    {
        protected global::System.Web.UI.WebControls.TextBox txtPageSize;
        protected global::System.Web.UI.WebControls.CheckBox cbEnablePublishTime;
        protected global::System.Web.UI.WebControls.RadioButtonList rblListSort;
        protected global::System.Web.UI.WebControls.CheckBox cbEnablePingService;
        protected global::System.Web.UI.WebControls.TextBox txtPingService;
        protected global::System.Web.UI.WebControls.CheckBox cbSearchable;
        protected global::System.Web.UI.WebControls.TextBox txtSearchableCount;
        protected global::System.Web.UI.WebControls.CheckBox cbSearchTitle;
        protected global::System.Web.UI.WebControls.CheckBox cbSearchSummary;
        protected global::System.Web.UI.WebControls.CheckBox cbSearchContentText;
        protected global::System.Web.UI.WebControls.CheckBox cbSearchTags;
        protected global::System.Web.UI.WebControls.RadioButtonList rblDetailPage;
        protected global::System.Web.UI.WebControls.HyperLink hlDetailPath;
        protected global::System.Web.UI.WebControls.CheckBox cbArticleCheck;
        protected global::System.Web.UI.WebControls.CheckBox cbReviewNotification;
        protected global::System.Web.UI.WebControls.CheckBoxList cblManagerModule;
        protected global::System.Web.UI.WebControls.RadioButtonList rblAvatarType;
        protected global::System.Web.UI.WebControls.RadioButtonList rblAvatarRating;
        protected global::System.Web.UI.WebControls.RadioButtonList rblDefaultAvatar;
        protected global::System.Web.UI.WebControls.TextBox txtAvatarSize;
        protected global::System.Web.UI.WebControls.TextBox txtFeedSize;
        protected global::System.Web.UI.WebControls.RadioButtonList rblFeedExcerpt;
        protected global::System.Web.UI.WebControls.CheckBox cbFeedFillExcerpt;
        protected global::System.Web.UI.WebControls.CheckBox cbFeedDisplayReadMore;
        protected global::System.Web.UI.WebControls.CheckBox cbFeedDisplayPicture;
        protected global::System.Web.UI.WebControls.RadioButtonList rblFeedPictureLink;
        protected global::System.Web.UI.WebControls.TextBox txtRssStylesheet;
        protected global::System.Web.UI.WebControls.Literal liRssStylesheet;
        protected global::System.Web.UI.WebControls.TextBox txtRssStylexsl;
        protected global::System.Web.UI.WebControls.Literal liRssStylexsl;
        protected global::System.Web.UI.WebControls.TextBox txtSitemapSize;
        protected global::System.Web.UI.WebControls.TextBox txtSitemapPriority;
        protected global::System.Web.UI.WebControls.DropDownList ddlSitemapChangefreq;
        protected global::System.Web.UI.WebControls.CheckBox cbSitemapIncludeCategoryURLs;
        protected global::System.Web.UI.WebControls.Literal liSitemapUrl;
        protected global::System.Web.UI.WebControls.Button cmdUpdate;
        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}
