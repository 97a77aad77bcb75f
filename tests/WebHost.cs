using System;
using System.IO;
using System.Web;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>
    /// Request contexts for tests, in a web application rooted at the test directory ("/").
    /// </summary>
    internal static class WebHost
    {
        static WebHost()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
        }

        /// <summary>
        /// Runs the set-up above; call before System.Web is first used another way.
        /// </summary>
        internal static void Init() { }

        internal static HttpContext Context(string url, TextWriter output)
        {
            var uri = new Uri(url);
            return new HttpContext(new HttpRequest("", uri.GetLeftPart(UriPartial.Path), uri.Query.TrimStart('?')), new HttpResponse(output));
        }
    }
}
