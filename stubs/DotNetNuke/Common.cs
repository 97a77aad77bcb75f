// Stand-in for the DotNetNuke host API: Globals (URLs), common utilities and the Form control.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Services.FileSystem;

namespace DotNetNuke.Common
{
    public static class Globals
    {
        public static readonly Regex FileExtensionRegex = new Regex(@"\..+;", RegexOptions.Compiled);

        public static string AddHTTP(string strURL)
        {
            if (string.IsNullOrEmpty(strURL) || strURL.Contains("://") || strURL.StartsWith("mailto:") || strURL.StartsWith("\\\\")) return strURL;
            var ctx = HttpContext.Current;
            return (ctx != null && ctx.Request.IsSecureConnection ? "https://" : "http://") + strURL;
        }

        public static string ApplicationURL(int TabID) { return "~/Default.aspx?tabid=" + TabID; }

        public static string FriendlyUrl(TabInfo tab, string path, string pageName) { return ResolveUrl(path); }

        public static string FriendlyUrl(TabInfo tab, string path, string pageName, PortalSettings settings) { return ResolveUrl(path); }

        public static int GetTotalRecords(ref IDataReader dr)
        {
            return dr.Read() ? Convert.ToInt32(dr["TotalRecords"]) : 0;
        }

        /// <summary>"fileid=N" gives the file's URL under the portal home, "tabid=N" the page; any other link is returned as a URL.</summary>
        public static string LinkClick(string Link, int TabID, int ModuleID)
        {
            if (string.IsNullOrEmpty(Link)) return "";
            if (Link.StartsWith("fileid=", StringComparison.OrdinalIgnoreCase))
            {
                var file = FileManager.Instance.GetFile(int.Parse(Link.Substring(7)));
                var settings = PortalSettings.Current ?? new PortalSettings(file?.PortalId ?? 0);
                return file == null ? "" : settings.HomeDirectory + file.Folder + HttpUtility.UrlPathEncode(file.FileName);
            }
            if (Link.StartsWith("tabid=", StringComparison.OrdinalIgnoreCase)) return NavigateURL(int.Parse(Link.Substring(6)));
            return Link.StartsWith("~/") || Link.StartsWith("/") ? ResolveUrl(Link) : AddHTTP(Link);
        }

        /// <summary>The sign-in page, which goes back to returnUrl (given URL-encoded, as callers pass it).</summary>
        public static string LoginURL(string returnUrl, bool overrideSetting)
        {
            return ResolveUrl("~/" + System.Web.Security.FormsAuthentication.LoginUrl.TrimStart('~', '/')) + "?returnurl=" + returnUrl;
        }

        public static string NavigateURL() { return NavigateURL(CurrentTabId, ""); }

        public static string NavigateURL(int tabID) { return NavigateURL(tabID, ""); }

        public static string NavigateURL(int tabID, string controlKey) { return NavigateURL(tabID, controlKey, new string[0]); }

        public static string NavigateURL(string controlKey, params string[] additionalParameters) { return NavigateURL(CurrentTabId, controlKey, additionalParameters); }

        public static string NavigateURL(int tabID, string controlKey, params string[] additionalParameters)
        {
            return NavigateURL(tabID, false, PortalSettings.Current, controlKey, "", additionalParameters);
        }

        public static string NavigateURL(int tabID, PortalSettings settings, string controlKey, params string[] additionalParameters)
        {
            return NavigateURL(tabID, false, settings, controlKey, "", additionalParameters);
        }

        /// <summary>~/Default.aspx?tabid=N[&amp;ctl=key][&amp;language=xx]&amp;k=v… made absolute from the application path.</summary>
        public static string NavigateURL(int tabID, bool isSuperTab, PortalSettings settings, string controlKey, string language, params string[] additionalParameters)
        {
            string url = ApplicationURL(tabID);
            if (!string.IsNullOrEmpty(controlKey)) url += "&ctl=" + controlKey;
            if (!string.IsNullOrEmpty(language)) url += "&language=" + language;
            foreach (string p in additionalParameters ?? new string[0])
                if (!string.IsNullOrEmpty(p)) url += "&" + p;
            return ResolveUrl(url);
        }

        public static string UserProfilePicFormattedUrl()
        {
            return ResolveUrl("~/profilepic.ashx") + "?userId={0}&w={1}&h={2}";
        }

        internal static int CurrentTabId
        {
            get { var s = PortalSettings.Current; return s != null && s.ActiveTab != null ? s.ActiveTab.TabID : Utilities.Null.NullInteger; }
        }

