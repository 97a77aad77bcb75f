/*
 * Enum captions: TextAttribute on a member gives its text (the member name when there is none);
 * EnumHelper lists the members as EnumEntity items or as a Text/Value table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace NorteNor.Modules.xBlog
{
    [AttributeUsage(AttributeTargets.Field)]
    public class TextAttribute : Attribute
    {
        public TextAttribute(string text) { Text = text; }
        public string Text { get; private set; }
    }

    public class EnumEntity
    {
        public string Text { get; set; }
        public int Value { get; set; }
    }

    public static class EnumHelper
    {
        /// <summary>
        /// Text of the first member with this value; empty when none.
        /// </summary>
        public static string GetEnumTextVal(int value, Type enumType)
        {
            EnumEntity item = GetEnumList(enumType).Find(r => r.Value == value);
            return item != null ? item.Text : string.Empty;
        }

        /// <summary>
        /// One item per value: of members sharing a value, the first declared.
        /// </summary>
        public static List<EnumEntity> GetEnumList(Type enumType)
        {
            var list = new List<EnumEntity>();
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                int value = Convert.ToInt32(field.GetRawConstantValue());
                if (list.Exists(r => r.Value == value)) continue;
                var text = (TextAttribute)Attribute.GetCustomAttribute(field, typeof(TextAttribute));
                list.Add(new EnumEntity { Text = text != null ? text.Text : field.Name, Value = value });
            }
            return list;
        }

        public static DataTable GetEnumTable(Type enumType)
        {
            var table = new DataTable();
            table.Columns.Add("Text", typeof(string));
            table.Columns.Add("Value", typeof(int));
            foreach (EnumEntity item in GetEnumList(enumType))
            {
                table.Rows.Add(item.Text, item.Value);
            }
            return table;
        }
    }
}
