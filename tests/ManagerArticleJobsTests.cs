using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using DotNetNuke.Entities.Modules;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>The licence screen, the article list, writing an article and the pickers it opens, in the manager shell.</summary>
    public class ManagerArticleJobsTests : IClassFixture<SiteFixture>
    {
        private const string Manager = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=1&ModuleId=1&language=&Token=";
        private const string Module = "DesktopModules/NorteNor_xBlog/";
        private const string Query = "?PortalId=0&TabId=1&ModuleId=1&language=";
        private readonly SiteFixture site;

        public ManagerArticleJobsTests(SiteFixture site) { this.site = site; }

        private void Setting(string name, string value)
        {
            site.InDatabase(() => new ModuleController().UpdateModuleSetting(1, name, value));
        }

        private int Media(string name, string extension)
        {
            var media = new NorteNor_xBlog_Multimedia { Name = name, FileName = name + "." + extension, FilePath = "xBlog/uploads/" + name + "." + extension, FileExtension = extension, Status = 1, PortalId = 0, ModuleId = 1, LastUser = 2, LastTime = DateTime.Now };
            site.InDatabase(() => media.Insert());
            return media.ID;
        }

        private NorteNor_xBlog_Articles Article(string title)
        {
            NorteNor_xBlog_Articles article = null;
            site.InDatabase(() => article = NorteNor_xBlog_Articles.Find("Title", title));
            return article;
        }

        private NorteNor_xBlog_Articles Insert(string title, int status, int user)
        {
            var article = new NorteNor_xBlog_Articles { Title = title, ModuleId = 1, Status = status, CreateUser = user, PublishTime = DateTime.Now.AddDays(-1) };
            site.InDatabase(() => article.Insert());
            return article;
        }

        /// <summary>Posts the article form as a browser does after the pickers filled it.</summary>
        private string Write(Browser user, string title, string button, Dictionary<string, string> extra = null)
        {
            var form = new Dictionary<string, string>
            {
                { "Article$txtTitle", title }, { "Article$txtSummary", "Summary of " + title }, { "Article$txtContentText", "<p>Body of " + title + "</p>" },
                { "Article$txtPublishDate", DateTime.Now.AddDays(-1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) }, { "Article$txtPublishTime", "10:00 AM" },
                { "Article$cbPermissionsAllUsers", "on" }, { "Article$ddlStatusByUser", "1" }, { "Ctldisplaygallery", "on" }, { "Ctldisplayattachments", "on" }
            };
            foreach (var v in extra ?? new Dictionary<string, string>()) form[v.Key] = v.Value;
            return user.PostBack(Manager + "Article", button, form);
        }

        /// <summary>The threads and the mail queue of the site finish after the response.</summary>
        private static string Eventually(Func<string> read, string expected)
        {
            string text = "";
            for (int i = 0; i < 40 && !(text = read() ?? "").Contains(expected); i++) Thread.Sleep(250);
            return text;
        }

        [Fact]
        public void LicenseShowsTheTrialAndRefusesActivation()
        {
            var admin = site.Open("admin", "admin123");
            string page = admin.PostBack(Manager + "License", "x", new Dictionary<string, string> { { "__EVENTTARGET", "License$lbActive" } });
            Assert.Contains("<span class=\"Normal\" style=\"color:red\">Trial</span>", page);
            Assert.Contains("The licence could not be verified; this is the trial edition.", page);
            Assert.Contains("Trial edition: 29 days", site.Open(null, null).Get("Default.aspx?tabid=1"));
        }

        [Fact]
        public void AuthorWritesADraftAndAPublishedArticleWithPicturesAndAnAttachment()
        {
            Setting("xBlog_ArticleCheck", "False");
            int picture = Media("featured", "jpg"), sunset = Media("sunset", "jpg"), beach = Media("beach", "png"), notes = Media("notes", "pdf");
            var author = site.Open("author", "author123");
            var picked = new Dictionary<string, string>
            {
                { "post$category$1", "1" }, { "Article$txtTags", "penguin,mono" }, { "Article$hfAdditionalPicture", picture.ToString() },
                { "gallery_file_id[]", sunset + "," + beach }, { "gallery_title[" + sunset + "]", "Sunset" }, { "gallery_title[" + beach + "]", "Beach" },
                { "file_file_id[]", notes.ToString() }, { "file_title[" + notes + "]", "Notes" }
            };
            Write(author, "Written and published", "Article$cmdPublish", picked);
            Assert.Contains("The article \"Written as draft\" was saved.", Write(author, "Written as draft", "Article$cmdSaveDraft"));

            var published = Article("Written and published");
            Assert.Equal(new[] { 1, 3 }, new[] { published.Status, published.CreateUser });
            Assert.Equal(0, Article("Written as draft").Status);
            string list = site.Open(null, null).Get("Default.aspx?tabid=1");
            Assert.Contains("Written and published", list);
            Assert.DoesNotContain("Written as draft", list);
            string view = Eventually(() => site.Open(null, null).Get("Default.aspx?tabid=1&ArticleID=" + published.ID), "notes.pdf");
            Assert.Contains("<img class=\"xblog-picture\" src=\"/Portals/0/xBlog/uploads/featured.jpg\"", view);
            Assert.Contains("<img src=\"/Portals/0/xBlog/uploads/sunset.jpg\" alt=\"sunset\" /> <img src=\"/Portals/0/xBlog/uploads/beach.png\" alt=\"beach\" />", view);
            Assert.Contains("/Portals/0/xBlog/uploads/notes.pdf\">notes.pdf</a>", view);
            Assert.Contains("SearchTag=penguin", view);
            Assert.Contains("CategoryID=1", view);
            Assert.Contains("\"Title\":\"Sunset\"", author.Get(Module + "Resource_Service.aspx" + Query + "&Token=AjaxAFiles&insert_type=true&ArticleID=" + published.ID));
        }

        [Fact]
        public void PublishingAsAuthorWithReviewOnLeavesItPendingAndMailsTheReviewer()
        {
            Setting("xBlog_ArticleCheck", "True");
            Setting("xBlog_ReviewNotification", "True");
            Setting("xBlog_ManagerModule", ",role:Administrators");
            Write(site.Open("author", "author123"), "Waiting for review", "Article$cmdPublish");

            Assert.Equal(2, Article("Waiting for review").Status);
            string mail = Eventually(() => string.Join("\n", Directory.GetFiles(Path.Combine(site.Site, "App_Data", "Mail")).Select(File.ReadAllText)), "Subject: Article to review: Waiting for review");
            Assert.Contains("To: admin@example.com\r\nSubject: Article to review: Waiting for review", mail);

            Setting("xBlog_ManagerModule", ",role:Registered Users Group");
            Write(site.Open("author", "author123"), "Waiting again", "Article$cmdPublish");
            Assert.Equal(2, Article("Waiting again").Status);
        }

        [Fact]
        public void AdministratorPublishesForAnAuthorPickedInThePopupAndThePingServiceIsCalled()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var ping = new HttpListener())
            {
                ping.Prefixes.Add("http://127.0.0.1:" + port + "/ping/");
                ping.Start();
                var received = ping.GetContextAsync();
                Setting("xBlog_EnablePingService", "True");
                Setting("xBlog_PingService", "http://127.0.0.1:" + port + "/ping/");
                var admin = site.Open("admin", "admin123");
                string popup = Module + "Popup_Masters.aspx?Master=Popup_Authors&PortalId=0&TabId=1&ModuleId=1&language=";
                Assert.Contains("ReturnUser('Blog Author',3,", WebUtility.HtmlDecode(admin.Get(popup)));
                Func<int, string[]> byUserName = order => Regex.Matches(WebUtility.HtmlDecode(admin.Get(popup + "&sort_f=Username&sort_t=" + order)), "ReturnUser\\('([^']*)'").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                Assert.Equal(new[] { "Site Administrator", "Blog Author" }, byUserName(0));
                Assert.Equal(new[] { "Blog Author", "Site Administrator" }, byUserName(1));

                Write(admin, "Pinged article", "Article$cmdPublish", new Dictionary<string, string> { { "Article$ddlArticleStatus", "1" }, { "Article$hfArticleAuthor", "3" } });

                var article = Article("Pinged article");
                Assert.Equal(3, article.CreateUser);
                Assert.True(received.Wait(20000));
                string call = new StreamReader(received.Result.Request.InputStream).ReadToEnd();
                received.Result.Response.Close();
                Assert.Contains("<methodName>weblogUpdates.extendedPing</methodName>", call);
                Assert.Contains("ArticleID=" + article.ID, call);
                Setting("xBlog_EnablePingService", "False");
            }
        }

        [Fact]
        public void MediaPickersListTheirFilesAndSearchOnThePageThatHostsThem()
        {
            int id = Media("picker-lighthouse", "png"), manual = Media("picker-manual", "pdf");
            var author = site.Open("author", "author123");
            string url = Module + "Resource_FeaturedImage.aspx" + Query + "&Insert=true";
            string images = author.Get(url);
            Assert.Contains("data-json='{&quot;ID&quot;:&quot;" + id + "&quot;,&quot;Name&quot;:&quot;picker-lighthouse&quot;", images);
            Assert.DoesNotContain("picker-manual", images);
            Assert.Contains("data-json='{&quot;ID&quot;:&quot;" + manual + "&quot;,&quot;Name&quot;:&quot;picker-manual&quot;", author.Get(Module + "Resource_Attachments.aspx" + Query));

            string found = author.PostBack(url, "Resource_GalleryImage$btnSearch", new Dictionary<string, string> { { "Resource_GalleryImage$txtSearch", "lighthouse" } });
            Assert.Contains("action=\"Resource_FeaturedImage.aspx?PortalId=0&amp;TabId=1&amp;ModuleId=1&amp;language=&amp;Status=1&amp;sort_t=1&amp;SearchText=lighthouse&amp;Insert=true\"", found);
            Assert.Contains("xBlogInsertImage", found);
            Assert.Contains("1 Items / 1 Pages", found);
            Assert.Contains("login", site.Open(null, null).Get(url).ToLowerInvariant());
        }

        /// <summary>A signed-in client that sends a referrer, as the older author pickers want.</summary>
        private HttpClient Referred(string user, string password)
        {
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(site.BaseUrl) };
            client.DefaultRequestHeaders.Referrer = new Uri(site.BaseUrl + "Default.aspx?tabid=1");
            var form = Hidden(client.GetStringAsync("Login.aspx").Result);
            form["txtUsername"] = user; form["txtPassword"] = password; form["cmdLogin"] = "x";
            client.PostAsync("Login.aspx", new FormUrlEncodedContent(form)).Result.Dispose();
            return client;
        }

        private static Dictionary<string, string> Hidden(string page)
        {
            return Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        }

        [Fact]
        public void OlderAuthorPickersSearchUsersByUserNameAndDisplayName()
        {
            var admin = Referred("admin", "admin123");
            string url = Module + "Resource_ArticleAuthors.aspx" + Query;
            var form = Hidden(admin.GetStringAsync(url).Result);
            form["Resource_ArticleAuthors$txtSearch"] = "Blog Au"; form["Resource_ArticleAuthors$ddlUserType"] = "1"; form["Resource_ArticleAuthors$btnSearch"] = "x";
            string byDisplayName = admin.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("ReturnUser(&#39;Blog Author&#39;,3,", byDisplayName);
            Assert.DoesNotContain("ReturnUser(&#39;Site Administrator&#39;", byDisplayName);

            string byUserName = site.Open("admin", "admin123").PostBack(Module + "Resource_UserList.aspx" + Query, "lbSearch", new Dictionary<string, string> { { "txtTitle", "auth" } });
            Assert.Contains("ReturnUser(&#39;Blog Author&#39;,3);", byUserName);
            Assert.DoesNotContain("ReturnUser(&#39;Site Administrator&#39;", byUserName);
        }

        [Fact]
        public void ArticleListFiltersSearchesSortsChangesStatusAndEmptiesTheRecycleBin()
        {
            var first = Insert("Listed alpha quokka", 1, 2);
            var second = Insert("Listed beta quokka", 0, 2);
            var admin = site.Open("admin", "admin123");
            string list = Manager + "ArticleList&Status=-1";

            Assert.DoesNotContain("Listed beta quokka", admin.Get(Manager + "ArticleList"));
            Assert.Contains("Listed beta quokka", admin.Get(Manager + "ArticleList&Status=0"));
            string found = admin.PostBack(list, "ArticleList$btnSearch", new Dictionary<string, string> { { "ArticleList$txtSearch", "quokka" } });
            Assert.Contains("2 Items / 1 Pages", found);
            string sorted = admin.PostBack(list + "&SearchText=quokka&sort_f=Title", "x", new Dictionary<string, string> { { "__EVENTTARGET", "ArticleList$gvArticleList" }, { "__EVENTARGUMENT", "Sort$Title" } });
            Assert.True(sorted.IndexOf("Listed alpha quokka") < sorted.IndexOf("Listed beta quokka"));

            string applied = admin.PostBack(list, "ArticleList$btnApply", new Dictionary<string, string> { { "ArticleList$ddlStatus", "4" }, { "Checkbox", first.ID + "," + second.ID } });
            Assert.Contains("The checked items were set to \"Recycle Bin\".", applied);
            Assert.Equal(4, Article("Listed beta quokka").Status);
            string bin = Manager + "ArticleList&Status=4&SearchText=quokka";
            string row = Regex.Match(admin.Get(bin), "(ArticleList\\$gvArticleList\\$ctl\\d+\\$btnRemove)").Groups[1].Value;
            admin.PostBack(bin, "x", new Dictionary<string, string> { { "__EVENTTARGET", row } });
            Assert.Contains("1 Items / 1 Pages", admin.Get(bin));

            for (int i = 0; i < 11; i++) Insert("Paged walrus " + i, 0, 2);
            string paged = admin.Get(list + "&SearchText=walrus");
            Assert.Contains("11 Items / 2 Pages", paged);
            Assert.Single(Regex.Matches(admin.Get(WebUtility.HtmlDecode(Regex.Match(paged, "<a href=\"([^\"]+)\">Next</a>").Groups[1].Value)), ">Paged walrus"));

            Insert("Listed notes on C++", 1, 2);
            Assert.Contains("1 Items / 1 Pages", admin.PostBack(list, "ArticleList$btnSearch", new Dictionary<string, string> { { "ArticleList$txtSearch", "C++" } }));
        }

        [Fact]
        public void AuthorNeitherSetsPendingNorTouchesAnotherUsersArticle()
        {
            var others = Insert("Administrator's own article", 1, 2);
            var author = site.Open("author", "author123");

            string list = author.PostBack(Manager + "ArticleList&Status=-1", "ArticleList$btnApply", new Dictionary<string, string> { { "ArticleList$ddlStatus", "0" }, { "Checkbox", others.ID.ToString() } });
            Assert.DoesNotContain("<option value=\"2\">Pending</option>", list);
            Assert.DoesNotContain("Administrator's own article", list);
            Assert.Equal(1, Article("Administrator's own article").Status);
            Assert.Contains("You may not edit the article", author.Get(Manager + "Article&ArticleID=" + others.ID));
        }
    }
}