        internal static string ApplicationPath
        {
            get { string p = HttpRuntime.AppDomainAppVirtualPath ?? "/"; return p.EndsWith("/") ? p : p + "/"; }
        }

        internal static string ResolveUrl(string url)
        {
            return url != null && url.StartsWith("~/") ? ApplicationPath + url.Substring(2) : url;
        }

        internal static string MapPath(string virtualPath)
        {
            string path = System.Web.Hosting.HostingEnvironment.MapPath(virtualPath);
            if (path != null) return path;
            string rel = virtualPath.Substring(virtualPath.StartsWith(ApplicationPath) ? ApplicationPath.Length : 0).TrimStart('~', '/');
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rel.Replace('/', Path.DirectorySeparatorChar));
        }
    }
}

namespace DotNetNuke.Common.Controls
{
    public class Form : System.Web.UI.HtmlControls.HtmlForm { }
}

namespace DotNetNuke.Common.Utilities
{
    public class CBO
    {
        public static void CloseDataReader(IDataReader dr, bool closeReader)
        {
            if (dr != null && closeReader && !dr.IsClosed) dr.Close();
        }
    }

    public class FileExtensionWhitelist
    {
        private readonly List<string> extensions = new List<string>();

        public FileExtensionWhitelist(string extensionList)
        {
            foreach (string e in (extensionList ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                extensions.Add("." + e.Trim().TrimStart('.').ToLowerInvariant());
        }

        public bool IsAllowedExtension(string extension)
        {
            return !string.IsNullOrEmpty(extension) && extensions.Contains("." + extension.TrimStart('.').ToLowerInvariant());
        }
    }

    public class FileSystemUtils
    {
        public static void DownloadFile(string fileLoc)
        {
            var file = new FileInfo(fileLoc);
            var response = HttpContext.Current.Response;
            response.ClearContent();
            response.ClearHeaders();
            response.AppendHeader("content-disposition", "attachment; filename=\"" + file.Name + "\"");
            response.AppendHeader("Content-Length", file.Length.ToString());
            response.ContentType = GetContentType(file.Extension.TrimStart('.'));
            response.WriteFile(file.FullName);
            response.Flush();
            response.End();
        }

        public static string GetContentType(string extension)
        {
            return string.IsNullOrEmpty(extension) ? "application/octet-stream" : MimeMapping.GetMimeMapping("f." + extension.TrimStart('.'));
        }
    }

    public class HtmlUtils
    {
        private static readonly Regex Tags = new Regex("<[^>]*>", RegexOptions.Singleline);
        private static readonly Regex Punctuation = new Regex(@"[\p{P}]");
        private static readonly Regex Spaces = new Regex(@"\s+");

        public static string Clean(string HTML, bool RemovePunctuation)
        {
            if (string.IsNullOrEmpty(HTML)) return "";
            string text = HttpUtility.HtmlDecode(Tags.Replace(HTML, " "));
            if (RemovePunctuation) text = Punctuation.Replace(text, " ");
            return Spaces.Replace(text, " ").Trim();
        }

        public static string ConvertToText(string strHtml)
        {
            if (string.IsNullOrEmpty(strHtml)) return "";
            string text = Regex.Replace(strHtml, "<br\\s*/?>", "\n", RegexOptions.IgnoreCase);
            return HttpUtility.HtmlDecode(Tags.Replace(text, "")).Trim();
        }
    }

    public class Null
    {
        public static int NullInteger { get { return -1; } }

        public static string NullString { get { return ""; } }

        public static object SetNull(object objValue, object objField)
        {
            if (!(objValue is DBNull) && objValue != null) return objValue;
            if (objField is int) return NullInteger;
            if (objField is bool) return false;
            if (objField is DateTime) return DateTime.MinValue;
            if (objField is Guid) return Guid.Empty;
            if (objField is string) return NullString;
            return null;
        }

        public static bool SetNullBoolean(object objValue) { return objValue != null && !(objValue is DBNull) && Convert.ToBoolean(objValue); }

        public static Guid SetNullGuid(object objValue)
        {
            if (objValue == null || objValue is DBNull) return Guid.Empty;
            return objValue is Guid g ? g : new Guid(objValue.ToString());
        }

        public static int SetNullInteger(object objValue) { return objValue == null || objValue is DBNull ? NullInteger : Convert.ToInt32(objValue); }

        public static string SetNullString(object objValue) { return objValue == null || objValue is DBNull ? NullString : objValue.ToString(); }
    }
}
