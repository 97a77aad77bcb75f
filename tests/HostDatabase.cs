using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>The host's tables, dropped and made afresh from its install script, through the SiteSqlServer connection.</summary>
    public class HostDatabase
    {
        public HostDatabase()
        {
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Install", "Host.SqlDataProvider")).Replace("{databaseOwner}", "dbo.").Replace("{objectQualifier}", "");
            var drops = Regex.Matches(script, @"CREATE (TABLE|VIEW) (\S+)").Cast<Match>().Select(m => "DROP " + m.Groups[1].Value + " IF EXISTS " + m.Groups[2].Value);
            Execute(drops.Concat(Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline)).ToArray());
        }

        public void Execute(params string[] batches)
        {
            var cs = ConfigurationManager.ConnectionStrings["SiteSqlServer"];
            using (var conn = DbProviderFactories.GetFactory(cs.ProviderName).CreateConnection())
            {
                conn.ConnectionString = cs.ConnectionString;
                conn.Open();
                foreach (string batch in batches.Where(b => b.Trim().Length > 0))
                {
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = batch;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
