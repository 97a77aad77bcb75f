using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 绑定数据表
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BindTableAttribute : Attribute
    {
        public BindTableAttribute(string tableName) { TableName = tableName; }
        public string TableName { get; private set; }
        public string Description { get; set; }
        public string ConnName { get; set; }
    }

    /// <summary>
    /// 绑定数据列
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BindColumnAttribute : Attribute
    {
        public BindColumnAttribute(int order, string name, string description, object defaultValue, string rawType, int precision, int scale, bool isUnicode)
        {
            Order = order;
            Name = name;
        }
        public int Order { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// 数据字段: one BindColumn property of an entity.
    /// </summary>
    public class FieldItem
    {
        public string ColumnName { get; internal set; }
        public PropertyInfo Property { get; internal set; }
        public bool IsIdentity { get; internal set; }
        public bool PrimaryKey { get; internal set; }
    }

    /// <summary>
    /// 数据实体基类: rows are read and written through the entity's indexer (the raw fields).
    /// </summary>
    [Serializable]
    public abstract class Entity<T> : IDisposable where T : Entity<T>, new()
    {
        /// <summary>
        /// 元数据, read from the entity's BindTable and BindColumn attributes.
        /// </summary>
        public static class Meta
        {
            private static readonly BindTableAttribute Table = (BindTableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(BindTableAttribute));
            private static List<FieldItem> _fields;
            private static string _tableName;

            /// <summary>The table with DNN's database owner and object qualifier, as the install script makes it.</summary>
            public static string TableName
            {
                get
                {
                    if (_tableName == null)
                    {
                        DotNetNuke.Data.DataProvider dp = DotNetNuke.Data.DataProvider.Instance();
                        _tableName = dp.DatabaseOwner + dp.ObjectQualifier + Table.TableName;
                    }
                    return _tableName;
                }
            }
            public static string ConnName { get { return Table.ConnName; } }

            public static List<FieldItem> Fields
            {
                get
                {
                    if (_fields == null)
                    {
                        _fields = (from p in typeof(T).GetProperties()
                                   let c = (BindColumnAttribute)Attribute.GetCustomAttribute(p, typeof(BindColumnAttribute))
                                   let d = (DataObjectFieldAttribute)Attribute.GetCustomAttribute(p, typeof(DataObjectFieldAttribute))
                                   where c != null
                                   orderby c.Order
                                   select new FieldItem { ColumnName = c.Name, Property = p, IsIdentity = d != null && d.IsIdentity, PrimaryKey = d != null && d.PrimaryKey }).ToList();
                    }
                    return _fields;
                }
            }

            internal static string Key
            {
                get { FieldItem f = Fields.FirstOrDefault(x => x.PrimaryKey); return f != null ? f.ColumnName : "ID"; }
            }

            internal static DAL Dal { get { return DAL.Create(ConnName); } }
        }

        /// <summary>
        /// Columns the entity does not know (e.g. computed ones) are ignored.
        /// </summary>
        public virtual object this[string name]
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Called by every property setter; the value is assigned when it returns true.
        /// </summary>
        protected bool OnPropertyChange(string fieldName, object newValue)
        {
            return true;
        }

        public void Dispose() { }

        #region 增删改

        /// <summary>
        /// Inserts the row; returns the new identity, which is also stored in the entity.
        /// </summary>
        public virtual int Insert()
        {
            List<object> args = new List<object>();
            List<string> cols = new List<string>();
            FieldItem identity = null;
            foreach (FieldItem f in Meta.Fields)
            {
                if (f.IsIdentity) { identity = f; continue; }
                cols.Add("[" + f.ColumnName + "]");
                args.Add(this[f.ColumnName]);
            }
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}); SELECT SCOPE_IDENTITY()", Meta.TableName,
                string.Join(",", cols), string.Join(",", args.Select((a, i) => "@p" + i)));
            int id = Convert.ToInt32(Meta.Dal.ExecuteScalar(sql, args));
            if (identity != null) this[identity.ColumnName] = id;
            return id;
        }

        /// <summary>
        /// Writes every column of the row with this key; returns the rows affected.
        /// </summary>
        public virtual int Update()
        {
            List<object> args = new List<object>();
            List<string> sets = new List<string>();
            foreach (FieldItem f in Meta.Fields)
            {
                if (f.IsIdentity || f.PrimaryKey) continue;
                sets.Add(string.Format("[{0}] = @p{1}", f.ColumnName, args.Count));
                args.Add(this[f.ColumnName]);
            }
            args.Add(this[Meta.Key]);
            return Meta.Dal.Execute(string.Format("UPDATE {0} SET {1} WHERE [{2}] = @p{3}", Meta.TableName, string.Join(",", sets), Meta.Key, args.Count - 1), args);
        }

        public virtual int Delete()
        {
            return Meta.Dal.Execute(string.Format("DELETE FROM {0} WHERE [{1}] = @p0", Meta.TableName, Meta.Key), new List<object> { this[Meta.Key] });
        }

        #endregion

        #region 查询

        /// <summary>
        /// The first row where the column equals the value, or null.
        /// </summary>
        public static T Find(string name, object value)
        {
            QueryParam qp = new QueryParam { PageSize = 1, OrderType = 0 };
            qp.Where.Add(new SearchParam(name, value, SearchType.Equal));
            List<T> list = Select(qp);
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// The row with this primary key; a new entity when the key is 0 or not found.
        /// </summary>
        public static T FindByKeyForEdit(object key)
        {
            int id = Convert.ToInt32(key);
            T item = id > 0 ? Find(Meta.Key, id) : null;
            return item ?? new T();
        }

        public static T FindItem(QueryParam qp, out int recordCount)
        {
            List<T> list = FindAll(qp, out recordCount);
            return list.Count > 0 ? list[0] : null;
        }

        public static List<T> FindAll(string name, object value)
        {
            QueryParam qp = new QueryParam { OrderType = 0 };
            qp.Where.Add(new SearchParam(name, value, SearchType.Equal));
            return Select(qp);
        }

        /// <summary>
        /// The rows of the page (all rows when PageSize ≤ 0); total and qp.RecordCount get the
        /// number of all matching rows.
        /// </summary>
        public static List<T> FindAll(QueryParam qp, out int total)
        {
            List<T> list = Select(qp);
            total = qp.Offset < 0 ? list.Count : FindCount(qp);
            qp.RecordCount = total;
            return list;
        }

        public static int FindCount(QueryParam qp)
        {
            List<object> args = new List<object>();
            return Convert.ToInt32(Meta.Dal.ExecuteScalar(string.Format("SELECT COUNT(*) FROM {0}{1}", Meta.TableName, WhereSql(qp, args)), args));
        }

        public static int FindCount(string name, object value)
        {
            return FindCount(new string[] { name }, new object[] { value });
        }

        public static int FindCount(string[] names, object[] values)
        {
            QueryParam qp = new QueryParam();
            for (int i = 0; i < names.Length; i++) qp.Where.Add(new SearchParam(names[i], values[i], SearchType.Equal));
            return FindCount(qp);
        }

        /// <summary>
        /// The first column (ReturnFields, or the table's first) of the first row, or null.
        /// </summary>
        public static object FindScalar(QueryParam qp)
        {
            List<object> args = new List<object>();
            string fields = string.IsNullOrEmpty(qp.ReturnFields) ? "*" : qp.ReturnFields;
            return Meta.Dal.ExecuteScalar(string.Format("SELECT TOP 1 {0} FROM {1}{2}{3}", fields, Meta.TableName, WhereSql(qp, args), OrderSql(qp)), args);
        }

        /// <summary>
        /// One entity per row of the first table; DBNull becomes null.
        /// </summary>
        public static List<T> LoadData(DataSet ds)
        {
            List<T> list = new List<T>();
            if (ds == null || ds.Tables.Count == 0) return list;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                T item = new T();
                foreach (DataColumn col in ds.Tables[0].Columns)
                {
                    item[col.ColumnName] = row[col] is DBNull ? null : row[col];
                }
                list.Add(item);
            }
            return list;
        }

        private static List<T> Select(QueryParam qp)
        {
            List<object> args = new List<object>();
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("SELECT * FROM {0}{1}{2}", Meta.TableName, WhereSql(qp, args), OrderSql(qp));
            if (qp.Offset >= 0) sql.AppendFormat(" OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY", qp.Offset, qp.PageSize);
            return LoadData(Meta.Dal.Query(sql.ToString(), args, Meta.TableName));
        }

        private static string WhereSql(QueryParam qp, List<object> args)
        {
            List<string> parts = qp.Where.Select(s => s.ToSql(args)).ToList();
            if (qp.WhereSql.ToString().Trim().Length > 0) parts.Add("(" + qp.WhereSql + ")");
            return parts.Count > 0 ? " WHERE " + string.Join(" AND ", parts) : string.Empty;
        }

        private static string OrderSql(QueryParam qp)
        {
            string order = string.IsNullOrEmpty(qp.Orderfld) || qp.Orderfld.Trim().Length == 0 ? Meta.Key : qp.Orderfld.Trim();
            return string.Format(" ORDER BY {0} {1}", order, qp.OrderType == 1 ? "DESC" : "ASC");
        }

        #endregion
    }
}
