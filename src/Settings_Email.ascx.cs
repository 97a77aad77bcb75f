/*
 * Edits the module's e-mail settings: whether subscription mail is on, the sender address, and the
 * subject and body of the subscription message. On first load the page fills the controls from
 * module settings and from the module's template record, falling back to built-in defaults. On
 * update it writes the two settings, saves the template record, shows a success message,
 * synchronizes the module and redirects back to the manager view. Cancel redirects to the manager
 * view without saving.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using DotNetNuke.Common;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;
using DotNetNuke.UI.UserControls;

namespace NorteNor.Modules.xBlog
{
    public class Settings_Email : basePortalModule
    {
        #region 控件
        protected CheckBox cbSubscribeEmail;
        protected TextBox txtSenderEmail;
        protected TextBox txtSendAdminTitle;
        protected TextEditor txtSendAdminContent;
        protected TextBox txtSendSubmitUserTitle;
        protected TextEditor txtSendSubmitUserContent;
        protected TextBox txtSubscriptionSubject;
        protected TextEditor txtSubscriptionTemplate;
        protected Button cmdUpdate;
        protected Button cmdCancel;
        #endregion

        #region Private Method

        /// <summary>
        /// 加载数据到页面
        /// </summary>
        private void BindDataToPage()
        {
            // A missing or empty setting turns subscription mail on; a stored value must parse as
            // a boolean, or the load fails into the error handler in Page_Load.
            this.cbSubscribeEmail.Checked = this.Settings["xBlog_SubscribeEmail"] != null && !String.IsNullOrEmpty(this.Settings["xBlog_SubscribeEmail"].ToString()) ? Convert.ToBoolean(this.Settings["xBlog_SubscribeEmail"]) : true;
            // Without a saved sender the host's configured e-mail address is shown, so saving
            // unchanged writes that address into the module setting.
            this.txtSenderEmail.Text = this.Settings["xBlog_SenderEmail"] != null && !String.IsNullOrEmpty(this.Settings["xBlog_SenderEmail"].ToString()) ? Convert.ToString(this.Settings["xBlog_SenderEmail"]) : DotNetNuke.Entities.Host.HostSettings.GetHostSetting("HostEmail");

            NorteNor_xBlog_Template template = NorteNor_xBlog_Template.FindByModuleId(base.ModuleId);
            // Each template field falls back separately to a localized default from Message.resx
            // when the stored value is empty.
            this.txtSubscriptionSubject.Text = !String.IsNullOrEmpty(template.SubscriptionSubject) ? template.SubscriptionSubject : Localization.GetString("SubscribeEmailTemplate_Subject.Template", DotNetNuke.Services.Localization.Localization.GetResourceFile(this, "Message.resx"));
            this.txtSubscriptionTemplate.Text = !String.IsNullOrEmpty(template.SubscriptionTemplate) ? template.SubscriptionTemplate : Localization.GetString("SubscribeEmailTemplate_Content.Template", DotNetNuke.Services.Localization.Localization.GetResourceFile(this, "Message.resx"));
        }
        /// <summary>
        /// 保存数据 
        /// </summary>
        private void SetDataItem()
        {
            UpdateModuleSetting("xBlog_SenderEmail", this.txtSenderEmail.Text.Trim());
            // The flag is stored with ToString, which BindDataToPage later reads back with
            // Convert.ToBoolean.
            UpdateModuleSetting("xBlog_SubscribeEmail", this.cbSubscribeEmail.Checked.ToString());

            // The template is looked up again here, so the record currently stored for this module
            // receives the edited text and audit fields.
            NorteNor_xBlog_Template template = NorteNor_xBlog_Template.FindByModuleId(base.ModuleId);
            template.SubscriptionSubject = this.txtSubscriptionSubject.Text.Trim();
            template.SubscriptionTemplate = this.txtSubscriptionTemplate.Text.Trim();
            template.LastIP = WebHelper.UserHost;
            template.LastTime = DateTime.Now;
            template.LastUser = base.UserId;
            // A record with a positive ID already exists and is updated; otherwise the edited
            // object is bound to this module and inserted as a new record.
            if (template != null && template.ID > 0)
            {
                template.Update();
            }
            else
            {
                template.ModuleId = base.ModuleId;
                template.Insert();
            }
        }

        #endregion
        #region 变量
        MessageTips mTips = new MessageTips();
        private static ModuleController controller = new ModuleController();
        #endregion

        #region 事件 - Page_Load
        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!this.IsPostBack)
                {
                    // Binding only on the first request keeps values typed by the user from being
                    // overwritten before cmdUpdate_Click reads them.
                    this.BindDataToPage();
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion

        #region 事件 - cmdUpdate_Click

        /// <summary>
        /// Handles the Click event of the cmdUpdate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetDataItem();

                mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this);

                this.SynchronizeModule();

                // Redirects to the Manager control with Token=EmailSetting in the query;
                // endResponse true stops the rest of the request.
                Response.Redirect(EditUrl("", "", "Manager", "Token=EmailSetting"), true);
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        /// <summary>
        /// Handles the Click event of the cmdCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Leaves module settings and the template unchanged.
                Response.Redirect(EditUrl("", "", "Manager"), true);
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion
    }
}
