using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    public class OwnClassesTests
    {
        /// <summary>A POST request whose body is given (HttpRequest reads it from the worker request).</summary>
        class PostRequest : SimpleWorkerRequest
        {
            readonly byte[] body;
            public PostRequest(string body, TextWriter output) : base("/", "/tmp", "MetaWeblog.ashx", "", output) { this.body = Encoding.UTF8.GetBytes(body); }
            public override string GetHttpVerbName() { return "POST"; }
            public override string GetKnownRequestHeader(int index) { return index == HeaderContentLength ? body.Length.ToString() : index == HeaderContentType ? "text/xml" : base.GetKnownRequestHeader(index); }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        }

        static HttpContext Post(string body, TextWriter output) { WebHost.Init(); return new HttpContext(new PostRequest(body, output)); }

        [Fact]
        public void UnsubscribeAndConfirmLinksDecryptWithTheReadersKeys()
        {
            string email = CryptionHelper.EncryptString1("reader@example.com", "xBlog#Unsubscribe123");
            Assert.Equal(email, HttpUtility.UrlEncode(email));
            Assert.Equal("reader@example.com", CryptionHelper.DecryptString1(email, "xBlog#Unsubscribe123"));
            Assert.Equal("42", CryptionHelper.DecryptString1(CryptionHelper.EncryptString1("42", "SUBSCRIBE_KEY_PLACEHOLDER"), "SUBSCRIBE_KEY_PLACEHOLDER"));
            Assert.ThrowsAny<System.Exception>(() => CryptionHelper.DecryptString1(email, "another key"));
        }

        [Fact]
        public void RequestParametersFallBackToTheirDefaults()
        {
            var req = new HttpRequest("", "http://localhost/Default.aspx", "ID=7&Bad=x7&On=on&Date=12/24/2026&Search=%20%22Tom's%22%20");
            Assert.Equal(7, WebHelper.GetIntParam(req, "ID", 0));
            Assert.Equal(5, WebHelper.GetIntParam(req, "Bad", 5));
            Assert.Equal(3, WebHelper.GetIntParam(req, "Missing", 3));
            Assert.True(WebHelper.GetBooleanParam(req, "On", false));
            Assert.True(WebHelper.GetBooleanParam(req, "Missing", true));
            Assert.Equal(new System.DateTime(2026, 12, 24), WebHelper.GetDateTimeParam(req, "Date", System.DateTime.MinValue));
            Assert.Equal("Toms", WebHelper.GetStringParam(req, "Search", "", true));
            Assert.Equal(" \"Tom's\" ", WebHelper.GetStringParam(req, "Search", ""));
            Assert.Equal("none", WebHelper.GetStringParam(req, "Missing", "none", true));
        }

        [Fact]
        public void NewPostCallIsReadAndItsAnswerWritten()
        {
            var request = new XMLRPCRequest(Post(@"<?xml version=""1.0""?><methodCall><methodName>metaWeblog.newPost</methodName><params>
<param><value><string>0</string></value></param><param><value>admin</value></param><param><value><string>secret</string></value></param>
<param><value><struct>
 <member><name>title</name><value><string>Hello</string></value></member>
 <member><name>description</name><value><string>&lt;p&gt;Body&lt;/p&gt;</string></value></member>
 <member><name>dateCreated</name><value><dateTime.iso8601>20261224T08:30:00</dateTime.iso8601></value></member>
 <member><name>categories</name><value><array><data><value><string>News</string></value><value><string>Tech</string></value></data></array></value></member>
 <member><name>mt_keywords</name><value><string>a, b</string></value></member>
</struct></value></param><param><value><boolean>1</boolean></value></param></params></methodCall>", TextWriter.Null));

            Assert.Equal("metaWeblog.newPost", request.MethodName);
            Assert.Equal(new[] { "0", "admin", "secret" }, new[] { request.BlogID, request.UserName, request.Password });
            Assert.True(request.Publish);
            Assert.Equal("<p>Body</p>", request.Post.description);
            Assert.Equal(new System.DateTime(2026, 12, 24, 8, 30, 0), request.Post.postDate);
            Assert.Equal(new List<string> { "News", "Tech" }, request.Post.categories);
            Assert.Equal(new List<string> { "a", "b" }, request.Post.tags);

            var output = new StringWriter();
            var response = new XMLRPCResponse("metaWeblog.newPost") { PostID = "15" };
            var context = WebHost.Context("http://localhost/", output);
            response.Response(context);
            var doc = new XmlDocument();
            doc.LoadXml(output.ToString());
            Assert.Equal("15", doc.SelectSingleNode("/methodResponse/params/param/value/string").InnerText);
        }

        [Fact]
        public void FaultAndStructAnswersFollowXmlRpc()
        {
            var output = new StringWriter();
            var context = WebHost.Context("http://localhost/", output);
            new XMLRPCResponse("fault") { Fault = new MWAFault { faultCode = "11", faultString = "User authentication failed" } }.Response(context);
            var doc = new XmlDocument();
            doc.LoadXml(output.ToString());
            Assert.Equal("11", doc.SelectSingleNode("//member[name='faultCode']/value/i4").InnerText);
            Assert.Equal("User authentication failed", doc.SelectSingleNode("//member[name='faultString']/value/string").InnerText);

            output = new StringWriter();
            context = WebHost.Context("http://localhost/", output);
            new XMLRPCResponse("blogger.getUsersBlogs") { Blogs = new List<MWABlogInfo> { new MWABlogInfo { blogID = "0", blogName = "Blog", url = "http://localhost/" } } }.Response(context);
            doc.LoadXml(output.ToString());
            Assert.Equal("Blog", doc.SelectSingleNode("/methodResponse/params/param/value/array/data/value/struct/member[name='blogName']/value/string").InnerText);
        }

        [Fact]
        public void QueuedMessageIsShownOnceByTheNextPost()
        {
            HttpContext.Current = WebHost.Context("http://localhost/", TextWriter.Null);
            new MessageTips { MsgType = EnumTips.Warning, Content = "Not permitted" }.Put();
            new MessageTips("Subscription") { MsgType = EnumTips.success, Content = "Subscribed" }.Put();
            Assert.Equal("<div class=\"dnnFormMessage dnnFormWarning\">Not permitted</div>", new MessageTips().PostHtml(null));
            Assert.Equal("", new MessageTips().PostHtml(null));
            Assert.Contains("dnnFormSuccess\">Subscribed", new MessageTips("Subscription").Post(null));
            HttpContext.Current = null;
        }

        [Fact]
        public void TemplateKindsAndLinkKindsAgreeBetweenWriterAndReader()
        {
            Assert.Equal("view_index.html", EnumHelper.GetEnumTextVal((int)EnumThemeList.View_Setting, typeof(EnumThemeList)));
            Assert.Equal((int)EnumAjax.Sitemap, (int)ajaxType.Sitemap);
            Assert.Equal((int)EnumAjax.RssFeeds, (int)ajaxType.RSS);
            Assert.Equal((int)EnumSubscriptionType.UserRoles, (int)EnumSubscriptionType.Role);
            Assert.Single(EnumHelper.GetEnumList(typeof(EnumArticleStatus)), r => r.Value == (int)EnumArticleStatus.Published);
        }
    }
}
