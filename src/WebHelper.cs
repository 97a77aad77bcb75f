/*
 * Request parameters with defaults (form first, then query string), list-control binding and
 * selection, and a few request facts (client address, host, script and query string).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI.WebControls;

namespace NorteNor.Modules.xBlog
{
    public static class WebHelper
    {
        private static string Param(HttpRequest Request, string Name)
        {
            return Request.Form[Name] ?? Request.QueryString[Name];
        }

        public static string GetStringParam(HttpRequest Request, string Name, string DefaultValue)
        {
            string value = Param(Request, Name);
            return value ?? DefaultValue;
        }

        /// <summary>
        /// Filter: trim the value and drop the characters &lt; &gt; " ' (visitor text shown again on pages).
        /// </summary>
        public static string GetStringParam(HttpRequest Request, string Name, string DefaultValue, bool Filter)
        {
            string value = Param(Request, Name);
            if (value == null) return DefaultValue;
            if (!Filter) return value;
            return value.Trim().Replace("<", "").Replace(">", "").Replace("\"", "").Replace("'", "");
        }

        public static int GetIntParam(HttpRequest Request, string Name, int DefaultValue)
        {
            int value;
            return int.TryParse(Param(Request, Name), out value) ? value : DefaultValue;
        }

        public static bool GetBooleanParam(HttpRequest Request, string Name, bool DefaultValue)
        {
            string value = (Param(Request, Name) ?? "").Trim().ToLower();
            bool result;
            if (bool.TryParse(value, out result)) return result;
            if (value == "1" || value == "on") return true;
            if (value == "0") return false;
            return DefaultValue;
        }

        public static DateTime GetDateTimeParam(HttpRequest Request, string Name, DateTime DefaultValue)
        {
            string value = Param(Request, Name);
            DateTime result;
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
                || DateTime.TryParse(value, out result)) return result;
            return DefaultValue;
        }

        public static List<string> GetList(string Value)
        {
            return GetList(Value, ",");
        }

        /// <summary>
        /// Split by the separator, dropping empty entries.
        /// </summary>
        public static List<string> GetList(string Value, string Separator)
        {
            return new List<string>((Value ?? "").Split(new string[] { Separator }, StringSplitOptions.RemoveEmptyEntries));
        }

        public static string leftx(string Value, int Length)
        {
            return leftx(Value, Length, "");
        }

        /// <summary>
        /// The first Length characters; Suffix is added when the text was cut.
        /// </summary>
        public static string leftx(string Value, int Length, string Suffix)
        {
            if (string.IsNullOrEmpty(Value) || Value.Length <= Length) return Value ?? "";
            return Value.Substring(0, Length) + Suffix;
        }

        /// <summary>
        /// 客户端IP
        /// </summary>
        public static string UserHost
        {
            get { return HttpContext.Current.Request.UserHostAddress; }
        }

        /// <summary>
        /// host[:port] of the request, without scheme
        /// </summary>
        public static string GetHomeUrl()
        {
            return HttpContext.Current.Request.Url.Authority;
        }

        /// <summary>
        /// path?query of the current request
        /// </summary>
        public static string GetScriptNameQueryString
        {
            get
            {
                HttpRequest Request = HttpContext.Current.Request;
                return string.Format("{0}?{1}", Request.Path, Request.QueryString);
            }
        }

        /// <summary>
        /// Items from an enum: the TextAttribute text, the int value.
        /// </summary>
        public static void BindList(ListControl Control, Type EnumType)
        {
            BindList(Control, EnumHelper.GetEnumList(EnumType), "Text", "Value");
        }

        public static void BindList(ListControl Control, object DataSource, string TextField, string ValueField)
        {
            Control.DataSource = DataSource;
            Control.DataTextField = TextField;
            Control.DataValueField = ValueField;
            Control.DataBind();
        }

        public static void BindList<T>(ListControl Control, IEnumerable<T> DataSource, string TextField, string ValueField)
        {
            BindList(Control, (object)DataSource, TextField, ValueField);
        }

        public static void BindItem(ListControl Control, string Text, string Value)
        {
            Control.Items.Insert(0, new ListItem(Text, Value));
        }

        public static void SelectedListByValue(ListControl Control, object Value)
        {
            ListItem item = Control.Items.FindByValue(Convert.ToString(Value));
            if (item != null)
            {
                Control.ClearSelection();
                item.Selected = true;
            }
        }

        public static void SelectedListByText(ListControl Control, string Text)
        {
            ListItem item = Control.Items.FindByText(Text);
            if (item != null)
            {
                Control.ClearSelection();
                item.Selected = true;
            }
        }

        /// <summary>
        /// Select every item whose value is in the comma list.
        /// </summary>
        public static void SelectedListMultiByValue(ListControl Control, string Values)
        {
            List<string> list = GetList(Values);
            foreach (ListItem item in Control.Items)
            {
                item.Selected = list.Contains(item.Value);
            }
        }

        public static void GetSelected(CheckBoxList Control, out string Texts, out string Values)
        {
            var texts = new List<string>();
            var values = new List<string>();
            foreach (ListItem item in Control.Items)
            {
                if (item.Selected)
                {
                    texts.Add(item.Text);
                    values.Add(item.Value);
                }
            }
            Texts = string.Join(",", texts);
            Values = string.Join(",", values);
        }
    }
}
