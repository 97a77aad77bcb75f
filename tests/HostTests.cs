using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using DotNetNuke.Common;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security.Membership;
using DotNetNuke.Security.Roles;
using DotNetNuke.Services.Scheduling;
using Xunit;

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

    public class CountingJob : SchedulerClient
    {
        public static int Runs;

        public CountingJob(ScheduleHistoryItem item) { ScheduleHistoryItem = item; }

        public override void DoWork()
        {
            Runs++;
            ScheduleHistoryItem.Succeeded = true;
            ScheduleHistoryItem.AddLogNote("done");
        }
    }

    public class HostTests : IClassFixture<HostDatabase>
    {
        private readonly HostDatabase db;

        public HostTests(HostDatabase db) { this.db = db; }

        [Fact]
        public void ModuleSettingWrittenIsReadBackByANewController()
        {
            new ModuleController().UpdateModuleSetting(7, "xBlog_SkinName", "Default");
            new ModuleController().UpdateModuleSetting(7, "xBlog_SkinName", "Dark");
            new ModuleController().UpdateModuleSetting(8, "xBlog_SkinName", "Other");

            var settings = new ModuleController().GetModuleSettings(7);
            Assert.Equal("Dark", settings["xBlog_SkinName"]);
            Assert.Single(settings);
        }

        [Fact]
        public void SignInAndRoleMembersComeFromTheDatabase()
        {
            db.Execute("INSERT INTO Users (Username, DisplayName, Email, Password) VALUES ('writer', 'Writer', 'writer@localhost', '2bb80d537b1da3e38bd30361aa855686bde0eacd7162fef6a25fe97bf527a25b')",
                "INSERT INTO UserPortals (UserId, PortalId, Authorised) SELECT UserID, 0, 1 FROM Users WHERE Username = 'writer'",
                "INSERT INTO Roles (PortalID, RoleName) VALUES (0, 'Authors')",
                "INSERT INTO UserRoles (UserID, RoleID) SELECT u.UserID, r.RoleID FROM Users u, Roles r WHERE u.Username = 'writer' AND r.RoleName = 'Authors'");
            var status = UserLoginStatus.LOGIN_SUCCESS;

            Assert.Null(UserController.ValidateUser(0, "writer", "wrong", "DNN", "", "", "127.0.0.1", ref status));
            Assert.Equal(UserLoginStatus.LOGIN_FAILED, status);
            var user = UserController.ValidateUser(0, "writer", "secret", "DNN", "", "", "127.0.0.1", ref status);
            Assert.Equal(UserLoginStatus.LOGIN_SUCCESS, status);
            Assert.True(user.IsInRole("Authors"));
            Assert.Equal("writer@localhost", new RoleController().GetUsersByRole(0, "Authors").Single().Email);
        }

        [Fact]
        public void NavigateUrlKeepsEveryKeyValuePair()
        {
            string url = Globals.NavigateURL(5, "", "ArticleID=42", "page=2");
            var query = HttpUtility.ParseQueryString(new Uri(new Uri("http://localhost"), url).Query);

            Assert.Equal("5", query["tabid"]);
            Assert.Equal("42", query["ArticleID"]);
            Assert.Equal("2", query["page"]);
            Assert.Null(query["ctl"]);
        }

        [Fact]
        public void ScheduleRegisteredByTypeNameRunsAndRecordsSuccess()
        {
            var provider = SchedulingProvider.Instance();
            string type = typeof(CountingJob).FullName + "," + typeof(CountingJob).Assembly.GetName().Name;
            int id = provider.AddSchedule(new ScheduleItem { TypeFullName = type, TimeLapse = 6, TimeLapseMeasurement = "h", RetryTimeLapse = 30, RetryTimeLapseMeasurement = "m", RetainHistoryNum = 1, Enabled = true, ObjectDependencies = "" });

            var item = provider.GetSchedule(type, "");
            Assert.Equal(id, item.ScheduleID);
            int before = CountingJob.Runs;
            var history = provider.RunScheduleItemNow(item);

            Assert.Equal(before + 1, CountingJob.Runs);
            Assert.True(history.Succeeded);
            Assert.Contains("done", history.LogNotes);
        }
    }
}
