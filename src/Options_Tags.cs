/*
 * Edits one module setting, xBlog_Tag_DisplayNumber, through a text box. The first load fills the
 * box from the setting, falling back to "10" when it is missing or empty, and loads the manager
 * script. Update stores the trimmed text, marks the tip as a postback message, shows it,
 * synchronizes the module and redirects to the Options edit view. Cancel returns to the module's
 * page.
 */
using System;
using DotNetNuke.Common;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.UI.UserControls;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace NorteNor.Modules.xBlog
{
    public class Options_Tags : basePortalModule
    {
        protected System.Web.UI.UserControl dshSettings;
        protected HtmlTable tbSettings;
        protected System.Web.UI.UserControl lblDisplayNumber;
        protected TextBox txtDisplayNumber;
        protected LinkButton cmdUpdate;
        protected LinkButton cmdCancel;

        /// <summary>
        /// Static, so one controller instance is shared by every instance of this control across
        /// requests.
        /// </summary>
        private static ModuleController controller = new ModuleController();
        MessageTips mTips = new MessageTips();

        protected void Page_Load(Object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                try
                {
                    BindDataItem();
                    LoadManagerScript();
                }
                catch (Exception exc)
                {
                    Exceptions.ProcessModuleLoadException(this, exc);
                }
            }
        }

        protected void cmdUpdate_Click(Object sender, System.EventArgs e)
        {
            try
            {
                SetDataItem();
                // Redirecting with true ends the response at once, so nothing after this line runs
                // once the settings have been saved.
                Response.Redirect(EditUrl("Options"), true);
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }


        protected void cmdCancel_Click(Object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(Globals.NavigateURL(), true);
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }



        #region 自已的方法
        private void BindDataItem()
        {
            txtDisplayNumber.Text = Settings["xBlog_Tag_DisplayNumber"] != null && !string.IsNullOrEmpty(Settings["xBlog_Tag_DisplayNumber"].ToString()) ? Convert.ToString(Settings["xBlog_Tag_DisplayNumber"]) : "10";
        }

        private void SetDataItem()
        {
            // The text is stored trimmed, with no numeric check, so anything typed is saved,
            // including an empty string. An empty value reads back as "10" on the next load.
            controller.UpdateModuleSetting(ModuleId, "xBlog_Tag_DisplayNumber", txtDisplayNumber.Text.Trim());
            mTips.IsPostBack = true;
            mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, "");
            SynchronizeModule();
        }
        #endregion
    }
}
