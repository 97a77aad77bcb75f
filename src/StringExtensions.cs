/*
 * String helpers, also as extension methods (IsNullOrWhiteSpace, ReplaceNoCase, ToUtc).
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorteNor.Modules.xBlog
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string Value)
        {
            return string.IsNullOrWhiteSpace(Value);
        }

        /// <summary>
        /// 不区分大小写的替换
        /// </summary>
        public static string ReplaceNoCase(this string Value, string OldValue, string NewValue)
        {
            if (string.IsNullOrEmpty(Value) || string.IsNullOrEmpty(OldValue)) return Value;
            return Regex.Replace(Value, Regex.Escape(OldValue), (NewValue ?? "").Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        public static DateTime ToUtc(this DateTime Local)
        {
            return xUserTime.UtcTime(Local);
        }

        public static string[] SplitBySignWithoutEmpty(string Value, string Sign)
        {
            return (Value ?? "").Split(new string[] { Sign }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string SplitThenGetFirst(string Value, string Sign, StringSplitOptions Options)
        {
            return (Value ?? "").Split(new string[] { Sign }, Options).FirstOrDefault() ?? string.Empty;
        }

        public static DateTime ConvertToDatetime(string Value)
        {
            return DateTime.Parse(Value.Trim());
        }

        /// <summary>
        /// true when any of Values is in Set
        /// </summary>
        public static bool Contains(string[] Set, string[] Values)
        {
            return Values.Any(v => Set.Contains(v));
        }
    }
}
