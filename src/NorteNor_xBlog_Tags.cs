/*
 * Maps one row of the blog tag table onto an entity built on Entity<T> and keeps each tag's
 * QuoteCount in line with the articles that use it. Update takes a tag string, splits it with
 * WebHelper.GetList, and for each tag either inserts a new row with QuoteCount 1 or recounts the
 * articles in the same module and portal whose Tags list contains it. A recount of 0 deletes the
 * tag row. Only tags named in the string are processed, so a tag removed from an article keeps its
 * old count until it is passed in again. ViewTagList pages through the tags of one module.
 */
using System;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
	/// <summary>
	/// This object represents the properties and methods of a 标签数据 Object.
	/// </summary>
	[Serializable, System.ComponentModel.DataObject, System.ComponentModel.Description("标签数据"), BindTable("NorteNor_xBlog_Tags", Description = "标签数据", ConnName = "SiteSqlServer")]
	public class NorteNor_xBlog_Tags : Entity<NorteNor_xBlog_Tags>
	{
		/// <summary>
		/// The created instance is never used; constructing it on first use of the type is what
		/// matters, so the base type's setup runs before any static query.
		/// </summary>
		static NorteNor_xBlog_Tags() { NorteNor_xBlog_Tags entity = new NorteNor_xBlog_Tags(); } //预调入操作


        #region Attributes &Property

		/// <summary>
		/// Marked by its DataObjectField flags as the primary key and an identity column, which
		/// FindByID matches on.
		/// </summary>
		private int _ID = 0;
        [System.ComponentModel.DataObjectField(true, true, false, 10), System.ComponentModel.DisplayName("编号"), System.ComponentModel.Description("编号"), BindColumn(1, "ID", "编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return this._ID; }
            set
            {
                if (OnPropertyChange("ID",value))
                {
                    this._ID = value;
                }
            }
        }

		/// <summary>
		/// Holds the trimmed tag text; Update matches it for equality within one module and portal
		/// to decide between inserting and recounting.
		/// </summary>
		private string _ContentText = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 50), System.ComponentModel.DisplayName("标签内容"), System.ComponentModel.Description("标签内容"), BindColumn(2, "ContentText", "标签内容", null, "nvarchar(50)", 0, 0, true)]
        public virtual string ContentText
        {
            get { return this._ContentText; }
            set
            {
                if (OnPropertyChange("ContentText",value))
                {
                    this._ContentText = value;
                }
            }
        }

		/// <summary>
		/// Set only when Update inserts a new tag, from the untrimmed input, so it can keep spaces
		/// that ContentText does not.
		/// </summary>
		private string _Description = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 512), System.ComponentModel.DisplayName("标签描述"), System.ComponentModel.Description("标签描述"), BindColumn(3, "Description", "标签描述", null, "nvarchar(512)", 0, 0, true)]
        public virtual string Description
        {
            get { return this._Description; }
            set
            {
                if (OnPropertyChange("Description",value))
                {
                    this._Description = value;
                }
            }
        }

		/// <summary>
		/// Set to 1 on insert and later replaced by a count of articles carrying the tag; each
		/// article counts at most once.
		/// </summary>
		private int _QuoteCount = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("引用数量"), System.ComponentModel.Description("引用数量"), BindColumn(4, "QuoteCount", "引用数量", null, "int", 10, 0, false)]
        public virtual int QuoteCount
        {
            get { return this._QuoteCount; }
            set
            {
                if (OnPropertyChange("QuoteCount",value))
                {
                    this._QuoteCount = value;
                }
            }
        }

		private int _ModuleId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("模块编号"), System.ComponentModel.Description("模块编号"), BindColumn(5, "ModuleId", "模块编号", null, "int", 10, 0, false)]
        public virtual int ModuleId
        {
            get { return this._ModuleId; }
            set
            {
                if (OnPropertyChange("ModuleId",value))
                {
                    this._ModuleId = value;
                }
            }
        }

		private int _PortalId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("站点编号"), System.ComponentModel.Description("站点编号"), BindColumn(6, "PortalId", "站点编号", null, "int", 10, 0, false)]
        public virtual int PortalId
        {
            get { return this._PortalId; }
            set
            {
                if (OnPropertyChange("PortalId",value))
                {
                    this._PortalId = value;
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
                // Keys match case-sensitively against the names in the nested _ class, and other
                // names go to the base indexer.
                switch (name)
                {
                    case "ID":
                        return this._ID;
                    case "ContentText":
                        return this._ContentText;
                    case "Description":
                        return this._Description;
                    case "QuoteCount":
                        return this._QuoteCount;
                    case "ModuleId":
                        return this._ModuleId;
                    case "PortalId":
                        return this._PortalId;
                    default:
                        return base[name];
                }
            }
            set
            {
                // Writes skip OnPropertyChange; Convert.ToInt32 turns null into 0 and throws on
                // text that is not a number.
                switch (name)
                {
                    case "ID":
                        this._ID =Convert.ToInt32(value);
                        break;
                    case "ContentText":
                        this._ContentText =Convert.ToString(value);
                        break;
                    case "Description":
                        this._Description =Convert.ToString(value);
                        break;
                    case "QuoteCount":
                        this._QuoteCount =Convert.ToInt32(value);
                        break;
                    case "ModuleId":
                        this._ModuleId =Convert.ToInt32(value);
                        break;
                    case "PortalId":
                        this._PortalId =Convert.ToInt32(value);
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
            /// Each constant equals the property name, the indexer key and the BindColumn name.
            /// </summary>
            public const string ID = "ID";
            public const string ContentText = "ContentText";
            public const string Description = "Description";
            public const string QuoteCount = "QuoteCount";
            public const string ModuleId = "ModuleId";
            public const string PortalId = "PortalId";
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// 按照主键查找一个对象
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns>实体对象</returns>
        [System.ComponentModel.DataObjectMethod(System.ComponentModel.DataObjectMethodType.Select, false)]
        public static NorteNor_xBlog_Tags FindByID(int id)
        {
            // Matches the primary key, so at most one tag qualifies.
            return Find(_.ID, id);
        }

        /// <summary>
        /// 更新标签，清洗无效数据
        /// </summary>
        public static int Update(string Tags, int ModuleId, int PortalId)
        {
            List<string> lst = WebHelper.GetList(Tags);
            int rsInt = 0;
            foreach (string TagItem in lst)
            {
                // Only null and empty items are skipped; an item of spaces passes here and is then
                // stored and searched as empty text after Trim.
                if (!string.IsNullOrEmpty(TagItem))
                {
                    var item = new NorteNor_xBlog_Tags();
                    item.ModuleId = ModuleId;
                    item.PortalId = PortalId;
                    item.ContentText = TagItem.Trim();
                    // The existence check filters on module, portal and the trimmed text, so the
                    // same text in another module or portal is a separate row.
                    var q = new QueryParam();
                    q.Where.Add(new SearchParam(NorteNor_xBlog_Tags._.ModuleId, ModuleId, SearchType.Equal));
                    q.Where.Add(new SearchParam(NorteNor_xBlog_Tags._.PortalId, PortalId, SearchType.Equal));
                    q.Where.Add(new SearchParam(NorteNor_xBlog_Tags._.ContentText, TagItem.Trim(), SearchType.Equal));
                    int totalCount = FindCount(q);
                    if (totalCount == 0)
                    {
                        // A new tag is stored with QuoteCount 1 without looking at any article.
                        item.Description = TagItem;
                        item.QuoteCount = 1;
                        if (item.Insert() > 0)
                        {
                            rsInt++;
                        }
                    }
                    else
                    {
                        int tc = 0;
                        // More than one row can match the same text; only the first one is updated
                        // or deleted below.
                        List<NorteNor_xBlog_Tags> list = FindAll(q, out tc);
                        if (list != null && list.Count > 0)
                        {
                            //更新引用，如果不存在则清空
                            QueryParam q2 = new QueryParam();
                            // The article search is limited to the same module and portal as the
                            // tag.
                            q2.Where.Add(new SearchParam(NorteNor_xBlog_Articles._.ModuleId, ModuleId, SearchType.Equal));
                            q2.Where.Add(new SearchParam(NorteNor_xBlog_Articles._.PortalId, PortalId, SearchType.Equal));
                            // " AND " is added only when WhereSql already holds text, so the OR
                            // group never starts with a dangling AND.
                            if (!string.IsNullOrEmpty(q2.WhereSql.ToString()))
                            {
                                q2.WhereSql.Append(" AND ");
                            }
                            q2.WhereSql.Append(" ( ");
                            q2.WhereSql.Append(new SearchParam(NorteNor_xBlog_Articles._.Tags, string.Format(",{0}", TagItem.Trim()), SearchType.Like).ToSql()).Append(" OR ");
                            q2.WhereSql.Append(new SearchParam(NorteNor_xBlog_Articles._.Tags, string.Format("{0},", TagItem.Trim()), SearchType.Like).ToSql()).Append(" OR ");
                            q2.WhereSql.Append(new SearchParam(NorteNor_xBlog_Articles._.Tags, TagItem.Trim(), SearchType.Equal).ToSql());
                            q2.WhereSql.Append(" ) ");
                            item = list[0];
                            // QuoteCount is recomputed from the articles rather than incremented,
                            // so calling this repeatedly for the same tags gives the same count.
                            // The LIKE tests also match longer tags that start or end with this
                            // text, so the candidates are checked tag by tag here.
                            int candidates = NorteNor_xBlog_Articles.FindCount(q2);
                            int quoteCount = 0;
                            if (candidates > 0)
                            {
                                int tc2 = 0;
                                // PageSize is set to the number of candidates so that all of them
                                // are fetched in one page.
                                q2.PageSize = candidates;
                                List<NorteNor_xBlog_Articles> articles = NorteNor_xBlog_Articles.FindAll(q2, out tc2);
                                if (articles != null)
                                {
                                    foreach (NorteNor_xBlog_Articles article in articles)
                                    {
                                        foreach (string articleTag in WebHelper.GetList(article.Tags))
                                        {
                                            // Each candidate's own Tags list is split and compared
                                            // in full, ignoring case, so an article with Tags
                                            // "ab,c" is not counted for the tag "b"; break stops
                                            // one article from counting twice.
                                            if (articleTag != null && string.Equals(articleTag.Trim(), TagItem.Trim(), StringComparison.OrdinalIgnoreCase))
                                            {
                                                quoteCount++;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Because counts come from saved articles, the article whose tags are
                            // being updated must already be saved for its own use to be counted.
                            item.QuoteCount = quoteCount;
                            if (item.QuoteCount > 0)
                            {
                                if (item.Update() > 0)
                                {
                                    rsInt++;
                                }
                            }
                            else
                            {
                                // A tag no article uses any more is deleted, and the deletion is
                                // not included in the returned count.
                                item.Delete();
                            }
                        }
                    }
                }
            }
            // Counts tags inserted or updated with a positive result; for example, tags "a,b"
            // where "a" is new and "b" is still used by two articles give 2.
            return rsInt;
        }

        /// <summary>
        /// 更新标签，清洗无效数据
        /// </summary>
        public static int Update(string Tags, DotNetNuke.Entities.Modules.PortalModuleBase pmb)
        {
            // Takes the module and portal from the control that calls it.
            return Update(Tags, pmb.ModuleId, pmb.PortalId);
        }

        /// <summary>
        /// 更新标签，清洗无效数据
        /// </summary>
        public static int Update(NorteNor_xBlog_Articles ArticleItem)
        {
            // Uses the article's own Tags, ModuleId and PortalId, so the article should be saved
            // before this call.
            return Update(ArticleItem.Tags, ArticleItem.ModuleId, ArticleItem.PortalId);
        }

        /// <summary>
        /// 查看外部标签
        /// </summary>
        public static List<NorteNor_xBlog_Tags> ViewTagList(string Orderfld, int OrderType, int PageSize, int ModuleId)
        {
            // The order field, order type and page size go into the query as given.
            QueryParam q = new QueryParam();
            int totalCount = 0;
            q.OrderType = OrderType;
            q.PageSize = PageSize;
            q.Orderfld = Orderfld;
            // Only ModuleId is filtered on here, not PortalId.
            q.Where.Add(new SearchParam(NorteNor_xBlog_Tags._.ModuleId, ModuleId, SearchType.Equal));
            // The total count the query reports is discarded; only the current page is returned.
            return FindAll(q, out totalCount);
        }

        #endregion
	}
}
