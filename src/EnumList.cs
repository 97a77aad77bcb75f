namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 提示类型 (Success/success etc. are the same kind)
    /// </summary>
    public enum EnumTips
    {
        [TextAttribute("Success")] Success = 0,
        [TextAttribute("Success")] success = 0,
        [TextAttribute("Warning")] Warning = 1,
        [TextAttribute("Warning")] warning = 1,
        [TextAttribute("Error")] Error = 2,
        [TextAttribute("Error")] error = 2,
        [TextAttribute("Error")] Errored = 2,
        [TextAttribute("Info")] Info = 3,
        [TextAttribute("Alert")] Alert = 4
    }

    /// <summary>
    /// 文章状态 (Status column: 0 draft, 1 published, 2 pending, 4 recycle bin)
    /// </summary>
    public enum EnumArticleStatus
    {
        [TextAttribute("Drafts")] Drafts = 0,
        [TextAttribute("Published")] Published = 1,
        [TextAttribute("Published")] Normal = 1,
        [TextAttribute("Pending")] Pending = 2,
        [TextAttribute("Recycle Bin")] Deleted = 4
    }

    public enum ArtilceStatus
    {
        [TextAttribute("Draft")] Draft = 0,
        [TextAttribute("Approved")] Approved = 1,
        [TextAttribute("Wait Approve")] WaitApprove = 2
    }

    public enum EnumArticle
    {
        [TextAttribute("Publish")] Publish = 1
    }

    /// <summary>
    /// 状态
    /// </summary>
    public enum EnumStatus
    {
        [TextAttribute("Valid")] 判定有效 = 1,
        [TextAttribute("Active")] 活动状态 = 1,
        [TextAttribute("Approved")] 已通过 = 1,
        [TextAttribute("Pending")] 待审核 = 2,
        [TextAttribute("Deleted")] 已删除 = 4
    }

    /// <summary>
    /// 作者可选的文章状态
    /// </summary>
    public enum EnumArticleStatusByUser
    {
        [TextAttribute("Draft")] Draft = 0,
        [TextAttribute("Publish")] Publish = 1
    }

    public enum EnumCommentStatus
    {
        [TextAttribute("All")] All = -1,
        [TextAttribute("Pending")] Pending = 0,
        [TextAttribute("Approved")] Approved = 1,
        [TextAttribute("Spam")] Spam = 2,
        [TextAttribute("Deleted")] Deleted = 3
    }

    public enum EnumComment
    {
        [TextAttribute("Pending")] Pending = EnumCommentStatus.Pending,
        [TextAttribute("Approved")] Approved = EnumCommentStatus.Approved,
        [TextAttribute("Spam")] Spam = EnumCommentStatus.Spam
    }

    /// <summary>
    /// 订阅状态 (Status column of subscriptions: 1 active, 2 pending confirmation)
    /// </summary>
    public enum EnumApprovalStatus
    {
        [TextAttribute("All")] All = -1,
        [TextAttribute("Approved")] Approve = 1,
        [TextAttribute("Pending")] Pending = 2,
        [TextAttribute("Locked")] Lock = 3,
        [TextAttribute("Recycle Bin")] Recycle = 4
    }

    public enum EnumSubscriptionStatus
    {
        [TextAttribute("Approved")] Approve = EnumApprovalStatus.Approve,
        [TextAttribute("Pending")] Pending = EnumApprovalStatus.Pending,
        [TextAttribute("Locked")] Lock = EnumApprovalStatus.Lock,
        [TextAttribute("Recycle Bin")] Recycle = EnumApprovalStatus.Recycle
    }

    /// <summary>
    /// 订阅类型 (Role and UserRoles are the same kind; 2 = unsubscribed)
    /// </summary>
    public enum EnumSubscriptionType
    {
        [TextAttribute("Email")] Email = 0,
        [TextAttribute("All Users")] AllUsers = 1,
        [TextAttribute("Unsubscribe")] Unsubscribe = 2,
        [TextAttribute("User Roles")] UserRoles = 3,
        [TextAttribute("User Roles")] Role = 3
    }

    public enum EnumUserRoleID
    {
        [TextAttribute("All Users")] AllUsers = -1
    }

    /// <summary>
    /// Resource_Ajax.aspx 的 ajaxType
    /// </summary>
    public enum EnumAjax
    {
        [TextAttribute("RSS")] RssFeeds = 1,
        [TextAttribute("Category")] CategroyJson = 2,
        [TextAttribute("Tag")] AutocompletionTag = 3,
        [TextAttribute("Thumbnail")] Thumbnail = 4,
        [TextAttribute("Sitemap")] Sitemap = 5
    }

    /// <summary>
    /// ajaxType written by TemplateFormat, read as EnumAjax
    /// </summary>
    public enum ajaxType
    {
        RSS = EnumAjax.RssFeeds,
        Sitemap = EnumAjax.Sitemap
    }

    public enum EnumAlreadyExists
    {
        [TextAttribute("Over Write")] OverWrite = 0,
        [TextAttribute("Skip")] Skip = 1
    }

    public enum EnumArticleFileType
    {
        [TextAttribute("Image")] Image = 0,
        [TextAttribute("Attachment")] Attachment = 1
    }

    public enum EnumFileType
    {
        [TextAttribute("Image")] Image = 1,
        [TextAttribute("Zip")] Zip = 2,
        [TextAttribute("Video")] Video = 3,
        [TextAttribute("Doc")] Doc = 4
    }

    public enum EnumFileStatus
    {
        [TextAttribute("Disabled")] Disabled = 0,
        [TextAttribute("Active")] Active = 1
    }

    /// <summary>
    /// 排行类型 (EnumTopList is saved, EnumArticleTopList is read)
    /// </summary>
    public enum EnumTopList
    {
        [TextAttribute("Latest")] PublishTime = 0,
        [TextAttribute("Most Viewed")] ViewCount = 1,
        [TextAttribute("Most Commented")] CommentCount = 2
    }

    public enum EnumArticleTopList
    {
        [TextAttribute("Most Viewed")] ViewCount = EnumTopList.ViewCount,
        [TextAttribute("Most Commented")] CommentCount = EnumTopList.CommentCount
    }

    public enum EnumYesNo
    {
        [TextAttribute("Yes")] Yes = 1,
        [TextAttribute("No")] No = 0
    }

    public enum EnumArticleFeature
    {
        [TextAttribute("Yes")] Yes = EnumYesNo.Yes
    }

    public enum EnumArticleTopStatus
    {
        [TextAttribute("Yes")] Yes = 1,
        [TextAttribute("No")] No = 0
    }

    public enum EnumTrueFalse
    {
        [TextAttribute("Yes")] True = 1,
        [TextAttribute("No")] False = 0
    }

    public enum EnumHideOldArticles
    {
        [TextAttribute("No")] No = 0,
        [TextAttribute("Hide articles published before now")] BeforeNow = 1,
        [TextAttribute("Hide articles published before today")] BeforeToday = 2
    }

    public enum EnumOrder
    {
        [TextAttribute("Ascending")] Asc = 0,
        [TextAttribute("Descending")] Desc = 1
    }

    public enum EnumOrderBy
    {
        [TextAttribute("Publish Time")] PublishTime = 0,
        [TextAttribute("Comment Count")] CommentCount = 2,
        [TextAttribute("View Count")] ViewCount = 3,
        [TextAttribute("Title")] Title = 4
    }

    /// <summary>
    /// 排序方向 (OrderType 1 = descending)
    /// </summary>
    public enum EnumOrderType
    {
        asc = 0,
        desc = 1
    }

    public enum EnumPostOrderType
    {
        ASC = EnumOrderType.asc,
        DESC = EnumOrderType.desc
    }

    public enum EnumSortType
    {
        OrderByAsc = EnumOrderType.asc,
        OrderByDesc = EnumOrderType.desc
    }

    public enum Enum_ArticleOrder
    {
        [TextAttribute("Publish Time")] PublishTime = 0,
        [TextAttribute("Comment Count")] CommentCount = 1,
        [TextAttribute("View Count")] ViewCount = 2,
        [TextAttribute("Title")] Title = 3
    }

    public enum Enum_TagOrder
    {
        [TextAttribute("Random")] 随机 = 0,
        [TextAttribute("Time")] 时间 = 1,
        [TextAttribute("Count")] 计数 = 2
    }

    public enum EnumTagSort
    {
        [TextAttribute("Random")] Random = 0,
        [TextAttribute("Newest")] ByTimeDesc = 1,
        [TextAttribute("Most used")] ByCountDesc = 2
    }

    public enum EnumListSort
    {
        [TextAttribute("Oldest first")] PublishTimeAsc = 0,
        [TextAttribute("Newest first")] PublishTimeDesc = 1,
        [TextAttribute("Title A-Z")] TitleAsc = 2,
        [TextAttribute("Title Z-A")] TitleDesc = 3
    }

    public enum EnumDetailPage
    {
        [TextAttribute("Same page")] SamePage = 0,
        [TextAttribute("Detail page")] DetailPage = 1
    }

    public enum EnumFeedArticle
    {
        [TextAttribute("Excerpt")] Excerpt = 0,
        [TextAttribute("Full Text")] FullText = 1
    }

    public enum EnumFeedPictureLink
    {
        [TextAttribute("No link")] None = 0,
        [TextAttribute("Link to the image")] Image = 1,
        [TextAttribute("Link to the article")] Article = 2
    }

    public enum EnumJournalView
    {
        [TextAttribute("Everyone")] Everyone = 0,
        [TextAttribute("Community")] Community = 1,
        [TextAttribute("Friends")] Friends = 2,
        [TextAttribute("Private")] Private = 3
    }

    /// <summary>
    /// 模板种类: text is the template file name
    /// </summary>
    public enum EnumThemeList
    {
        [TextAttribute("view_index.html")] Index = 0,
        [TextAttribute("view_index.html")] View_Setting = Index,
        [TextAttribute("View_Archive.html")] View_Archive = 1,
        [TextAttribute("View_Author.html")] View_Author = 2,
        [TextAttribute("View_RankingList.html")] View_RankingList = 3,
        [TextAttribute("View_Tags.html")] View_Tags = 4
    }

    public enum EnumMessagesType
    {
        [TextAttribute("dnnFormWarning")] Alert = 0,
        [TextAttribute("dnnFormValidationSummary")] Error = 1,
        [TextAttribute("dnnFormSuccess")] Success = 2,
        [TextAttribute("dnnFormInfo")] Info = 3
    }

    public enum EnumMonth
    {
        [TextAttribute("January")] January = 1,
        [TextAttribute("February")] February = 2,
        [TextAttribute("March")] March = 3,
        [TextAttribute("April")] April = 4,
        [TextAttribute("May")] May = 5,
        [TextAttribute("June")] June = 6,
        [TextAttribute("July")] July = 7,
        [TextAttribute("August")] August = 8,
        [TextAttribute("September")] September = 9,
        [TextAttribute("October")] October = 10,
        [TextAttribute("November")] November = 11,
        [TextAttribute("December")] December = 12
    }

    public enum EnumMoveType
    {
        Up = 0,
        Down = 1
    }

    /// <summary>
    /// 管理页 Token (the member name is the Token)
    /// </summary>
    public enum EnumPageItem
    {
        Article, Comment, CommentSettings, Comments, Effect_List, Effect_Options
    }

    public enum EnumSearchUserType
    {
        [TextAttribute("User Name")] UserName = 0,
        [TextAttribute("Display Name")] DisplayName = 1
    }

    /// <summary>
    /// text is the image name Resource/images/addthis/{Text}.png
    /// </summary>
    public enum EnumSharingTool
    {
        [TextAttribute("AddThis")] AddThis = 0,
        [TextAttribute("ShareThis")] ShareThis = 1,
        [TextAttribute("Custom")] Custom = 2
    }

    /// <summary>
    /// text is written into the sitemap
    /// </summary>
    public enum EnumSitemapChangefreq
    {
        [TextAttribute("always")] Always = 0,
        [TextAttribute("hourly")] Hourly = 1,
        [TextAttribute("daily")] Daily = 2,
        [TextAttribute("weekly")] Weekly = 3,
        [TextAttribute("monthly")] Monthly = 4,
        [TextAttribute("yearly")] Yearly = 5,
        [TextAttribute("never")] Never = 6
    }

    public enum EnumImportType
    {
        [TextAttribute("General")] General = 0,
        [TextAttribute("BlogML")] BlogML = 1,
        [TextAttribute("Wordpress")] Wordpress = 2,
        [TextAttribute("News Article")] NewsArticle = 3
    }

    /// <summary>
    /// member names are sent to Gravatar
    /// </summary>
    public enum EnumAvatarRating
    {
        [TextAttribute("G")] G = 0,
        [TextAttribute("PG")] PG = 1,
        [TextAttribute("R")] R = 2,
        [TextAttribute("X")] X = 3
    }

    public enum EnumDefaultAvatar
    {
        [TextAttribute("Mystery Person")] mp = 0,
        [TextAttribute("Identicon")] identicon = 1,
        [TextAttribute("MonsterID")] monsterid = 2,
        [TextAttribute("Wavatar")] wavatar = 3,
        [TextAttribute("Retro")] retro = 4,
        [TextAttribute("Blank")] blank = 5
    }

    public enum EnumAvatarType
    {
        [TextAttribute("Profile")] Profile = 0,
        [TextAttribute("Gravatar")] Gravatar = 1,
        [TextAttribute("Gravatar, then Profile")] GravatarProfile = 2
    }

    /// <summary>
    /// member names are the ControlType texts of the option XML
    /// </summary>
    public enum EnumControlType
    {
        TextBox, CheckBox, CheckBoxList, DatePicker, ColorPicker, ColorList, IconPicker, DropDownList,
        DropDownList_Group, FileUpload, Urls, Label, ListBox, RadioButtonList, RichTextBox
    }

    /// <summary>
    /// 模块参数名
    /// </summary>
    public enum ModuleSettings
    {
        xBlog_EffectName, xBlog_EffectThemeName
    }

    public enum EnumDataListFunction
    {
        Effect, EffectCategory, Category, Archive, ArchiveYears, Calendar, Tags, RankingList, Author, RelatedArticles
    }
}

namespace NorteNor.Modules.xBlog.Components
{
    public enum EnumCommentService
    {
        [TextAttribute("Default")] Default = 0,
        [TextAttribute("Disqus")] Disqus = 1,
        [TextAttribute("Facebook")] Facebook = 2
    }
}

namespace NorteNor.Modules.xBlog.UI.SkinControls
{
    public enum EnumControlDirection
    {
        Vertical
    }

    public enum EnumVerification
    {
        optional
    }
}
