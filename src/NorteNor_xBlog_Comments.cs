/*
 * Maps one row of the blog comment table onto an entity built on Entity<T>, and adds static
 * queries that find, count and delete comments. Each column is a private field behind a property
 * whose setter stores the value only when OnPropertyChange accepts it. The string indexer reads
 * and writes the same fields directly, and the nested _ class supplies the column names the
 * queries filter on. FindEffectiveCount and UpdateEffectiveCount both treat a comment as effective
 * when Status equals 1, and UpdateEffectiveCount writes that count into the parent article's
 * CommentCount. CreateTime is held in UTC in its field and shown in local time through its
 * property.
 */
using System;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// This object represents the properties and methods of a 评论 Object.
    /// </summary>
    [Serializable, System.ComponentModel.DataObject, System.ComponentModel.Description("评论"), BindTable("NorteNor_xBlog_Comments", Description = "评论", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_Comments : Entity<NorteNor_xBlog_Comments>
    {
        /// <summary>
        /// The created instance is never used; only the act of constructing one when the type is
        /// first touched matters, so the base type's setup and these field initializers run before
        /// any static query.
        /// </summary>
        static NorteNor_xBlog_Comments() { NorteNor_xBlog_Comments entity = new NorteNor_xBlog_Comments(); } //预调入操作


        #region Attributes &Property

        /// <summary>
        /// The DataObjectField flags mark ID as the primary key and an identity column, and
        /// FindByID, FindUserNameByParentID and the ParentID links all look comments up by this
        /// value.
        /// </summary>
        private int _ID = 0;
        [System.ComponentModel.DataObjectField(true, true, false, 10), System.ComponentModel.DisplayName("评论编号"), System.ComponentModel.Description("评论编号"), BindColumn(1, "ID", "评论编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return this._ID; }
            set
            {
                // The field changes only when OnPropertyChange returns true; every property setter
                // below follows the same gate, while the indexer setter skips it.
                if (OnPropertyChange("ID", value))
                {
                    this._ID = value;
                }
            }
        }
        
        private int _ArticleID = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("评论文章编号"), System.ComponentModel.Description("评论文章编号"), BindColumn(2, "ArticleID", "评论文章编号", null, "int", 10, 0, false)]
        public virtual int ArticleID
        {
            get { return this._ArticleID; }
            set
            {
                if (OnPropertyChange("ArticleID", value))
                {
                    this._ArticleID = value;
                }
            }
        }

        /// <summary>
        /// Holds the ID of another comment; FindUserNameByParentID resolves it back to that
        /// comment's UserName.
        /// </summary>
        private int _ParentID = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("父级编号"), System.ComponentModel.Description("父级编号"), BindColumn(3, "ParentID", "父级编号", null, "int", 10, 0, false)]
        public virtual int ParentID
        {
            get { return this._ParentID; }
            set
            {
                if (OnPropertyChange("ParentID", value))
                {
                    this._ParentID = value;
                }
            }
        }

        private int _LevelID = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("级别编号(同顶级编号一样)"), System.ComponentModel.Description("级别编号(同顶级编号一样)"), BindColumn(4, "LevelID", "级别编号(同顶级编号一样)", null, "int", 10, 0, false)]
        public virtual int LevelID
        {
            get { return this._LevelID; }
            set
            {
                if (OnPropertyChange("LevelID", value))
                {
                    this._LevelID = value;
                }
            }
        }

        private string _Title = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 128), System.ComponentModel.DisplayName("评论标题"), System.ComponentModel.Description("评论标题"), BindColumn(5, "Title", "评论标题", null, "nvarchar(128)", 0, 0, true)]
        public virtual string Title
        {
            get { return this._Title; }
            set
            {
                if (OnPropertyChange("Title", value))
                {
                    this._Title = value;
                }
            }
        }

        private string _ContentText = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 1073741823), System.ComponentModel.DisplayName("评论内容"), System.ComponentModel.Description("评论内容"), BindColumn(6, "ContentText", "评论内容", null, "ntext", 0, 0, true)]
        public virtual string ContentText
        {
            get { return this._ContentText; }
            set
            {
                if (OnPropertyChange("ContentText", value))
                {
                    this._ContentText = value;
                }
            }
        }

        /// <summary>
        /// Starts at 1, the only Status value FindEffectiveCount and UpdateEffectiveCount count, so
        /// a new comment counts as effective unless Status is changed before saving.
        /// </summary>
        private int _Status = 1;
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("评论状态(未审核、正常、锁定/垃圾、删除/回收站)"), System.ComponentModel.Description("评论状态(未审核、正常、锁定/垃圾、删除/回收站)"), BindColumn(7, "Status", "评论状态(未审核、正常、锁定/垃圾、删除/回收站)", null, "tinyint", 3, 0, false)]
        public virtual int Status
        {
            get { return this._Status; }
            set
            {
                if (OnPropertyChange("Status", value))
                {
                    this._Status = value;
                }
            }
        }

        private string _Email = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 64), System.ComponentModel.DisplayName("评论者的邮箱"), System.ComponentModel.Description("评论者的邮箱"), BindColumn(8, "Email", "评论者的邮箱", null, "nvarchar(64)", 0, 0, true)]
        public virtual string Email
        {
            get { return this._Email; }
            set
            {
                if (OnPropertyChange("Email", value))
                {
                    this._Email = value;
                }
            }
        }

        private string _UserName = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 32), System.ComponentModel.DisplayName("评论者的名字"), System.ComponentModel.Description("评论者的名字"), BindColumn(9, "UserName", "评论者的名字", null, "nvarchar(32)", 0, 0, true)]
        public virtual string UserName
        {
            get { return this._UserName; }
            set
            {
                if (OnPropertyChange("UserName", value))
                {
                    this._UserName = value;
                }
            }
        }

        /// <summary>
        /// Initialised with the current UTC time; the field always holds the UTC form, and the
        /// property converts on the way in and out.
        /// </summary>
        private DateTime _CreateTime = xUserTime.UtcTime();
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("评论时间"), System.ComponentModel.Description("评论时间"), BindColumn(10, "CreateTime", "评论时间", null, "datetime", 3, 0, false)]
        public virtual DateTime CreateTime
        {
            // Reading converts the stored UTC value to local time, so callers never see the raw
            // field through this property.
            get { return xUserTime.LocalTime(this._CreateTime); }
            set
            {
                // The value is converted to UTC before OnPropertyChange sees it, so the change
                // check compares UTC with UTC; the same conversion is repeated for the assignment.
                if (OnPropertyChange("CreateTime", xUserTime.UtcTime(value)))
                {
                    this._CreateTime = xUserTime.UtcTime(value);
                }
            }
        }

        private int _UserID = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("评论用户编号"), System.ComponentModel.Description("评论用户编号"), BindColumn(11, "UserID", "评论用户编号", null, "int", 10, 0, false)]
        public virtual int UserID
        {
            get { return this._UserID; }
            set
            {
                if (OnPropertyChange("UserID", value))
                {
                    this._UserID = value;
                }
            }
        }

        private string _UserIP = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 50), System.ComponentModel.DisplayName("评论IP"), System.ComponentModel.Description("评论IP"), BindColumn(12, "UserIP", "评论IP", null, "varchar(50)", 0, 0, false)]
        public virtual string UserIP
        {
            get { return this._UserIP; }
            set
            {
                if (OnPropertyChange("UserIP", value))
                {
                    this._UserIP = value;
                }
            }
        }

        private int _ModuleId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("模块编号"), System.ComponentModel.Description("模块编号"), BindColumn(13, "ModuleId", "模块编号", null, "int", 10, 0, false)]
        public virtual int ModuleId
        {
            get { return this._ModuleId; }
            set
            {
                if (OnPropertyChange("ModuleId", value))
                {
                    this._ModuleId = value;
                }
            }
        }

        private int _PortalId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("站点编号"), System.ComponentModel.Description("站点编号"), BindColumn(14, "PortalId", "站点编号", null, "int", 10, 0, false)]
        public virtual int PortalId
        {
            get { return this._PortalId; }
            set
            {
                if (OnPropertyChange("PortalId", value))
                {
                    this._PortalId = value;
                }
            }
        }

        private string _WebSite = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 64), System.ComponentModel.DisplayName("评论者的网站"), System.ComponentModel.Description("评论者的网站"), BindColumn(15, "WebSite", "评论者的网站", null, "nvarchar(128)", 0, 0, true)]
        public virtual string WebSite
        {
            get { return this._WebSite; }
            set
            {
                if (OnPropertyChange("WebSite", value))
                {
                    this._WebSite = value;
                }
            }
        }

        /// <summary>
        /// 索引
        /// </summary>
        public override object this[string name]
        {
            get
            {
                // Keys match case-sensitively against the column names in the nested _ class; any
                // other name falls through to the base indexer.
                switch (name)
                {
                    case "ID":
                        return this._ID;
                    case "ArticleID":
                        return this._ArticleID;
                    case "ParentID":
                        return this._ParentID;
                    case "LevelID":
                        return this._LevelID;
                    case "Title":
                        return this._Title;
                    case "ContentText":
                        return this._ContentText;
                    case "Status":
                        return this._Status;
                    case "Email":
                        return this._Email;
                    case "UserName":
                        return this._UserName;
                    // Returns the raw UTC field, not the local time the CreateTime property
                    // returns.
                    case "CreateTime":
                        return this._CreateTime;
                    case "UserID":
                        return this._UserID;
                    case "UserIP":
                        return this._UserIP;
                    case "ModuleId":
                        return this._ModuleId;
                    case "PortalId":
                        return this._PortalId;
                    case "WebSite":
                        return this._WebSite;
                    default:
                        return base[name];
                }
            }
            set
            {
                // Writes bypass OnPropertyChange. Convert.ToInt32 turns null into 0 and throws
                // FormatException on text that is not a number, and Convert.ToString turns null
                // into an empty string.
                switch (name)
                {
                    case "ID":
                        this._ID = Convert.ToInt32(value);
                        break;
                    case "ArticleID":
                        this._ArticleID = Convert.ToInt32(value);
                        break;
                    case "ParentID":
                        this._ParentID = Convert.ToInt32(value);
                        break;
                    case "LevelID":
                        this._LevelID = Convert.ToInt32(value);
                        break;
                    case "Title":
                        this._Title = Convert.ToString(value);
                        break;
                    case "ContentText":
                        this._ContentText = Convert.ToString(value);
                        break;
                    case "Status":
                        this._Status = Convert.ToInt32(value);
                        break;
                    case "Email":
                        this._Email = Convert.ToString(value);
                        break;
                    case "UserName":
                        this._UserName = Convert.ToString(value);
                        break;
                    case "CreateTime":
                        // Stores the converted value as given, without the UTC conversion the
                        // CreateTime property applies, and null becomes DateTime.MinValue.
                        this._CreateTime = Convert.ToDateTime(value);
                        break;
                    case "UserID":
                        this._UserID = Convert.ToInt32(value);
                        break;
                    case "UserIP":
                        this._UserIP = Convert.ToString(value);
                        break;
                    case "ModuleId":
                        this._ModuleId = Convert.ToInt32(value);
                        break;
                    case "PortalId":
                        this._PortalId = Convert.ToInt32(value);
                        break;
                    case "WebSite":
                        this._WebSite = Convert.ToString(value);
                        break;
                    default:
                        base[name] = value;
                        break;
                }
            }
        }

        /// <summary>
        /// 字段名
        /// </summary>
        public class _
        {
            /// <summary>
            /// Each constant equals its property name, the indexer key and the BindColumn name, so
            /// queries built from them address the same column.
            /// </summary>
            public const string ID = "ID";
            public const string ArticleID = "ArticleID";
            public const string ParentID = "ParentID";
            public const string LevelID = "LevelID";
            public const string Title = "Title";
            public const string ContentText = "ContentText";
            public const string Status = "Status";
            public const string Email = "Email";
            public const string UserName = "UserName";
            public const string CreateTime = "CreateTime";
            public const string UserID = "UserID";
            public const string UserIP = "UserIP";
            public const string ModuleId = "ModuleId";
            public const string PortalId = "PortalId";
            public const string WebSite = "WebSite";
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// 按照主键查找一个对象
        /// </summary>
        /// <param name="id">评论编号</param>
        /// <returns>实体对象</returns>
        [System.ComponentModel.DataObjectMethod(System.ComponentModel.DataObjectMethodType.Select, false)]
        public static NorteNor_xBlog_Comments FindByID(int id)
        {
            // Matches on the primary key column, so at most one comment can qualify.
            return Find(_.ID, id);
        }

        /// <summary>
        /// 按照文章标识查找一个列表
        /// </summary>
        /// <param name="ArticleID">评论文章编号</param>
        /// <returns>实体对象</returns>
        public static List<NorteNor_xBlog_Comments> FindAllByArticleID(int ArticleID)
        {
            // Returns every comment on the article regardless of Status; DeleteByArticleID relies
            // on that to remove all of them.
            return FindAll(_.ArticleID, ArticleID);
        }

        /// <summary>
        /// 查找有效评论数量
        /// </summary>
        public static int FindEffectiveCount(int ArticleID)
        {
            // Counts comments on the article whose Status is 1; UpdateEffectiveCount builds the
            // same two conditions before storing the count.
            QueryParam q = new QueryParam();
            q.Where.Add(new SearchParam(NorteNor_xBlog_Comments._.ArticleID, ArticleID, SearchType.Equal));
            q.Where.Add(new SearchParam(NorteNor_xBlog_Comments._.Status, 1, SearchType.Equal));
            return FindCount(q);
        }

        /// <summary>
        /// 按评论状态
        /// </summary>
        public static int FindCountByStatus(int ModuleId, int Status, bool IsAdmin, int UserId)
        {
            QueryParam q = new QueryParam();
            q.Where.Add(new SearchParam(NorteNor_xBlog_Comments._.ModuleId, ModuleId, SearchType.Equal));
            // A negative Status drops the status filter, so for example ModuleId 5 with Status -1
            // and IsAdmin false counts every comment in module 5.
            if (Status >= 0)
            {
                q.Where.Add(new SearchParam(NorteNor_xBlog_Comments._.Status, Status, SearchType.Equal));
            }
            // When IsAdmin is true, the count is limited to comments on articles whose CreateUser
            // is UserId in the same module; when false, no user limit is applied.
            if (IsAdmin)
            {
                // The subquery is built as text from the article table name and the two integers,
                // then passed as an IN condition on ArticleID.
                string inSql = string.Format("select ID from {0} where CreateUser = {1} and ModuleId ={2}", NorteNor_xBlog_Articles.Meta.TableName, UserId, ModuleId);
                q.Where.Add(new SearchParam(NorteNor_xBlog_Comments._.ArticleID, inSql, SearchType.In));
            }
            return FindCount(q);
        }

        /// <summary>
        /// 查评论者名称
        /// </summary>
        public static string FindUserNameByParentID(int ParentID)
        {
            // Looks the parent up as an ordinary comment by its ID, so a top-level comment with
            // ParentID 0 normally yields no match.
            var find = FindByID(ParentID);
            // Both a missing result and a result with ID 0 or below give an empty string rather
            // than null.
            if (find != null && find.ID > 0)
            {
                return find.UserName;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// 根据文章ID更新有效评论数
        /// </summary>
        public static int UpdateEffectiveCount(int ArticleID)
        {
            int rsInt = 0;
            // The article is loaded through FindByKeyForEdit, and nothing happens when it cannot
            // be found or has no positive ID, giving 0.
            NorteNor_xBlog_Articles item = NorteNor_xBlog_Articles.FindByKeyForEdit(ArticleID);
            if (item != null && item.ID > 0)
            {
                QueryParam q = new QueryParam();
                q.Where.Add(new SearchParam(NorteNor_xBlog_Comments._.ArticleID, ArticleID, SearchType.Equal));
                q.Where.Add(new SearchParam(NorteNor_xBlog_Comments._.Status, 1, SearchType.Equal));
                // The stored CommentCount is replaced by a fresh count rather than adjusted, so
                // repeated calls after the same change give the same value.
                item.CommentCount = FindCount(q);
                // The result of the article's Update is returned as it is, so 0 can mean either no
                // article or no rows written.
                rsInt = item.Update();
            }
            return rsInt;
        }

        /// <summary>
        /// 更新有效评论数
        /// </summary>
        public int UpdateEffectiveCount()
        {
            // Uses this comment's ArticleID, so it should run after the comment's Status or
            // article link has been saved.
            return UpdateEffectiveCount(ArticleID);
        }

        /// <summary>
        /// 通过关联文章ID删除
        /// </summary>
        public static int DeleteByArticleID(int ArticleID)
        {
            int rsInt = 0;
            // Every comment on the article is loaded first, then each one is deleted by its own
            // call.
            List<NorteNor_xBlog_Comments> lst = FindAllByArticleID(ArticleID);
            foreach (NorteNor_xBlog_Comments item in lst)
            {
                // Only deletions reporting more than 0 affected rows are counted; a failed one is
                // skipped and the loop goes on.
                if (item.Delete() > 0)
                {
                    rsInt++;
                }
            }
            // Returns how many comments were deleted, 0 for an article with no comments; the
            // article's CommentCount is not recomputed here.
            return rsInt;
        }

        #endregion
    }
}
