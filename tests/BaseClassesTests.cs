using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web;
using DotNetNuke.Entities.Modules;
using NorteNor.Modules.License3;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    public class BaseClassesTests : IClassFixture<HostDatabase>, IDisposable
    {
        const string Folder = "/DesktopModules/NorteNor_xBlog/";
        static int next = 500;

        public BaseClassesTests() { HttpContext.Current = WebHost.Context("http://localhost/Default.aspx?tabid=5&language=de-DE", TextWriter.Null); }

        public void Dispose() { HttpContext.Current = null; }

        static basePortalModule Module(int moduleId, int tabId = 5)
        {
            return new basePortalModule { ModuleConfiguration = new ModuleInfo { ModuleID = moduleId, TabID = tabId, PortalID = 0, ModuleName = "NorteNor.xBlog" }, ModulePath = Folder };
        }

        [Fact]
        public void ManagerLinkIsReadBackByTheManagerPage()
        {
            int m = ++next;
            string url = Module(m).xUrl("type", "2", "NewsletterEmail", true, "ID=7");
            Assert.StartsWith(Folder + "Index_Manager.aspx?", url);

            HttpContext.Current = WebHost.Context("http://localhost" + url, TextWriter.Null);
            var page = new Index_Manager();
            Assert.Equal(new[] { m, 5, 0 }, new[] { page.ModuleId, page.TabId, page.PortalId });
            Assert.Equal("newsletteremail", page.Token);
            var query = HttpContext.Current.Request.QueryString;
            Assert.Equal(new[] { "de-DE", "2", "7", "NewsletterEmail" }, new[] { query["language"], query["type"], query["ID"], query["OnlyMenu"] });

            Assert.Null(HttpUtility.ParseQueryString(new Uri("http://localhost" + Module(m).xUrl()).Query)["Token"]);
            Assert.Contains("&Token=RedirectArticle&ArticleID=", Module(m).GetServiceUrl("RedirectArticle", "ArticleID="));
            Assert.EndsWith("&ArticleID=", Module(m).GetServiceUrl("RedirectArticle", "ArticleID="));
        }

        [Fact]
        public void TypedSettingsFallBackToDefaultsAndToTheBoundBlog()
        {
            int blog = ++next, widget = ++next;
            var module = Module(blog);
            module.UpdateModuleSetting("xBlog_EnablePublishTime", "False");
            module.UpdateModuleSetting("xBlog_Recaptcha_v3_Social", "not a number");
            module.UpdateModuleSetting("SEOSettings.CategoryUrl", "Cat");
            module.UpdateModuleSetting("xBlog_SenderEmail", "");

            Assert.False(module.Settings_EnablePublishTime);
            Assert.Equal(0.5, module.ViewSettingT("xBlog_Recaptcha_v3_Social", 0.5));
            Assert.Equal("blog@localhost", module.ViewSettingT("xBlog_SenderEmail", "blog@localhost"));
            Assert.Equal(7, module.ViewSettingT("xBlog_Missing", 7));
            Assert.Equal(blog, module.Settings_ModuleID);

            var view = Module(widget);
            view.UpdateModuleSetting("xBlog_ModuleID", blog.ToString());
            view.UpdateModuleSetting("xBlog_EnablePublishTime", "True");
            Assert.Equal(blog, view.Settings_ModuleID);
            Assert.Equal("Cat", view.ViewSettingT("SEOSettings.CategoryUrl", "CategoryID"));
            Assert.True(view.Settings_EnablePublishTime);
        }

        [Fact]
        public void TrialShowsContentUntilItsEndThenExpires()
        {
            string name = "Test.Trial." + Guid.NewGuid().ToString("N");
            var module = new basePortalModule { BaseModuleName = name };
            Assert.Equal((int)VersionType.Trial, module.Authorization.ModuleEdition);
            Assert.False(module.IsExpiration);
            Assert.InRange(module.ExpirationDays, 29, 30);

            string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
            File.WriteAllText(Path.Combine(dir, name + ".trial"), DateTime.UtcNow.AddDays(-31).ToString("o", CultureInfo.InvariantCulture));
            module = new basePortalModule { BaseModuleName = name };
            module.RemoteAuthentication();
            Assert.True(module.IsExpiration);
            Assert.True(module.ExpirationDays < 0);
            Assert.Equal((int)VersionType.Trial, module.ViewManagerAuthentication().ModuleEdition);
        }

        [Fact]
        public void SkinTemplateRendersDataAndFormatCalls()
        {
            int m = ++next;
            string skin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DesktopModules", "NorteNor_xBlog", "Skins", "Test");
            Directory.CreateDirectory(skin);
            File.WriteAllText(Path.Combine(skin, "SkinDB.xml"), "<NorteNor_xBlog><XmlDB><Name>Test</Name></XmlDB></NorteNor_xBlog>");
            File.WriteAllText(Path.Combine(skin, "view_list.html"),
                "{{ for item in DataList }}<b>{{ item.Title }}</b>{{ tf.ViewContent \"Title\" item 4 }};{{ end }}{{ tf.ViewFillVacancy \"x\" 2 \"-\" }}{{ Pager }}");
            var module = Module(m);
            module.UpdateModuleSetting("xBlog_SkinName", "Test");

            var data = new Hashtable { { "DataList", new List<NorteNor_xBlog_Articles> { new NorteNor_xBlog_Articles { ID = 1, Title = "Hello world" } } }, { "Pager", "[p]" } };
            string html = module.ViewTemplate(module.Setting_SkinDB, "view_list.html", data, new TemplateFormat(module));

            Assert.Equal("<b>Hello world</b>Hell...;" + Common.FillVacancy("x", 2, "-") + "[p]", html);
            Assert.Contains("alert", module.ViewTemplate(module.Setting_SkinDB, "missing.html", data, new TemplateFormat(module)));
        }
    }
}
