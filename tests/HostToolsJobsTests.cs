using System.Collections.Generic;
using System.Net;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>The jobs the host starts on the module: export and import (IPortable), search indexing, a scheduled job run now.</summary>
    public class HostToolsJobsTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public HostToolsJobsTests(SiteFixture site) { this.site = site; }

        private static string Article(string title, string body)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><NorteNor_xBlog><ArticleList><ArticleItem>"
                + "<Title><![CDATA[" + title + "]]></Title><ContentText><![CDATA[<p>" + body + "</p>]]></ContentText><Status><![CDATA[1]]></Status>"
                + "<PublishTime><![CDATA[2026-01-01T00:00:00]]></PublishTime><EndTime><![CDATA[2036-01-01T00:00:00]]></EndTime><Tags><![CDATA[mono]]></Tags>"
                + "</ArticleItem></ArticleList></NorteNor_xBlog>";
        }

        private string Tool(Browser admin, string button, string content, string search)
        {
            return admin.PostBack("HostTools.aspx", button, new Dictionary<string, string> { { "ddlModules", "1" }, { "txtContent", content }, { "txtSearch", search } });
        }

        [Fact]
        public void ArticlesImportedIntoTheBlogComeBackInItsExport()
        {
            var admin = site.Open("admin", "admin123");
            Assert.Contains("Imported.", Tool(admin, "cmdImport", Article("Penguins on Mono", "Imported body"), ""));
            string export = WebUtility.HtmlDecode(Tool(admin, "cmdExport", "", ""));
            Assert.Contains("<Title><![CDATA[Penguins on Mono]]></Title>", export);
            Assert.Contains("<Tags><![CDATA[mono]]></Tags>", export);
        }

        [Fact]
        public void SearchFindsTheArticleByAWordOfItsBody()
        {
            var admin = site.Open("admin", "admin123");
            Tool(admin, "cmdImport", Article("Indexed article", "a word like quokka in the body"), "");
            string results = Tool(admin, "cmdSearch", "", "quokka");
            Assert.Matches("<li><a href=\"/Default.aspx\\?tabid=1&ArticleID=\\d+\">Indexed article</a>", results);
            Assert.DoesNotContain("Penguins on Mono", results);
        }
    }
}
