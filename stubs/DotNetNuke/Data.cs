// Stand-in for the DotNetNuke host API: the site data provider and the host's own data access.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace DotNetNuke.Data
{
    public abstract class DataProvider
    {
        private static readonly DataProvider instance = new SqlDataProvider();

        public static DataProvider Instance() { return instance; }

        public virtual string DatabaseOwner { get { return Setting("databaseOwner", "dbo."); } }

        public virtual string ObjectQualifier { get { return Setting("objectQualifier", ""); } }

        internal static ConnectionStringSettings ConnectionSettings
        {
            get { return ConfigurationManager.ConnectionStrings["SiteSqlServer"] ?? throw new InvalidOperationException("No SiteSqlServer connection string."); }
        }

        private static string Setting(string name, string fallback)
        {
            string value = ConfigurationManager.AppSettings[name];
            return string.IsNullOrEmpty(value) ? fallback : (name == "objectQualifier" && !value.EndsWith("_") ? value + "_" : value);
        }

        /// <summary>Runs a stored procedure with positional values, bound to the procedure's parameters in order.</summary>
        public virtual IDataReader ExecuteReader(string procedureName, params object[] commandParameters)
        {
            var names = new List<string>();
            for (int i = 0; i < commandParameters.Length; i++) names.Add("@p" + i);
            string sql = "EXEC " + DatabaseOwner + ObjectQualifier + procedureName + (names.Count > 0 ? " " + string.Join(", ", names) : "");
            return HostDb.Reader(sql, commandParameters);
        }
    }

    internal class SqlDataProvider : DataProvider { }

    /// <summary>The host's own SQL: "{o}" in a statement stands for databaseOwner + objectQualifier, @p0.. for the arguments.</summary>
    internal static class HostDb
    {
        internal static DbConnection Open()
        {
            var cs = DataProvider.ConnectionSettings;
            var conn = DbProviderFactories.GetFactory(string.IsNullOrEmpty(cs.ProviderName) ? "System.Data.SqlClient" : cs.ProviderName).CreateConnection();
            conn.ConnectionString = cs.ConnectionString;
            conn.Open();
            return conn;
        }

        private static DbCommand Command(DbConnection conn, string sql, object[] args)
        {
            var p = DataProvider.Instance();
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql.Replace("{o}", p.DatabaseOwner + p.ObjectQualifier);
            for (int i = 0; i < args.Length; i++)
            {
                var prm = cmd.CreateParameter();
                prm.ParameterName = "@p" + i;
                prm.Value = args[i] ?? DBNull.Value;
                cmd.Parameters.Add(prm);
            }
            return cmd;
        }

        internal static IDataReader Reader(string sql, params object[] args)
        {
            var conn = Open();
            try { return Command(conn, sql, args).ExecuteReader(CommandBehavior.CloseConnection); }
            catch { conn.Dispose(); throw; }
        }

        internal static List<T> Query<T>(string sql, Func<IDataRecord, T> map, params object[] args)
        {
            var list = new List<T>();
            using (var conn = Open())
            using (var dr = Command(conn, sql, args).ExecuteReader())
                while (dr.Read()) list.Add(map(dr));
            return list;
        }

        internal static T First<T>(string sql, Func<IDataRecord, T> map, params object[] args) where T : class
        {
            var list = Query(sql, map, args);
            return list.Count > 0 ? list[0] : null;
        }

        internal static object Scalar(string sql, params object[] args)
        {
            using (var conn = Open()) return Command(conn, sql, args).ExecuteScalar();
        }

        internal static int Execute(string sql, params object[] args)
        {
            using (var conn = Open()) return Command(conn, sql, args).ExecuteNonQuery();
        }

        internal static int Insert(string sql, params object[] args)
        {
            return Convert.ToInt32(Scalar(sql + "; SELECT SCOPE_IDENTITY()", args));
        }

        internal static void SetValue(string table, string keyColumn, object key, string name, string value)
        {
            if (Execute("UPDATE {o}" + table + " SET SettingValue = @p2 WHERE " + keyColumn + " = @p0 AND SettingName = @p1", key, name, value) == 0)
                Execute("INSERT INTO {o}" + table + " (" + keyColumn + ", SettingName, SettingValue) VALUES (@p0, @p1, @p2)", key, name, value);
        }

        internal static System.Collections.Hashtable Values(string table, string keyColumn, object key)
        {
            var h = new System.Collections.Hashtable();
            foreach (var kv in Query("SELECT SettingName, SettingValue FROM {o}" + table + " WHERE " + keyColumn + " = @p0", r => new KeyValuePair<string, string>(r.GetString(0), r.IsDBNull(1) ? "" : r.GetString(1)), key))
                h[kv.Key] = kv.Value;
            return h;
        }

        internal static int Int(IDataRecord r, string name) { object v = r[name]; return v is DBNull ? -1 : Convert.ToInt32(v); }
        internal static string Str(IDataRecord r, string name) { object v = r[name]; return v is DBNull ? "" : Convert.ToString(v); }
        internal static bool Bool(IDataRecord r, string name) { object v = r[name]; return !(v is DBNull) && Convert.ToBoolean(v); }
        internal static DateTime Date(IDataRecord r, string name) { object v = r[name]; return v is DBNull ? DateTime.MinValue : Convert.ToDateTime(v); }
    }
}
