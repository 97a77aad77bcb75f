/*
 * Drives the e-mail settings form for one blog module. On first load BindDataToPage fills the form
 * from module settings and the module's template record, using defaults for anything missing. On
 * update SetDataItem writes the settings back and saves the template record, inserting it if
 * needed. It then switches the subscription scheduler and stores absolute service URLs built from
 * the portal alias, after which cmdUpdate_Click refreshes the module and redirects.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Host;
using DotNetNuke.Common;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Option_Email : basePortalModule
    {
        private static readonly ModuleController controller = new ModuleController();

        MessageTips mTips = new MessageTips();

        private void BindDataToPage()
        {
            // A missing or empty setting gives a default: e-mail subscription on, the sender set
            // to the host e-mail, confirmation off. A stored value that Convert.ToBoolean cannot
            // parse throws, and Page_Load's handler catches it.
            this.cbSubscribeEmail.Checked = (Settings["xBlog_SubscribeEmail"] == null || string.IsNullOrEmpty(Settings["xBlog_SubscribeEmail"].ToString())) ? true : Convert.ToBoolean(Settings["xBlog_SubscribeEmail"]);
            this.txtSenderEmail.Text = (Settings["xBlog_SenderEmail"] == null || string.IsNullOrEmpty(Settings["xBlog_SenderEmail"].ToString())) ? Host.HostEmail : Convert.ToString(Settings["xBlog_SenderEmail"]);
            this.cbSubscribeConfirm.Checked = (Settings["xBlog_SubscribeConfirm"] == null || string.IsNullOrEmpty(Settings["xBlog_SubscribeConfirm"].ToString())) ? false : Convert.ToBoolean(Settings["xBlog_SubscribeConfirm"]);

            // Each subject or body left empty in the template record falls back to its localized
            // default from Message.ascx.resx. Bodies are HtmlDecoded because SetDataItem stores
            // them HtmlEncoded, so a saved "&lt;p&gt;" shows in the box as "<p>".
            var model = NorteNor_xBlog_Template.FindByModuleId(base.ModuleId);
            this.txtSubscriptionSubject.Text = (!string.IsNullOrEmpty(model.SubscriptionSubject)) ? model.SubscriptionSubject : Localization.GetString("SubscribeEmailTemplate_Subject.Template", Localization.GetResourceFile(this, "Message.ascx.resx"));
            this.txtSubscriptionTemplate.Text = (!string.IsNullOrEmpty(model.SubscriptionTemplate)) ? Server.HtmlDecode(model.SubscriptionTemplate) : Localization.GetString("SubscribeEmailTemplate_Content.Template", Localization.GetResourceFile(this, "Message.ascx.resx"));
            this.txtSubscriptionListSubject.Text = (!string.IsNullOrEmpty(model.SubscriptionListSubject)) ? model.SubscriptionListSubject : Localization.GetString("SubscribeListEmailTemplate_Subject.Template", Localization.GetResourceFile(this, "Message.ascx.resx"));
            this.txtSubscriptionListTemplate.Text = (!string.IsNullOrEmpty(model.SubscriptionListTemplate)) ? Server.HtmlDecode(model.SubscriptionListTemplate) : Localization.GetString("SubscribeListEmailTemplate_Content.Template", Localization.GetResourceFile(this, "Message.ascx.resx"));
            this.txtSubscriptionListTemplateItems.Text = (!string.IsNullOrEmpty(model.SubscriptionListTemplate_Items)) ? Server.HtmlDecode(model.SubscriptionListTemplate_Items) : Localization.GetString("SubscribeListEmailTemplate_Content_Items.Template", Localization.GetResourceFile(this, "Message.ascx.resx"));
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        private void SetDataItem()
        {
            // Values are saved trimmed. Boolean.ToString gives "True" or "False", which
            // Convert.ToBoolean in BindDataToPage reads back.
            UpdateModuleSetting("xBlog_SenderEmail", this.txtSenderEmail.Text.Trim());
            UpdateModuleSetting("xBlog_SubscribeEmail", this.cbSubscribeEmail.Checked.ToString());
            UpdateModuleSetting("xBlog_SubscribeConfirm", this.cbSubscribeConfirm.Checked.ToString());

            var model = NorteNor_xBlog_Template.FindByModuleId(base.ModuleId);
            model.SubscriptionSubject = this.txtSubscriptionSubject.Text.Trim();
            // Only the three bodies are HtmlEncoded; subjects are stored as typed. This matches
            // the decoding in BindDataToPage.
            model.SubscriptionTemplate = Server.HtmlEncode(this.txtSubscriptionTemplate.Text.Trim());
            model.SubscriptionListSubject = this.txtSubscriptionListSubject.Text.Trim();
            model.SubscriptionListTemplate = Server.HtmlEncode(this.txtSubscriptionListTemplate.Text.Trim());
            model.SubscriptionListTemplate_Items = Server.HtmlEncode(this.txtSubscriptionListTemplateItems.Text.Trim());

            // The audit fields are stamped on every save, whether the record is updated or
            // inserted.
            model.LastIP = WebHelper.UserHost;
            model.LastTime = xUserTime.UtcTime();
            model.LastUser = this.UserId;

            // A record with a positive ID already exists and is updated. Otherwise it is tied to
            // this module and inserted.
            if (model != null && model.ID > 0)
            {
                model.Update();
            }
            else
            {
                model.ModuleId = base.ModuleId;
                model.Insert();
            }

            // The scheduler's enabled state follows the subscription checkbox, so unchecking it
            // turns the scheduler off on the next save.
            SubscriptionNotifyScheduler.UpdateScheduler(this.cbSubscribeEmail.Checked, "SubscriptionNotify");

            // Keeps only the first non-empty segment of the alias split on "/", so an alias
            // "site/blog" gives "site". The service URLs below are therefore rooted at the host,
            // with AddHTTP adding the scheme.
            string url = StringExtensions.SplitThenGetFirst(base.ModuleContext.PortalAlias.HTTPAlias, "/", StringSplitOptions.RemoveEmptyEntries);
            UpdateModuleSetting("RedirectArticleService", Globals.AddHTTP(url) + this.GetServiceUrl("RedirectArticle", "ArticleID="));
            UpdateModuleSetting("ThumbnailUrlService", Globals.AddHTTP(url) + this.GetThumbnailUrl());
            UpdateModuleSetting("RedirectUnsubscribeService", Globals.AddHTTP(url) + this.GetServiceUrl("RedirectUnsubscribe", "Email="));
            // Unlike the service URLs, WebSiteUrl keeps the full alias, including any path.
            UpdateModuleSetting("WebSiteUrl", Globals.AddHTTP(base.ModuleContext.PortalAlias.HTTPAlias) ?? "");
            UpdateModuleSetting("WebSiteName", this.PortalSettings.PortalName ?? "");
        }
        #region Event handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    BindDataToPage();
                }
            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                SetDataItem();
                // The steps run in order: save, queue the success tip, synchronize the module,
                // then redirect. Passing false to Redirect skips Response.End, so no
                // ThreadAbortException reaches the catch below. Any failure in SetDataItem skips
                // the tip and the redirect.
                mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, new String[] { "" });
                SynchronizeModule();
                Response.Redirect(xUrl("EmailSetting"), false);
            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel leaves the settings page without saving anything from the form.
                Response.Redirect(xUrl("Setting"), false);
            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion
    }
}
