using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>
    /// Request contexts for tests, in a web application rooted at the test directory ("/"). The
    /// first context starts System.Web, which puts its own configuration reader in place and finds
    /// no web.config outside a web server; the test assembly's configuration (connection string,
    /// data provider) is put back.
    /// </summary>
    internal static class WebHost
    {
        static WebHost()
        {
            FieldInfo field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            ConfigurationManager.GetSection("connectionStrings");
            object own = field.GetValue(null);
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            field.SetValue(null, own);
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
