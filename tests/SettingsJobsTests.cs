using System;
using System.Collections.Generic;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>The settings screens, run through the manager shell on the started site: each saves, shows its values again, and changes what a user sees.</summary>
    public class SettingsJobsTests : IClassFixture<SiteFixture>
    {
        private const string Manager = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=1&ModuleId=1&Token=";
        private readonly SiteFixture site;

        public SettingsJobsTests(SiteFixture site) { this.site = site; }

        private NorteNor_xBlog_Articles NewArticle(string title, int daysAgo = 1)
        {
            var article = new NorteNor_xBlog_Articles { Title = title, Summary = "Summary", ModuleId = 1, PortalId = 0, Status = 1, CreateUser = 1, PublishTime = DateTime.UtcNow.AddDays(-daysAgo) };
            site.InDatabase(() => article.ID = article.Insert());
            return article;
        }

        /// <summary>Posts the screen of the token back through its Update button; a browser posts a checked box as "on" and leaves others out.</summary>
        private static string Save(Browser admin, string token, Dictionary<string, string> values)
        {
            return admin.PostBack(Manager + token, token.Split('&')[0] + "$cmdUpdate", values);
        }

        [Fact]
        public void GeneralPageSizeAndSortChangeTheBlogListAndANonNumberPageSizeBreaksIt()
        {
            string tag = Guid.NewGuid().ToString("N");
            NewArticle("000 B " + tag, 3); NewArticle("000 A " + tag, 1); NewArticle("000 C " + tag, 2);
            var admin = site.Open("admin", "admin123");

            string saved = Save(admin, "Setting", new Dictionary<string, string> { { "Setting$txtPageSize", "2" }, { "Setting$rblListSort", "2" } });
            Assert.Contains("The settings were saved.", saved);
            string screen = admin.Get(Manager + "Setting");
            Assert.Contains("value=\"2\" name=\"Setting$txtPageSize\"", screen);
            Assert.Contains("name=\"Setting$rblListSort\" value=\"2\" checked=\"checked\"", screen);
            string list = site.Open(null, null).Get("Default.aspx?tabid=1");
            Assert.True(list.IndexOf("000 A " + tag) > 0 && list.IndexOf("000 A " + tag) < list.IndexOf("000 B " + tag));
            Assert.DoesNotContain("000 C " + tag, list);

            // The screen stores the text as typed; the list's Convert.ToInt32 then fails and the module shows its load error.
            Save(admin, "Setting", new Dictionary<string, string> { { "Setting$txtPageSize", "abc" } });
            Assert.Contains("value=\"abc\" name=\"Setting$txtPageSize\"", admin.Get(Manager + "Setting"));
            Assert.Contains("Input string was not in a correct format", site.Open(null, null).Get("Default.aspx?tabid=1"));

            Save(admin, "Setting", new Dictionary<string, string> { { "Setting$txtPageSize", "10" }, { "Setting$rblListSort", "1" } });
        }

        [Fact]
        public void CommentsSwitchedOffHideTheCommentForm()
        {
            var article = NewArticle("Comments " + Guid.NewGuid().ToString("N"));
            var admin = site.Open("admin", "admin123");

            Save(admin, "CommentSettings", new Dictionary<string, string> { { "CommentSettings$rblEnabledComment", "1" }, { "CommentSettings$txtNumberComments", "7" } });
            string screen = admin.Get(Manager + "CommentSettings");
            Assert.Contains("name=\"CommentSettings$rblEnabledComment\" value=\"1\" checked=\"checked\"", screen);
            Assert.Contains("value=\"7\" name=\"CommentSettings$txtNumberComments\"", screen);
            Assert.Contains("id=\"comment_form\"", site.Open(null, null).Get("Default.aspx?tabid=1&ArticleID=" + article.ID));

            Save(admin, "CommentSettings", new Dictionary<string, string> { { "CommentSettings$rblEnabledComment", "0" } });
            Assert.Contains("name=\"CommentSettings$rblEnabledComment\" value=\"0\" checked=\"checked\"", admin.Get(Manager + "CommentSettings"));
            Assert.DoesNotContain("id=\"comment_form\"", site.Open(null, null).Get("Default.aspx?tabid=1&ArticleID=" + article.ID));
        }

        [Fact]
        public void CaptchaSettingsAreSavedAndShownAgain()
        {
            var admin = site.Open("admin", "admin123");
            Save(admin, "CaptchaSetting", new Dictionary<string, string> { { "CaptchaSetting$ddlCaptchaBaseAddress", "https://www.recaptcha.net/recaptcha" }, { "CaptchaSetting$txtCaptchaSiteKey", "site-key-1" } });

            string screen = admin.Get(Manager + "CaptchaSetting");
            Assert.Contains("<option selected=\"selected\" value=\"https://www.recaptcha.net/recaptcha\">", screen);
            Assert.Contains("value=\"site-key-1\" name=\"CaptchaSetting$txtCaptchaSiteKey\"", screen);
        }

        [Fact]
        public void ShareBarSwitchAndSocialOptionsShowInTheArticleView()
        {
            var article = NewArticle("Share " + Guid.NewGuid().ToString("N"));
            var admin = site.Open("admin", "admin123");
            string view = "Default.aspx?tabid=1&ArticleID=" + article.ID;

            Save(admin, "Extend_Social&ConfigName=Social", new Dictionary<string, string> { { "CtlSize", "32" }, { "CtlShares", "email,twitter" }, { "CtlTheme", "2" } });
            string screen = admin.Get(Manager + "Extend_Social&ConfigName=Social");
            Assert.Contains("<option selected=\"selected\" value=\"32\">", screen);
            Assert.Contains("value=\"twitter\" checked=\"checked\"", screen);
            Assert.DoesNotContain("value=\"facebook\" checked=\"checked\"", screen);
            Save(admin, "AddThis", new Dictionary<string, string> { { "AddThis$cbSharingToolEnable", "on" }, { "AddThis$txtAddThisProfileID", "profile-1" } });
            Assert.Contains("value=\"profile-1\" name=\"AddThis$txtAddThisProfileID\"", admin.Get(Manager + "AddThis"));
            string shown = site.Open(null, null).Get(view);
            Assert.Contains("id=\"socials-share" + article.ID + "\"", shown);
            Assert.Contains("data-style=\"2\"  data-size=\"32\"  data-sharein=\"False\"  data-shares=\"email,twitter\"", shown);
            Assert.Contains("Resource/plugins/jssocials/jssocials.min.js", shown);
            Assert.Contains("Resource/js/view.js", shown);
            Assert.Contains("jsSocials", site.Open(null, null).Get("DesktopModules/NorteNor_xBlog/Resource/plugins/jssocials/jssocials.min.js"));

            Save(admin, "AddThis", new Dictionary<string, string>());
            Assert.Contains("name=\"AddThis$cbSharingToolEnable\" />", admin.Get(Manager + "AddThis"));
            Assert.DoesNotContain("socials-share", site.Open(null, null).Get(view));
        }

        [Fact]
        public void RenamedArticleAndCategoryParametersAreWhatTheListLinksCarryAndTheViewsRead()
        {
            var article = NewArticle("Seo " + Guid.NewGuid().ToString("N"), 0);
            var category = new NorteNor_xBlog_Categorys { Name = "Topic " + article.ID, ModuleId = 1 };
            site.InDatabase(() => { category.ID = category.Insert(); NorteNor_xBlog_Category_Relationships.Update(article.ID, category.ID.ToString()); });
            var admin = site.Open("admin", "admin123");
            const string token = "Extend_SEOSettings&ConfigName=SEOSettings";

            Save(admin, token, new Dictionary<string, string> { { "CtlArticleUrl", "Post" }, { "CtlCategoryUrl", "Topic" }, { "CtlFriendlyUrl", "on" }, { "CtlDisplayArticleID", "on" }, { "CtlPageTitle", "on" } });
            string screen = admin.Get(Manager + token);
            Assert.Contains("id=\"Ctl_ArticleUrl\" class=\"form-control  input_text \" style=\"width:200px;\" value=\"Post\"", screen);
            Assert.Contains("id=\"Ctl_CategoryUrl\" class=\"form-control  input_text \" style=\"width:200px;\" value=\"Topic\"", screen);
            string list = site.Open(null, null).Get("Default.aspx?tabid=1");
            Assert.Contains("Post=" + article.ID, list);
            Assert.Contains("Topic=" + category.ID, list);
            Assert.DoesNotContain("ArticleID=", list);
            Assert.Contains("<h1 class=\"xblog-title\">" + article.Title + "</h1>", site.Open(null, null).Get("Default.aspx?tabid=1&Post=" + article.ID));
            Assert.Contains(article.Title, site.Open(null, null).Get("Default.aspx?tabid=1&Topic=" + category.ID));

            Save(admin, token, new Dictionary<string, string> { { "CtlFriendlyUrl", "on" }, { "CtlDisplayArticleID", "on" }, { "CtlPageTitle", "on" } });
            Assert.Contains("ArticleID=" + article.ID, site.Open(null, null).Get("Default.aspx?tabid=1"));
        }

        [Fact]
        public void SeoTitleAndFriendlyUrlAreSavedAndShownAgain()
        {
            var admin = site.Open("admin", "admin123");
            Save(admin, "SEOSettings", new Dictionary<string, string> { { "SEOSettings$rblSeoTitle", "0" }, { "SEOSettings$rblFriendlyUrl", "0" } });

            string screen = admin.Get(Manager + "SEOSettings");
            Assert.Contains("name=\"SEOSettings$rblSeoTitle\" value=\"0\" checked=\"checked\"", screen);
            Assert.Contains("name=\"SEOSettings$rblFriendlyUrl\" value=\"0\" checked=\"checked\"", screen);
            Save(admin, "SEOSettings", new Dictionary<string, string> { { "SEOSettings$rblSeoTitle", "1" }, { "SEOSettings$rblFriendlyUrl", "1" } });
        }

        [Fact]
        public void ShareServicesAreSavedAndShownAgain()
        {
            var admin = site.Open("admin", "admin123");
            Save(admin, "Extend_Share&ConfigName=Share", new Dictionary<string, string> { { "CtlShareEnable", "Journal,Twitter" } });

            string screen = admin.Get(Manager + "Extend_Share&ConfigName=Share");
            Assert.Contains("value=\"Journal\" checked=\"checked\"", screen);
            Assert.Contains("value=\"Twitter\" checked=\"checked\"", screen);
        }

        [Fact]
        public void JQuerySettingsAreSavedAndShownAgain()
        {
            var admin = site.Open("admin", "admin123");
            Save(admin, "jQuerySettings", new Dictionary<string, string> { { "jQuerySettings$cbjQueryEnable", "on" }, { "jQuerySettings$txtHostedjQuery", "/jquery.js" } });

            string screen = admin.Get(Manager + "jQuerySettings");
            Assert.Contains("id=\"jQuerySettings_cbjQueryEnable\" type=\"checkbox\" name=\"jQuerySettings$cbjQueryEnable\" checked=\"checked\"", screen);
            Assert.Contains("value=\"/jquery.js\" name=\"jQuerySettings$txtHostedjQuery\"", screen);
        }

        [Fact]
        public void PushSettingsAreSavedAndTheVerifyCodeIsInThePushUrl()
        {
            var admin = site.Open("admin", "admin123");
            Save(admin, "PushSettings", new Dictionary<string, string> { { "PushSettings$txtAppVerify", "verify42" }, { "PushSettings$ddlAlreadyExists", "1" } });

            string screen = admin.Get(Manager + "PushSettings");
            Assert.Contains("value=\"verify42\" name=\"PushSettings$txtAppVerify\"", screen);
            Assert.Contains("<option selected=\"selected\" value=\"1\">", screen);
            Assert.Contains("Resource_PushAPI.aspx?PortalId=0&amp;TabId=1&amp;ModuleId=1&amp;language=&amp;AppVerify=verify42", screen);
        }

        [Fact]
        public void LegacyManagerPointsToTheNewInterface()
        {
            string page = site.Open("admin", "admin123").Get("Default.aspx?tabid=1&ctl=Manager&mid=1&Token=Setting");
            Assert.Contains("Replace the new interface", page);
            Assert.Contains("SEO Settings", page);
        }
    }
}
