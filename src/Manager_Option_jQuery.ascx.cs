/*
 * Edits four module settings that control loading jQuery and jQuery UI, either enabled and from
 * hosted addresses or not. BindDataToPage fills the form on the first request only, so posted
 * values survive postbacks. cmdUpdate_Click saves through SetDataItem, shows a success tip,
 * synchronizes the module and redirects back to the jQuery settings view.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Common;
using DotNetNuke.Services.Exceptions;
namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Option_jQuery : basePortalModule
    {
        private static readonly ModuleController controller = new ModuleController();

        MessageTips mTips = new MessageTips();

        private void BindDataToPage()
        {
            // Both flags default to false when the setting is missing or empty. A stored value
            // that is not a boolean string throws, and Page_Load's handler catches it.
            this.cbjQueryEnable.Checked = (Settings["xBlog_jQuery_Enable"] == null || string.IsNullOrEmpty(Settings["xBlog_jQuery_Enable"].ToString())) ? false : Convert.ToBoolean(Settings["xBlog_jQuery_Enable"]);
            this.cbUseHostedjQuery.Checked = (Settings["xBlog_jQuery_UseHosted"] == null || string.IsNullOrEmpty(Settings["xBlog_jQuery_UseHosted"].ToString())) ? false : Convert.ToBoolean(Settings["xBlog_jQuery_UseHosted"]);

            // When no address is stored, the box shows a built-in default for the script.
            this.txtHostedjQuery.Text = (Settings["xBlog_jQuery_HostedjQuery"] == null || string.IsNullOrEmpty(Settings["xBlog_jQuery_HostedjQuery"].ToString())) ? "https://ajax.googleapis.com/ajax/libs/jquery/1.9.1/jquery.min.js" : Convert.ToString(Settings["xBlog_jQuery_HostedjQuery"]);
            this.txtHostedjQueryUI.Text = (Settings["xBlog_jQuery_HostedjQueryUI"] == null || string.IsNullOrEmpty(Settings["xBlog_jQuery_HostedjQueryUI"].ToString())) ? "https://ajax.googleapis.com/ajax/libs/jqueryui/1.10.4/jquery-ui.min.js" : Convert.ToString(Settings["xBlog_jQuery_HostedjQueryUI"]);
        }

        /// <summary>
        /// 设置Google文件数据
        /// </summary>
        private void SetDataItem()
        {
            // Flags are stored as "True" or "False", which Convert.ToBoolean parses back on the
            // next load. Addresses are trimmed but not otherwise checked, and an empty box is
            // saved as empty, so the next load shows the built-in default again.
            UpdateModuleSetting("xBlog_jQuery_Enable", this.cbjQueryEnable.Checked.ToString());
            UpdateModuleSetting("xBlog_jQuery_UseHosted", this.cbUseHostedjQuery.Checked.ToString());

            UpdateModuleSetting("xBlog_jQuery_HostedjQuery", this.txtHostedjQuery.Text.Trim());
            UpdateModuleSetting("xBlog_jQuery_HostedjQueryUI", this.txtHostedjQueryUI.Text.Trim());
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
                mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, new String[] { "" });
                SynchronizeModule();
                // Redirect with false avoids Response.End, so the catch below sees only real
                // failures from saving.
                Response.Redirect(xUrl("jQuerySettings"), false);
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
                // Cancel returns to the general settings view and discards the form.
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
