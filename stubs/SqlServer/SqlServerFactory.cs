// Stand-in for the SQL Server ADO.NET provider: registered under the invariant name
// SqlServer.StandIn (web.config, tests/app.config), it hands every command to SQLite through
// Mono.Data.Sqlite.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServer.StandIn
{
    public sealed class SqlServerFactory : DbProviderFactory
    {
        public static readonly SqlServerFactory Instance = new SqlServerFactory();

        public override DbConnection CreateConnection() => new SqlServerConnection();
        public override DbCommand CreateCommand() => new SqlServerCommand();
        public override DbParameter CreateParameter() => new SqliteParameter();
    }
}
