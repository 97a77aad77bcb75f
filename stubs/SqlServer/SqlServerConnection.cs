// Stand-in for a SQL Server connection: opens the SQLite file named by "Data Source"
// (|DataDirectory| taken from the AppDomain, backslashes accepted); other keys are ignored.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace SqlServer.StandIn
{
    public sealed class SqlServerConnection : DbConnection
    {
        internal SqliteConnection Inner;

        public override string ConnectionString { get; set; } = "";
        public override string Database => "main";
        public override string DataSource => FilePath();
        public override string ServerVersion => Inner?.ServerVersion;
        public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;
        protected override DbProviderFactory DbProviderFactory => SqlServerFactory.Instance;

        string FilePath()
        {
            var b = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            string path = Convert.ToString(b.ContainsKey("Data Source") ? b["Data Source"] : b.ContainsKey("Server") ? b["Server"] : "");
            string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            path = path.Replace("|DataDirectory|", dir + Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
            return path.Replace(new string(Path.DirectorySeparatorChar, 2), Path.DirectorySeparatorChar.ToString());
        }

        // Write-ahead logging lets one connection write while another still reads.
        public override void Open()
        {
            if (Inner == null) Inner = new SqliteConnection("Data Source=" + FilePath() + ";BinaryGUID=False;Default Timeout=30;Journal Mode=WAL");
            if (Inner.State != ConnectionState.Open) Inner.Open();
        }

        public override void Close() => Inner?.Close();

        protected override void Dispose(bool disposing)
        {
            if (disposing) { Inner?.Dispose(); Inner = null; }
            base.Dispose(disposing);
        }

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        protected override DbCommand CreateDbCommand() => new SqlServerCommand { Connection = this };

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            new SqlServerTransaction(this, Inner.BeginTransaction(isolationLevel == IsolationLevel.Serializable ? isolationLevel : IsolationLevel.ReadCommitted));
    }

    public sealed class SqlServerTransaction : DbTransaction
    {
        readonly SqlServerConnection connection;
        internal readonly SqliteTransaction Inner;

        internal SqlServerTransaction(SqlServerConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
