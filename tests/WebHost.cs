using System;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;

namespace System.Runtime.CompilerServices
{
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>
    /// The test directory is the root of a web application ("/"). System.Web, once started, puts its
    /// own configuration reader in place, which finds no web.config outside a web server; the test
    /// assembly's own configuration (connection string, data provider) is put back.
    /// </summary>
    internal static class WebHost
    {
        [ModuleInitializer]
        internal static void Init()
        {
            FieldInfo field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            ConfigurationManager.GetSection("connectionStrings");
            object own = field.GetValue(null);
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(System.IO.TextWriter.Null));
            field.SetValue(null, own);
        }
    }
}
