/*
 * Renders one empty div per article whose data- attributes carry the article's absolute URL,
 * encoded title and summary, image, and share-bar settings, alongside the jssocials stylesheet and
 * script files it registers. ViewSharingTool opens the div, appends the strings from
 * ViewArticleParameter and ViewToolParameter, and closes the tag. Once per request it registers
 * the plugin files through the host module.
 */
using System;
using System.Text;

namespace NorteNor.Modules.xBlog
{
    public class AddThisSharingTool
    {
        basePortalModule BaseModule = new basePortalModule();
        bool _VisibleShareJS = true;

        /// <summary>
        /// The host module supplies the HTTP context, module path, SSL flag and settings that the
        /// methods below read.
        /// </summary>
        public AddThisSharingTool(basePortalModule __pmb)
        {
            BaseModule = __pmb;
        }

        public bool VisibleShareJS
        {
            get { return _VisibleShareJS; }
            set { _VisibleShareJS = value; }
        }

        public string ViewSharingTool(NorteNor_xBlog_Articles DataItem, int TabId, TemplateFormat xf)
        {
            StringBuilder sb = new StringBuilder();
            // The article ID in the element id gives each share bar on a page its own id, e.g.
            // socials-share42. The tag is left open so the attribute strings can be appended
            // before it is closed.
            sb.Append(string.Format("<div class=\"socials-share\" id=\"socials-share{0}\" ", DataItem.ID));
            sb.Append(ViewArticleParameter(DataItem, TabId, xf));
            sb.Append(ViewToolParameter(DataItem, TabId, xf));
            sb.Append("></div>");
            // The flag in the request's HttpContext.Items means only the first share bar rendered
            // in a request registers the CSS and JS files; later calls skip that step.
            if (BaseModule.HttpContext.Items["socials-share"] == null)
            {
                BaseModule.HttpContext.Items.Add("socials-share", "true");
                BaseModule.BindStyleFile("jssocials.css", BaseModule.ModulePath + "Resource/plugins/jssocials/jssocials.css");
                BaseModule.BindJavaScriptFile("jssocials.min.js", BaseModule.ModulePath + "Resource/plugins/jssocials/jssocials.min.js");
            }
            return sb.ToString();
        }

        public string ViewArticleParameter(NorteNor_xBlog_Articles DataItem, int TabId, TemplateFormat xf)
        {
            //文章URL
            string ArticleUrl = xf.GoUrl(DataItem);
            if (ArticleUrl.IndexOf("http://") < 0 && ArticleUrl.IndexOf("https://") < 0)
            {
                ArticleUrl = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(), ArticleUrl, BaseModule.IsSSL ? "https" : "http");
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" data-url=\"{0}\" ", ArticleUrl);
            sb.AppendFormat(" data-title=\"{0}\" ", System.Web.HttpUtility.HtmlEncode(DataItem.Title));
            // The summary is cut by ViewSummary at 80 with "..." and HTML-encoded like the title,
            // so quotes cannot end the attribute.
            sb.AppendFormat(" data-description=\"{0}\" ", System.Web.HttpUtility.HtmlEncode(xf.ViewSummary(DataItem, 80, "...")));
            sb.AppendFormat(" data-image=\"{0}\" ", xf.FullPortalUrl(xf.ViewPicture(DataItem)));
            return sb.ToString();
        }

        public string ViewToolParameter(NorteNor_xBlog_Articles DataItem, int TabId, TemplateFormat xf)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" data-icon=\"{0}\" ", BaseModule.ModulePath + "Resource/plugins/jssocials/socials.svg");
            sb.AppendFormat(" data-style=\"{0}\" ", BaseModule.ViewSettingT<Int32>("Social.Theme", 1));
            sb.AppendFormat(" data-size=\"{0}\" ", BaseModule.ViewSettingT<Int32>("Social.Size", 16));
            // A bool is formatted as "True" or "False" in the attribute.
            sb.AppendFormat(" data-sharein=\"{0}\" ", BaseModule.ViewSettingT<bool>("Social.Popup", true));
            sb.AppendFormat(" data-shares=\"{0}\" ", BaseModule.ViewSettingT<string>("Social.Shares", "email,twitter,facebook,linkedin"));

            return sb.ToString();
        }
    }
}
