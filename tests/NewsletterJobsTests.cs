using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MiniExcelLibs;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>The newsletter: subscribe, confirm, unsubscribe, subscribers, the send popup, e-mail settings and the subscription mail schedule.</summary>
    public class NewsletterJobsTests : IClassFixture<SiteFixture>
    {
        private const string Manager = "DesktopModules/NorteNor_xBlog/Index_Manager.aspx?PortalId=0&TabId=1&ModuleId=1&Token=";
        private const string Popup = "DesktopModules/NorteNor_xBlog/Resource_Newsletter.aspx?PortalId=0&TabId=1&ModuleId=1&";
        private readonly SiteFixture site;

        public NewsletterJobsTests(SiteFixture site) { this.site = site; }

        private static string Unique(string name) { return name + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com"; }

        private static string Messages(string page) { return string.Join("|", Regex.Matches(page, "dnnFormMessage [^\"]*\">([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value)); }

        /// <summary>The subscribe widget (module 7) bound to the blog, and the e-mail settings saved with confirmation on or off.</summary>
        private Browser Setup(bool confirm)
        {
            var admin = site.Open("admin", "admin123");
            admin.PostBack("Default.aspx?tabid=1&ctl=Settings&mid=7", "cmdUpdate7", new Dictionary<string, string> { { "ctr7$ddlModule", "1-1" } });
            var values = new Dictionary<string, string> { { "EmailSetting$txtSenderEmail", "news@example.com" }, { "EmailSetting$cbSubscribeEmail", "on" } };
            if (confirm) values["EmailSetting$cbSubscribeConfirm"] = "on";
            Assert.Contains("The settings were saved.", admin.PostBack(Manager + "EmailSetting", "EmailSetting$cmdUpdate", values));
            return admin;
        }

        private string Subscribe(Browser visitor, string name, string email)
        {
            return visitor.PostBack("Default.aspx?tabid=1", "ctr7$butNoLoginSubscription", new Dictionary<string, string> { { "ctr7$txtUserName", name }, { "ctr7$txtUserEmail", email } });
        }

        /// <summary>Subject and decoded body of the mails sent to the address, waiting for the background sender.</summary>
        private List<KeyValuePair<string, string>> Mails(string to, int atLeast = 1)
        {
            var found = new List<KeyValuePair<string, string>>();
            for (int i = 0; ; i++, Thread.Sleep(500))
            {
                if (i > 0 && (found.Count >= atLeast || i > 20)) return found;
                found.Clear();
                foreach (string file in Directory.GetFiles(Path.Combine(site.Site, "App_Data", "Mail"), "*.eml"))
                {
                    string text = File.ReadAllText(file).Replace("\r", "");
                    int split = text.IndexOf("\n\n");
                    string head = text.Substring(0, split), body = text.Substring(split + 2);
                    if (!Regex.IsMatch(head, "^To: " + Regex.Escape(to) + "$", RegexOptions.Multiline)) continue;
                    if (head.Contains("Content-Transfer-Encoding: base64")) body = Encoding.UTF8.GetString(Convert.FromBase64String(body));
                    found.Add(new KeyValuePair<string, string>(Regex.Match(head, "^Subject: (.*)$", RegexOptions.Multiline).Groups[1].Value, body));
                }
            }
        }

        private static string Link(string body, string text)
        {
            return WebUtility.HtmlDecode(Regex.Match(body, "href=\"http://127.0.0.1:\\d+/([^\"]+)\">" + text + "<").Groups[1].Value);
        }

        private NorteNor_xBlog_Articles Article(string title)
        {
            var article = new NorteNor_xBlog_Articles { Title = title, Summary = "Summary of " + title, ContentText = "<p>Body</p>", ModuleId = 1, PortalId = 0, Status = 1, CreateUser = 1, PublishTime = DateTime.UtcNow.AddDays(-1), EndTime = DateTime.UtcNow.AddYears(1) };
            site.InDatabase(() => article.Insert());
            return article;
        }

        private NorteNor_xBlog_Subscription Subscriber(string email)
        {
            var subscription = new NorteNor_xBlog_Subscription { SubscriptionEmail = email, SubscriptionName = "Reader", ModuleId = 1, PortalId = 0, Status = 1, StartTime = DateTime.Now.AddDays(-1) };
            site.InDatabase(() => subscription.Insert());
            return subscription;
        }

        [Fact]
        public void VisitorsSubscribeAndWithConfirmationOnTheMailedLinkConfirms()
        {
            Setup(false);
            string ann = Unique("ann");
            Assert.Contains("You have subscribed to the newsletter.", Subscribe(site.Open(null, null), "Ann", ann));
            Assert.Contains("Please enter your e-mail address.", Subscribe(site.Open(null, null), "Nobody", ""));

            Setup(true);
            string bob = Unique("bob");
            var visitor = site.Open(null, null);
            Assert.Contains("Please confirm your subscription through the link", Subscribe(visitor, "Bob", bob));
            var mail = Mails(bob).Single();
            Assert.Equal("Bob, please confirm your subscription", mail.Key);
            string confirm = Link(mail.Value, "http[^<]*");
            Assert.Contains("You have subscribed to our newsletter", visitor.Get(confirm));
            Assert.Contains("Your e-mail address " + bob + " is not waiting for confirmation.", visitor.Get(confirm));
            Assert.Empty(Mails(ann, 0));
        }

        [Fact]
        public void AdministratorAddsListsExportsAndDeletesSubscribers()
        {
            var admin = Setup(false);
            string email = Unique("carl"), batch = Unique("batch");
            Assert.Contains("The subscription " + email + " has been saved.", admin.PostBack(Manager + "NewsletterEmail&type=0", "NewsletterEmail$cmdUpdate",
                new Dictionary<string, string> { { "NewsletterEmail$txtUserEmail", email }, { "NewsletterEmail$txtBeginDate", "01/01/2026" }, { "NewsletterEmail$txtEndDate", "01/01/2030" } }));
            Assert.Contains("The subscription Subscribers has been saved.", admin.PostBack(Manager + "NewsletterRole&type=3", "NewsletterRole$cmdUpdate",
                new Dictionary<string, string> { { "NewsletterRole$ddlRoleList", "3" } }));
            string lines = string.Join("\n", new[] { 1, 2, 3 }.Select(i => i + batch + ";Batch " + i));
            string list = admin.PostBack(Manager + "NewsletterBatch", "NewsletterBatch$cmdUpdate", new Dictionary<string, string> { { "NewsletterBatch$txtEamils", lines } });
            Assert.Contains("3 of 3 e-mails have been subscribed.", list);
            Assert.Contains("<td>" + email + "</td>", list);
            Assert.Contains("<td>Subscribers</td>", list);
            Assert.Contains("<td>3" + batch + "</td><td>Batch 3</td>", list);

            using (var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }))
            {
                string login = client.GetStringAsync(site.BaseUrl + "Login.aspx").Result;
                client.PostAsync(site.BaseUrl + "Login.aspx", new FormUrlEncodedContent(Form(login, "cmdLogin", new Dictionary<string, string> { { "txtUsername", "admin" }, { "txtPassword", "admin123" } }))).Wait();
                string page = client.GetStringAsync(site.BaseUrl + Manager + "NewsletterList&Status=-1").Result;
                var xlsx = client.PostAsync(site.BaseUrl + Manager + "NewsletterList&Status=-1", new FormUrlEncodedContent(Form(page, "__EVENTARGUMENT", new Dictionary<string, string> { { "__EVENTTARGET", "NewsletterList$LinkButton1" } }))).Result;
                Assert.Equal("attachment; filename=\"mails.xlsx\"", xlsx.Content.Headers.GetValues("content-disposition").Single());
                var rows = new MemoryStream(xlsx.Content.ReadAsByteArrayAsync().Result).Query(useHeaderRow: true).Cast<IDictionary<string, object>>().ToList();
                Assert.Contains(rows, r => r["Email"] as string == email && (string)r["EndTime"] == "01/01/2030" && (string)r["Type"] == "Email");
                Assert.Contains(rows, r => (string)r["Role"] == "Subscribers" && (string)r["Type"] == "User Roles");
                Assert.Equal(3, rows.Count(r => (r["Email"] as string ?? "").EndsWith(batch)));
            }

            string id = Regex.Match(list, "value='(\\d+)' type='checkbox'[^>]*></label></td><td>" + Regex.Escape(email) + "<").Groups[1].Value;
            string deleted = admin.PostBack(Manager + "NewsletterEmail&type=0&ID=" + id, "NewsletterEmail$cmdDelete", new Dictionary<string, string>());
            Assert.Equal("The subscription " + id + " has been deleted.", Messages(deleted));
            Assert.DoesNotContain("<td>" + email + "</td>", deleted);

            var elsewhere = new NorteNor_xBlog_Subscription { SubscriptionEmail = Unique("other"), ModuleId = 2, StartTime = DateTime.Now, EndTime = DateTime.Now.AddYears(1), LastTime = DateTime.Now };
            site.InDatabase(() => elsewhere.Insert());
            Assert.Contains("dnnFormValidationSummary\">Error:", admin.Get(Manager + "NewsletterEmail&type=0&ID=" + elsewhere.ID));
        }

        private static Dictionary<string, string> Form(string page, string button, Dictionary<string, string> values)
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            foreach (var v in values) form[v.Key] = v.Value;
            form[button] = "x";
            return form;
        }

        [Fact]
        public void NewsletterPopupSendsAnArticleAndAListToTheSubscribers()
        {
            var admin = Setup(false);
            string reader = Unique("reader");
            Subscriber(reader);
            var first = Article("Popup one " + reader);
            var second = Article("Popup two " + reader);

            string single = Popup + "ArticleID=" + first.ID;
            Assert.Contains("<h3>New article: " + first.Title + "</h3>", admin.Get(single));
            Assert.Matches("The newsletter has been sent to \\d+ subscribers.", admin.PostBack(single, "Resource_Newsletter$cmdSend", new Dictionary<string, string> { { "Resource_Newsletter$ddlRoles", "-999" } }));
            string all = Popup + "Type=all&ArticleIDs=" + first.ID + "," + second.ID;
            Assert.Contains("<h3>2 new articles</h3>", admin.Get(all));
            admin.PostBack(all, "Resource_Newsletter$cmdSend", new Dictionary<string, string> { { "Resource_Newsletter$ddlRoles", "-999" } });

            var mails = Mails(reader, 2);
            Assert.Contains(">" + second.Title + "</a>", mails.Single(m => m.Key == "2 new articles").Value);
            Assert.Contains("?tabid=1&Token=Unsubscribe&Email=", mails.First(m => m.Key == "New article: " + first.Title).Value);
        }

        private string RunSchedule(Browser admin)
        {
            string id = Regex.Match(admin.Get("HostTools.aspx"), "xBlog SubscriptionNotify Schedule</td>.*?\\?runnow=(\\d+)", RegexOptions.Singleline).Groups[1].Value;
            return admin.Get("HostTools.aspx?runnow=" + id);
        }

        [Fact]
        public void UnsubscribeLinksOfTheSentAndTheScheduledMailUnsubscribe()
        {
            var admin = Setup(false);
            string sent = Unique("sent"), scheduled = Unique("scheduled");
            Subscriber(sent);
            var article = Article("Leaving " + sent);
            admin.PostBack(Popup + "ArticleID=" + article.ID, "Resource_Newsletter$cmdSend", new Dictionary<string, string> { { "Resource_Newsletter$ddlRoles", "-999" } });
            string link = Link(Mails(sent).Single().Value, "unsubscribe");
            Assert.DoesNotContain(CryptionHelper.EncryptString1(sent, "xBlog#Unsubscribe123"), link);
            Subscriber(scheduled);
            RunSchedule(admin);
            string redirect = Link(Mails(scheduled).First().Value, "unsubscribe");
            Assert.Contains("Resource_Service.aspx?PortalId=0&TabId=1&ModuleId=1&language=&Token=RedirectUnsubscribe&Email=", redirect);

            foreach (var pair in new[] { Tuple.Create(sent, link), Tuple.Create(scheduled, redirect) })
            {
                var visitor = site.Open(null, null);
                Assert.Contains("Remove " + pair.Item1 + " from the newsletter?", visitor.Get(pair.Item2));
                string page = "Default.aspx?tabid=1&Token=Unsubscribe&Email=" + Regex.Match(pair.Item2, "Email=(.*)$").Groups[1].Value;
                Assert.Contains(pair.Item1 + " has been unsubscribed from the newsletter.", visitor.PostBack(page, "ctr1$ctl00$cmdUnsubscribe", new Dictionary<string, string>()));
                bool black = false;
                site.InDatabase(() => black = NorteNor_xBlog_Subscription.isBlackList(pair.Item1, 1));
                Assert.True(black);
            }
        }

        [Fact]
        public void ScheduleRunNowMailsANewlyPublishedArticleOnce()
        {
            var admin = Setup(false);
            string reader = Unique("scheduled");
            Subscriber(reader);
            var article = Article("Scheduled " + reader);

            Assert.Contains("xBlog SubscriptionNotify Schedule succeeded.", RunSchedule(admin));
            RunSchedule(admin);

            var mail = Mails(reader).Single(m => m.Key == "New article: " + article.Title);
            Assert.Contains("Token=RedirectArticle&ArticleID=" + article.ID + "\">" + article.Title + "</a>", mail.Value);
            Thread.Sleep(2000);
            Assert.Single(Mails(reader), m => m.Key == "New article: " + article.Title);
        }
    }
}
