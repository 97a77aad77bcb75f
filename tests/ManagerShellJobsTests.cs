using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>The manager shell, opened from the blog page's manager link.</summary>
    public class ManagerShellJobsTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public ManagerShellJobsTests(SiteFixture site) { this.site = site; }

        private static string ManagerLink(string blogPage)
        {
            return WebUtility.HtmlDecode(Regex.Match(blogPage, "href=\"/(DesktopModules/NorteNor_xBlog/Index_Manager.aspx\\?PortalId=0&amp;TabId=1&amp;ModuleId=1&amp;language=)\"").Groups[1].Value);
        }

        [Fact]
        public void ManagerLinkOpensTheShellWithTheMenuThatTheUserMaySee()
        {
            var admin = site.Open("admin", "admin123");
            string shell = admin.Get(ManagerLink(admin.Get("Default.aspx?tabid=1")));
            Assert.Contains("<title>\n\tAll articles - xBlog - Blog\n</title>", shell.Replace("\r", ""));
            Assert.Contains("<span class=\"title\"> E-mail settings </span>", shell);
            Assert.Contains("| Trial version</a>", shell);

            var author = site.Open("author", "author123");
            string authorShell = author.Get(ManagerLink(author.Get("Default.aspx?tabid=1")));
            Assert.Contains("<span class=\"title\"> Write an article </span>", authorShell);
            Assert.DoesNotContain("Token=EmailSetting", authorShell);
            Assert.Contains("You are not permitted to access this page.", author.Get(ManagerLink(author.Get("Default.aspx?tabid=1")) + "&Token=Setting"));
        }

        [Fact]
        public void ThoseWhoMayNotEditAreSentToSignInAndBackToTheShell()
        {
            string shell = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=1&ModuleId=1&Token=Tags";
            Assert.Contains("name=\"txtPassword\"", site.Open("user", "user123").Get(shell));
            var visitor = site.Open(null, null);
            string login = WebUtility.HtmlDecode(Regex.Match(visitor.Get(shell), "<form method=\"post\" action=\"(Login.aspx\\?returnurl=[^\"]+)\"").Groups[1].Value);
            string back = visitor.PostBack(login, "cmdLogin", new Dictionary<string, string> { { "txtUsername", "author" }, { "txtPassword", "author123" } });
            Assert.Contains("Tags - xBlog - Blog", back);
        }

        [Fact]
        public void ErrorTokenShowsTheErrorPanelAndAnUnknownTokenNoPanel()
        {
            var admin = site.Open("admin", "admin123");
            string url = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=1&ModuleId=1&Token=";
            Assert.Contains("An error occurred while loading this page.", admin.Get(url + "error"));
            string unknown = admin.Get(url + "NoSuchScreen");
            Assert.Matches("<div class=\"manager-content\">\\s*<span id=\"lblMessage\"[^>]*>\\s*</span>\\s*</div>|<div class=\"manager-content\">\\s*</div>", unknown);
        }
    }
}
