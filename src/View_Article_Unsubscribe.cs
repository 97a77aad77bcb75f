/*
 * Serves the page reached from an unsubscribe link. The Email query value is decrypted into an
 * address, and LoadBind shows either a confirmation prompt or an already-unsubscribed notice,
 * depending on whether the address is on this module's blacklist. The button calls Unsubscribe and
 * then binds again. A missing or undecryptable address sends the visitor to the page's default
 * URL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DotNetNuke;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Security.Permissions;
using NorteNor.Modules.xBlog;
namespace NorteNor.Modules.xBlog
{
    public class View_Article_Unsubscribe : basePortalModule
    {
        #region 内部参数
        protected Panel panShowUnsubscribe;
        protected Literal liShowUnsubscribe;
        protected Button cmdUnsubscribe;
        protected HyperLink cmdCancel;
        protected Panel panHideUnsubscribe;
        protected Literal liHideUnsubscribe;
        protected HyperLink cmdCancel1;
        #endregion

        /// <summary>
        /// Unsubscribe Email.
        /// </summary>
        public string UnsubscribeEmail
        {
            get
            {
                // A non-empty decrypted value is cached in _UnsubscribeEmail, but an empty result
                // is not, so every later read tries the decryption again.
                if (string.IsNullOrEmpty(_UnsubscribeEmail))
                {
                    try
                    {
                        // Any exception while decrypting is swallowed and leaves the address
                        // empty, which every caller treats as having no usable link.
                        _UnsubscribeEmail = CryptionHelper.DecryptString1(WebHelper.GetStringParam(HttpContext.Current.Request, "Email", "", true), "xBlog#Unsubscribe123" + DotNetNuke.Entities.Host.Host.GUID);
                    }
                    catch
                    { }
                }
                return _UnsubscribeEmail;
            }
        }
        private string _UnsubscribeEmail = string.Empty;


        #region 事件

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // Postbacks keep the panels as they were, and the click handler binds again
                    // itself after a successful unsubscribe.
                    LoadBind();
                }

                //加载当前皮肤的样式
                if (!string.IsNullOrEmpty(Settings_SkinName))
                {
                    string cssKey = string.Format("{0}_Theme", Settings_SkinName);
                    string cssPath = string.Format("{0}Skins/{1}/Theme/Style.css", ModulePath, Settings_SkinName);
                    BindStyleFile(cssKey, cssPath);
                }

            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        protected void cmdUnsubscribe_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(UnsubscribeEmail))
                {
                    // This works by email and uses this instance's own ModuleId. A positive result
                    // binds again, which rereads the blacklist to choose the panel; any other
                    // result redirects.
                    var result = NorteNor_xBlog_Subscription.Unsubscribe(UnsubscribeEmail, ModuleId, PortalId);
                    if (result > 0)
                    {
                        LoadBind();
                    }
                    else
                    {
                        Response.Redirect(DotNetNuke.Common.Globals.NavigateURL(), false);
                    }
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        public void LoadBind()
        {
            if (!string.IsNullOrEmpty(UnsubscribeEmail))
            {
                // Both cancel links return to the page's default URL.
                cmdCancel.NavigateUrl = cmdCancel1.NavigateUrl = DotNetNuke.Common.Globals.NavigateURL();
                if (NorteNor_xBlog_Subscription.isBlackList(UnsubscribeEmail, ModuleId))
                {
                    liHideUnsubscribe.Text = string.Format(ViewResourceText("liHideUnsubscribe", "Your email {0} has been successfully unsubscribed from this list!"), UnsubscribeEmail);
                    panHideUnsubscribe.Visible = true;
                    panShowUnsubscribe.Visible = false;
                }
                else
                {
                    liShowUnsubscribe.Text = string.Format(ViewResourceText("liShowUnsubscribe", "Are you sure you would like to remove {0} from the subscription list?"), UnsubscribeEmail);
                    panShowUnsubscribe.Visible = true;
                    panHideUnsubscribe.Visible = false;
                }
            }
            else
            {
                // Passing false lets the current request finish instead of ending it at once.
                Response.Redirect(DotNetNuke.Common.Globals.NavigateURL(), false);
            }
        }

        #endregion

    }
}
