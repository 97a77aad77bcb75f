/*
 * Edits the settings of the module's push endpoint. On the first request BindDataToPage fills the
 * form from module Settings, using defaults where a key is missing, and shows the endpoint URL
 * built from the current verification value. On update, SetDataItem saves every field as a string,
 * then SynchronizeModule runs and the page redirects to PushSettings, which loads again with the
 * saved values.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Users;
using DotNetNuke.Framework;
using DotNetNuke.Common;
using DotNetNuke.Services.FileSystem;
using NorteNor.Modules.xBlog;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Option_Push : basePortalModule
    {
        MessageTips mTips = new MessageTips();
        private static ModuleController controller = new ModuleController();
        #region 方法
        private void BindDataToPage()
        {
            // The list is bound from the enum before the stored value is selected in it.
            WebHelper.BindList(ddlAlreadyExists, typeof(EnumAlreadyExists));

            // When no value is stored, a new GUID in 32-digit "N" form is passed with 10 to leftx.
            // That value is kept only if the user saves, so each unsaved visit shows a different
            // one.
            txtAppVerify.Text = Settings["xBlog_PushAPI_AppVerify"] != null ? Convert.ToString(Settings["xBlog_PushAPI_AppVerify"]) : WebHelper.leftx(Guid.NewGuid().ToString("N"), 10);
            txtQueryString.Text = Settings["xBlog_PushAPI_QueryString"] != null ? Convert.ToString(Settings["xBlog_PushAPI_QueryString"]) : "";
            // A missing or empty setting counts as false for the enable and admin review flags;
            // the author review flag below defaults to true instead.
            cbPushEnable.Checked = (Settings["xBlog_PushAPI_Enable"] != null && !string.IsNullOrEmpty(Settings["xBlog_PushAPI_Enable"].ToString()))
                                      ? Convert.ToBoolean(Settings["xBlog_PushAPI_Enable"])
                                      : false;
            cbArticleReviewAdmin.Checked = (Settings["xBlog_PushAPI_ArticleReviewAdmin"] != null && !string.IsNullOrEmpty(Settings["xBlog_PushAPI_ArticleReviewAdmin"].ToString()))
                                      ? Convert.ToBoolean(Settings["xBlog_PushAPI_ArticleReviewAdmin"])
                                      : false;
            cbArticleReviewAuthor.Checked = (Settings["xBlog_PushAPI_ArticleReviewAuthor"] != null && !string.IsNullOrEmpty(Settings["xBlog_PushAPI_ArticleReviewAuthor"].ToString()))
                                     ? Convert.ToBoolean(Settings["xBlog_PushAPI_ArticleReviewAuthor"])
                                     : true;

            // A missing setting selects OverWrite.
            WebHelper.SelectedListByValue(ddlAlreadyExists, Settings["xBlog_PushAPI_AlreadyExists"] != null ? Convert.ToInt32(Settings["xBlog_PushAPI_AlreadyExists"]) : (int)EnumAlreadyExists.OverWrite);

            // The AppVerify in the link is the value shown in the text box. An edited value
            // appears in this link only after it is saved and the page loads again.
            string vApiUrl = string.Format("{0}Resource_PushAPI.aspx?PortalId={1}&TabId={2}&ModuleId={3}&language={4}&AppVerify={5}", ModulePath, PortalId, TabId, ModuleId, language, txtAppVerify.Text);
            // A path without a scheme is made absolute by prefixing the home URL and a scheme,
            // https when IsSSL is true and http otherwise.
            if (vApiUrl.IndexOf("http://") < 0 && vApiUrl.IndexOf("https://") < 0) vApiUrl = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(), vApiUrl, IsSSL ? "https" : "http");
            hlPushUrl.Text = hlPushUrl.NavigateUrl = vApiUrl;
        }
        private void SetDataItem()
        {
            // AppVerify and the query string are trimmed before saving; the checkboxes are stored
            // as "True" or "False".
            UpdateModuleSetting("xBlog_PushAPI_AppVerify", txtAppVerify.Text.Trim());
            UpdateModuleSetting("xBlog_PushAPI_QueryString", txtQueryString.Text.Trim());
            UpdateModuleSetting("xBlog_PushAPI_Enable", cbPushEnable.Checked.ToString());
            UpdateModuleSetting("xBlog_PushAPI_ArticleReviewAdmin", cbArticleReviewAdmin.Checked.ToString());
            UpdateModuleSetting("xBlog_PushAPI_ArticleReviewAuthor", cbArticleReviewAuthor.Checked.ToString());
            UpdateModuleSetting("xBlog_PushAPI_AlreadyExists", ddlAlreadyExists.Items[ddlAlreadyExists.SelectedIndex].Value);
        }
        #endregion
        #region 事件
        /// <summary>
        /// Page_Load
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                if (!this.IsPostBack)
                {
                    BindDataToPage();
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// cmdUpdate_Click
        /// </summary>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                SetDataItem();
                mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, "");

                SynchronizeModule();

                // The redirect loads the view again, so the push URL is rebuilt from the saved
                // AppVerify.
                Response.Redirect(xUrl("PushSettings"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        /// <summary>
        /// cmdCancel_Click
        /// </summary>
        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel saves nothing and goes to the Setting view.
                Response.Redirect(xUrl("Setting"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        #endregion
    }
}
