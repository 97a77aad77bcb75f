/*
 * Edits the module's captcha settings. On the first request BindDataToPage fills the form from
 * module settings, using defaults when a setting is missing. On update, SetDataItem writes every
 * field back as a string, then SynchronizeModule runs and the page redirects to the captcha
 * settings view, which loads again and shows the saved values.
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
    public partial class Manager_Option_Captcha : basePortalModule
    {
        MessageTips mTips = new MessageTips();
        private static ModuleController controller = new ModuleController();
        #region 方法
        private void BindDataToPage()
        {
            // The defaults are disabled, empty site and secret keys, a threshold stored as the
            // text "0.5", and a fixed base address chosen in the drop-down.
            cbCaptchaEnable.Checked = this.ViewSettingT<bool>("xBlog_Recaptcha_v3_Enable", false);
            txtCaptchaSiteKey.Text = this.ViewSettingT<string>("xBlog_Recaptcha_v3_SiteKey", "");
            txtCaptchaSecretKey.Text = this.ViewSettingT<string>("xBlog_Recaptcha_v3_SecretKey", "");
            txtLimitSocial.Text = this.ViewSettingT<string>("xBlog_Recaptcha_v3_Social", "0.5");
            WebHelper.SelectedListByValue(ddlCaptchaBaseAddress, this.ViewSettingT<string>("xBlog_Recaptcha_v3_BaseAddress", "https://www.google.com/recaptcha"));
        }
        private void SetDataItem()
        {
            UpdateModuleSetting("xBlog_Recaptcha_v3_Enable", cbCaptchaEnable.Checked.ToString());
            // The value is taken from Items[SelectedIndex], so the drop-down must have a selected
            // item; an exception here is handled by the catch in cmdUpdate_Click.
            UpdateModuleSetting("xBlog_Recaptcha_v3_BaseAddress", ddlCaptchaBaseAddress.Items[ddlCaptchaBaseAddress.SelectedIndex].Value);
            UpdateModuleSetting("xBlog_Recaptcha_v3_SiteKey", txtCaptchaSiteKey.Text);
            UpdateModuleSetting("xBlog_Recaptcha_v3_SecretKey", txtCaptchaSecretKey.Text);
            // The threshold is saved as typed, with no number check here.
            UpdateModuleSetting("xBlog_Recaptcha_v3_Social", txtLimitSocial.Text);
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

                // The redirect loads the view again, and its first-request Page_Load shows the
                // values just saved.
                Response.Redirect(xUrl("CaptchaSetting"), false);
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
                // Cancel saves nothing and goes to the NewsletterList view.
                Response.Redirect(xUrl("NewsletterList"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        #endregion
    }
}
