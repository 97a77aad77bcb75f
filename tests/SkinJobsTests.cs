using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>Skins, the gallery effect of the article view, the DashBoard module and its effects, run from the manager shell and the pages.</summary>
    public class SkinJobsTests : IClassFixture<SiteFixture>
    {
        private const string Blog = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=1&ModuleId=1&Token=";
        private const string Dash = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=3&ModuleId=12&Token=";
        private readonly SiteFixture site;

        public SkinJobsTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void SecondSkinIsChosenItsOptionAndStyleShowAndAnInstalledSkinIsListed()
        {
            var admin = site.Open("admin", "admin123");
            Apply(admin, Blog + "Skin_Skin", "gvSkinList", "Simple");
            string page = admin.Get("Default.aspx?tabid=1");
            Assert.Contains("<div class=\"xblog-list xblog-simple\">", page);
            Assert.Contains("Skins/Simple/Theme/Style.css", page);

            admin.PostBack(Blog + "Skin_Options", "Skin_Options$cmdUpdate", new Dictionary<string, string> { { "CtlListHeading", "Latest writing" } });
            Assert.Contains("<h2 class=\"xblog-heading\">Latest writing</h2>", admin.Get("Default.aspx?tabid=1"));

            admin.PostBack(Blog + "Skin_Style", "Skin_Style$cmdUpdate", new Dictionary<string, string> { { "Skin_Style$txtContent", ".xblog-heading { color: #c00; }" } });
            Assert.Contains(".xblog-heading { color: #c00; }", admin.Get("DesktopModules/NorteNor_xBlog/Skins/Simple/Theme/Style.css"));

            string list = Upload(Blog + "Skin_Install", "Skin_Install$cmdUpdate", "Skin_Install$fuThemeFile", "Blue.zip", Zip("Blue/SkinDB.xml", "<NorteNor_xBlog><XmlDB><Name>Blue</Name><Version>1.0.0</Version></XmlDB></NorteNor_xBlog>", "Blue/view_article_list.html", "<div class=\"blue\"></div>", "Blue/page.aspx", "<%@ Page %>"));
            Assert.Contains("id=\"Skin_Skin_gvSkinList\"", list);
            Assert.Contains("Blue is installed.", list);
            Assert.Matches("labName_\\d\">Blue</span>", list);
            Assert.False(File.Exists(Path.Combine(site.Site, "DesktopModules", "NorteNor_xBlog", "Skins", "Blue", "page.aspx")));
            Assert.StartsWith("PK", admin.PostBack(Blog + "Skin_Install", "Skin_Install$cmdExport", new Dictionary<string, string>()));
        }

        [Fact]
        public void GalleryEffectShowsTheArticlesPicturesInTheChosenThemeWithItsEditedStyle()
        {
            string folder = Path.Combine(site.Site, "Portals", "0", "xBlog", "uploads");
            Directory.CreateDirectory(folder);
            var article = Article("Gallery " + Guid.NewGuid().ToString("N"), 3, "", 0, 0);
            site.InDatabase(() =>
            {
                article.Insert();
                foreach (string name in new[] { "first.jpg", "second.jpg" })
                {
                    File.WriteAllBytes(Path.Combine(folder, name), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                    var picture = new NorteNor_xBlog_Multimedia { Name = name, FileName = name, FilePath = "xBlog/uploads/" + name, FileExtension = "jpg", ModuleId = 1, PortalId = 0, Status = 1, LastTime = DateTime.UtcNow };
                    picture.Insert();
                    new NorteNor_xBlog_Articles_Files { ArticleID = article.ID, MultimediaID = picture.ID, Type = 0, LastTime = DateTime.UtcNow }.Insert();
                }
            });
            var admin = site.Open("admin", "admin123");
            Apply(admin, Blog + "Skin_Skin", "gvSkinList", "Simple");
            Apply(admin, Blog + "Effect_List", "gvEffectList", "Gallery");
            Upload(Blog + "Effect_Install", "Effect_Install$cmdUpdate", "Effect_Install$fuThemeFile", "Dark.zip", Zip("Style.css", ".xblog-gallery { background: #000; }", "image.jpg", "-", "web.config", "<configuration />"));
            admin.PostBack(Blog + "Effect_Options", "Effect_Options$cmdUpdate", new Dictionary<string, string> { { "Effect_Options$ddlThemeName", "/DesktopModules/NorteNor_xBlog/SkinEffects/Gallery/Themes/Dark/image.jpg" }, { "CtlShowNames", "on" } });
            admin.PostBack(Blog + "Effect_Style", "Effect_Style$cmdUpdate", new Dictionary<string, string> { { "Effect_Style$txtContent", ".xblog-gallery img { border: 3px solid red; }" } });

            string page = admin.Get("Default.aspx?tabid=1&ArticleID=" + article.ID);
            Assert.Contains("<div class=\"xblog-gallery\">", page);
            Assert.Contains("<img src=\"/Portals/0/xBlog/uploads/first.jpg\" alt=\"first.jpg\" /><figcaption>first.jpg</figcaption>", page);
            Assert.Contains("src=\"/Portals/0/xBlog/uploads/second.jpg\"", page);
            Assert.Contains("SkinEffects/Gallery/Themes/Dark/Style.css", page);
            Assert.Contains("border: 3px solid red;", admin.Get("DesktopModules/NorteNor_xBlog/SkinEffects/Gallery/Themes/Dark/Style.css"));
            Assert.False(File.Exists(Path.Combine(site.Site, "DesktopModules", "NorteNor_xBlog", "SkinEffects", "Gallery", "Themes", "Dark", "web.config")));
        }

        [Fact]
        public void DashBoardShowsTheBlogsDataEffectByEffect()
        {
            string key = Guid.NewGuid().ToString("N").Substring(0, 8);
            var a = Article("Alpha " + key, 3, "red" + key + ",blue" + key, 1, 5);
            a.CommentCount = 2;
            var b = Article("Beta " + key, 3, "blue" + key, 0, 50);
            var c = Article("Gamma " + key, 1, "green" + key, 0, 1);
            var catA = Category("Cats " + key);
            var catB = Category("Dogs " + key);
            site.InDatabase(() =>
            {
                foreach (var item in new[] { a, b, c }) item.Insert();
                catA.Insert(); catB.Insert();
                new NorteNor_xBlog_Category_Relationships { ArticleID = a.ID, CategoryID = catA.ID }.Insert();
                new NorteNor_xBlog_Category_Relationships { ArticleID = c.ID, CategoryID = catA.ID }.Insert();
                new NorteNor_xBlog_Category_Relationships { ArticleID = b.ID, CategoryID = catB.ID }.Insert();
                foreach (string tag in new[] { "red", "blue", "green" })
                    new NorteNor_xBlog_Tags { ContentText = tag + key, QuoteCount = tag == "blue" ? 2 : 1, ModuleId = 1, PortalId = 0 }.Insert();
            });
            var admin = site.Open("admin", "admin123");
            admin.PostBack("Default.aspx?tabid=3&ctl=Settings&mid=12", "cmdUpdate12", new Dictionary<string, string> { { "ctr12$ddlModule", "1-1" } });
            Apply(admin, Dash + "Effect_List", "gvEffectList", "Articles");
            ArticleOptions(admin, "", "", "0", "1", "0");
            DateTime day = a.PublishTime;
            var shows = new Dictionary<string, string[]>
            {
                { "Articles", new[] { "Alpha " + key + "</a>", "Beta " + key + "</a>", "Gamma " + key + "</a>" } },
                { "CategoryArticles", new[] { "Cats " + key + "</a></h4> <ul> <li><a href=\"http://127.0.0.1" } },
                { "Categories", new[] { ">Cats " + key + "</a></li>", ">Dogs " + key + "</a></li>" } },
                { "Archive", new[] { string.Format("Archive={0}-{1}\">{0}-{1}</a> (", day.Year, day.Month) } },
                { "ArchiveYears", new[] { string.Format("ArchiveYear={0}\">{0}</a>", day.Year) } },
                { "Calendar", new[] { string.Format("\">{0:yyyy-MM-dd}</a>", day), string.Format("\">{0}-{1}</a> (", day.Year, day.Month) } },
                { "Tags", new[] { ">blue" + key + "</a> (2)", ">green" + key + "</a> (1)" } },
                { "RankingList", new[] { "Beta " + key + "</a> 50 views, 0 comments", "Alpha " + key + "</a> 5 views, 2 comments" } },
                { "Authors", new[] { ">Blog Author</a> (", ">Host Account</a> (" } },
            };
            foreach (var effect in shows)
            {
                Apply(admin, Dash + "Effect_List", "gvEffectList", effect.Key);
                string page = Regex.Replace(admin.Get("Default.aspx?tabid=3"), "\\s+", " ");
                Assert.Contains("class=\"dash-" + effect.Key.ToLower() + "\"", page);
                Assert.Contains("Trial edition", page);
                Assert.Contains("Token=Effect_List&language=\">Effects</a>", page);
                foreach (string text in effect.Value) Assert.Contains(text, page);
            }

            Apply(admin, Dash + "Effect_List", "gvEffectList", "RelatedArticles");
            string related = admin.Get("Default.aspx?tabid=3&ArticleID=" + a.ID);
            Assert.Contains("Gamma " + key + "</a>", related);
            Assert.DoesNotContain("Beta " + key + "</a>", related);
        }

        [Fact]
        public void DashBoardOptionsFilterAndSortTheArticlesAndAThemeZipInstalls()
        {
            string key = Guid.NewGuid().ToString("N").Substring(0, 8);
            var category = Category("Birds " + key);
            var items = new[] { Article("Owl " + key, 3, "night" + key, 1, 0), Article("Crow " + key, 3, "night" + key, 1, 0), Article("Lark " + key, 3, "day" + key, 1, 0), Article("Dove " + key, 3, "night" + key, 0, 0) };
            site.InDatabase(() =>
            {
                category.Insert();
                foreach (var item in items)
                {
                    item.Insert();
                    new NorteNor_xBlog_Category_Relationships { ArticleID = item.ID, CategoryID = category.ID }.Insert();
                }
            });
            var admin = site.Open("admin", "admin123");
            admin.PostBack("Default.aspx?tabid=3&ctl=Settings&mid=12", "cmdUpdate12", new Dictionary<string, string> { { "ctr12$ddlModule", "1-1" } });
            Apply(admin, Dash + "Effect_List", "gvEffectList", "Articles");
            ArticleOptions(admin, category.ID.ToString(), "night" + key, "4", "0", "1");
            string page = admin.Get("Default.aspx?tabid=3");
            var shown = new List<string>();
            foreach (Match m in Regex.Matches(page, "\">(\\w+) " + key + "</a>")) shown.Add(m.Groups[1].Value);
            Assert.Equal(new[] { "Crow", "Owl" }, shown);

            string install = Upload(Dash + "Effect_Install", "Effect_Install$cmdUpdate", "Effect_Install$fuThemeFile", "Night.zip", Zip("Style.css", ".dash-articles { color: #fff; }"));
            Assert.Contains("Night is installed.", install);
            Assert.Contains(">Night</option>", admin.Get(Dash + "Effect_Options"));
            Assert.Contains("Error: Wrong Local header signature", Upload(Dash + "Effect_Install", "Effect_Install$cmdUpdate", "Effect_Install$fuThemeFile", "Notes.zip", System.Text.Encoding.ASCII.GetBytes("not a zip file")));
        }

        /// <summary>Saves the options of the Articles effect (the dashboard's current effect) through its option panel.</summary>
        private static void ArticleOptions(Browser admin, string categories, string tags, string sequence, string order, string feature)
        {
            string panel = "Effect_Options$ctl00$";
            admin.PostBack(Dash + "Effect_Options", "Effect_Options$cmdUpdate", new Dictionary<string, string>
            {
                { "Effect_Options$ddlThemeName", "/DesktopModules/NorteNor_xBlog/Effects/Articles/Themes/Plain/image.jpg" },
                { panel + "txtDisplaySize", "10" }, { panel + "lboxChooseCategories", categories }, { panel + "txtChooseTags", tags },
                { panel + "rblSequence", sequence }, { panel + "rblOrder", order }, { panel + "rblFeature", feature }, { panel + "rblHideOldArticles", "0" },
            });
        }

        private static NorteNor_xBlog_Articles Article(string title, int user, string tags, int feature, int views)
        {
            return new NorteNor_xBlog_Articles { Title = title, Summary = title, ContentText = title, ModuleId = 1, PortalId = 0, Status = 1, CreateUser = user, Tags = tags, Feature = feature, ViewCount = views, PublishTime = DateTime.UtcNow.AddDays(-1), EndTime = DateTime.UtcNow.AddYears(10), CreateTime = DateTime.UtcNow, LastTime = DateTime.UtcNow };
        }

        private static NorteNor_xBlog_Categorys Category(string name)
        {
            return new NorteNor_xBlog_Categorys { Name = name, ModuleId = 1, PortalId = 0, LastTime = DateTime.UtcNow };
        }

        /// <summary>Clicks the Apply button of the grid row that shows the name.</summary>
        private static void Apply(Browser admin, string url, string grid, string name)
        {
            string list = admin.Get(url);
            string row = Regex.Match(list, "_" + grid + "_(ctl\\d+)_labName_\\d+\">" + name + "</span>").Groups[1].Value;
            string token = url.Substring(url.LastIndexOf('=') + 1);
            if (Regex.IsMatch(list, "_" + grid + "_" + row + "_btnApply_\\d+\" class=\"aspNetDisabled")) return;
            admin.PostBack(url, "__dummy", new Dictionary<string, string> { { "__EVENTTARGET", token + "$" + grid + "$" + row + "$btnApply" } });
        }

        private static byte[] Zip(params string[] entries)
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                    for (int i = 0; i < entries.Length; i += 2)
                        using (var writer = new StreamWriter(zip.CreateEntry(entries[i]).Open())) writer.Write(entries[i + 1]);
                return stream.ToArray();
            }
        }

        private string Upload(string url, string button, string field, string fileName, byte[] content)
        {
            return site.Open("admin", "admin123").PostFile(url, button, new Dictionary<string, string>(), field, fileName, content);
        }
    }
}
