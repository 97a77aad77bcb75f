/*
 * Shows one status message with a return link and marks the request under xBlog.SeoNoIndex in
 * HttpContext.Items. The message text, code and type are read from the query string when the
 * control is constructed. Page_Load turns them into markup placed ahead of the control's own
 * content and then loads the configured skin's stylesheet.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using System.Web;
using DotNetNuke.Services.Localization;
using DotNetNuke.Common;
using System.Text;


namespace NorteNor.Modules.xBlog
{
    public partial class View_Article_Messages : basePortalModule
    {

        #region Events
        /// <summary>
        /// page load event
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                HttpContext.Current.Items.Set("xBlog.SeoNoIndex", true);

                var o = new StringBuilder();
                o.AppendLine();

                var resourceText = MessagesText;
                // MT, which defaults to 1, is mapped to its EnumMessagesType text, and that text
                // becomes a CSS class beside dnnFormMessage.
                var msgType = EnumHelper.GetEnumTextVal(MessagesType, typeof(EnumMessagesType));
                // Plain text wins over a code and is HTML-encoded because it comes from the query
                // string. A code is looked up in Message.ascx.resx as {code}.Message, and when
                // neither is given, UnknownError is used.
                if (!string.IsNullOrEmpty(MessagesText))
                {
                    o.AppendFormat("<div class=\"dnnFormMessage {1}\">{0}</div>", HttpUtility.HtmlEncode(MessagesText), msgType);
                }
                else if (!string.IsNullOrEmpty(MessagesCode))
                {
                    o.AppendFormat("<div class=\"dnnFormMessage {1}\">{0}</div>", LoadMessages(MessagesCode), msgType);
                }
                else
                {
                    o.AppendFormat("<div class=\"dnnFormMessage {1}\">{0}</div>", LoadMessages("UnknownError"), msgType);
                }

                o.AppendFormat("<div class=\"dnnFormItem\"><a href=\"{0}\"  class=\"dnnSecondaryAction\" >{1}</a></div>", Globals.NavigateURL(), ViewResourceText("Return", "Return"));

                // Inserting at index 0 places the message before any controls declared in the
                // markup.
                Controls.AddAt(0, new LiteralControl(o.ToString()));

                //load skin css styles
                if (!string.IsNullOrEmpty(Settings_SkinName))
                {
                    var uiKey = string.Format("{0}_Theme", Settings_SkinName);
                    var uiFile = string.Format("{0}Skins/{1}/Theme/Style.css", ModulePath, Settings_SkinName);
                    BindStyleFile(uiKey, uiFile);
                }

            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
       

        #endregion

        #region Private Methods
        public string LoadMessages(string __MessagesCode)
        {
            return Localization.GetString(string.Format("{0}.Message", __MessagesCode), Localization.GetResourceFile(this, "Message.ascx.resx"));
        }
        public string MessagesCode = WebHelper.GetStringParam(HttpContext.Current.Request, "MessagesCode", "", true);
        /// <summary>
        /// UrlDecode is applied to the value read, so Hello%20there is shown as Hello there.
        /// </summary>
        public string MessagesText = HttpUtility.UrlDecode(WebHelper.GetStringParam(HttpContext.Current.Request, "MessagesText", "", true));
        public int MessagesType = WebHelper.GetIntParam(HttpContext.Current.Request, "MT", 1);
        #endregion
    }
}
