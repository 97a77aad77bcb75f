using System;
using System.Collections.Generic;
using System.Linq;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// This object represents the properties and methods of a 文章分类关系 Object.
    /// </summary>
    [Serializable, System.ComponentModel.DataObject, System.ComponentModel.Description("文章分类关系"), BindTable("NorteNor_xBlog_Category_Relationships", Description = "文章分类关系", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_Category_Relationships : Entity<NorteNor_xBlog_Category_Relationships>
    {
        static NorteNor_xBlog_Category_Relationships() { NorteNor_xBlog_Category_Relationships entity = new NorteNor_xBlog_Category_Relationships(); } //预调入操作

        #region Attributes &Property

        private int _ID = 0;
        [System.ComponentModel.DataObjectField(true, true, false, 10), System.ComponentModel.DisplayName("编号"), System.ComponentModel.Description("编号"), BindColumn(1, "ID", "编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return this._ID; }
            set { if (OnPropertyChange("ID", value)) this._ID = value; }
        }

        private int _ArticleID = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("文章编号"), System.ComponentModel.Description("文章编号"), BindColumn(2, "ArticleID", "文章编号", null, "int", 10, 0, false)]
        public virtual int ArticleID
        {
            get { return this._ArticleID; }
            set { if (OnPropertyChange("ArticleID", value)) this._ArticleID = value; }
        }

        private int _CategoryID = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("分类编号"), System.ComponentModel.Description("分类编号"), BindColumn(3, "CategoryID", "分类编号", null, "int", 10, 0, false)]
        public virtual int CategoryID
        {
            get { return this._CategoryID; }
            set { if (OnPropertyChange("CategoryID", value)) this._CategoryID = value; }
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
                    case "ArticleID": return this._ArticleID;
                    case "CategoryID": return this._CategoryID;
                    default: return base[name];
                }
            }
            set
            {
                switch (name)
                {
                    case "ID": this._ID = Convert.ToInt32(value); break;
                    case "ArticleID": this._ArticleID = Convert.ToInt32(value); break;
                    case "CategoryID": this._CategoryID = Convert.ToInt32(value); break;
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
            public const string ArticleID = "ArticleID";
            public const string CategoryID = "CategoryID";
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// 文章的分类关系
        /// </summary>
        public static List<NorteNor_xBlog_Category_Relationships> FindAllByArticleID(int ArticleID)
        {
            return FindAll(_.ArticleID, ArticleID);
        }

        /// <summary>
        /// Sub-query of the articles in the category and its sub-categories, for ID IN (...).
        /// </summary>
        public static string BuilderArticleIDs(int CategoryID)
        {
            string ids = NorteNor_xBlog_Categorys.FindIDs(CategoryID);
            return string.Format("select {0} from {1} where {2} in ({3})", _.ArticleID, Meta.TableName, _.CategoryID, ids.Length > 0 ? ids : "0");
        }

        /// <summary>
        /// Sub-query of the articles in the module's categories whose name starts with the letter.
        /// </summary>
        public static string BuilderArticleIDsByLetter(string Letter, int ModuleId)
        {
            return string.Format("select {0} from {1} where {2} in (select ID from {3} where ModuleId = {4} and{5})", _.ArticleID, Meta.TableName, _.CategoryID,
                NorteNor_xBlog_Categorys.Meta.TableName, ModuleId, new SearchParam(NorteNor_xBlog_Categorys._.Name, Letter, SearchType.LikeStart).ToSql());
        }

        /// <summary>
        /// 分类编号(逗号分隔)下的文章编号(逗号分隔), empty when none
        /// </summary>
        public static string FindArticleIDsByCategoryIDs(string CategoryIDs)
        {
            List<int> ids = ToIDs(CategoryIDs.Split(','));
            if (ids.Count == 0) return string.Empty;
            QueryParam qp = new QueryParam();
            qp.Where.Add(new SearchParam(_.CategoryID, string.Join(",", ids), SearchType.In));
            int total;
            return string.Join(",", FindAll(qp, out total).Select(x => x.ArticleID).Distinct());
        }

        private static List<int> ToIDs(IEnumerable<string> values)
        {
            List<int> ids = new List<int>();
            foreach (string s in values)
            {
                int id;
                if (int.TryParse((s ?? string.Empty).Trim(), out id) && id > 0 && !ids.Contains(id)) ids.Add(id);
            }
            return ids;
        }

        public static int DeleteByArticleID(int ArticleID)
        {
            return Meta.Dal.Execute(string.Format("DELETE FROM {0} WHERE [{1}] = @p0", Meta.TableName, _.ArticleID), new List<object> { ArticleID });
        }

        public static int DeleteByCategoryID(int CategoryID)
        {
            return Meta.Dal.Execute(string.Format("DELETE FROM {0} WHERE [{1}] = @p0", Meta.TableName, _.CategoryID), new List<object> { CategoryID });
        }

        /// <summary>
        /// 更新文章分类: the article's categories become the given ones; returns how many it has.
        /// </summary>
        public static int Update(int ArticleID, string CategoryIDs)
        {
            return Update(ArticleID, CategoryIDs.Split(',').ToList());
        }

        public static int Update(int ArticleID, IEnumerable<NorteNor_xBlog_Categorys> Categorys)
        {
            return Update(ArticleID, Categorys.Select(c => c.ID.ToString()).ToList());
        }

        public static int Update(int ArticleID, List<string> CategoryIDs)
        {
            List<int> ids = ToIDs(CategoryIDs);
            foreach (NorteNor_xBlog_Category_Relationships item in FindAllByArticleID(ArticleID))
            {
                if (!ids.Remove(item.CategoryID)) item.Delete();
            }
            foreach (int id in ids)
            {
                new NorteNor_xBlog_Category_Relationships { ArticleID = ArticleID, CategoryID = id }.Insert();
            }
            return FindCount(_.ArticleID, ArticleID);
        }
        #endregion
    }
}
