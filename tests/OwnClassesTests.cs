using System.IO;
using System.Web;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    public class OwnClassesTests
    {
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
    }
}
