/*
 * Stores blog categories as rows of one table through the generic Entity base, keeping each column
 * in a typed property, in a string-keyed indexer and in a name constant. Categories form a tree
 * through ParentID, where 0 marks a top-level row. FindIDs collects a category and all its
 * descendants with one recursive query. MoveField reorders siblings by renumbering their Sort
 * values and then swapping two neighbours. ViewArticleCount counts the articles a visitor may see
 * through the category-to-article relationship table and keeps that count in ArticleCount, while
 * Initialization inserts a starting top-level category for a module.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using DotNetNuke.Common.Utilities;
namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// Categorys(分类)
    /// </summary>
    [Serializable]
    [DataObject]
    [Description("分类")]
    [BindTable("NorteNor_xBlog_Categorys", Description = "分类", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_Categorys : Entity<NorteNor_xBlog_Categorys>, IDNNGo_xBlog_Categorys
    {
        /// <summary>
        /// Builds and discards one instance the first time the type is touched, so instance
        /// construction, including the Entity base constructor, has run before any static finder is
        /// used.
        /// </summary>
        static NorteNor_xBlog_Categorys()
        {
            NorteNor_xBlog_Categorys _ = new NorteNor_xBlog_Categorys();
        }

        #region 公共方法

        /// <summary>
        /// 初始化创建默认分类
        /// </summary>
        public static int Initialization(basePortalModule Bpm)
        {
            // Fills a top-level row (ParentID 0) for the calling module and portal, stamped with
            // the current user, the request's host address and UTC time, then returns whatever
            // Insert returns.
            NorteNor_xBlog_Categorys _ = new NorteNor_xBlog_Categorys();
            _.Name = "Uncategorized";
            _.ArticleCount = 1;
            _.ModuleId = Bpm.ModuleId;
            _.PortalId = Bpm.PortalId;
            _.LastIP = WebHelper.UserHost;
            _.LastTime = xUserTime.UtcTime();
            _.LastUser = Bpm.UserId;
            _.ParentID = 0;
            return _.Insert();
        }

        #endregion

        #region IDataEntity 成员

        /// <summary>
        /// Returns the first row FindAll yields for the query, or a new empty instance with ID 0
        /// when there is none, so callers test ID &gt; 0 rather than null; the total count is
        /// discarded.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select)]
        public static NorteNor_xBlog_Categorys Find(QueryParam qp)
        {
            NorteNor_xBlog_Categorys d = new NorteNor_xBlog_Categorys();
            int totalCount;
            List<NorteNor_xBlog_Categorys> list = FindAll(qp, out totalCount);
            if (list != null && list.Count > 0)
            {
                d = list[0];
            }
            return d;
        }

        /// <summary>
        /// Looks up one row by primary key through the base Find; FindAllByArticle checks both null
        /// and ID &gt; 0 on what this returns.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select)]
        public static  NorteNor_xBlog_Categorys FindByID(int id)
        {
            return Entity<NorteNor_xBlog_Categorys>.Find("ID", id);
        }

        /// <summary>
        /// 返回指定分类及其所有子分类的编号(逗号分隔)
        /// </summary>
        public static string FindIDs(int id)
        {
            // The recursive CTE starts at the row with the given ID at rank 0 and keeps adding
            // rows whose ParentID is an ID already found, one rank deeper. For a chain 5 → 7 → 9,
            // FindIDs(5) returns "5,7,9" in the order the database returns rows; an unknown ID
            // gives an empty string.
            DAL dal = DAL.Create(Meta.ConnName);
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("with Category as(select *,0 as rank from {0} where ID = {1} union all select h.*,h1.rank+1 from {0} h join Category h1 on h.ParentID=h1.ID)", Meta.TableName, id).AppendLine();
            sql.Append("select * from Category");
            // The result table is named "Category" and LoadData turns its rows into entities; the
            // extra rank column only matters inside the query.
            DataSet ds = dal.Select(sql.ToString(), new string[] { "Category" });

            StringBuilder ids = new StringBuilder();
            List<NorteNor_xBlog_Categorys> list = LoadData(ds);
            if (list != null && list.Count > 0)
            {
                foreach (NorteNor_xBlog_Categorys item in list)
                {
                    // A comma goes only before the second and later IDs, so the text has no
                    // leading or trailing separator.
                    if (ids.Length > 0) ids.Append(",");
                    ids.Append(item.ID);
                }
            }
            return ids.ToString();
        }

        /// <summary>
        /// ID(分类编号)
        /// </summary>
        private int _ID = 0;
        /// <summary>
        /// DataObjectField marks ID as primary key and identity, not nullable, length 10.
        /// </summary>
        [DisplayName("分类编号")]
        [Description("分类编号")]
        [DataObjectField(true, true, false, 10)]
        [BindColumn(1, "ID", "分类编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return _ID; }
            // A new value is stored only when OnPropertyChange returns true; the indexer setter
            // writes the field directly and skips this check.
            set { if (OnPropertyChange("ID", value)) { _ID = value; } }
        }

        /// <summary>
        /// ParentID(上级分类编号)
        /// </summary>
        private int _ParentID = 0;
        /// <summary>
        /// 0 means top level: FindAllByTop filters on ParentID = 0, and MoveField picks the sibling
        /// set by whether ParentID &gt; 0.
        /// </summary>
        [DisplayName("上级分类编号")]
        [Description("上级分类编号")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(2, "ParentID", "上级分类编号", null, "int", 10, 0, false)]
        public virtual int ParentID
        {
            get { return _ParentID; }
            set { if (OnPropertyChange("ParentID", value)) { _ParentID = value; } }
        }


        /// <summary>
        /// Name(分类名称)
        /// </summary>
        private string _Name = string.Empty;
        [DisplayName("分类名称")]
        [Description("分类名称")]
        [DataObjectField(false, false, false, 128)]
        [BindColumn(3, "Name", "分类名称", null, "nvarchar(128)", 0, 0, true)]
        public virtual string Name
        {
            get { return _Name; }
            set { if (OnPropertyChange("Name", value)) { _Name = value; } }
        }

        /// <summary>
        /// ContentText(分类描述)
        /// </summary>
        private string _ContentText = string.Empty;
        [DisplayName("分类描述")]
        [Description("分类描述")]
        [DataObjectField(false, false, true, 512)]
        [BindColumn(4, "ContentText", "分类描述", null, "nvarchar(512)", 0, 0, true)]
        public virtual string ContentText
        {
            get { return _ContentText; }
            set { if (OnPropertyChange("ContentText", value)) { _ContentText = value; } }
        }


        /// <summary>
        /// AdditionalPicture(分类图片(媒体集))
        /// </summary>
        private int _AdditionalPicture = 0;
        [DisplayName("分类图片(媒体集)")]
        [Description("分类图片(媒体集)")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(5, "AdditionalPicture", "分类图片(媒体集)", null, "int", 10, 0, false)]
        public virtual int AdditionalPicture
        {
            get { return _AdditionalPicture; }
            set { if (OnPropertyChange("AdditionalPicture", value)) { _AdditionalPicture = value; } }
        }


        /// <summary>
        /// Sort(分类排序)
        /// </summary>
        private int _Sort = 0;
        /// <summary>
        /// Sibling lists are ordered by this column, and MoveField rewrites it for every sibling on
        /// each move, so stored values get renumbered.
        /// </summary>
        [DisplayName("分类排序")]
        [Description("分类排序")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(6, "Sort", "分类排序", null, "int", 10, 0, false)]
        public virtual int Sort
        {
            get { return _Sort; }
            set { if (OnPropertyChange("Sort", value)) { _Sort = value; } }
        }


        /// <summary>
        /// ChildCount(子分类数量)
        /// </summary>
        private int _ChildCount = 0;
        [DisplayName("子分类数量")]
        [Description("子分类数量")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(7, "ChildCount", "子分类数量", null, "int", 10, 0, false)]
        public virtual int ChildCount
        {
            get { return _ChildCount; }
            set { if (OnPropertyChange("ChildCount", value)) { _ChildCount = value; } }
        }


        /// <summary>
        /// ArticleCount(当前分类文章数量（包含子分类）)
        /// </summary>
        private int _ArticleCount = 0;
        /// <summary>
        /// ViewArticleCount overwrites this value in memory without saving it.
        /// </summary>
        [DisplayName("当前分类文章数量（包含子分类）")]
        [Description("当前分类文章数量（包含子分类）")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(8, "ArticleCount", "当前分类文章数量（包含子分类）", null, "int", 10, 0, false)]
        public virtual int ArticleCount
        {
            get { return _ArticleCount; }
            set { if (OnPropertyChange("ArticleCount", value)) { _ArticleCount = value; } }
        }

       

        /// <summary>
        /// LastTime(最后更新时间)
        /// </summary>
        private DateTime _LastTime = xUserTime.UtcTime();
        /// <summary>
        /// Defaults to the current UTC time when the instance is built, so a new row carries a time
        /// even if none is set.
        /// </summary>
        [DisplayName("最后更新时间")]
        [Description("最后更新时间")]
        [DataObjectField(false, false, false, 3)]
        [BindColumn(9, "LastTime", "最后更新时间", null, "datetime", 3, 0, false)]
        public virtual DateTime LastTime
        {
            get { return _LastTime; }
            set { if (OnPropertyChange("LastTime", value)) { _LastTime = value; } }
        }

        /// <summary>
        /// LastUser(最后更新用户)
        /// </summary>
        private int _LastUser = 0;
        [DisplayName("最后更新用户")]
        [Description("最后更新用户")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(10, "LastUser", "最后更新用户", null, "int", 10, 0, false)]
        public virtual int LastUser
        {
            get { return _LastUser; }
            set { if (OnPropertyChange("LastUser", value)) { _LastUser = value; } }
        }


        /// <summary>
        /// LastIP(最后更新IP)
        /// </summary>
        private string _LastIP = string.Empty;
        [DisplayName("最后更新IP")]
        [Description("最后更新IP")]
        [DataObjectField(false, false, false, 50)]
        [BindColumn(11, "LastIP", "最后更新IP", null, "nvarchar(50)", 0, 0, true)]
        public virtual string LastIP
        {
            get { return _LastIP; }
            set { if (OnPropertyChange("LastIP", value)) { _LastIP = value; } }
        }


        /// <summary>
        /// ModuleId(模块编号)
        /// </summary>
        private int _ModuleId = 0;
        [DisplayName("模块编号")]
        [Description("模块编号")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(12, "ModuleId", "模块编号", null, "int", 10, 0, false)]
        public virtual int ModuleId
        {
            get { return _ModuleId; }
            set { if (OnPropertyChange("ModuleId", value)) { _ModuleId = value; } }
        }


        /// <summary>
        /// PortalId(站点编号)
        /// </summary>
        private int _PortalId = 0;
        [DisplayName("站点编号")]
        [Description("站点编号")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(13, "PortalId", "站点编号", null, "int", 10, 0, false)]
        public virtual int PortalId
        {
            get { return _PortalId; }
            set { if (OnPropertyChange("PortalId", value)) { _PortalId = value; } }
        }

        /// <summary>
        /// Backs a nullable column (third DataObjectField argument true), but starts as an empty
        /// string in memory.
        /// </summary>
        private string _FriendlyUrl = string.Empty;
        /// <summary>
        /// 伪静态URL
        /// </summary>
        [Description("伪静态URL")]
        [DataObjectField(false, false, true, 512)]
        [BindColumn(14, "FriendlyUrl", "伪静态URL", null, "nvarchar(512)", 0, 0, true)]
        public string FriendlyUrl
        {
            get { return _FriendlyUrl; }
            set { if (OnPropertyChange("FriendlyUrl", value)) _FriendlyUrl = value; }
        }
        #endregion

        #region 扩展属性

        /// <summary>
        /// Options(选项集合)
        /// </summary>
        private string _Options;
        /// <summary>
        /// 1073741823 is the largest ntext length; unlike the other string fields, _Options has no
        /// initializer, so it stays null until loaded or set.
        /// </summary>
        [DisplayName("选项集合")]
        [Description("选项集合")]
        [DataObjectField(false, false, true, 1073741823)]
        [BindColumn(15, "Options", "选项集合", null, "ntext", 0, 0, true)]
        public virtual string Options
        {
            get { return _Options; }
            set { if (OnPropertyChange("Options", value)) { _Options = value; } }
        }

        /// <summary>
        /// 根据属性名获取或设置属性值
        /// </summary>
        public override object this[string name]
        {
            // Maps each column name to its backing field; any other name falls through to the base
            // indexer.
            get
            {
                switch (name)
                {
                    case "ID": return _ID;
                    case "ParentID": return _ParentID;
                    case "Name": return _Name;
                    case "ContentText": return _ContentText;
                    case "AdditionalPicture": return _AdditionalPicture;
                    case "Sort": return _Sort;
                    case "ChildCount": return _ChildCount;
                    case "ArticleCount": return _ArticleCount;
                    case "LastTime": return _LastTime;
                    case "LastUser": return _LastUser;
                    case "LastIP": return _LastIP;
                    case "ModuleId": return _ModuleId;
                    case "PortalId": return _PortalId;
                    case "Options": return _Options;
                    case "FriendlyUrl": return _FriendlyUrl;
                    default: return base[name];
                }
            }
            // Values go through Convert, so a null becomes 0, an empty string or
            // DateTime.MinValue, and a value that cannot be converted throws; fields are written
            // directly, without OnPropertyChange.
            set
            {
                switch (name)
                {
                    case "ID": _ID = Convert.ToInt32(value); break;
                    case "ParentID": _ParentID = Convert.ToInt32(value); break;
                    case "Name": _Name = Convert.ToString(value); break;
                    case "ContentText": _ContentText = Convert.ToString(value); break;
                    case "AdditionalPicture": _AdditionalPicture = Convert.ToInt32(value); break;
                    case "Sort": _Sort = Convert.ToInt32(value); break;
                    case "ChildCount": _ChildCount = Convert.ToInt32(value); break;
                    case "ArticleCount": _ArticleCount = Convert.ToInt32(value); break;
                    case "LastTime": _LastTime = Convert.ToDateTime(value); break;
                    case "LastUser": _LastUser = Convert.ToInt32(value); break;
                    case "LastIP": _LastIP = Convert.ToString(value); break;
                    case "ModuleId": _ModuleId = Convert.ToInt32(value); break;
                    case "PortalId": _PortalId = Convert.ToInt32(value); break;
                    case "Options": _Options = Convert.ToString(value); break;
                    case "FriendlyUrl": _FriendlyUrl = Convert.ToString(value); break;
                    default: base[name] = value; break;
                }
            }
        }
        #endregion

        #region 扩展操作

        /// <summary>
        /// 根据模块ID返回所有分类
        /// </summary>
        public static List<NorteNor_xBlog_Categorys> FindAllByModuleID(object ModuleID, int ParentID = -1)
        {
            // Filters by module and, only when ParentID > 0, by parent. With the default -1 or
            // with 0, it returns every category of the module at every level, so top-level rows
            // alone need FindAllByTop. Results are ordered on Sort.
            QueryParam qp = new QueryParam();
            int RecordCount = 0;
            qp.Orderfld = "Sort";
            qp.OrderType = 0;
            qp.Where.Add(new SearchParam("ModuleId", ModuleID, SearchType.Equal));
            if (ParentID > 0)
            {
                qp.Where.Add(new SearchParam("ParentID", ParentID, SearchType.Equal));
            }
            return NorteNor_xBlog_Categorys.FindAll(qp, out RecordCount);
        }

        /// <summary>
        /// 根据模块ID返回所有顶级分类
        /// </summary>
        public static List<NorteNor_xBlog_Categorys> FindAllByTop(object ModuleID)
        {
            // Same query as FindAllByModuleID but fixed to ParentID = 0, giving only the module's
            // top-level categories.
            QueryParam qp = new QueryParam();
            int RecordCount = 0;
            qp.Orderfld = "Sort";
            qp.OrderType = 0;
            qp.Where.Add(new SearchParam("ModuleId", ModuleID, SearchType.Equal));
            qp.Where.Add(new SearchParam("ParentID", 0, SearchType.Equal));
            return NorteNor_xBlog_Categorys.FindAll(qp, out RecordCount);
        }

        /// <summary>
        /// 返回此模板下所有分类总数
        /// </summary>
        public static int FindCountByModuleID(object ModuleID)
        {
            // Counts every category of the module, at all levels of the tree.
            QueryParam qp = new QueryParam();
            qp.Where.Add(new SearchParam("ModuleId", ModuleID, SearchType.Equal));
            return NorteNor_xBlog_Categorys.FindCount(qp);
        }

        /// <summary>
        /// 返回此模板下最大分类排序
        /// </summary>
        public static int FindMaxSort(int ModuleID)
        {
            // Requests only the Sort column, ordered with OrderType 1, and parses the scalar
            // FindScalar returns. With no rows or a non-numeric value, TryParse leaves max at 0,
            // so both return paths give 0 in that case.
            QueryParam qp = new QueryParam();
            qp.ReturnFields = qp.Orderfld = "Sort";
            qp.OrderType = 1;
            qp.Where.Add(new SearchParam("ModuleId", ModuleID, SearchType.Equal));
            int max = 0;
            if (int.TryParse(Convert.ToString(FindScalar(qp)), out max))
            {
                return max;
            }
            return max;
        }

        /// <summary>
        /// 根据分类名称返回完整分类ID
        /// </summary>
        public static int FindCategoryID(string CategorieName, int ModuleId, int ParentID)
        {
            // Matches the exact name within the module, and also the parent unless ParentID is -1;
            // passing 0 limits the match to top-level rows. The scalar is parsed as an int and
            // gives 0 when it is empty or not numeric.
            int out_ = 0;
            QueryParam qp = new QueryParam();
            qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
            qp.Where.Add(new SearchParam("Name", CategorieName, SearchType.Equal));
            if (ParentID != -1) qp.Where.Add(new SearchParam("ParentID", ParentID, SearchType.Equal));
            string res = Convert.ToString(FindScalar(qp));

            if (!String.IsNullOrEmpty(res) && int.TryParse(res, out out_) && out_ > 0)
            {
            }
            return out_;
        }

        /// <summary>
        /// 根据文章实体返回关联的分类
        /// </summary>
        public static List<NorteNor_xBlog_Categorys> FindAllByArticle(NorteNor_xBlog_Articles DataItem)
        {
            // Returns an empty list for a null or unsaved article. Otherwise it calls FindByID
            // once per relationship row, keeps results in relationship order, and drops rows whose
            // category does not resolve to an ID above 0.
            List<NorteNor_xBlog_Categorys> li = new List<NorteNor_xBlog_Categorys>();
            if (DataItem != null && DataItem.ID > 0)
            {
                List<NorteNor_xBlog_Category_Relationships> li_cr = NorteNor_xBlog_Category_Relationships.FindAllByArticleID(DataItem.ID);
                StringBuilder sbr = new StringBuilder();
                foreach (NorteNor_xBlog_Category_Relationships cr in li_cr)
                {
                    NorteNor_xBlog_Categorys cate = FindByID(cr.CategoryID);
                    if (cate != null && cate.ID > 0)
                    {
                        li.Add(cate);
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// 根据分类返回此分类下文章数量
        /// </summary>
        public int ViewArticleCount(basePortalModule baseModule)
        {
            // For an unsaved category (ID 0), nothing is queried and the stored ArticleCount is
            // returned unchanged.
            if (ID > 0)
            {
                // Builds subquery text for the IN filter on article ID. For category 12 it reads
                // "select ArticleID from <relationship table> where CategoryID = 12", using the
                // column and table names of the relationship entity.
                string joinSql = string.Format("select {0} from {1}  where {2} = {3}",
                    NorteNor_xBlog_Category_Relationships._.ArticleID,
                    NorteNor_xBlog_Category_Relationships.Meta.TableName,
                    NorteNor_xBlog_Category_Relationships._.CategoryID,
                    this.ID
                    );
                
                QueryParam qp = new QueryParam();
                qp.Where.Add(new SearchParam("ID", joinSql, SearchType.In));
                qp.Where.Add(new SearchParam("ModuleId", this.ModuleId, SearchType.Equal));
                // Only articles with Status 1 in the same module count. When the module's
                // publish-time setting is on, only those whose PublishTime is at or before the
                // current UTC time count as well.
                qp.Where.Add(new SearchParam("Status", 1, SearchType.Equal));
                if (baseModule.Settings_EnablePublishTime)
                {
                    qp.Where.Add(new SearchParam("PublishTime", xUserTime.UtcTime(), SearchType.LtEqual));
                }
                //根据用户角色 计算总数量
                if (baseModule.UserId > 0)
                {
                    // A signed-in non-superuser gets raw SQL appended of the form "( Per_AllUsers
                    // = 0 OR ( role test OR role test ... ) )", with the inner group present only
                    // when the user has roles. Superusers get no permission filter at all.
                    if (!baseModule.UserInfo.IsSuperUser)
                    {
                        qp.WhereSql.Append(" ( ");
                        qp.WhereSql.Append(new SearchParam("Per_AllUsers", 0, SearchType.Equal).ToSql());
                        if (baseModule.UserInfo.Roles != null && baseModule.UserInfo.Roles.Length > 0)
                        {
                            qp.WhereSql.Append(" OR ");
                            qp.WhereSql.Append(" ( ");
                            int i = 0;
                            foreach (string s in baseModule.UserInfo.Roles)
                            {
                                // i counts the roles written so far, so OR is placed only between
                                // role tests.
                                if (i > 0) qp.WhereSql.Append("OR");

                                // Each role is wrapped in commas, so for role Editors the Like
                                // value is ",Editors,".
                                qp.WhereSql.Append(new SearchParam("Per_Roles", string.Format(",{0},", s), SearchType.Like).ToSql());
                                i++;
                            }
                            qp.WhereSql.Append(" ) ");
                        }
                        qp.WhereSql.Append(" ) ");
                    }
                }
                else
                {
                    // Anonymous visitors only count articles with Per_AllUsers = 0.
                    qp.Where.Add(new SearchParam("Per_AllUsers", 0, SearchType.Equal));
                }
               
                // The count replaces ArticleCount on this instance only; nothing is saved here.
                this.ArticleCount = NorteNor_xBlog_Articles.FindCount(qp);
            }
            return this.ArticleCount;
        }

        /// <summary>
        /// 处理分类移动
        /// </summary>
        public static void MoveField(NorteNor_xBlog_Categorys objTab, EnumMoveType type, object ModuleID)
        {
            // The sibling set is the children of the same parent, or all top-level rows of the
            // module when ParentID is 0.
            List<NorteNor_xBlog_Categorys> tabs = objTab.ParentID > 0 ? FindAllByModuleID(ModuleID, objTab.ParentID) : FindAllByTop(ModuleID);
            int totalTabs = tabs.Count;

            int tabIndex = 0;

            // Renumbers all siblings to 1, 3, 5, ... and saves each before any swap. With a gap of
            // exactly 2 between neighbours, lowering one by 2 and raising the other by 2 exchanges
            // their places.
            UpdateTabOrder(tabs, 2);

            switch (type)
            {
                case EnumMoveType.Up:
                    // Up swaps with the previous sibling; at index 0, or when the category is not
                    // in the list, nothing moves. Example: at index 2 (Sort 5), the item becomes 3
                    // and the one at index 1 becomes 5. The list element is changed, not objTab,
                    // so objTab keeps its old Sort in memory.
                    tabIndex = GetIndexOfTab(objTab, tabs);
                    if (tabIndex > 0)
                    {
                        NorteNor_xBlog_Categorys objParentTab = tabs[tabIndex - 1];
                        SwapAdjacentTabs(tabs[tabIndex], objParentTab);
                    }
                    break;
                case EnumMoveType.Down:
                    // Down swaps with the next sibling, and the last item stays put. Example: at
                    // index 0 (Sort 1), the next item becomes 1 and this one becomes 3.
                    tabIndex = GetIndexOfTab(objTab, tabs);
                    if (tabIndex < totalTabs - 1)
                    {
                        NorteNor_xBlog_Categorys objChildTab = tabs[tabIndex + 1];
                        SwapAdjacentTabs(objChildTab, tabs[tabIndex]);
                    }
                    break;
            }
        }

        /// <summary>
        /// Moves firstTab one place earlier and secondTab one place later by changing Sort by 2,
        /// saving each with its own Update. This relies on the gap of 2 left by UpdateTabOrder.
        /// </summary>
        private static void SwapAdjacentTabs(NorteNor_xBlog_Categorys firstTab, NorteNor_xBlog_Categorys secondTab)
        {
            firstTab.Sort -= 2;
            firstTab.Update();
            secondTab.Sort += 2;
            secondTab.Update();
        }

        /// <summary>
        /// Sets Sort to 1 + i × increment for position i and saves every row, so n siblings cost n
        /// updates.
        /// </summary>
        private static void UpdateTabOrder(List<NorteNor_xBlog_Categorys> tabs, int increment)
        {
            int tabOrder = 1;
            for (int i = 0; i <= tabs.Count - 1; i++)
            {
                NorteNor_xBlog_Categorys objTab = tabs[i];
                objTab.Sort = tabOrder;
                objTab.Update();
                tabOrder += increment;
            }
        }

        /// <summary>
        /// Shifts Sort by increment for positions startIndex through endIndex inclusive and saves
        /// each one; indexes outside the list throw.
        /// </summary>
        private static void UpdateTabOrder(List<NorteNor_xBlog_Categorys> tabs, int startIndex, int endIndex, int increment)
        {
            for (int i = startIndex; i <= endIndex; i++)
            {
                NorteNor_xBlog_Categorys objTab = tabs[i];
                objTab.Sort += increment;
                objTab.Update();
            }
        }

        /// <summary>
        /// Linear search comparing IDs rather than references, so objTab may be a separately loaded
        /// copy; returns -1 when the ID is absent.
        /// </summary>
        private static int GetIndexOfTab(NorteNor_xBlog_Categorys objTab, List<NorteNor_xBlog_Categorys> tabs)
        {
            int tabIndex = -1;
            for (int i = 0; i <= tabs.Count - 1; i++)
            {
                if (tabs[i].ID == objTab.ID)
                {
                    tabIndex = i;
                    break;
                }
            }
            return tabIndex;
        }

        #endregion

        #region 字段名常量

        /// <summary>
        /// Column names as constants, matching the BindColumn names and the indexer's keys.
        /// </summary>
        public class _
        {

            #region CommandColumn

            public const string ID = "ID";//分类编号
            public const string ParentID = "ParentID";//上级分类编号
            public const string Name = "Name";//分类名称
            public const string ContentText = "ContentText";//分类描述
            public const string AdditionalPicture = "AdditionalPicture";//分类图片(媒体集)
            public const string Sort = "Sort";//分类排序
            public const string ChildCount = "ChildCount";//子分类数量
            public const string ArticleCount = "ArticleCount";//当前分类文章数量（包含子分类）
            public const string LastTime = "LastTime";//最后更新时间
            public const string LastUser = "LastUser";//最后更新用户
            public const string LastIP = "LastIP";//最后更新IP
            public const string ModuleId = "ModuleId";//模块编号
            public const string PortalId = "PortalId";//站点编号
            public const string Options = "Options";//选项集合
            public const string FriendlyUrl = "FriendlyUrl";

            #endregion
        }
        #endregion
    }
}
