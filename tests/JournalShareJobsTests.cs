using System.Collections.Generic;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>Writing an article: the journal share, through the host's journal.</summary>
    public class JournalShareJobsTests : IClassFixture<SiteFixture>
    {
        private const string Manager = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=1&ModuleId=1&language=&Token=";
        private readonly SiteFixture site;

        public JournalShareJobsTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void PublishingWithTheJournalBoxTickedPostsTheArticleToTheJournal()
        {
            var admin = site.Open("admin", "admin123");
            Assert.Contains("The settings were saved.", admin.PostBack(Manager + "Extend_Share&ConfigName=Share", "Extend_Share$cmdUpdate", new Dictionary<string, string> { { "CtlShareEnable", "Journal" } }));
            Assert.Contains("The article \"Journal day\" was saved.", admin.PostBack(Manager + "Article", "Article$cmdPublish", new Dictionary<string, string>
            {
                { "Article$txtTitle", "Journal day" }, { "Article$txtSummary", "A day written to the journal." }, { "Article$txtContentText", "<p>Body</p>" },
                { "Article$ddlArticleStatus", "1" }, { "Article$cbPermissionsAllUsers", "on" }, { "Article$cbJournalPost", "on" }, { "Article$ddlJournalView", "1" }
            }));
            Assert.Matches("<td>Site Administrator</td><td><a href=\"http://[^\"]+ArticleID=1\">Journal day</a></td><td>A day written to the journal.</td><td>-1</td><td>C,</td>", admin.Get("HostTools.aspx"));
        }
    }
}
