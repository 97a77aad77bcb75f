/*
 * Conversions: objects to and from JSON text (Options columns, theme packages), stored strings to
 * typed values, and skin/effect folders to their SkinDB.xml descriptors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace NorteNor.Modules.xBlog
{
    public static class ConvertTo
    {
        public static string Serialize<T>(T Item)
        {
            return JsonConvert.SerializeObject(Item);
        }

        public static T Deserialize<T>(string Text)
        {
            return JsonConvert.DeserializeObject<T>(Text);
        }

        public static object FormatValue(string Value, Type type)
        {
            if (type == typeof(string)) return Value;
            if (type.IsEnum) return Enum.Parse(type, Value, true);
            if (type == typeof(bool) && (Value == "1" || Value == "0")) return Value == "1";
            return Convert.ChangeType(Value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The SkinDB.xml descriptor of each folder that has one; Name defaults to the folder name.
        /// </summary>
        public static List<XmlDBEntity> GetXmlDB(DirectoryInfo[] Dirs)
        {
            var list = new List<XmlDBEntity>();
            foreach (DirectoryInfo dir in Dirs)
            {
                string file = Path.Combine(dir.FullName, "SkinDB.xml");
                if (!File.Exists(file)) continue;
                XmlDBEntity item = new XmlFormat(file).ToItem<XmlDBEntity>();
                if (string.IsNullOrEmpty(item.Name)) item.Name = dir.Name;
                list.Add(item);
            }
            return list;
        }
    }
}
