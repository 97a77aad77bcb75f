using System.Collections.Generic;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>Jobs run from their real start: pages of the host site, started as start.sh does.</summary>
    public class SiteJobsTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public SiteJobsTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void WidgetBoundToTheBlogInItsSettingsKeepsTheBinding()
        {
            var admin = site.Open("admin", "admin123");
            string url = "Default.aspx?tabid=1&ctl=Settings&mid=2";
            Assert.Contains("<option value=\"1-1\">Blog -&gt; xBlog</option>", admin.Get(url));

            admin.PostBack(url, "cmdUpdate2", new Dictionary<string, string> { { "ctr2$ddlModule", "1-1" } });

            Assert.Contains("<option selected=\"selected\" value=\"1-1\">Blog -&gt; xBlog</option>", site.Open("admin", "admin123").Get(url));
        }
    }
}
