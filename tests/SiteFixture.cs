using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>Starts the host site as start.sh does, in a folder of its own, for the tests that run a job from its real start.</summary>
    public sealed class SiteFixture : IDisposable
    {
        public readonly string Site = Path.Combine(Path.GetTempPath(), "xblog-site-" + Guid.NewGuid().ToString("N"));
        public readonly string BaseUrl;
        private readonly Process process;

        public SiteFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            var start = new ProcessStartInfo("bash", "start.sh " + port) { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["SITE"] = Site;
            start.EnvironmentVariables["NOBUILD"] = "1";
            process = Process.Start(start);
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) })
                for (int i = 0; ; i++)
                    try { client.GetStringAsync(BaseUrl + "Default.aspx").Wait(); break; }
                    catch when (i < 60) { Thread.Sleep(1000); }
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(10000);
            Directory.Delete(Site, true);
        }

        /// <summary>Runs the action with the module's data layer pointed at the site's database.</summary>
        public void InDatabase(Action action)
        {
            object data = AppDomain.CurrentDomain.GetData("DataDirectory");
            AppDomain.CurrentDomain.SetData("DataDirectory", Path.Combine(Site, "App_Data"));
            try { action(); }
            finally { AppDomain.CurrentDomain.SetData("DataDirectory", data); }
        }

        /// <summary>A client with its own cookies, signed in as the given user unless null.</summary>
        public Browser Open(string user, string password)
        {
            var browser = new Browser(BaseUrl);
            if (user != null) browser.PostBack("Login.aspx", "cmdLogin", new Dictionary<string, string> { { "txtUsername", user }, { "txtPassword", password } });
            return browser;
        }
    }

    public sealed class Browser
    {
        private readonly HttpClient client;
        private readonly string baseUrl;

        public Browser(string baseUrl)
        {
            this.baseUrl = baseUrl;
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(100) };
        }

        public string Get(string url) { return client.GetStringAsync(baseUrl + url.TrimStart('/')).Result; }

        /// <summary>Gets the page, then posts its form back with the hidden fields, the given values and the button.</summary>
        public string PostBack(string url, string button, Dictionary<string, string> values)
        {
            var response = client.PostAsync(baseUrl + url.TrimStart('/'), new FormUrlEncodedContent(Fields(url, button, values))).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>As PostBack, sent as multipart with the file in its upload field.</summary>
        public string PostFile(string url, string button, Dictionary<string, string> values, string field, string fileName, byte[] file)
        {
            var form = new MultipartFormDataContent();
            foreach (var v in Fields(url, button, values)) form.Add(new StringContent(v.Value), v.Key);
            form.Add(new ByteArrayContent(file), field, fileName);
            return client.PostAsync(baseUrl + url.TrimStart('/'), form).Result.Content.ReadAsStringAsync().Result;
        }

        private Dictionary<string, string> Fields(string url, string button, Dictionary<string, string> values)
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Get(url), "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            foreach (var v in values) form[v.Key] = v.Value;
            form[button] = "x";
            return form;
        }
    }
}
