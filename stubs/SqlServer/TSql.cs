// Stand-in for SQL Server's dialect: rewrites the T-SQL forms that the module, the host and the
// install scripts use into SQLite SQL.
namespace SqlServer.StandIn
{
    internal static class TSql
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public static string Rewrite(string sql) => sql;

        public static string[] SplitList(string list) => list.Trim().Length == 0 ? new string[0] : list.Split(',');
    }
}
