/*
 * Messages for the user, queued during a request and shown by Post/PostHtml. A message kept for
 * this response (IsPostBack) lives in the request items; otherwise it goes to the session so that
 * it survives a redirect. Texts come from App_LocalResources/Message.ascx.resx of the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    public class MessageTips
    {
        public enum EnumTips
        {
            succeed = xBlog.EnumTips.Success
        }

        private readonly string _Key;

        public MessageTips() : this("") { }

        public MessageTips(string Scope)
        {
            _Key = "xBlog.MessageTips." + Scope;
        }

        /// <summary>
        /// Show the message on this response instead of keeping it for the next one.
        /// </summary>
        public bool IsPostBack { get; set; }

        public xBlog.EnumTips MsgType { get; set; }

        public string Content { get; set; }

        public void LoadMessage(string ResourceKey, xBlog.EnumTips Type, Control Owner, params object[] Args)
        {
            string text = Localization.GetString(ResourceKey, Localization.GetResourceFile(Owner, "Message.ascx.resx"));
            if (text == null && Owner is PortalModuleBase) text = Localization.GetString(ResourceKey, ((PortalModuleBase)Owner).LocalResourceFile);
            text = text ?? ResourceKey;
            try { text = string.Format(text, Args); }
            catch (FormatException) { }
            Queue(Type, text);
        }

        public void LoadMessage(string ResourceKey, EnumTips Type, Control Owner, params object[] Args)
        {
            LoadMessage(ResourceKey, (xBlog.EnumTips)(int)Type, Owner, Args);
        }

        public void Put()
        {
            Queue(MsgType, Content);
        }

        public string Post(Control Owner)
        {
            var sb = new StringBuilder();
            // A response that redirects leaves the messages for the page it redirects to.
            if (HttpContext.Current.Response.IsRequestBeingRedirected || HttpContext.Current.Response.StatusCode == 302) return sb.ToString();
            foreach (var m in Take(HttpContext.Current.Session != null ? Store(true) : null).Concat(Take(Store(false))))
            {
                sb.AppendFormat("<div class=\"dnnFormMessage {0}\">{1}</div>", CssClass(m.Key), m.Value);
            }
            return sb.ToString();
        }

        public string PostHtml(Page Page)
        {
            return Post(Page);
        }

        private void Queue(xBlog.EnumTips Type, string Text)
        {
            Store(!IsPostBack && HttpContext.Current.Session != null).Add(new KeyValuePair<xBlog.EnumTips, string>(Type, Text));
        }

        private List<KeyValuePair<xBlog.EnumTips, string>> Store(bool Session)
        {
            HttpContext context = HttpContext.Current;
            var list = (Session ? context.Session[_Key] : context.Items[_Key]) as List<KeyValuePair<xBlog.EnumTips, string>>;
            if (list == null)
            {
                list = new List<KeyValuePair<xBlog.EnumTips, string>>();
                if (Session) context.Session[_Key] = list; else context.Items[_Key] = list;
            }
            return list;
        }

        private static List<KeyValuePair<xBlog.EnumTips, string>> Take(List<KeyValuePair<xBlog.EnumTips, string>> Store)
        {
            var items = Store != null ? new List<KeyValuePair<xBlog.EnumTips, string>>(Store) : new List<KeyValuePair<xBlog.EnumTips, string>>();
            if (Store != null) Store.Clear();
            return items;
        }

        private static string CssClass(xBlog.EnumTips Type)
        {
            switch (Type)
            {
                case xBlog.EnumTips.Success: return "dnnFormSuccess";
                case xBlog.EnumTips.Error: return "dnnFormValidationSummary";
                case xBlog.EnumTips.Info: return "dnnFormInfo";
                default: return "dnnFormWarning";
            }
        }
    }
}
