using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 数据访问层: runs SQL on the connection string named ConnName (web.config), through the
    /// ADO.NET provider that its providerName names.
    /// </summary>
    public class DAL
    {
        private readonly string _connName;

        /// <summary>Kept for callers; results are not cached.</summary>
        public bool EnableCache { get; set; }

        private DAL(string connName) { _connName = connName; }

        public static DAL Create(string connName)
        {
            return new DAL(connName);
        }

        /// <summary>
        /// Runs the SQL text; the result sets become the DataSet's tables, named in order.
        /// </summary>
        public DataSet Select(string sql, params string[] tableNames)
        {
            return Query(sql, null, tableNames);
        }

        internal DataSet Query(string sql, List<object> args, params string[] tableNames)
        {
            DataSet ds = new DataSet();
            using (DbConnection conn = Open())
            using (DbCommand cmd = Command(conn, sql, args))
            using (DbDataReader dr = cmd.ExecuteReader())
            {
                int n = 0;
                do
                {
                    DataTable dt = ds.Tables.Add(n < tableNames.Length ? tableNames[n] : "Table" + n);
                    for (int i = 0; i < dr.FieldCount; i++) dt.Columns.Add(dr.GetName(i), typeof(object));
                    object[] values = new object[dr.FieldCount];
                    while (dr.Read())
                    {
                        dr.GetValues(values);
                        dt.Rows.Add(values);
                    }
                    n++;
                } while (dr.NextResult());
            }
            return ds;
        }

        internal object ExecuteScalar(string sql, List<object> args)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = Command(conn, sql, args))
            {
                object o = cmd.ExecuteScalar();
                return o is DBNull ? null : o;
            }
        }

        internal int Execute(string sql, List<object> args)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = Command(conn, sql, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        private DbConnection Open()
        {
            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[_connName];
            DbProviderFactory factory = DbProviderFactories.GetFactory(string.IsNullOrEmpty(cs.ProviderName) ? "System.Data.SqlClient" : cs.ProviderName);
            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = cs.ConnectionString;
            conn.Open();
            return conn;
        }

        private static DbCommand Command(DbConnection conn, string sql, List<object> args)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            if (args != null)
            {
                for (int i = 0; i < args.Count; i++)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = "@p" + i;
                    p.Value = args[i] ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
            }
            return cmd;
        }
    }
}
