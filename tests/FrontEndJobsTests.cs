using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>The front end run from the started site: the article view with comments, the ArticleDetails module, the side widgets and their Options screens.</summary>
    public class FrontEndJobsTests : IClassFixture<SiteFixture>
    {
        // Module ids of the installed site: the blog, its side widgets, the article details.
        const int Blog = 1, Archive = 2, Author = 3, Calendar = 4, Category = 5, Search = 6, Tags = 8, TopList = 9, Views = 10, Details = 11;
        static readonly object seedLock = new object();
        static string seededSite;
        static int kitchen;

        private readonly SiteFixture site;

        public FrontEndJobsTests(SiteFixture site) { this.site = site; }

        /// <summary>Two articles in two categories with tags (once per site); the widgets bound to the blog.</summary>
        private void Seed()
        {
            lock (seedLock)
            {
                if (seededSite == site.Site) return;
                site.InDatabase(() =>
                {
                    var garden = new NorteNor_xBlog_Categorys { Name = "Garden", ModuleId = Blog };
                    var kitchenItem = new NorteNor_xBlog_Categorys { Name = "Kitchen", ModuleId = Blog };
                    garden.Insert();
                    kitchenItem.Insert();
                    kitchen = kitchenItem.ID;
                    var tomatoes = new NorteNor_xBlog_Articles { Title = "Growing tomatoes", Summary = "Sun", Tags = "tomato,sun", ModuleId = Blog, Status = 1, CreateUser = 3, ViewCount = 100000, PublishTime = DateTime.Now.Date };
                    var bread = new NorteNor_xBlog_Articles { Title = "Baking bread", Summary = "Yeast", Tags = "bread", ModuleId = Blog, Status = 1, CreateUser = 2, CommentCount = 50000, Feature = 1, PublishTime = DateTime.Now.Date.AddMonths(-2) };
                    tomatoes.Insert();
                    bread.Insert();
                    new NorteNor_xBlog_Category_Relationships { ArticleID = tomatoes.ID, CategoryID = garden.ID }.Insert();
                    new NorteNor_xBlog_Category_Relationships { ArticleID = bread.ID, CategoryID = kitchen }.Insert();
                    foreach (string tag in new[] { "tomato", "sun", "bread" })
                        new NorteNor_xBlog_Tags { ContentText = tag, QuoteCount = 1, ModuleId = Blog }.Insert();
                    foreach (int widget in new[] { Archive, Author, Calendar, Category, Search, Tags, TopList, Views })
                    {
                        new ModuleController().UpdateModuleSetting(widget, "xBlog_ModuleID", Blog.ToString());
                        new ModuleController().UpdateModuleSetting(widget, "xBlog_TabID", "1");
                    }
                });
                seededSite = site.Site;
            }
        }

        private void Setting(int module, string name, string value)
        {
            site.InDatabase(() => new ModuleController().UpdateModuleSetting(module, name, value));
        }

        private NorteNor_xBlog_Articles Article(string title)
        {
            var article = new NorteNor_xBlog_Articles { Title = title + " " + Guid.NewGuid().ToString("N"), ModuleId = Blog, Status = 1, CreateUser = 3, PublishTime = DateTime.UtcNow.AddDays(-1) };
            site.InDatabase(() => article.Insert());
            return article;
        }

        private List<NorteNor_xBlog_Comments> Comments(int articleId)
        {
            List<NorteNor_xBlog_Comments> list = null;
            site.InDatabase(() => { int count; var q = new QueryParam(); q.Orderfld = "ID"; q.Where.Add(new SearchParam("ArticleID", articleId, SearchType.Equal)); list = NorteNor_xBlog_Comments.FindAll(q, out count); });
            return list.OrderBy(c => c.ID).ToList();
        }

        /// <summary>The mail to the address that holds the text, waited for (the module sends from a background queue); its subject and decoded body.</summary>
        private string Mail(string to, string text)
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                foreach (string file in Directory.GetFiles(Path.Combine(site.Site, "App_Data", "Mail"), "*.eml"))
                {
                    string mail = File.ReadAllText(file);
                    string body = mail.Substring(mail.IndexOf("\r\n\r\n") + 4);
                    try { body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\r\n", ""))); } catch (FormatException) { }
                    if (mail.Contains("To: " + to) && body.Contains(text)) return Regex.Match(mail, "Subject: (.*)\r").Groups[1].Value + "\n" + body;
                }
            return null;
        }

        private static string Section(string page, string start, string end)
        {
            int i = page.IndexOf(start);
            Assert.True(i >= 0, "no " + start);
            return page.Substring(i, page.IndexOf(end, i) - i);
        }

        /// <summary>A LinkButton (cmdUpdate of the Options screens) posts its id as the event target.</summary>
        private static void Update(Browser admin, int module, Dictionary<string, string> values)
        {
            values["__EVENTTARGET"] = "ctr" + module + "$cmdUpdate";
            admin.PostBack("Default.aspx?tabid=1&ctl=Options&mid=" + module, "ctr" + module + "$cmdUpdate", values);
        }

        [Fact]
        public void VisitorCommentsAndRepliesAndTheAuthorAndTheRepliedGetMails()
        {
            Setting(Blog, "xBlog_EnabledComment", "1");
            Setting(Blog, "xBlog_CommentInitialstate", "1");
            var article = Article("Comment target");
            string url = "Default.aspx?tabid=1&ArticleID=" + article.ID;
            var visitor = site.Open(null, null);

            string page = visitor.PostBack(url, "ctr1$ctl00$SubmitButton", new Dictionary<string, string> { { "CtlTextArea1", "Lovely tomatoes" }, { "CtlTextUserName1", "Visitor" }, { "CtlTextEmail1", "visitor@example.org" } });
            Assert.Contains("Comments have been submitted successfully.", page);
            Assert.Contains("<strong>Visitor</strong>", page);
            var first = Comments(article.ID).Single();
            Assert.Equal(new object[] { "Lovely tomatoes", "visitor@example.org", 1, 0 }, new object[] { first.ContentText, first.Email, first.Status, first.ParentID });
            Assert.Contains("Reply('Visitor'," + first.ID + ")", page);
            Assert.NotNull(Mail("author@example.com", "<blockquote>Lovely tomatoes</blockquote>"));

            page = visitor.PostBack(url, "ctr1$ctl00$SubmitButton", new Dictionary<string, string> { { "CtlTextArea1", "@Visitor thanks" }, { "CtlTextUserName1", "Replier" }, { "CtlTextEmail1", "replier@example.org" }, { "ctr1$ctl00$hfReply_ID", first.ID.ToString() }, { "ctr1$ctl00$hfReply_UserName", "Visitor" } });
            Assert.Matches("<div class=\"xblog-comment xblog-reply\"><strong>Replier</strong>[^<]*<p>@Visitor thanks</p>", page);
            Assert.Equal(first.ID, Comments(article.ID).Last().ParentID);
            Assert.StartsWith("New reply to your comment on \"" + article.Title + "\"", Mail("visitor@example.org", "<blockquote>@Visitor thanks</blockquote>"));

            site.Open("author", "author123").PostBack(url, "ctr1$ctl00$SubmitButton", new Dictionary<string, string> { { "CtlTextArea1", "@Visitor from the author" }, { "ctr1$ctl00$hfReply_ID", first.ID.ToString() }, { "ctr1$ctl00$hfReply_UserName", "Visitor" } });
            Assert.NotNull(Mail("visitor@example.org", "<blockquote>@Visitor from the author</blockquote>"));

            Action<string> authorName = name => site.InDatabase(() => { var author = UserController.GetUserById(0, 3); author.DisplayName = name; UserController.UpdateUser(0, author); });
            authorName("Blog O'Author");
            page = site.Open("author", "author123").PostBack(url, "ctr1$ctl00$SubmitButton", new Dictionary<string, string> { { "CtlTextArea1", "Signed" } });
            authorName("Blog Author");
            Assert.Contains("<strong>Blog O'Author</strong>", page);
            Assert.DoesNotContain("Reply('Blog O'Author'", page);

            Setting(Blog, "xBlog_LoginComment", "1");
            visitor.PostBack(url, "ctr1$ctl00$SubmitButton", new Dictionary<string, string> { { "CtlTextArea1", "Signed out" }, { "CtlTextUserName1", "Visitor" }, { "CtlTextEmail1", "visitor@example.org" } });
            Setting(Blog, "xBlog_LoginComment", "0");
            Setting(Blog, "xBlog_EnabledComment", "0");
            visitor.PostBack(url, "ctr1$ctl00$SubmitButton", new Dictionary<string, string> { { "CtlTextArea1", "While closed" }, { "CtlTextUserName1", "Visitor" }, { "CtlTextEmail1", "visitor@example.org" } });
            Assert.Equal(4, Comments(article.ID).Count);
        }

        [Fact]
        public void EmptyCommentStoresNothingAndClaimsNoSuccess()
        {
            Setting(Blog, "xBlog_EnabledComment", "1");
            var article = Article("Empty comment");
            string page = site.Open(null, null).PostBack("Default.aspx?tabid=1&ArticleID=" + article.ID, "ctr1$ctl00$SubmitButton", new Dictionary<string, string> { { "CtlTextArea1", "" }, { "CtlTextUserName1", "Nobody" } });
            Assert.DoesNotContain("Comments have been submitted successfully.", page);
            Assert.Empty(Comments(article.ID));
        }

        [Fact]
        public void RecaptchaOnTheArticlePageRefusesABadTokenAndLetsAGoodCommentWaitForModeration()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var verifier = new HttpListener();
            verifier.Prefixes.Add("http://127.0.0.1:" + port + "/recaptcha/");
            verifier.Start();
            new Thread(() =>
            {
                while (verifier.IsListening)
                    try
                    {
                        var context = verifier.GetContext();
                        string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                        byte[] answer = Encoding.UTF8.GetBytes(form.Contains("response=good") && form.Contains("secret=s3cret") ? "{\"success\": true, \"score\": 0.9}" : "{\"success\": false}");
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                    catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                Setting(Blog, "xBlog_EnabledComment", "1");
                Setting(Details, "xBlog_ModuleID", Blog.ToString());
                Setting(Details, "xBlog_TabID", "1");
                Setting(Details, "xBlog_CommentInitialstate", "0");
                Setting(Details, "xBlog_Recaptcha_v3_Enable", "true");
                Setting(Details, "xBlog_Recaptcha_v3_SecretKey", "s3cret");
                Setting(Details, "xBlog_Recaptcha_v3_BaseAddress", "http://127.0.0.1:" + port + "/recaptcha");
                var article = Article("Guarded");
                string url = "Default.aspx?tabid=2&ArticleID=" + article.ID;
                var values = new Dictionary<string, string> { { "CtlTextArea1", "Am I human?" }, { "CtlTextUserName1", "Bot" }, { "CtlTextEmail1", "bot@example.org" }, { "ctr11$ctl00$hfGoogleRecaptchaResponse", "bad" } };

                Assert.Contains("The human verification failed", site.Open(null, null).PostBack(url, "ctr11$ctl00$SubmitButton", values));
                Assert.Empty(Comments(article.ID));

                values["ctr11$ctl00$hfGoogleRecaptchaResponse"] = "good";
                string page = site.Open(null, null).PostBack(url, "ctr11$ctl00$SubmitButton", values);
                Assert.Contains("Comment submitted and will be displayed after review.", page);
                Assert.DoesNotContain("<strong>Bot</strong>", page);
                Assert.Equal(0, Comments(article.ID).Single().Status);
            }
            finally { verifier.Stop(); }
        }

        [Fact]
        public void ArticlePageBoundInItsSettingsShowsTheArticleABlogLinkSendsToIt()
        {
            Seed();
            var admin = site.Open("admin", "admin123");
            string settings = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=2&ModuleId=11&Token=Settings";
            admin.PostBack(settings, "Settings$cmdUpdate", new Dictionary<string, string> { { "Settings$ddlTabModule", "1-1" } });
            Assert.Contains("<option selected=\"selected\" value=\"1-1\">", admin.Get(settings));
            Setting(Blog, "xBlog_DetailPage", "1");

            string link = WebUtility.HtmlDecode(Regex.Match(site.Open(null, null).Get("Default.aspx?tabid=1"), "href=\"http://[^/]+/(Default.aspx\\?tabid=2[^\"]*)\">Baking bread</a>").Groups[1].Value);
            Assert.NotEqual("", link);
            Assert.Contains("<h1 class=\"xblog-title\">Baking bread</h1>", site.Open(null, null).Get(link));
        }

        [Fact]
        public void SearchBoxFindsOneOfTheTwoArticles()
        {
            Seed();
            string page = site.Open(null, null).PostBack("Default.aspx?tabid=1", "ctr" + Search + "$SearchButton", new Dictionary<string, string> { { "SctlText" + Blog, "bread" } });
            string list = Section(page, "class=\"xblog-list\"", "xblog-license");
            Assert.Contains(">Baking bread</a>", list);
            Assert.DoesNotContain("Growing tomatoes", list);
        }

        [Fact]
        public void CategoryTreeMarksTheOpenCategoryAndTakesItsItemFormatFromOptions()
        {
            Seed();
            string tree = Section(site.Open(null, null).Get("Default.aspx?tabid=1&CategoryID=" + kitchen), "category_wrapper", "</ul>");
            Assert.Contains("<li class=\"node level_0 active \"><a href=\"/Default.aspx?tabid=1&CategoryID=" + kitchen + "\"", tree);
            Assert.Contains("<li class=\"node level_0  \"><a href=\"/Default.aspx?tabid=1&CategoryID=" + (kitchen - 1) + "\"", tree);

            Update(site.Open("admin", "admin123"), Category, new Dictionary<string, string> { { "ctr5$txtLiFormat", "<b>{Name}</b>" } });
            Assert.Contains("<b>Kitchen</b></li>", site.Open(null, null).Get("Default.aspx?tabid=1"));
        }

        [Fact]
        public void TagCloudShowsTheTagsAndAsManyAsItsOptionsSay()
        {
            Seed();
            Assert.Equal(3, Regex.Matches(Section(site.Open(null, null).Get("Default.aspx?tabid=1"), "<ul class=\"xblog-tags\">", "</ul>"), "SearchTag=(tomato|sun|bread)\"").Count);
            Update(site.Open("admin", "admin123"), Tags, new Dictionary<string, string> { { "ctr8$txtDisplayNumber", "1" } });
            Assert.Single(Regex.Matches(Section(site.Open(null, null).Get("Default.aspx?tabid=1"), "<ul class=\"xblog-tags\">", "</ul>"), "<li>"));
        }

        [Fact]
        public void TopListRanksByEachTypeItsOptionsSave()
        {
            Seed();
            var admin = site.Open("admin", "admin123");
            Func<string, string, string> top = (type, feature) =>
            {
                Update(admin, TopList, new Dictionary<string, string> { { "ctr9$txtDisplayNumber", "1" }, { "ctr9$rblTopListType", type }, { "ctr9$rblFeature", feature }, { "ctr9$ddlCategories", "0" } });
                return Section(site.Open(null, null).Get("Default.aspx?tabid=1"), "<ol class=\"xblog-toplist\">", "</ol>");
            };
            Assert.Contains(">Growing tomatoes</a>", top("1", "0"));
            Assert.Contains(">Baking bread</a>", top("2", "0"));
            Assert.Contains(">Baking bread</a>", top("0", "1"));
        }

        [Fact]
        public void ArchiveListsTheMonthsWithArticlesUpToItsOptionsCount()
        {
            Seed();
            DateTime now = DateTime.Now, before = now.AddMonths(-2);
            string archive = Section(site.Open(null, null).Get("Default.aspx?tabid=1"), "<ul class=\"xblog-archive\">", "</ul>");
            Assert.Contains("&Archive=" + now.Year + "-" + now.Month + "\">" + now.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture) + " " + now.Year + "</a>", archive);
            Assert.Contains("&Archive=" + before.Year + "-" + before.Month + "\">", archive);

            Update(site.Open("admin", "admin123"), Archive, new Dictionary<string, string> { { "ctr2$txtDisplayNumber", "1" } });
            Assert.Single(Regex.Matches(Section(site.Open(null, null).Get("Default.aspx?tabid=1"), "<ul class=\"xblog-archive\">", "</ul>"), "<li>"));
        }

        [Fact]
        public void AuthorListShowsTheWritersUpToItsOptionsCount()
        {
            Seed();
            string authors = Section(site.Open(null, null).Get("Default.aspx?tabid=1"), "<ul class=\"xblog-authors\">", "</ul>");
            Assert.Contains("&Author=3\">Blog Author</a>", authors);
            Assert.Contains("&Author=2\">Site Administrator</a>", authors);

            Update(site.Open("admin", "admin123"), Author, new Dictionary<string, string> { { "ctr3$txtDisplayNumber", "1" } });
            Assert.Single(Regex.Matches(Section(site.Open(null, null).Get("Default.aspx?tabid=1"), "<ul class=\"xblog-authors\">", "</ul>"), "<li>"));
        }

        [Fact]
        public void CalendarLinksTheDayOfAnArticleToItsList()
        {
            Seed();
            string day = DateTime.Now.ToString("MM-dd-yyyy");
            string calendar = Section(site.Open(null, null).Get("Default.aspx?tabid=1"), "xblog-calendar", "</table>\n");
            Assert.Contains("&Calendar=" + day + "\">" + DateTime.Now.Day + "</a>", calendar);
            string list = site.Open(null, null).Get("Default.aspx?tabid=1&Calendar=" + day);
            Assert.Contains(">Growing tomatoes</a>", Section(list, "class=\"xblog-list\"", "xblog-license"));
            Assert.Contains("&amp;Calendar=" + day + "\" rel=\"canonical\" />", list);
        }

        [Fact]
        public void ViewsRendersTheThemeFileAndTheOptionItsOptionsSave()
        {
            Seed();
            Assert.Contains("<h3>Latest</h3>\n<ul class=\"xblog-views\">", site.Open(null, null).Get("Default.aspx?tabid=1"));
            var admin = site.Open("admin", "admin123");
            string options = "Default.aspx?tabid=1&ctl=Options&mid=10";
            Assert.Contains("<option selected=\"selected\" value=\"view_index.html\">Latest articles (view_index.html)</option>", admin.Get(options));

            admin.PostBack(options, "ctr10$cmdUpdate", new Dictionary<string, string> { { "ctr10$ddlThemeFile", "view_popular.html" }, { "ctr10$RepeaterTheme$ctl00$ctlTitle", "Hot" } });
            Assert.Contains("<h3>Hot</h3>\n<ul class=\"xblog-views xblog-popular\">", site.Open(null, null).Get("Default.aspx?tabid=1"));
        }
    }
}

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>Links of the list that the widgets and the feed build from the request, in process.</summary>
    public class FrontEndLinksTests : IClassFixture<HostDatabase>, IDisposable
    {
        public void Dispose() { System.Web.HttpContext.Current = null; }

        static basePortalModule Module(string query)
        {
            System.Web.HttpContext.Current = WebHost.Context("http://localhost/Default.aspx?tabid=5&" + query, TextWriter.Null);
            return new basePortalModule { ModuleConfiguration = new ModuleInfo { ModuleID = 700, TabID = 5, PortalID = 0, ModuleName = "NorteNor.xBlog" }, ModulePath = "/DesktopModules/NorteNor_xBlog/" };
        }

        [Fact]
        public void FeedAndSortLinksReadTheListParametersByTheirSeoNames()
        {
            var module = Module("Tg=mono&Cat=4&Writer=3");
            module.UpdateModuleSetting("SEOSettings.TagUrl", "Tg");
            module.UpdateModuleSetting("SEOSettings.CategoryUrl", "Cat");
            module.UpdateModuleSetting("SEOSettings.AuthorUrl", "Writer");
            string rss = new TemplateFormat(module).GoRssUrl();
            Assert.Contains("&Tag=mono&Category=4&Author=3", rss);

            string sort = new TemplateFormat(Module("Cat=4")).GoSortUrl("Title");
            Assert.Contains("Cat=4", sort);
            Assert.DoesNotContain("Tg", sort);
        }
    }
}
