using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>Jobs run from their real start: pages of the host site, started as start.sh does.</summary>
    public class SiteJobsTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public SiteJobsTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void ArticleInTheDatabaseIsListedOnTheBlogPageUnderTheTrialNoticeAndOpens()
        {
            var article = new NorteNor_xBlog_Articles { Title = "Listed article " + Guid.NewGuid().ToString("N"), Summary = "Summary", ModuleId = 1, Status = 1, CreateUser = 1, PublishTime = DateTime.UtcNow.AddDays(-1) };
            site.InDatabase(() => article.Insert());

            string list = site.Open(null, null).Get("Default.aspx?tabid=1");
            Assert.Contains("ArticleID=" + article.ID + "\">" + article.Title + "</a>", list);
            Assert.Contains("Trial edition", list);
            Assert.Contains("<link href=\"" + site.BaseUrl + "Default.aspx?tabid=1\" rel=\"canonical\" />", list);
            Assert.Contains("<title>" + article.Title + "</title>", site.Open(null, null).Get(WebUtility.HtmlDecode(Regex.Match(list, "<a class=\"xblog-rss\" href=\"([^\"]+)\"").Groups[1].Value)));
            Assert.Contains("<meta name=\"robots\" content=\"noindex\"", site.Open(null, null).Get("Default.aspx?tabid=1&SearchTag=none" + article.ID));
            Assert.Contains("<h1 class=\"xblog-title\">" + article.Title + "</h1>", site.Open(null, null).Get("Default.aspx?tabid=1&ArticleID=" + article.ID));
        }

        [Fact]
        public void UnpublishedArticleSendsToTheNoticePage()
        {
            var draft = new NorteNor_xBlog_Articles { Title = "Draft " + Guid.NewGuid().ToString("N"), ModuleId = 1, Status = 0, CreateUser = 1, PublishTime = DateTime.UtcNow.AddDays(-1) };
            site.InDatabase(() => draft.Insert());

            string notice = site.Open(null, null).Get("Default.aspx?tabid=1&ArticleID=" + draft.ID);
            Assert.Contains("<div class=\"dnnFormMessage dnnFormWarning\">This article is not published.</div>", notice);
            Assert.Contains("<meta name=\"robots\" content=\"noindex\"", notice);
        }

        [Fact]
        public void ArticleForARoleIsListedOnlyForThatRole()
        {
            var members = new NorteNor_xBlog_Articles { Title = "Members " + Guid.NewGuid().ToString("N"), ModuleId = 1, Status = 1, CreateUser = 1, Per_AllUsers = 1, Per_Roles = "Subscribers", PublishTime = DateTime.UtcNow.AddDays(-1) };
            var others = new NorteNor_xBlog_Articles { Title = "Others " + Guid.NewGuid().ToString("N"), ModuleId = 1, Status = 1, CreateUser = 1, Per_AllUsers = 1, Per_Roles = "Subscribers Plus", PublishTime = DateTime.UtcNow.AddDays(-1) };
            site.InDatabase(() => { members.Insert(); others.Insert(); });

            string list = site.Open("user", "user123").Get("Default.aspx?tabid=1");
            Assert.Contains(members.Title, list);
            Assert.DoesNotContain(others.Title, list);
            Assert.DoesNotContain(members.Title, site.Open(null, null).Get("Default.aspx?tabid=1"));
        }

        [Fact]
        public void WidgetBoundToTheBlogInItsSettingsKeepsTheBinding()
        {
            var admin = site.Open("admin", "admin123");
            string url = "Default.aspx?tabid=1&ctl=Settings&mid=2";
            Assert.Contains("<option value=\"1-1\">Blog -&gt; xBlog</option>", admin.Get(url));

            admin.PostBack(url, "cmdUpdate2", new Dictionary<string, string> { { "ctr2$ddlModule", "1-1" } });

            Assert.Contains("<option selected=\"selected\" value=\"1-1\">Blog -&gt; xBlog</option>", site.Open("admin", "admin123").Get(url));
        }
    }
}
