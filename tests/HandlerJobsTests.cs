using System;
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
    /// <summary>The handlers other programs call, run from their URLs on the started site.</summary>
    public class HandlerJobsTests : IClassFixture<SiteFixture>
    {
        const string Module = "DesktopModules/NorteNor_xBlog/";
        const string Query = "?ModuleId=1&TabId=1&PortalId=0";
        private readonly SiteFixture site;
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(100) };

        public HandlerJobsTests(SiteFixture site) { this.site = site; }

        string Get(string file, string query) { return client.GetStringAsync(site.BaseUrl + Module + file + Query + query).Result; }

        string Location(string file, string query) { return client.GetAsync(site.BaseUrl + Module + file + Query + query).Result.Headers.Location.ToString(); }

        byte[] Bytes(string url) { return client.GetByteArrayAsync(url).Result; }

        string Post(string file, HttpContent content) { return client.PostAsync(site.BaseUrl + Module + file + Query, content).Result.Content.ReadAsStringAsync().Result; }

        /// <summary>An XML-RPC call with string, boolean, base64 and struct (string or string-array members) parameters.</summary>
        string Rpc(string method, params object[] args)
        {
            Func<object, string> value = null;
            value = v => v is bool ? "<boolean>" + ((bool)v ? 1 : 0) + "</boolean>"
                : v is byte[] ? "<base64>" + Convert.ToBase64String((byte[])v) + "</base64>"
                : v is string[] ? "<array><data>" + string.Concat(((string[])v).Select(s => "<value>" + value(s) + "</value>")) + "</data></array>"
                : v is Dictionary<string, object> ? "<struct>" + string.Concat(((Dictionary<string, object>)v).Select(m => "<member><name>" + m.Key + "</name><value>" + value(m.Value) + "</value></member>")) + "</struct>"
                : "<string>" + WebUtility.HtmlEncode(Convert.ToString(v)) + "</string>";
            string body = "<?xml version=\"1.0\"?><methodCall><methodName>" + method + "</methodName><params>" + string.Concat(args.Select(a => "<param><value>" + value(a) + "</value></param>")) + "</params></methodCall>";
            return Post("MetaWeblogHandler.ashx", new StringContent(body, Encoding.UTF8, "text/xml"));
        }

        static string Member(string xml, string name)
        {
            return WebUtility.HtmlDecode(Regex.Match(xml, "<name>" + name + "</name><value>(?:<[^>]+>)?([^<]*)").Groups[1].Value);
        }

        /// <summary>A plain RGB picture in PNG form.</summary>
        static byte[] Png(int width, int height)
        {
            byte[] rows = new byte[(width * 3 + 1) * height];
            var raw = new MemoryStream();
            using (var z = new System.IO.Compression.DeflateStream(raw, System.IO.Compression.CompressionMode.Compress, true))
                z.Write(rows, 0, rows.Length);
            int a = 1, b = 0;
            foreach (byte r in rows) { a = (a + r) % 65521; b = (b + a) % 65521; }
            var idat = new byte[] { 0x78, 0x01 }.Concat(raw.ToArray()).Concat(Big(b << 16 | a)).ToArray();
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", Big(width).Concat(Big(height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", idat);
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] Big(int value) { return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }; }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xffffffff;
            foreach (byte b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1; }
            foreach (byte[] part in new[] { Big(data.Length), body, Big((int)~crc) }) png.Write(part, 0, part.Length);
        }

        /// <summary>Width and height from a PNG's header.</summary>
        static int[] PngSize(byte[] png)
        {
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
            return new[] { png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19], png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23] };
        }

        NorteNor_xBlog_Articles Article(string title, string tags, int categoryId)
        {
            var article = new NorteNor_xBlog_Articles { Title = title, Summary = "Summary of " + title, Tags = tags, ModuleId = 1, PortalId = 0, Status = 1, CreateUser = 1, PublishTime = DateTime.UtcNow.AddDays(-1), EndTime = DateTime.UtcNow.AddYears(1), LastTime = DateTime.UtcNow };
            site.InDatabase(() => { article.Insert(); if (categoryId > 0) NorteNor_xBlog_Category_Relationships.Update(article.ID, categoryId.ToString()); });
            return article;
        }

        NorteNor_xBlog_Multimedia Picture(int width, int height)
        {
            string name = "pic" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(Path.Combine(site.Site, "Portals/0/xBlog"));
            File.WriteAllBytes(Path.Combine(site.Site, "Portals/0/xBlog", name + ".png"), Png(width, height));
            var picture = new NorteNor_xBlog_Multimedia { Name = name, FileName = name, FileExtension = "png", FileMate = "image/png", FilePath = "xBlog/" + name + ".png", Status = 1, ModuleId = 1, PortalId = 0, LastTime = DateTime.UtcNow };
            site.InDatabase(() => picture.Insert());
            return picture;
        }

        [Fact]
        public void BlogClientSessionAsAuthorPostsEditsReadsListsAndDeletes()
        {
            Assert.Contains("<name>blogid</name><value><string>0</string></value>", Rpc("blogger.getUsersBlogs", "key", "author", "author123"));
            string categories = Rpc("metaWeblog.getCategories", "0", "author", "author123");
            Assert.Equal("Uncategorized", Member(categories, "title"));
            Assert.EndsWith("/Default.aspx?tabid=1&CategoryID=1", Member(categories, "htmlUrl"));
            Assert.EndsWith("/" + Module + "Resource_Ajax.aspx?ModuleId=1&ajaxType=1&TabId=1&PortalId=0&language=en-US&Category=1", Member(categories, "rssUrl"));

            string image = Member(Rpc("metaWeblog.newMediaObject", "0", "author", "author123", new Dictionary<string, object> { { "name", "client.png" }, { "type", "image/png" }, { "bits", Png(4, 3) } }), "url");
            Assert.Equal(Png(4, 3).Length, Bytes(image).Length);
            Func<string, Dictionary<string, object>> post = title => new Dictionary<string, object> { { "title", title }, { "description", "<p><img src=\"" + image + "\" /></p>" }, { "categories", new[] { "Uncategorized" } }, { "mt_keywords", "rpc" } };
            string first = Regex.Match(Rpc("metaWeblog.newPost", "0", "author", "author123", post("RPC one"), true), "<string>(\\d+)</string>").Groups[1].Value;
            string second = Regex.Match(Rpc("metaWeblog.newPost", "0", "author", "author123", post("RPC two"), true), "<string>(\\d+)</string>").Groups[1].Value;
            var edited = post("RPC one edited");
            edited["mt_keywords"] = "rpc,edited";
            Assert.Contains("<boolean>1</boolean>", Rpc("metaWeblog.editPost", first, "author", "author123", edited, true));

            string read = Rpc("metaWeblog.getPost", first, "author", "author123");
            Assert.Equal("RPC one edited", Member(read, "title"));
            Assert.Equal("rpc,edited", Member(read, "mt_keywords"));
            Assert.Contains(image, Member(read, "description"));
            Assert.Contains("<name>categories</name><value><array><data><value><string>Uncategorized</string>", read);
            // Review is on by default: the author's published post waits for approval.
            Assert.Contains("<name>publish</name><value><boolean>0</boolean>", read);
            site.InDatabase(() => Assert.Equal((int)ArtilceStatus.WaitApprove, NorteNor_xBlog_Articles.FindByKeyForEdit(first).Status));
            Assert.Contains("RPC two", Rpc("metaWeblog.getRecentPosts", "0", "author", "author123", 10));

            Assert.Contains("<boolean>1</boolean>", Rpc("blogger.deletePost", "key", second, "author", "author123", true));
            string recent = Rpc("metaWeblog.getRecentPosts", "0", "author", "author123", 10);
            Assert.Contains("RPC one edited", recent);
            Assert.DoesNotContain("RPC two", recent);

            string fault = Rpc("blogger.getUsersBlogs", "key", "author", "wrong");
            Assert.Equal("11", Member(fault, "faultCode"));
            Assert.Equal("Failed to validate user information, account number or password is incorrect.", Member(fault, "faultString"));
        }

        [Fact]
        public void FeedsSitemapAndTagSuggestionsListTheArticles()
        {
            string key = Guid.NewGuid().ToString("N").Substring(0, 8);
            var category = new NorteNor_xBlog_Categorys { Name = "Cat" + key, ModuleId = 1, PortalId = 0, LastTime = DateTime.UtcNow };
            site.InDatabase(() => category.Insert());
            var inCategory = Article("Feed A " + key, "alpha" + key, category.ID);
            var other = Article("Feed B " + key, "beta" + key, 0);

            string blog = Get("Resource_Ajax.aspx", "&ajaxType=" + (int)ajaxType.RSS);
            Assert.Contains("<title>" + inCategory.Title + "</title>", blog);
            Assert.Contains("<title>" + other.Title + "</title>", blog);
            string feed = Get("Resource_Ajax.aspx", "&ajaxType=" + (int)ajaxType.RSS + "&Category=" + category.ID);
            Assert.Contains("<title>" + inCategory.Title + "</title>", feed);
            Assert.DoesNotContain(other.Title, feed);
            Assert.Contains(other.Title, Get("Resource_Ajax.aspx", "&ajaxType=1&Tag=beta" + key));
            Assert.DoesNotContain(other.Title, Get("Resource_Ajax.aspx", "&ajaxType=1&Tag=alpha" + key));

            string sitemap = Get("Resource_Ajax.aspx", "&ajaxType=" + (int)ajaxType.Sitemap);
            Assert.Contains("<loc>" + site.BaseUrl + "Default.aspx?tabid=1&amp;ArticleID=" + inCategory.ID + "</loc>", sitemap);
            Assert.Contains("<loc>" + site.BaseUrl + "Default.aspx?tabid=1&amp;CategoryID=" + category.ID + "</loc>", sitemap);

            site.InDatabase(() => { NorteNor_xBlog_Tags.Update(inCategory.Tags, 1, 0); NorteNor_xBlog_Tags.Update(other.Tags, 1, 0); });
            string suggestions = Get("Resource_Ajax.aspx", "&ajaxType=" + (int)EnumAjax.AutocompletionTag + "&term=lpha" + key);
            Assert.Contains("\"label\": \"alpha" + key + "\"", suggestions);
            Assert.DoesNotContain("beta", suggestions);
        }

        [Fact]
        public void ThumbnailComesBackAtTheAskedSizeAndIsCached()
        {
            var picture = Picture(40, 30);
            foreach (int pass in new[] { 1, 2 })
                Assert.Equal(new[] { 20, 15 }, PngSize(Bytes(site.BaseUrl + Module + "Resource_Ajax.aspx" + Query + "&ajaxType=4&ID=" + picture.ID + "&width=20&height=15&mode=CUT")));
            Assert.True(File.Exists(Path.Combine(site.Site, "Portals/0/NorteNor_xBlog/thumbnails/1", picture.ID + "_20_15_CUT.png")));
        }

        [Fact]
        public void ServiceTokensAnswerFromTheData()
        {
            var picture = Picture(8, 8);
            var article = Article("Service " + Guid.NewGuid().ToString("N"), "", 0);
            site.InDatabase(() => new NorteNor_xBlog_Articles_Files { ArticleID = article.ID, MultimediaID = picture.ID, Type = 0, Title = "Gallery picture", LastTime = DateTime.UtcNow }.Insert());

            Assert.Contains("\"FileUrl\":\"/Portals/0/" + picture.FilePath + "\"", Get("Resource_Service.aspx", "&Token=PictureList"));
            Assert.Contains("\"ThumbnailUrl\":\"/Portals/0/" + picture.FilePath + "\"", Get("Resource_Service.aspx", "&Token=PictureItem&MediaID=" + picture.ID));
            // As the rating widget posts a vote.
            Func<int, string> vote = rate => client.PostAsync(site.BaseUrl + Module + "Resource_Service.aspx" + Query + "&Token=ArticleRating", new FormUrlEncodedContent(new Dictionary<string, string> { { "idBox", article.ID.ToString() }, { "rate", rate.ToString() } })).Result.Content.ReadAsStringAsync().Result;
            vote(4);
            Assert.Contains("\"server\":\"ok!\"", vote(2));
            Assert.Contains("\"error\":\"true\"", vote(1000));
            site.InDatabase(() => Assert.Equal("[{\"Key\":\"RatingScore\",\"Value\":6},{\"Key\":\"RatingRequest\",\"Value\":2}]", NorteNor_xBlog_Articles.FindByKeyForEdit(article.ID).Options));
            Assert.Contains("<option value=\"3\" selected=\"selected\">3</option>", client.GetStringAsync(site.BaseUrl + "Default.aspx?tabid=1&ArticleID=" + article.ID).Result);
            string page = Get("Resource_Service.aspx", "&Token=AjaxArticles&PageIndex=1&LoadDisplay=50&jsoncallback=show");
            Assert.StartsWith("show(", page);
            Assert.Contains("\"Title\":\"" + article.Title + "\"", page);
            Assert.Contains("\"Title\":\"Gallery picture\"", Get("Resource_Service.aspx", "&Token=AjaxAFiles&ArticleID=" + article.ID));
            Assert.EndsWith("ArticleID=" + article.ID, Location("Resource_Service.aspx", "&Token=RedirectArticle&ArticleID=" + article.ID));
        }

        [Fact]
        public void PushApiStoresArticlesOfEditorsAndAnswersErrors()
        {
            Func<string, string, string, string, string> push = (user, verify, title, picture) => Post("Resource_PushAPI.aspx", new FormUrlEncodedContent(new Dictionary<string, string> {
                { "AppVerify", verify }, { "UserName", user }, { "Password", user + "123" }, { "Title", title }, { "Summary", "Pushed summary" },
                { "ContentText", "<p>Pushed</p>" }, { "Tags", "push" }, { "Categories", "Uncategorized" }, { "Picture", picture } }));
            string key = Guid.NewGuid().ToString("N");
            Assert.Equal("[ok]", push("author", "123", "Push one " + key, ""));
            Assert.Equal("[ok]", push("author", "123", "Push two " + key, site.BaseUrl + Module + "Resource/images/no_image.png"));
            Assert.Equal("[error].The verification string is wrong; see the push settings screen.", push("author", "wrong", "Push three " + key, ""));
            Assert.Equal("[error].The verification string is wrong; see the push settings screen.", push("author", "dnnhost", "Push three " + key, ""));
            Assert.Equal("[error].The article title is empty; check the pushed data.", push("author", "123", "", ""));
            Assert.StartsWith("[error].Sign-in failed", push("user", "123", "Push four " + key, ""));
            Assert.Equal("&lt;i&gt;[error]&lt;/i&gt;", Post("Resource_PushAPI.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { { "Retrun[error]", "<i>[error]</i>" } })));

            site.InDatabase(() =>
            {
                var stored = NorteNor_xBlog_Articles.FindAll("ModuleId", 1).Where(a => a.Title.EndsWith(key)).ToList();
                Assert.Equal(new[] { "Push one " + key, "Push two " + key }, stored.Select(a => a.Title).OrderBy(t => t));
                Assert.All(stored, a => Assert.Equal((int)EnumArticleStatus.Pending, a.Status));
                Assert.All(stored, a => Assert.Equal(0, a.AdditionalPicture));
                Assert.All(stored, a => Assert.Equal("Uncategorized", NorteNor_xBlog_Categorys.FindAllByArticle(a).Single().Name));
            });
        }
    }
}
