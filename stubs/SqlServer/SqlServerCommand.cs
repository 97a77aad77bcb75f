// Stand-in for a SQL Server command: rewrites the T-SQL text for SQLite, keeps stored procedures
// in a table of its own and runs their bodies, and binds @name parameters (stored procedures
// also by position).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer.StandIn
{
    public sealed class SqlServerCommand : DbCommand
    {
        const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;
        static readonly Regex CreateProc = new Regex(@"^\s*(?:CREATE(?:\s+OR\s+ALTER)?|ALTER)\s+PROC(?:EDURE)?\s+([\w.\[\]]+)(.*?)\bAS\b(.*)$", Opt);
        static readonly Regex DropProc = new Regex(@"^\s*(?:IF\s+EXISTS\s*\(.*\)\s*)?DROP\s+PROC(?:EDURE)?\s+(?:IF\s+EXISTS\s+)?([\w.\[\]]+)\s*;?\s*$", Opt);
        static readonly Regex Exec = new Regex(@"^\s*EXEC(?:UTE)?\s+([\w.\[\]]+)(.*?);?\s*$", Opt);
        static readonly Regex Block = new Regex(@"^\s*BEGIN\b(.*)\bEND\s*;?\s*$", Opt);

        readonly SqliteCommand holder = new SqliteCommand();

        public override string CommandText { get; set; } = "";
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection => holder.Parameters;

        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new SqliteParameter();

        public override int ExecuteNonQuery()
        {
            using (var r = ExecuteDbDataReader(CommandBehavior.Default))
            {
                while (r.NextResult()) { }
                return r.RecordsAffected;
            }
        }

        public override object ExecuteScalar()
        {
            using (var r = ExecuteDbDataReader(CommandBehavior.Default))
                return r.Read() ? r.GetValue(0) : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var conn = (SqlServerConnection)Connection;
            var run = conn.Inner.CreateCommand();
            run.CommandTimeout = CommandTimeout;
            run.Transaction = (Transaction as SqlServerTransaction)?.Inner;
            var args = holder.Parameters.Cast<SqliteParameter>().Where(p => p.Direction != ParameterDirection.ReturnValue)
                .Select(p => new KeyValuePair<string, object>(Name(p.ParameterName), p.Value)).ToList();
            string text = CommandText;
            Match m;
            if (CommandType == CommandType.StoredProcedure)
                text = Procedure(run, text, args);
            else if ((m = CreateProc.Match(text)).Success)
            {
                var body = Block.Match(m.Groups[3].Value);
                string ps = string.Join(",", Regex.Matches(m.Groups[2].Value, @"@\w+").Cast<Match>().Select(x => x.Value));
                Store(run, "INSERT OR REPLACE INTO StandIn_Procedures(Name, Params, Body) VALUES(@n, @p, @b)", ProcName(m.Groups[1].Value), ps, body.Success ? body.Groups[1].Value : m.Groups[3].Value);
                text = "SELECT 1 WHERE 0";
                args.Clear();
            }
            else if ((m = DropProc.Match(text)).Success)
            {
                Store(run, "DELETE FROM StandIn_Procedures WHERE Name = @n", ProcName(m.Groups[1].Value), null, null);
                text = "SELECT 1 WHERE 0";
                args.Clear();
            }
            else if ((m = Exec.Match(text)).Success)
            {
                var values = new List<KeyValuePair<string, object>>();
                foreach (string a in TSql.SplitList(m.Groups[2].Value))
                {
                    var named = Regex.Match(a, @"^\s*(@\w+)\s*=(.*)$", Opt);
                    run.CommandText = "SELECT " + TSql.Rewrite(named.Success ? named.Groups[2].Value : a);
                    Bind(run, args);
                    values.Add(new KeyValuePair<string, object>(named.Success ? named.Groups[1].Value : "", run.ExecuteScalar()));
                }
                text = Procedure(run, m.Groups[1].Value, values);
                args = values;
            }
            run.CommandText = TSql.Rewrite(text);
            Bind(run, args);
            return new SqlServerDataReader(run.ExecuteReader(behavior & ~CommandBehavior.CloseConnection),
                (behavior & CommandBehavior.CloseConnection) != 0 ? conn : null);
        }

        static string Name(string name) => string.IsNullOrEmpty(name) || "@:$".IndexOf(name[0]) >= 0 ? name : "@" + name;

        static string ProcName(string name) => name.Replace("[", "").Replace("]", "").Split('.').Last();

        static void Store(SqliteCommand run, string sql, string name, string ps, string body)
        {
            run.CommandText = "CREATE TABLE IF NOT EXISTS StandIn_Procedures(Name TEXT PRIMARY KEY COLLATE NOCASE, Params TEXT, Body TEXT)";
            run.ExecuteNonQuery();
            run.CommandText = sql;
            run.Parameters.Clear();
            run.Parameters.AddWithValue("@n", name);
            run.Parameters.AddWithValue("@p", ps);
            run.Parameters.AddWithValue("@b", body);
            run.ExecuteNonQuery();
        }

        // Loads the body of a stored procedure and names the arguments after its parameters:
        // an argument whose name the procedure does not declare takes the name at its position.
        static string Procedure(SqliteCommand run, string name, List<KeyValuePair<string, object>> args)
        {
            run.CommandText = "SELECT Params, Body FROM StandIn_Procedures WHERE Name = @n";
            run.Parameters.Clear();
            run.Parameters.AddWithValue("@n", ProcName(name));
            string[] ps;
            string body;
            try
            {
                using (var r = run.ExecuteReader())
                {
                    if (!r.Read()) throw new InvalidOperationException("Could not find stored procedure '" + name + "'.");
                    ps = r.GetString(0).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    body = r.GetString(1);
                }
            }
            catch (SqliteException e)
            {
                throw new InvalidOperationException("Could not find stored procedure '" + name + "'.", e);
            }
            for (int i = 0; i < args.Count && i < ps.Length; i++)
                if (!ps.Contains(args[i].Key, StringComparer.OrdinalIgnoreCase))
                    args[i] = new KeyValuePair<string, object>(ps[i], args[i].Value);
            foreach (string p in ps)
                if (!args.Any(a => string.Equals(a.Key, p, StringComparison.OrdinalIgnoreCase)))
                    args.Add(new KeyValuePair<string, object>(p, DBNull.Value));
            return body;
        }

        static void Bind(SqliteCommand run, List<KeyValuePair<string, object>> args)
        {
            run.Parameters.Clear();
            foreach (var a in args)
            {
                object v = a.Value ?? DBNull.Value;
                if (v is DateTime d) v = d.ToString(TSql.DateFormat, CultureInfo.InvariantCulture);
                else if (v is Enum) v = Convert.ToInt64(v);
                run.Parameters.Add(new SqliteParameter(a.Key, v));
            }
        }
    }
}
