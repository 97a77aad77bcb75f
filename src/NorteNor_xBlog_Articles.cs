using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// This object represents the properties and methods of a 文章 Object.
    /// </summary>
    [Serializable, System.ComponentModel.DataObject, System.ComponentModel.Description("文章"), BindTable("NorteNor_xBlog_Articles", Description = "文章", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_Articles : Entity<NorteNor_xBlog_Articles>, IDNNGo_xBlog_Articles
    {
        static NorteNor_xBlog_Articles() { NorteNor_xBlog_Articles entity = new NorteNor_xBlog_Articles(); } //预调入操作

        #region Attributes &Property

        private int _ID = 0;
        [System.ComponentModel.DataObjectField(true, true, false, 10), System.ComponentModel.DisplayName("文章编号"), System.ComponentModel.Description("文章编号"), BindColumn(1, "ID", "文章编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return this._ID; }
            set { if (OnPropertyChange("ID", value)) this._ID = value; }
        }

        private string _Title = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 256), System.ComponentModel.DisplayName("标题"), System.ComponentModel.Description("标题"), BindColumn(2, "Title", "标题", null, "nvarchar(256)", 0, 0, true)]
        public virtual string Title
        {
            get { return this._Title; }
            set { if (OnPropertyChange("Title", value)) this._Title = value; }
        }

        private string _Summary = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("简介"), System.ComponentModel.Description("简介"), BindColumn(3, "Summary", "简介", null, "ntext", 0, 0, true)]
        public virtual string Summary
        {
            get { return this._Summary; }
            set { if (OnPropertyChange("Summary", value)) this._Summary = value; }
        }

        private string _ContentText = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("内容"), System.ComponentModel.Description("内容"), BindColumn(4, "ContentText", "内容", null, "ntext", 0, 0, true)]
        public virtual string ContentText
        {
            get { return this._ContentText; }
            set { if (OnPropertyChange("ContentText", value)) this._ContentText = value; }
        }

        private int _AdditionalPicture = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("缩略图(媒体集)"), System.ComponentModel.Description("缩略图(媒体集)"), BindColumn(5, "AdditionalPicture", "缩略图(媒体集)", null, "int", 10, 0, false)]
        public virtual int AdditionalPicture
        {
            get { return this._AdditionalPicture; }
            set { if (OnPropertyChange("AdditionalPicture", value)) this._AdditionalPicture = value; }
        }

        private int _Status = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("状态"), System.ComponentModel.Description("状态"), BindColumn(6, "Status", "状态", null, "int", 10, 0, false)]
        public virtual int Status
        {
            get { return this._Status; }
            set { if (OnPropertyChange("Status", value)) this._Status = value; }
        }

        private int _AttributionStatus = 1;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("是否原创"), System.ComponentModel.Description("是否原创"), BindColumn(7, "AttributionStatus", "是否原创", null, "int", 10, 0, false)]
        public virtual int AttributionStatus
        {
            get { return this._AttributionStatus; }
            set { if (OnPropertyChange("AttributionStatus", value)) this._AttributionStatus = value; }
        }

        private int _TopStatus = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("是否置顶"), System.ComponentModel.Description("是否置顶"), BindColumn(8, "TopStatus", "是否置顶", null, "int", 10, 0, false)]
        public virtual int TopStatus
        {
            get { return this._TopStatus; }
            set { if (OnPropertyChange("TopStatus", value)) this._TopStatus = value; }
        }

        private string _Tags = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1000), System.ComponentModel.DisplayName("标签"), System.ComponentModel.Description("标签"), BindColumn(9, "Tags", "标签", null, "nvarchar(1000)", 0, 0, true)]
        public virtual string Tags
        {
            get { return this._Tags; }
            set { if (OnPropertyChange("Tags", value)) this._Tags = value; }
        }

        private int _CommentCount = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("评论数量"), System.ComponentModel.Description("评论数量"), BindColumn(10, "CommentCount", "评论数量", null, "int", 10, 0, false)]
        public virtual int CommentCount
        {
            get { return this._CommentCount; }
            set { if (OnPropertyChange("CommentCount", value)) this._CommentCount = value; }
        }

        private int _ViewCount = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("浏览数量"), System.ComponentModel.Description("浏览数量"), BindColumn(11, "ViewCount", "浏览数量", null, "int", 10, 0, false)]
        public virtual int ViewCount
        {
            get { return this._ViewCount; }
            set { if (OnPropertyChange("ViewCount", value)) this._ViewCount = value; }
        }

        private DateTime _PublishTime = xUserTime.UtcTime();
        /// <summary>
        /// PublishTime is held in UTC; the property reads and writes local time.
        /// </summary>
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("发布时间"), System.ComponentModel.Description("发布时间"), BindColumn(12, "PublishTime", "发布时间", null, "datetime", 3, 0, false)]
        public virtual DateTime PublishTime
        {
            get { return xUserTime.LocalTime(this._PublishTime); }
            set { if (OnPropertyChange("PublishTime", xUserTime.UtcTime(value))) this._PublishTime = xUserTime.UtcTime(value); }
        }

        private DateTime _EndTime = xUserTime.UtcTime().AddYears(10);
        /// <summary>
        /// EndTime is held in UTC; the property reads and writes local time.
        /// </summary>
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("结束时间"), System.ComponentModel.Description("结束时间"), BindColumn(13, "EndTime", "结束时间", null, "datetime", 3, 0, false)]
        public virtual DateTime EndTime
        {
            get { return xUserTime.LocalTime(this._EndTime); }
            set { if (OnPropertyChange("EndTime", xUserTime.UtcTime(value))) this._EndTime = xUserTime.UtcTime(value); }
        }

        private DateTime _CreateTime = xUserTime.UtcTime();
        /// <summary>
        /// CreateTime is held in UTC; the property reads and writes local time.
        /// </summary>
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("创建时间"), System.ComponentModel.Description("创建时间"), BindColumn(14, "CreateTime", "创建时间", null, "datetime", 3, 0, false)]
        public virtual DateTime CreateTime
        {
            get { return xUserTime.LocalTime(this._CreateTime); }
            set { if (OnPropertyChange("CreateTime", xUserTime.UtcTime(value))) this._CreateTime = xUserTime.UtcTime(value); }
        }

        private int _CreateUser = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("作者"), System.ComponentModel.Description("作者"), BindColumn(15, "CreateUser", "作者", null, "int", 10, 0, false)]
        public virtual int CreateUser
        {
            get { return this._CreateUser; }
            set { if (OnPropertyChange("CreateUser", value)) this._CreateUser = value; }
        }

        private DateTime _LastTime = xUserTime.UtcTime();
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("最后更新时间"), System.ComponentModel.Description("最后更新时间"), BindColumn(16, "LastTime", "最后更新时间", null, "datetime", 3, 0, false)]
        public virtual DateTime LastTime
        {
            get { return this._LastTime; }
            set { if (OnPropertyChange("LastTime", value)) this._LastTime = value; }
        }

        private int _LastUser = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("最后更新用户"), System.ComponentModel.Description("最后更新用户"), BindColumn(17, "LastUser", "最后更新用户", null, "int", 10, 0, false)]
        public virtual int LastUser
        {
            get { return this._LastUser; }
            set { if (OnPropertyChange("LastUser", value)) this._LastUser = value; }
        }

        private string _LastIP = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 50), System.ComponentModel.DisplayName("最后更新IP"), System.ComponentModel.Description("最后更新IP"), BindColumn(18, "LastIP", "最后更新IP", null, "nvarchar(50)", 0, 0, true)]
        public virtual string LastIP
        {
            get { return this._LastIP; }
            set { if (OnPropertyChange("LastIP", value)) this._LastIP = value; }
        }

        private int _ModuleId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("模块编号"), System.ComponentModel.Description("模块编号"), BindColumn(19, "ModuleId", "模块编号", null, "int", 10, 0, false)]
        public virtual int ModuleId
        {
            get { return this._ModuleId; }
            set { if (OnPropertyChange("ModuleId", value)) this._ModuleId = value; }
        }

        private int _PortalId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("站点编号"), System.ComponentModel.Description("站点编号"), BindColumn(20, "PortalId", "站点编号", null, "int", 10, 0, false)]
        public virtual int PortalId
        {
            get { return this._PortalId; }
            set { if (OnPropertyChange("PortalId", value)) this._PortalId = value; }
        }

        private int _Feature = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("推荐"), System.ComponentModel.Description("推荐"), BindColumn(21, "Feature", "推荐", null, "int", 10, 0, false)]
        public virtual int Feature
        {
            get { return this._Feature; }
            set { if (OnPropertyChange("Feature", value)) this._Feature = value; }
        }

        private string _SearchTitle = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 256), System.ComponentModel.DisplayName("SEO标题"), System.ComponentModel.Description("SEO标题"), BindColumn(22, "SearchTitle", "SEO标题", null, "nvarchar(256)", 0, 0, true)]
        public virtual string SearchTitle
        {
            get { return this._SearchTitle; }
            set { if (OnPropertyChange("SearchTitle", value)) this._SearchTitle = value; }
        }

        private string _SearchKeywords = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 512), System.ComponentModel.DisplayName("SEO关键字"), System.ComponentModel.Description("SEO关键字"), BindColumn(23, "SearchKeywords", "SEO关键字", null, "nvarchar(512)", 0, 0, true)]
        public virtual string SearchKeywords
        {
            get { return this._SearchKeywords; }
            set { if (OnPropertyChange("SearchKeywords", value)) this._SearchKeywords = value; }
        }

        private string _SearchDescription = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1024), System.ComponentModel.DisplayName("SEO描述"), System.ComponentModel.Description("SEO描述"), BindColumn(24, "SearchDescription", "SEO描述", null, "nvarchar(1024)", 0, 0, true)]
        public virtual string SearchDescription
        {
            get { return this._SearchDescription; }
            set { if (OnPropertyChange("SearchDescription", value)) this._SearchDescription = value; }
        }

        private string _Options = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("选项集合"), System.ComponentModel.Description("选项集合"), BindColumn(25, "Options", "选项集合", null, "ntext", 0, 0, true)]
        public virtual string Options
        {
            get { return this._Options; }
            set { if (OnPropertyChange("Options", value)) this._Options = value; }
        }

        private int _Extension1 = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("扩展字段1"), System.ComponentModel.Description("扩展字段1"), BindColumn(26, "Extension1", "扩展字段1", null, "int", 10, 0, false)]
        public virtual int Extension1
        {
            get { return this._Extension1; }
            set { if (OnPropertyChange("Extension1", value)) this._Extension1 = value; }
        }

        private int _Extension2 = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("扩展字段2"), System.ComponentModel.Description("扩展字段2"), BindColumn(27, "Extension2", "扩展字段2", null, "int", 10, 0, false)]
        public virtual int Extension2
        {
            get { return this._Extension2; }
            set { if (OnPropertyChange("Extension2", value)) this._Extension2 = value; }
        }

        private string _Extension3 = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("扩展字段3"), System.ComponentModel.Description("扩展字段3"), BindColumn(28, "Extension3", "扩展字段3", null, "ntext", 0, 0, true)]
        public virtual string Extension3
        {
            get { return this._Extension3; }
            set { if (OnPropertyChange("Extension3", value)) this._Extension3 = value; }
        }

        private string _Extension4 = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("扩展字段4"), System.ComponentModel.Description("扩展字段4"), BindColumn(29, "Extension4", "扩展字段4", null, "ntext", 0, 0, true)]
        public virtual string Extension4
        {
            get { return this._Extension4; }
            set { if (OnPropertyChange("Extension4", value)) this._Extension4 = value; }
        }

        private int _SendSubscribe = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("是否已发送订阅邮件"), System.ComponentModel.Description("是否已发送订阅邮件"), BindColumn(30, "SendSubscribe", "是否已发送订阅邮件", null, "int", 10, 0, false)]
        public virtual int SendSubscribe
        {
            get { return this._SendSubscribe; }
            set { if (OnPropertyChange("SendSubscribe", value)) this._SendSubscribe = value; }
        }

        private string _Source = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1024), System.ComponentModel.DisplayName("来源"), System.ComponentModel.Description("来源"), BindColumn(31, "Source", "来源", null, "nvarchar(1024)", 0, 0, true)]
        public virtual string Source
        {
            get { return this._Source; }
            set { if (OnPropertyChange("Source", value)) this._Source = value; }
        }

        private string _FriendlyUrl = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 512), System.ComponentModel.DisplayName("伪静态URL"), System.ComponentModel.Description("伪静态URL"), BindColumn(32, "FriendlyUrl", "伪静态URL", null, "nvarchar(512)", 0, 0, true)]
        public virtual string FriendlyUrl
        {
            get { return this._FriendlyUrl; }
            set { if (OnPropertyChange("FriendlyUrl", value)) this._FriendlyUrl = value; }
        }

        private string _PageHeaderTags = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("页面头部标签"), System.ComponentModel.Description("页面头部标签"), BindColumn(33, "PageHeaderTags", "页面头部标签", null, "ntext", 0, 0, true)]
        public virtual string PageHeaderTags
        {
            get { return this._PageHeaderTags; }
            set { if (OnPropertyChange("PageHeaderTags", value)) this._PageHeaderTags = value; }
        }

        private int _Per_AllUsers = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("所有用户可见(0)"), System.ComponentModel.Description("所有用户可见(0)"), BindColumn(34, "Per_AllUsers", "所有用户可见(0)", null, "int", 10, 0, false)]
        public virtual int Per_AllUsers
        {
            get { return this._Per_AllUsers; }
            set { if (OnPropertyChange("Per_AllUsers", value)) this._Per_AllUsers = value; }
        }

        private string _Per_Roles = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("可见角色(,角色,)"), System.ComponentModel.Description("可见角色(,角色,)"), BindColumn(35, "Per_Roles", "可见角色(,角色,)", null, "ntext", 0, 0, true)]
        public virtual string Per_Roles
        {
            get { return this._Per_Roles; }
            set { if (OnPropertyChange("Per_Roles", value)) this._Per_Roles = value; }
        }

        /// <summary>
        /// 索引 (raw fields, without OnPropertyChange)
        /// </summary>
        public override object this[string name]
        {
            get
            {
                switch (name)
                {
                    case "ID": return this._ID;
                    case "Title": return this._Title;
                    case "Summary": return this._Summary;
                    case "ContentText": return this._ContentText;
                    case "AdditionalPicture": return this._AdditionalPicture;
                    case "Status": return this._Status;
                    case "AttributionStatus": return this._AttributionStatus;
                    case "TopStatus": return this._TopStatus;
                    case "Tags": return this._Tags;
                    case "CommentCount": return this._CommentCount;
                    case "ViewCount": return this._ViewCount;
                    case "PublishTime": return this._PublishTime;
                    case "EndTime": return this._EndTime;
                    case "CreateTime": return this._CreateTime;
                    case "CreateUser": return this._CreateUser;
                    case "LastTime": return this._LastTime;
                    case "LastUser": return this._LastUser;
                    case "LastIP": return this._LastIP;
                    case "ModuleId": return this._ModuleId;
                    case "PortalId": return this._PortalId;
                    case "Feature": return this._Feature;
                    case "SearchTitle": return this._SearchTitle;
                    case "SearchKeywords": return this._SearchKeywords;
                    case "SearchDescription": return this._SearchDescription;
                    case "Options": return this._Options;
                    case "Extension1": return this._Extension1;
                    case "Extension2": return this._Extension2;
                    case "Extension3": return this._Extension3;
                    case "Extension4": return this._Extension4;
                    case "SendSubscribe": return this._SendSubscribe;
                    case "Source": return this._Source;
                    case "FriendlyUrl": return this._FriendlyUrl;
                    case "PageHeaderTags": return this._PageHeaderTags;
                    case "Per_AllUsers": return this._Per_AllUsers;
                    case "Per_Roles": return this._Per_Roles;
                    default: return base[name];
                }
            }
            set
            {
                switch (name)
                {
                    case "ID": this._ID = Convert.ToInt32(value); break;
                    case "Title": this._Title = Convert.ToString(value); break;
                    case "Summary": this._Summary = Convert.ToString(value); break;
                    case "ContentText": this._ContentText = Convert.ToString(value); break;
                    case "AdditionalPicture": this._AdditionalPicture = Convert.ToInt32(value); break;
                    case "Status": this._Status = Convert.ToInt32(value); break;
                    case "AttributionStatus": this._AttributionStatus = Convert.ToInt32(value); break;
                    case "TopStatus": this._TopStatus = Convert.ToInt32(value); break;
                    case "Tags": this._Tags = Convert.ToString(value); break;
                    case "CommentCount": this._CommentCount = Convert.ToInt32(value); break;
                    case "ViewCount": this._ViewCount = Convert.ToInt32(value); break;
                    case "PublishTime": this._PublishTime = Convert.ToDateTime(value); break;
                    case "EndTime": this._EndTime = Convert.ToDateTime(value); break;
                    case "CreateTime": this._CreateTime = Convert.ToDateTime(value); break;
                    case "CreateUser": this._CreateUser = Convert.ToInt32(value); break;
                    case "LastTime": this._LastTime = Convert.ToDateTime(value); break;
                    case "LastUser": this._LastUser = Convert.ToInt32(value); break;
                    case "LastIP": this._LastIP = Convert.ToString(value); break;
                    case "ModuleId": this._ModuleId = Convert.ToInt32(value); break;
                    case "PortalId": this._PortalId = Convert.ToInt32(value); break;
                    case "Feature": this._Feature = Convert.ToInt32(value); break;
                    case "SearchTitle": this._SearchTitle = Convert.ToString(value); break;
                    case "SearchKeywords": this._SearchKeywords = Convert.ToString(value); break;
                    case "SearchDescription": this._SearchDescription = Convert.ToString(value); break;
                    case "Options": this._Options = Convert.ToString(value); break;
                    case "Extension1": this._Extension1 = Convert.ToInt32(value); break;
                    case "Extension2": this._Extension2 = Convert.ToInt32(value); break;
                    case "Extension3": this._Extension3 = Convert.ToString(value); break;
                    case "Extension4": this._Extension4 = Convert.ToString(value); break;
                    case "SendSubscribe": this._SendSubscribe = Convert.ToInt32(value); break;
                    case "Source": this._Source = Convert.ToString(value); break;
                    case "FriendlyUrl": this._FriendlyUrl = Convert.ToString(value); break;
                    case "PageHeaderTags": this._PageHeaderTags = Convert.ToString(value); break;
                    case "Per_AllUsers": this._Per_AllUsers = Convert.ToInt32(value); break;
                    case "Per_Roles": this._Per_Roles = Convert.ToString(value); break;
                    default: base[name] = value; break;
                }
            }
        }

        /// <summary>
        /// 字段名
        /// </summary>
        public class _
        {
            public const string ID = "ID";
            public const string Title = "Title";
            public const string Summary = "Summary";
            public const string ContentText = "ContentText";
            public const string AdditionalPicture = "AdditionalPicture";
            public const string Status = "Status";
            public const string AttributionStatus = "AttributionStatus";
            public const string TopStatus = "TopStatus";
            public const string Tags = "Tags";
            public const string CommentCount = "CommentCount";
            public const string ViewCount = "ViewCount";
            public const string PublishTime = "PublishTime";
            public const string EndTime = "EndTime";
            public const string CreateTime = "CreateTime";
            public const string CreateUser = "CreateUser";
            public const string LastTime = "LastTime";
            public const string LastUser = "LastUser";
            public const string LastIP = "LastIP";
            public const string ModuleId = "ModuleId";
            public const string PortalId = "PortalId";
            public const string Feature = "Feature";
            public const string SearchTitle = "SearchTitle";
            public const string SearchKeywords = "SearchKeywords";
            public const string SearchDescription = "SearchDescription";
            public const string Options = "Options";
            public const string Extension1 = "Extension1";
            public const string Extension2 = "Extension2";
            public const string Extension3 = "Extension3";
            public const string Extension4 = "Extension4";
            public const string SendSubscribe = "SendSubscribe";
            public const string Source = "Source";
            public const string FriendlyUrl = "FriendlyUrl";
            public const string PageHeaderTags = "PageHeaderTags";
            public const string Per_AllUsers = "Per_AllUsers";
            public const string Per_Roles = "Per_Roles";
        }

        /// <summary>
        /// 字段名 (the article list's name for the same holder)
        /// </summary>
        public class Columns : _ { }

        /// <summary>
        /// Set before ShareProviders.Execute; not stored.
        /// </summary>
        public bool JournalPost { get; set; }
        public int SocialGroupId { get; set; }
        public int SecuritySet { get; set; }

        #endregion

        #region Static Methods

        /// <summary>
        /// 媒体删除后清除引用它的缩略图
        /// </summary>
        public static int DeleteByMultimedia(int MultimediaID)
        {
            int rsInt = 0;
            foreach (NorteNor_xBlog_Articles item in FindAll(_.AdditionalPicture, MultimediaID))
            {
                item.AdditionalPicture = 0;
                rsInt += item.Update();
            }
            return rsInt;
        }

        /// <summary>
        /// 已发布文章的条件: module, status 1, not ended, and published when the publish time is enforced.
        /// </summary>
        private static QueryParam Published(QueryParam qp, int ModuleId, bool EnablePublishTime)
        {
            qp.Where.Add(new SearchParam(_.ModuleId, ModuleId, SearchType.Equal));
            qp.Where.Add(new SearchParam(_.Status, 1, SearchType.Equal));
            qp.Where.Add(new SearchParam(_.EndTime, xUserTime.UtcTime(), SearchType.GtEqual));
            if (EnablePublishTime) qp.Where.Add(new SearchParam(_.PublishTime, xUserTime.UtcTime(), SearchType.LtEqual));
            return qp;
        }

        /// <summary>
        /// 相关文章的公共条件: other published articles, within DateRange days of the item when set.
        /// </summary>
        private static QueryParam Related(QueryParam qp, NorteNor_xBlog_Articles Item, int ModuleId, int Count, int DateRange, bool EnablePublishTime)
        {
            Published(qp, ModuleId, EnablePublishTime);
            qp.Where.Add(new SearchParam(_.ID, Item.ID, SearchType.Ne));
            if (DateRange > 0)
            {
                qp.Where.Add(new SearchParam(_.PublishTime, Item._PublishTime.AddDays(-DateRange), SearchType.GtEqual));
                qp.Where.Add(new SearchParam(_.PublishTime, Item._PublishTime.AddDays(DateRange), SearchType.LtEqual));
            }
            qp.PageSize = Count;
            return qp;
        }

        /// <summary>
        /// 相关文章: sharing a tag or a category with the item, newest first.
        /// </summary>
        public static List<NorteNor_xBlog_Articles> FindAllByLike(QueryParam qp, NorteNor_xBlog_Articles Item, int ModuleId, int Count, int DateRange, bool EnablePublishTime)
        {
            Related(qp, Item, ModuleId, Count, DateRange, EnablePublishTime);
            qp.Orderfld = _.PublishTime;
            qp.OrderType = 1;
            if (!string.IsNullOrEmpty(qp.WhereSql.ToString())) qp.WhereSql.Append(" AND ");
            qp.WhereSql.Append(" ( ");
            qp.WhereSql.Append(new SearchParam(_.ID, CategoryArticleIDs(Item.ID), SearchType.In).ToSql());
            foreach (string tag in (Item.Tags ?? string.Empty).Split(','))
            {
                if (tag.Trim().Length == 0) continue;
                qp.WhereSql.Append(" OR ").Append(new SearchParam(_.Tags, string.Format(",{0}", tag.Trim()), SearchType.Like).ToSql());
                qp.WhereSql.Append(" OR ").Append(new SearchParam(_.Tags, string.Format("{0},", tag.Trim()), SearchType.Like).ToSql());
                qp.WhereSql.Append(" OR ").Append(new SearchParam(_.Tags, tag.Trim(), SearchType.Equal).ToSql());
            }
            qp.WhereSql.Append(" ) ");
            int total;
            return FindAll(qp, out total);
        }

        /// <summary>
        /// 随机相关文章: from the item's categories, in random order.
        /// </summary>
        public static List<NorteNor_xBlog_Articles> FindAllByRandom(QueryParam qp, NorteNor_xBlog_Articles Item, int ModuleId, int Count, int DateRange, bool EnablePublishTime)
        {
            Related(qp, Item, ModuleId, Count, DateRange, EnablePublishTime);
            qp.Orderfld = "newid()";
            qp.Where.Add(new SearchParam(_.ID, CategoryArticleIDs(Item.ID), SearchType.In));
            int total;
            return FindAll(qp, out total);
        }

        /// <summary>
        /// Sub-query of the articles that share a category with the given article.
        /// </summary>
        private static string CategoryArticleIDs(int ArticleID)
        {
            return string.Format("select ArticleID from {0} where CategoryID in (select CategoryID from {0} where ArticleID = {1})", NorteNor_xBlog_Category_Relationships.Meta.TableName, ArticleID);
        }

        /// <summary>
        /// 查找作者最后的文章
        /// </summary>
        public static NorteNor_xBlog_Articles FindAuthorByNewArticle(int AuthorID, int ModuleId)
        {
            QueryParam qp = new QueryParam { Orderfld = _.PublishTime, OrderType = 1, PageSize = 1 };
            qp.Where.Add(new SearchParam(_.ModuleId, ModuleId, SearchType.Equal));
            qp.Where.Add(new SearchParam(_.CreateUser, AuthorID, SearchType.Equal));
            qp.Where.Add(new SearchParam(_.Status, 1, SearchType.Equal));
            int total;
            return FindItem(qp, out total);
        }

        /// <summary>
        /// Local publish times of the module's published articles, newest first.
        /// </summary>
        private static List<DateTime> FindPublishTimes(int ModuleId)
        {
            string sql = string.Format("SELECT PublishTime FROM {0} WHERE ModuleId = @p0 AND [Status] = 1 ORDER BY PublishTime DESC", Meta.TableName);
            DataSet ds = Meta.Dal.Query(sql, new List<object> { ModuleId }, Meta.TableName);
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => xUserTime.LocalTime(Convert.ToDateTime(r[0]))).ToList();
        }

        /// <summary>
        /// 有文章的日期 (yyyy-MM-dd)
        /// </summary>
        public static List<string> FindCalendars(int ModuleId)
        {
            return FindPublishTimes(ModuleId).Select(t => t.ToString("yyyy-MM-dd")).Distinct().ToList();
        }

        /// <summary>
        /// 按年月归档, QuoteCount = 文章数
        /// </summary>
        public static List<NorteNor_xBlog_Archive> FindCalendarsByYearMonth(int ModuleId)
        {
            return FindPublishTimes(ModuleId).GroupBy(t => new { t.Year, t.Month })
                .Select(g => new NorteNor_xBlog_Archive { Year = g.Key.Year, Month = g.Key.Month, QuoteCount = g.Count() }).ToList();
        }

        /// <summary>
        /// 有文章的年份
        /// </summary>
        public static List<string> FindCalendarsByYears(int ModuleId)
        {
            return FindPublishTimes(ModuleId).Select(t => t.Year.ToString()).Distinct().ToList();
        }

        /// <summary>
        /// 按状态统计文章数量 (Status &lt; 0: all; OnlyOwn: the user's own articles)
        /// </summary>
        public static int FindCountByStatus(int ModuleId, int Status, bool OnlyOwn, int UserId)
        {
            QueryParam q = new QueryParam();
            q.Where.Add(new SearchParam(_.ModuleId, ModuleId, SearchType.Equal));
            if (Status >= 0) q.Where.Add(new SearchParam(_.Status, Status, SearchType.Equal));
            if (OnlyOwn) q.Where.Add(new SearchParam(_.CreateUser, UserId, SearchType.Equal));
            return FindCount(q);
        }

        /// <summary>
        /// 上一篇/下一篇: next is the nearest lower ID, previous the nearest higher one.
        /// </summary>
        public static NorteNor_xBlog_Articles PreviousAndNext(NorteNor_xBlog_Articles Item, QueryParam qp, bool HasNext)
        {
            qp.OrderType = HasNext ? 1 : 0;
            qp.Where.Add(new SearchParam(_.ID, Item.ID, HasNext ? SearchType.Lt : SearchType.Gt));
            int total;
            return FindItem(qp, out total) ?? new NorteNor_xBlog_Articles();
        }

        /// <summary>
        /// 文章排行
        /// </summary>
        public static List<NorteNor_xBlog_Articles> ViewArticleRankingList(string Orderfld, int OrderType, int PageSize, int Feature, int ModuleId, bool EnablePublishTime, basePortalModule Bpm)
        {
            QueryParam qp = Published(new QueryParam { Orderfld = Orderfld, OrderType = OrderType, PageSize = PageSize }, ModuleId, EnablePublishTime);
            if (Feature == 1) qp.Where.Add(new SearchParam(_.Feature, 1, SearchType.Equal));
            int total;
            return FindAll(Bpm.CreateQueryByRoles(qp), out total);
        }

        /// <summary>
        /// 分类(含子分类)下的文章排行
        /// </summary>
        public static List<NorteNor_xBlog_Articles> ViewArticleByCategory(NorteNor_xBlog_Categorys Category, string Orderfld, int OrderType, int PageSize, int Feature, int ModuleId, bool EnablePublishTime, basePortalModule Bpm)
        {
            QueryParam qp = Published(new QueryParam { Orderfld = Orderfld, OrderType = OrderType, PageSize = PageSize }, ModuleId, EnablePublishTime);
            if (Feature == 1) qp.Where.Add(new SearchParam(_.Feature, 1, SearchType.Equal));
            qp.Where.Add(new SearchParam(_.ID, NorteNor_xBlog_Category_Relationships.BuilderArticleIDs(Category.ID), SearchType.In));
            int total;
            return FindAll(Bpm.CreateQueryByRoles(qp), out total);
        }

        /// <summary>
        /// 即将发布的文章, soonest first
        /// </summary>
        public static List<NorteNor_xBlog_Articles> ViewArticleListByUpcoming(int ModuleId, basePortalModule Bpm)
        {
            QueryParam qp = Published(new QueryParam { Orderfld = _.PublishTime, OrderType = 0 }, ModuleId, false);
            qp.Where.Add(new SearchParam(_.PublishTime, xUserTime.UtcTime(), SearchType.Gt));
            int total;
            return FindAll(Bpm.CreateQueryByRoles(qp), out total);
        }
        #endregion
    }
}
