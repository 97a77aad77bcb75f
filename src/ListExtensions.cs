/*
 * Pages, joins, copies and reads typed values out of lists and dictionaries. Split turns arrays,
 * ArrayLists and Lists into arrays, finds the first row with startRowIndex and copies one page
 * into a new list. The Get overloads read from a Hashtable, dictionary, session or cookie and fall
 * back to a default. Every Get result goes through ConvertChangeType, which swaps a blank value
 * for the default only for bool, int, float and double. ListToString joins items with a separator,
 * and Clone copies objects by serializing and then deserializing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Web;

namespace NorteNor.Modules.xBlog
{
    public static class ListExtensions
    {
        public static List<T> Split<T>(this T[] list, int PageIndex = 1, int PageSize = int.MaxValue)
        {
            var total = list.Length;
            var startRow = startRowIndex(PageIndex, PageSize, total);
            // The last index is clamped to the array end, so a short final page or an empty array
            // gives fewer items or none: 25 items, page 3, size 10 gives 20..24.
            var endRow = startRow + PageSize - 1;
            endRow = endRow < total ? endRow : list.Length - 1;
            var pageList = new List<T>();
            for (int i = startRow; i <= endRow; i++)
            {
                pageList.Add(list[i]);
            }
            return pageList;
        }
        public static List<T> Split<T>(this ArrayList list, int PageIndex = 1, int PageSize = int.MaxValue)
        {
            // Each item is cast to T here, so an item of another type throws before paging starts.
            var tempList = new List<T>();
            foreach (var item in list)
            {
                tempList.Add((T)item);
            }
            return tempList.ToArray().Split<T>(PageIndex, PageSize);
        }

        public static List<T> Split<T>(this List<T> list, int PageIndex = 1, int PageSize = int.MaxValue)
        {
            return list.ToArray().Split<T>(PageIndex, PageSize);
        }

        public static int startRowIndex(int PageIndex, int PageSize, int RecordCount)
        {
            // A page past the end is clamped to the last page: 25 records at size 10 make 3 pages,
            // so PageIndex 5 starts at row 20.
            if (PageIndex == 1 || RecordCount <= PageSize)
            {
                return 0;
            }
            else
            {
                int Remainder = RecordCount / PageSize + (RecordCount % PageSize > 0 ? 1 : 0);
                if (PageIndex > Remainder) PageIndex = Remainder;
                return (PageIndex - 1) * PageSize;
            }
        }

        public static string ListToString<T>(this List<T> list, string Spacer = ",", IFormatProvider provider = null)
        {
            return list.ToArray().ListToString<T>(Spacer, provider);
        }

        public static string ListToString<T>(this T[] list, string Spacer = ",", IFormatProvider provider = null)
        {
            var s = new StringBuilder();
            if (list != null && list.Length > 0)
            {
                foreach (var item in list)
                {
                    // Null items and items whose string form is empty are skipped without leaving
                    // an empty slot, so 1, null, 2 gives "1,2".
                    if (item != null && !string.IsNullOrEmpty(Convert.ToString(item)))
                    {
                        // The separator is added only once the builder already holds text.
                        if (string.IsNullOrEmpty(s.ToString()))
                            s.Append(item);
                        else
                            s.AppendFormat(provider, "{0}{1}", Spacer, item);
                    }
                }
            }
            return s.ToString();
        }
        public static string ListToLineString<T>(this List<T> list)
        {
            var s = new StringBuilder();
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Nulls are not skipped here, and a null first item leaves the builder empty,
                    // so the next item is added without a line break before it.
                    if (string.IsNullOrEmpty(s.ToString()))
                        s.Append(item);
                    else
                        s.AppendLine().Append(item);
                }
            }
            return s.ToString();
        }

        /// <summary>
        /// Overwrites an existing key and adds a missing one, so repeated calls never throw for a
        /// duplicate key.
        /// </summary>
        public static void Set(this System.Collections.Hashtable hash, object key, object value)
        {
            if (hash.ContainsKey(key))
            {
                hash[key] = value;
            }
            else
            {
                hash.Add(key, value);
            }
        }
        public static void Set(this System.Collections.IDictionary hash, object key, object value)
        {
            if (hash.Contains(key))
            {
                hash[key] = value;
            }
            else
            {
                hash.Add(key, value);
            }
        }

        public static List<T> Clone<T>(this List<T> List)
        {
            // The copy is deep and made by binary serialization, so every object the list reaches
            // must be serializable; the result is null if the copy is not a List<T>.
            using (Stream objStream = new MemoryStream())
            {
                IFormatter objFormatter = new BinaryFormatter();
                objFormatter.Serialize(objStream, List);
                objStream.Seek(0, SeekOrigin.Begin);
                return objFormatter.Deserialize(objStream) as List<T>;
            }
        }
        public static T Clone<T>(this T o)
        {
            using (Stream objStream = new MemoryStream())
            {
                IFormatter objFormatter = new BinaryFormatter();
                objFormatter.Serialize(objStream, o);
                objStream.Seek(0, SeekOrigin.Begin);
                return (T)objFormatter.Deserialize(objStream);
            }
        }

        public static T Get<T>(this System.Collections.Hashtable hash, object key, T defaultValue)
        {
            // A Hashtable returns null for a missing key, so missing and null keys both fall back
            // to the default.
            return ConvertChangeType<T>(hash[key] != null ? hash[key] : defaultValue, defaultValue);
        }
        public static T Get<T>(this Dictionary<string, string> hash, string key, T defaultValue)
        {
            // ContainsKey is checked first because the Dictionary indexer throws for a missing
            // key.
            return ConvertChangeType<T>(hash.ContainsKey(key) && hash[key] != null ? hash[key] : (object)defaultValue, defaultValue);
        }
        public static T Get<T>(this System.Collections.IDictionary hash, object key, T defaultValue)
        {
            return ConvertChangeType<T>(hash.Contains(key) && hash[key] != null ? hash[key] : defaultValue, defaultValue);
        }
        public static T Get<T>(this System.Web.HttpSessionStateBase Session, string key, T defaultValue)
        {
            return ConvertChangeType<T>(Session != null && Session[key] != null ? Session[key] : defaultValue, defaultValue);
        }
        public static T Get<T>(this System.Web.HttpCookieCollection Cookies, string key, T defaultValue)
        {
            // The cookie's Value string is converted, so Get<int>(Cookies, "n", 0) on a cookie
            // holding "7" gives 7.
            return ConvertChangeType<T>(Cookies != null && Cookies[key] != null ? Cookies[key].Value : (object)defaultValue, defaultValue);
        }

        public static T ConvertChangeType<T>(object value, object defaultValue)
        {

            // For a blank value, only these four types take the default: with an empty string,
            // Get<int> gives the default but Get<string> keeps "". Any other string that cannot be
            // converted still throws in ChangeType.
            if (Convert.ToString(value).IsNullOrWhiteSpace())
            {
                Type[] t = new Type[] { typeof(bool), typeof(int), typeof(float), typeof(double) };
                if (t.Contains(typeof(T)))
                {
                    value = defaultValue;
                }
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }

    }
}
