/*
 * Settings panel for the dashboard display size. LoadSettings puts the stored
 * xBlog_DashBoard_DisplaySize into a text box on first load, and UpdateSettings writes the text
 * box back as a module setting. Errors in either method go to ProcessModuleLoadException.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Security;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Portals;

using DotNetNuke.Framework;

namespace NorteNor.Modules.xBlog
{
    public partial class Setting_DashBoardOptionCategory : baseModuleSettings
    {
        #region Public Method
        private void BindDataToPage()
        {
            // Defaults to "10" when the setting is absent.
            txtDisplaySize.Text = this.Settings["xBlog_DashBoard_DisplaySize"] != null ? Convert.ToString(this.Settings["xBlog_DashBoard_DisplaySize"]) : "10";
        }
        #endregion

        #region Base Method
        /// <summary>
        /// Loads the saved settings into the page
        /// </summary>
        public override void LoadSettings()
        {
            try
            {
                // Skipping postbacks stops the stored value from overwriting what the user typed
                // before UpdateSettings reads it.
                if (!IsPostBack)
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
        /// Saves the settings of the page
        /// </summary>
        public override void UpdateSettings()
        {
            try
            {
                ModuleController objModuleController = new ModuleController();
                // The text is stored as entered, with no number check.
                objModuleController.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_DisplaySize", txtDisplaySize.Text);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        #endregion
    }
}
