/*
 * Text helpers (lists, escaping, HTML to text, slugs, md5), paging of lists, conversion of stored
 * strings to typed values, serialisation and property setting by reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;

namespace NorteNor.Modules.xBlog
{
    public static class Common
    {
        public static List<string> GetList(string Value)
        {
            return WebHelper.GetList(Value, ",");
        }

        public static List<string> GetList(string Value, string Separator)
        {
            return WebHelper.GetList(Value, Separator);
        }

        public static string GetStringByList(IEnumerable<string> List)
        {
            return List == null ? string.Empty : string.Join(",", List);
        }

        /// <summary>
        /// One page (1-based; 0 is the first page) of the items.
        /// </summary>
        public static List<T> Split<T>(IEnumerable<T> List, int PageIndex, int PageSize)
        {
            return List.ToArray().Split<T>(Math.Max(PageIndex, 1), PageSize);
        }

        public static string ReplaceNoCase(string Value, string OldValue, string NewValue)
        {
            return Value.ReplaceNoCase(OldValue, NewValue);
        }

        /// <summary>
        /// URL slug: lower-case letters and digits joined by "-".
        /// </summary>
        public static string CreateFriendlySlugTitle(string Title)
        {
            string slug = Regex.Replace((Title ?? "").ToLowerInvariant(), @"[^\p{L}\p{Nd}]+", "-").Trim('-');
            return slug.Length > 100 ? slug.Substring(0, 100).TrimEnd('-') : slug;
        }

        public static string GetCurrentCulture()
        {
            return Thread.CurrentThread.CurrentCulture.Name;
        }

        /// <summary>
        /// 转义: quotes and angle brackets of user text are stored as entities
        /// </summary>
        public static string ReplaceEscape(string Value)
        {
            if (string.IsNullOrEmpty(Value)) return Value;
            return Value.Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }

        public static string RestoreEscape(string Value)
        {
            if (string.IsNullOrEmpty(Value)) return Value;
            return Value.Replace("&#39;", "'").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<");
        }

        /// <summary>
        /// HTML to plain text: scripts, styles and tags removed, entities decoded, spaces collapsed.
        /// </summary>
        public static string LostHTML(string Html)
        {
            if (string.IsNullOrEmpty(Html)) return string.Empty;
            string text = Regex.Replace(Html, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, "<[^>]*>", " ");
            return Regex.Replace(HttpUtility.HtmlDecode(text), @"\s+", " ").Trim();
        }

        /// <summary>
        /// Visitor text made harmless: every HTML character is encoded.
        /// </summary>
        public static string NoHTML(string Value)
        {
            return HttpUtility.HtmlEncode(Value ?? "");
        }

        /// <summary>
        /// Plain text to HTML: encoded, line breaks as &lt;br /&gt;.
        /// </summary>
        public static string ToHTML(string Text)
        {
            return HttpUtility.HtmlEncode(Text ?? "").Replace("\r\n", "\n").Replace("\n", "<br />");
        }

        /// <summary>
        /// Remove control characters that XML does not allow.
        /// </summary>
        public static string ReplaceLowOrderASCIICharacters(string Xml)
        {
            return Regex.Replace(Xml ?? "", @"[\x00-\x08\x0B\x0C\x0E-\x1F]", "");
        }

        public static string FillVacancy(string Text, int Count, string Filler)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < Count; i++) sb.Append(Filler);
            return sb.Append(Text).ToString();
        }

        /// <summary>
        /// onkeydown script that clicks the button on Enter
        /// </summary>
        public static string EnterClick(string ButtonUniqueID)
        {
            return string.Format("onkeydown=\"if(event.keyCode==13){{__doPostBack('{0}','');return false;}}\"", ButtonUniqueID);
        }

        public static string md5(string Value, int Length)
        {
            using (MD5 md5 = MD5.Create())
            {
                string hex = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(Value)).Select(b => b.ToString("X2")));
                return Length == 16 ? hex.Substring(8, 16) : hex;
            }
        }

        public static object FormatValue(string Value, Type type)
        {
            return ConvertTo.FormatValue(Value, type);
        }

        public static string Serialize<T>(T Item)
        {
            return ConvertTo.Serialize<T>(Item);
        }

        /// <summary>
        /// Set a property by name when the object has it (platform versions differ).
        /// </summary>
        public static void SetPropertyValue(object Target, string PropertyName, object Value)
        {
            PropertyInfo property = Target.GetType().GetProperty(PropertyName);
            if (property != null && property.CanWrite)
            {
                property.SetValue(Target, Value == null || property.PropertyType.IsInstanceOfType(Value) ? Value : Convert.ChangeType(Value, property.PropertyType), null);
            }
        }

        /// <summary>
        /// Platform version as major*100 + minor*10 + build (7.0.0 = 700).
        /// </summary>
        public static int ViewDNNVersion(Control Ctl)
        {
            Version v = Assembly.Load("DotNetNuke").GetName().Version;
            return v.Major * 100 + v.Minor * 10 + Math.Max(v.Build, 0);
        }

        /// <summary>
        /// Notice of a newer module version: the update service can't be reached from here, so none.
        /// </summary>
        public static string LoadUpdateVersion(string ModuleName, string Version)
        {
            return string.Empty;
        }
    }
}
