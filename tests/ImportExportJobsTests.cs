using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>Feeds aggregated by the schedule, the manager's import and export, search links and module export through the host's tools.</summary>
    public class ImportExportJobsTests : IClassFixture<SiteFixture>
    {
        private const string Manager = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=1&ModuleId=1&Token=";
        private readonly SiteFixture site;

        public ImportExportJobsTests(SiteFixture site) { this.site = site; }

        private static string Import(Browser admin, string type, string fileName, string file)
        {
            return admin.PostFile(Manager + "ImportExport", "ImportExport$cmdImportFormXml", new Dictionary<string, string> { { "ImportExport$rblImportType", type } }, "ImportExport$fuImportFormXml", fileName, Encoding.UTF8.GetBytes(file));
        }

        private static string HostTool(Browser admin, string module, string button, string content, string search)
        {
            return admin.PostBack("HostTools.aspx", button, new Dictionary<string, string> { { "ddlModules", module }, { "txtContent", content }, { "txtSearch", search } });
        }

        /// <summary>Title, categories (sorted) and tags of each article in the blog's export through the host's tools, sorted.</summary>
        private static string[] Articles(Browser admin)
        {
            string xml = WebUtility.HtmlDecode(HostTool(admin, "1", "cmdExport", "", ""));
            return Regex.Matches(xml, @"<Title><!\[CDATA\[(.*?)\]\]></Title>.*?<Categories><!\[CDATA\[(.*?)\]\]></Categories>.*?<Tags><!\[CDATA\[(.*?)\]\]></Tags>", RegexOptions.Singleline)
                .Cast<Match>().Select(m => m.Groups[1].Value + "|" + string.Join(",", m.Groups[2].Value.Split(',').OrderBy(c => c)) + "|" + m.Groups[3].Value).OrderBy(s => s).ToArray();
        }

        private static string Item(string title, string category, string tag)
        {
            return "<ArticleItem><Title><![CDATA[" + title + "]]></Title><ContentText><![CDATA[<p>" + title + " body</p>]]></ContentText><Categories><![CDATA[" + category + "]]></Categories>"
                + "<Status><![CDATA[1]]></Status><PublishTime><![CDATA[2026-01-01T00:00:00]]></PublishTime><EndTime><![CDATA[2036-01-01T00:00:00]]></EndTime><Tags><![CDATA[" + tag + "]]></Tags></ArticleItem>";
        }

        private static string ModuleXml(string articles, string settings)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><NorteNor_xBlog><ArticleList>" + articles + "</ArticleList><GallerySettingsEntityList>" + settings + "</GallerySettingsEntityList></NorteNor_xBlog>";
        }

        private static string Setting(string name, string value)
        {
            return "<GallerySettingsEntityItem><SettingName>" + name + "</SettingName><SettingValue>" + value + "</SettingValue></GallerySettingsEntityItem>";
        }

        [Fact]
        public void AFeedOfThreeItemsBecomesThreeArticlesOnce()
        {
            File.WriteAllText(Path.Combine(site.Site, "Portals", "0", "feed.xml"), "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Feed</title>"
                + string.Concat(new[] { "one", "two", "three" }.Select(n => "<item><title>Fetched " + n + "</title><link>http://127.0.0.1/feed/" + n + "</link><description>Item " + n + "</description><pubDate>Mon, 05 Jan 2026 10:00:00 GMT</pubDate></item>"))
                + "</channel></rss>");
            var admin = site.Open("admin", "admin123");
            admin.PostBack(Manager + "RssFeed_add", "RssFeed_add$cmdUpdate", new Dictionary<string, string> { { "RssFeed_add$txtTitle", "Local feed" }, { "RssFeed_add$txtUrl", site.BaseUrl + "Portals/0/feed.xml" }, { "RssFeed_add$cbActivation", "on" }, { "RssFeed_add$ddlCategories", "1" } });
            string list = admin.PostBack(Manager + "RssFeed", "RssFeed$cmdUpdate", new Dictionary<string, string> { { "RssFeed$cbScheduleEnabled", "on" }, { "RssFeed$txtTimeLapse", "6" }, { "RssFeed$txtRetryFrequency", "30" }, { "RssFeed$txtRetainScheduleHistory", "5" }, { "RssFeed$cbPublish", "on" } });
            Assert.Contains("<td>Local feed</td><td>Uncategorized</td>", list);
            Assert.Contains("The settings were saved.", list);

            Assert.Contains("feed.xml: 3 new article(s).", admin.Get("HostTools.aspx?runnow=1"));
            string second = admin.Get("HostTools.aspx?runnow=1");
            Assert.Contains("feed.xml: 0 new article(s).", second);
            Assert.Single(Regex.Matches(second, "xBlog RSSFeed Schedule</td><td>True</td>").Cast<Match>());
            Assert.Equal(new[] { "Fetched one|Uncategorized|", "Fetched three|Uncategorized|", "Fetched two|Uncategorized|" }, Articles(admin).Where(a => a.StartsWith("Fetched")));
        }

        [Fact]
        public void ArticlesExportedToXmlAndBlogMLImportIntoAFreshSite()
        {
            var admin = site.Open("admin", "admin123");
            HostTool(admin, "1", "cmdImport", ModuleXml(Item("Export one", "Rivers", "water") + Item("Export two", "Hills", "stone"), ""), "");
            string xml = admin.PostBack(Manager + "ImportExport", "ImportExport$cmdExportToXml", new Dictionary<string, string>());
            Assert.Contains("<Title><![CDATA[Export two]]></Title>", xml);
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(site.Site, "Portals", "0", "xBlog", "Export"), "ArticleListEntity_1_*.xml"));
            string blogml = admin.Get("DesktopModules/NorteNor_xBlog/Resource_BlogML.aspx?PortalId=0&TabId=1&ModuleId=1").TrimStart('\uFEFF');
            Assert.Contains("<tag ref=\"stone\" />", blogml);

            var expected = new[] { "Export one|Rivers|water", "Export two|Hills|stone" };
            using (var fresh = new SiteFixture())
            {
                var other = fresh.Open("admin", "admin123");
                Assert.Contains(Regex.Matches(blogml, "<post ").Count + " article(s) imported.", Import(other, "1", "blog.xml", blogml));
                Assert.Equal(expected, Articles(other).Where(a => a.StartsWith("Export ")));
                Assert.DoesNotContain("dnnFormWarning", Import(other, "0", "export.xml", xml));
                Assert.Equal(expected.Concat(expected).OrderBy(s => s), Articles(other).Where(a => a.StartsWith("Export ")));
            }
        }

        [Fact]
        public void WordPressAndNewsArticleFilesImportTwoPostsEach()
        {
            var admin = site.Open("admin", "admin123");
            string wxr = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><rss version=\"2.0\" xmlns:content=\"http://purl.org/rss/1.0/modules/content/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:wp=\"http://wordpress.org/export/1.2/\"><channel>"
                + "<wp:category><wp:term_id>1</wp:term_id><wp:category_nicename>travel</wp:category_nicename><wp:category_parent></wp:category_parent><wp:cat_name>Travel</wp:cat_name></wp:category>"
                + string.Concat(new[] { "Ferry", "Hut" }.Select(t => "<item><title>" + t + "</title><link>http://wp.example/" + t + "</link><guid>" + t + "</guid><description></description><dc:creator>author</dc:creator>"
                    + "<content:encoded><![CDATA[<p>" + t + "</p>]]></content:encoded><wp:post_date>2025-05-01 08:00:00</wp:post_date><wp:post_type>post</wp:post_type>"
                    + "<category domain=\"category\">Travel</category><category domain=\"post_tag\">trip</category></item>"))
                + "</channel></rss>";
            Import(admin, "2", "wordpress.xml", wxr);
            string news = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Articles>"
                + string.Concat(new[] { "Harbour", "Market" }.Select(t => "<Article><Title>" + t + "</Title><Summary>" + t + "</Summary><NumberOfViews>3</NumberOfViews><StartDate>2025-03-01 09:00:00</StartDate>"
                    + "<EndDate></EndDate><ImageUrl></ImageUrl><IsFeatured>False</IsFeatured><IsDraft>False</IsDraft><URL>http://news.example/" + t + "</URL><Author>admin</Author>"
                    + "<Pages><Page><PageText>" + t + " text</PageText></Page></Pages><Categories><Category>Town</Category><Category>Sea</Category></Categories></Article>"))
                + "</Articles>";
            Import(admin, "3", "news.xml", news);

            var articles = Articles(admin);
            Assert.Contains("Ferry|Travel|trip", articles);
            Assert.Contains("Hut|Travel|trip", articles);
            Assert.Contains("Harbour|Sea,Town|", articles);
            Assert.Contains("Market|Sea,Town|", articles);
        }

        [Fact]
        public void AWrongFileShowsTheImportersMessage()
        {
            var admin = site.Open("admin", "admin123");
            Assert.Contains("Only .xml files can be imported.", Import(admin, "0", "notes.txt", "plain text"));
            Assert.Contains("Choose a file that is not empty.", Import(admin, "0", "empty.xml", ""));
            Assert.Contains("The file is not in the chosen format.", Import(admin, "1", "news.xml", "<?xml version=\"1.0\"?><Articles />"));
        }

        [Fact]
        public void SearchLinksOpenTheArticleAlsoAfterItsUrlNameChanges()
        {
            var admin = site.Open("admin", "admin123");
            HostTool(admin, "1", "cmdImport", ModuleXml(Item("Wombat burrows", "Animals", "wombat"), ""), "");
            string link = Regex.Match(HostTool(admin, "1", "cmdSearch", "", "Wombat"), "<a href=\"/(Default.aspx\\?tabid=1&ArticleID=\\d+)\">Wombat burrows</a>").Groups[1].Value;
            Assert.Contains("<h1 class=\"xblog-title\">Wombat burrows</h1>", admin.Get(link));

            HostTool(admin, "1", "cmdImport", ModuleXml("", Setting("SEOSettings.ArticleUrl", "Post")), "");
            link = Regex.Match(HostTool(admin, "1", "cmdSearch", "", "Wombat"), "<a href=\"/(Default.aspx\\?tabid=1&Post=\\d+)\">Wombat burrows</a>").Groups[1].Value;
            Assert.Contains("<h1 class=\"xblog-title\">Wombat burrows</h1>", admin.Get(link));
            HostTool(admin, "1", "cmdImport", ModuleXml("", Setting("SEOSettings.ArticleUrl", "ArticleID")), "");
        }

        [Fact]
        public void TheDashBoardSettingsComeBackInItsExport()
        {
            var admin = site.Open("admin", "admin123");
            Assert.Contains("Imported.", HostTool(admin, "12", "cmdImport", ModuleXml("", Setting("xBlog_DashBoard_Probe", "kept")), ""));
            Assert.Contains("<SettingName><![CDATA[xBlog_DashBoard_Probe]]></SettingName>", WebUtility.HtmlDecode(HostTool(admin, "12", "cmdExport", "", "")));
        }
    }
}
