using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using DotNetNuke.Entities.Modules;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>Categories, tags, comment moderation, the media library with its upload popup and folder synchronisation.</summary>
    public class LibraryJobsTests : IClassFixture<SiteFixture>
    {
        private const string Manager = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=1&ModuleId=1&Token=";
        private readonly SiteFixture site;

        public LibraryJobsTests(SiteFixture site) { this.site = site; }

        private static Dictionary<string, string> Form(params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return form;
        }

        /// <summary>Posts a grid row's link button (found by the text of a link in the same row) as __doPostBack does.</summary>
        private static string ClickInRow(Browser browser, string url, string rowLink, string rowText, string button)
        {
            string page = browser.Get(url);
            string row = Regex.Match(page, "id=\"(\\w+_ctl\\d+)_" + rowLink + "_\\d+\"[^>]*>" + Regex.Escape(rowText) + "</a>").Groups[1].Value;
            Assert.NotEqual("", row);
            return browser.PostBack(url, "x", Form("__EVENTTARGET", row.Replace("_gv", "$gv").Replace("_ctl", "$ctl") + "$" + button, "__EVENTARGUMENT", ""));
        }

        private static string Message(string page)
        {
            return Regex.Match(page, "dnnFormMessage[^>]*>([^<]*)<").Groups[1].Value;
        }

        private static string[] Names(string page, string link)
        {
            var names = new List<string>();
            foreach (Match m in Regex.Matches(page, "id=\"\\w+_" + link + "_\\d+\"[^>]*>([^<]*)</a>")) names.Add(m.Groups[1].Value);
            return names.ToArray();
        }

        [Fact]
        public void CategoriesAreAddedInTwoLevelsReorderedAndDeleted()
        {
            var admin = site.Open("admin", "admin123");
            string url = Manager + "Categories";
            Assert.Contains("name=\"CtlSEOTitle\"", admin.Get(url));
            Assert.Equal("The category Travel was saved.", Message(admin.PostBack(url, "Categories$cmdUpdate", Form("Categories$txtName", "Travel", "Categories$ddlParent", "0", "CtlSEOTitle", "Travel notes"))));
            string travel = Regex.Match(admin.Get(url), "<option value=\"(\\d+)\">[^<]*Travel</option>").Groups[1].Value;
            admin.PostBack(url, "Categories$cmdUpdate", Form("Categories$txtName", "Walks", "Categories$ddlParent", travel));
            string list = admin.PostBack(url, "Categories$cmdUpdate", Form("Categories$txtName", "Food", "Categories$ddlParent", "0"));
            Assert.Equal(new[] { "Uncategorized", "Travel", "-Walks", "Food" }, Names(list, "hlCategorie"));
            var article = new NorteNor_xBlog_Articles { Title = "Across the hills", ModuleId = 1, Status = 1, CreateUser = 1, PublishTime = DateTime.UtcNow.AddDays(-1) };
            site.InDatabase(() => new NorteNor_xBlog_Category_Relationships { ArticleID = article.Insert(), CategoryID = int.Parse(travel) }.Insert());
            Assert.Matches("<td>1</td>", Regex.Match(admin.Get(url), ">Travel</a>.*?</tr>", RegexOptions.Singleline).Value);

            list = ClickInRow(admin, url, "hlCategorie", "Food", "lbSortUp");
            Assert.Equal("The category was moved up.", Message(list));
            Assert.Equal(new[] { "Uncategorized", "Food", "Travel", "-Walks" }, Names(list, "hlCategorie"));

            string walks = Regex.Match(list, ">-Walks</a>.*?CategoryID=(\\d+)", RegexOptions.Singleline).Groups[1].Value;
            list = admin.PostBack(url + "&CategoryID=" + walks, "Categories$cmdDelete", Form());
            Assert.Equal("The category Walks was deleted.", Message(list));
            Assert.DoesNotContain("-Walks", Names(list, "hlCategorie"));
            string filtered = site.Open(null, null).Get("Default.aspx?tabid=1&CategoryID=" + travel);
            Assert.Matches("<title>\\s*Travel notes - Travel - ", filtered);
            Assert.Contains("Across the hills", filtered);

            list = admin.PostBack(url, "Categories$cmdUpdate", Form("Categories$txtName", ""));
            Assert.Equal("The category  was saved.", Message(list));
            string unnamed = Regex.Match(list, "CategoryID=(\\d+)\"></a>").Groups[1].Value;
            list = admin.PostBack(url, "Categories$btnApply", Form("Categories$ddlStatus", "1", "Checkbox", unnamed + "," + travel));
            Assert.Equal(new[] { "Uncategorized", "Food" }, Names(list, "hlCategorie"));

            int food = int.Parse(Regex.Match(list, ">Food</a>.*?CategoryID=(\\d+)", RegexOptions.Singleline).Groups[1].Value);
            site.InDatabase(() => new NorteNor_xBlog_Category_Relationships { ArticleID = article.ID, CategoryID = food }.Insert());
            Assert.Equal(new[] { "Uncategorized" }, Names(ClickInRow(admin, url, "hlCategorie", "Food", "btnRemove"), "hlCategorie"));
            site.InDatabase(() => Assert.Empty(NorteNor_xBlog_Category_Relationships.FindAll("CategoryID", food)));
        }

        [Fact]
        public void TagsAreAddedRenamedAndDeleted()
        {
            var admin = site.Open("admin", "admin123");
            string url = Manager + "Tags";
            Assert.Equal("The tag sunny was saved.", Message(admin.PostBack(url, "Tags$cmdUpdate", Form("Tags$txtName", "sunny"))));
            string id = Regex.Match(admin.Get(url), "ID=(\\d+)\">Edit</a>").Groups[1].Value;
            string list = admin.PostBack(url + "&ID=" + id, "Tags$cmdUpdate", Form("Tags$txtName", "sunshine", "Tags$txtContentText", "Bright days"));
            Assert.Equal(new[] { "sunshine" }, Names(list, "hlTagName"));
            Assert.Contains("SearchTag=sunshine", list);
            Assert.Contains("sort_f=Name&amp;sort_t=0&amp;SearchText=sun", admin.PostBack(url + "&sort_f=Name&sort_t=0", "Tags$btnSearch", Form("__EVENTTARGET", "Tags$btnSearch", "Tags$txtSearch", "sun")));

            list = ClickInRow(admin, url, "hlTagName", "sunshine", "btnRemove");
            Assert.Equal("The tag sunshine was deleted.", Message(list));
            Assert.Empty(Names(list, "hlTagName"));
            Assert.Equal("The tag  was saved.", Message(admin.PostBack(url, "Tags$cmdUpdate", Form("Tags$txtName", ""))));

            var elsewhere = new NorteNor_xBlog_Tags { ContentText = "elsewhere", ModuleId = 2 };
            site.InDatabase(() => elsewhere.Insert());
            admin.PostBack(url, "Tags$btnApply", Form("Tags$ddlStatus", "1", "Checkbox", elsewhere.ID.ToString()));
            site.InDatabase(() => Assert.Equal("elsewhere", NorteNor_xBlog_Tags.FindByKeyForEdit(elsewhere.ID).ContentText));
        }

        [Fact]
        public void CommentsAreModeratedAndTheArticleFollows()
        {
            var article = new NorteNor_xBlog_Articles { Title = "Moderated", Summary = "Summary", ModuleId = 1, Status = 1, CreateUser = 1, PublishTime = DateTime.UtcNow.AddDays(-1) };
            var comments = new List<NorteNor_xBlog_Comments>();
            site.InDatabase(() =>
            {
                article.Insert();
                new ModuleController().UpdateModuleSetting(1, "xBlog_EnabledComment", "1");
                foreach (string text in new[] { "first kind words", "second kind words", "buy pills", "off topic" })
                {
                    var c = new NorteNor_xBlog_Comments { ArticleID = article.ID, ModuleId = 1, Title = article.Title, ContentText = text, UserName = "visitor", Email = "v@example.com", Status = 0, CreateTime = DateTime.Now };
                    c.Insert();
                    comments.Add(c);
                }
            });
            var admin = site.Open("admin", "admin123");
            string url = Manager + "Comments&Status=-1";
            Assert.Contains(">Pending (4)</a>", admin.Get(url));

            admin.PostBack(url, "Comments$btnApply", Form("Comments$ddlStatus", "1", "Checkbox", comments[0].ID + "," + comments[1].ID));
            admin.PostBack(url, "Comments$btnApply", Form("Comments$ddlStatus", "2", "Checkbox", comments[2].ID.ToString()));
            string list = admin.PostBack(url, "Comments$btnApply", Form("Comments$ddlStatus", "3", "Checkbox", comments[3].ID.ToString()));
            Assert.Contains("Deleted", Message(list));
            Assert.Contains(">All (3)</a>", list);
            Assert.Contains(">Approved (2)</a>", list);
            Assert.Contains(">Spam (1)</a>", list);
            Assert.Contains(">Pending (0)</a>", list);

            string view = site.Open(null, null).Get("Default.aspx?tabid=1&ArticleID=" + article.ID);
            Assert.Contains("first kind words", view);
            Assert.Contains("second kind words", view);
            Assert.DoesNotContain("buy pills", view);
            Assert.DoesNotContain("off topic", view);
            int count = 0;
            site.InDatabase(() => count = new TemplateFormat().ViewCommentCount(article));
            Assert.Equal(2, count);

            Assert.Contains("Token=Comment&amp;language=&amp;CommentID=" + comments[0].ID, list);
            Assert.Matches("<div class=\"manager-content\">\\s*</div>", admin.Get(Manager + "Comment&CommentID=" + comments[0].ID));
        }

        /// <summary>Signs in as author with a client of this test's own, which can send the referrer and a multipart body.</summary>
        private HttpClient SignedIn()
        {
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(site.BaseUrl) };
            string login = client.GetStringAsync("Login.aspx").Result;
            var form = new Dictionary<string, string> { { "txtUsername", "author" }, { "txtPassword", "author123" }, { "cmdLogin", "x" } };
            foreach (Match m in Regex.Matches(login, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            client.PostAsync("Login.aspx", new FormUrlEncodedContent(form)).Wait();
            return client;
        }

        [Fact]
        public void FilesUploadedThroughThePopupLandInTheLibrary()
        {
            var client = SignedIn();
            string library = client.GetStringAsync(Manager + "Library").Result;
            string popup = WebUtility.HtmlDecode(Regex.Match(library, "data-href=\"([^\"]+)\"").Groups[1].Value);
            var request = new HttpRequestMessage(HttpMethod.Get, popup.TrimStart('/'));
            request.Headers.Referrer = new Uri(site.BaseUrl + Manager + "Library");
            string action = Regex.Match(client.SendAsync(request).Result.Content.ReadAsStringAsync().Result, "<form method=\"post\" enctype=\"multipart/form-data\" action=\"([^\"]+)\"").Groups[1].Value;
            Assert.StartsWith("/DesktopModules/NorteNor_xBlog/Resource_jQueryFileUploadHandler.ashx?", action);

            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAFklEQVR4nGP8z8DAwMDAxMDAwMDAAAANHQEDasKb6QAAAABJRU5ErkJggg==");
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = new StreamWriter(archive.CreateEntry("read me.txt").Open())) entry.Write("hello");
            var body = new MultipartFormDataContent();
            body.Add(new ByteArrayContent(png), "files[]", "red dot.png");
            body.Add(new ByteArrayContent(zip.ToArray()), "files[]", "pack.zip");
            string json = client.PostAsync(action.TrimStart('/'), body).Result.Content.ReadAsStringAsync().Result;
            string folder = string.Format("xBlog/uploads/{0}/{1}/{2}/", DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
            Assert.Contains("\"url\":\"/Portals/0/" + folder + "reddot.png\"", json);
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(site.Site, "Portals/0", folder, "reddot.png")));
            string thumbnail = Regex.Unescape(Regex.Match(json, "\"thumbnailUrl\":\"([^\"]+)\"").Groups[1].Value);
            Assert.Equal("image/png", client.GetAsync(thumbnail.TrimStart('/')).Result.Content.Headers.ContentType.MediaType);
            Assert.Equal(zip.ToArray(), File.ReadAllBytes(Path.Combine(site.Site, "Portals/0", folder, "pack.zip")));
            site.InDatabase(() =>
            {
                var image = NorteNor_xBlog_Multimedia.FindAll(new QueryParam { Where = { new SearchParam("FileName", "reddot.png", SearchType.Equal) } }, out _)[0];
                Assert.Equal(new[] { 2, 2, 1 }, new[] { image.ImageWidth, image.ImageHeight, image.PortalId + image.Status });
            });

            library = client.GetStringAsync(Manager + "Library").Result;
            Assert.Contains(">Images (1)</a>", library);
            Assert.Contains(">Archives (1)</a>", library);
            Assert.Equal(new[] { "reddot" }, Names(client.GetStringAsync(Manager + "Library&type=1").Result, "hlFileName"));
            string pickers = "DesktopModules/NorteNor_xBlog/Resource_{0}.aspx?PortalId=0&TabId=1&ModuleId=1&language=";
            Assert.Contains("reddot", client.GetStringAsync(string.Format(pickers, "GalleryImage")).Result);
            Assert.Contains("pack", client.GetStringAsync(string.Format(pickers, "Attachments")).Result);

            var admin = site.Open("admin", "admin123");
            string list = ClickInRow(admin, Manager + "Library", "hlFileName", "pack", "btnRemove");
            Assert.Equal("The file pack.zip was deleted.", Message(list));
            Assert.False(File.Exists(Path.Combine(site.Site, "Portals/0", folder, "pack.zip")));
        }

        [Fact]
        public void FilesDroppedInTheFolderAreSynchronised()
        {
            string folder = Path.Combine(site.Site, "Portals/0/xBlog/SynchronizeFiles");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "notes");
            File.WriteAllText(Path.Combine(folder, "list.pdf"), "%PDF-1.0");
            var admin = site.Open("admin", "admin123");
            string url = Manager + "Synchronize";
            Assert.Contains("2 files are waiting in this folder to be imported.", admin.Get(url));

            string library = admin.PostBack(url, "Synchronize$cmdSynchronizeFiles", Form());
            Assert.Equal("2 files were imported into the library.", Message(library));
            Assert.Contains(">Documents (2)</a>", library);
            for (int i = 0; i < 50 && Directory.GetFiles(folder).Length > 0; i++) System.Threading.Thread.Sleep(100);
            Assert.Empty(Directory.GetFiles(folder));
            Assert.Contains("There are no files in this folder to import.", admin.Get(url));

            File.WriteAllText(Path.Combine(folder, "README"), "read me");
            Assert.Equal("1 files were imported into the library.", Message(admin.PostBack(url, "Synchronize$cmdSynchronizeFiles", Form())));
        }
    }
}
