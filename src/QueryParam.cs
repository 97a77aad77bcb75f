using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 查询条件类型
    /// </summary>
    public enum SearchType { Equal, Ne, Gt, GtEqual, Lt, LtEqual, Like, LikeStart, In }

    /// <summary>
    /// 排序方式 (QueryParam.OrderType: 0 = ASC, 1 = DESC)
    /// </summary>
    public enum OrderTypeEnum { Ascending = 0, Descending = 1 }

    /// <summary>
    /// 查询参数: the Where list (AND-ed), raw WhereSql text, order and paging.
    /// </summary>
    public class QueryParam
    {
        public List<SearchParam> Where { get; set; } = new List<SearchParam>();
        public StringBuilder WhereSql { get; } = new StringBuilder();
        /// <summary>Raw ORDER BY text; empty orders by ID. OrderType's direction goes after it.</summary>
        public string Orderfld { get; set; } = string.Empty;
        /// <summary>0 = ascending, 1 = descending (newest first when nothing is set).</summary>
        public int OrderType { get; set; } = 1;
        /// <summary>1-based; 0 or below means the first page.</summary>
        public int PageIndex { get; set; } = 1;
        /// <summary>0 or below: no paging, every matching row.</summary>
        public int PageSize { get; set; }
        /// <summary>Rows already shown on the first screen ("load more"): page n ≥ 2 starts after them.</summary>
        public int FirstScreen { get; set; }
        public int RecordCount { get; set; }
        public string ReturnFields { get; set; } = string.Empty;

        public int Pages
        {
            get
            {
                int first = FirstScreen > 0 ? FirstScreen : 0;
                if (PageSize <= 0 || RecordCount <= first) return RecordCount > 0 ? 1 : 0;
                return (first > 0 ? 1 : 0) + (int)((RecordCount - first + (long)PageSize - 1) / PageSize);
            }
        }

        /// <summary>Row offset of the current page, or -1 when not paged.</summary>
        internal long Offset
        {
            get
            {
                if (PageSize <= 0) return -1;
                long page = PageIndex > 1 ? PageIndex : 1;
                if (FirstScreen > 0) return page < 2 ? 0 : FirstScreen + (page - 2) * PageSize;
                return (page - 1) * PageSize;
            }
        }
    }

    /// <summary>
    /// 查询条件: one column test.
    /// </summary>
    public class SearchParam
    {
        public string FieldName { get; set; }
        public object Value { get; set; }
        public SearchType Type { get; set; }

        public SearchParam(string fieldName, object value, SearchType type)
        {
            FieldName = fieldName;
            Value = value;
            Type = type;
        }

        /// <summary>
        /// The condition as text with the value inlined (strings quoted with ' doubled), with a
        /// space before and after, to be appended to QueryParam.WhereSql.
        /// </summary>
        public string ToSql()
        {
            return ToSql(null);
        }

        /// <summary>
        /// With args given, the value goes in as a parameter @pN (except In, whose value is SQL).
        /// </summary>
        internal string ToSql(List<object> args)
        {
            object v = Value;
            if (Type == SearchType.Like) v = "%" + v + "%";
            else if (Type == SearchType.LikeStart) v = v + "%";
            string val;
            if (Type == SearchType.In) val = "(" + Value + ")";
            else if (args != null) { val = "@p" + args.Count; args.Add(v); }
            else val = Literal(v);
            return string.Format(" [{0}] {1} {2} ", FieldName, Operator(Type), val);
        }

        private static string Operator(SearchType type)
        {
            switch (type)
            {
                case SearchType.Ne: return "<>";
                case SearchType.Gt: return ">";
                case SearchType.GtEqual: return ">=";
                case SearchType.Lt: return "<";
                case SearchType.LtEqual: return "<=";
                case SearchType.Like:
                case SearchType.LikeStart: return "LIKE";
                case SearchType.In: return "IN";
                default: return "=";
            }
        }

        private static string Literal(object v)
        {
            if (v is string) return "N'" + ((string)v).Replace("'", "''") + "'";
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }
}
