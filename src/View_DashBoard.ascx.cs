/*
 * Hosts the dashboard info view inside a placeholder after a license check. Page_Load calls
 * LoadLicense, which shows a trial notice or an expiry message. Only when that check returns true
 * does BindContainer load View_DashBoardInfo.ascx with this module's configuration and its own
 * resource file. ModuleActions adds two menu entries that need edit access.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Security;
using System.Web;
using DotNetNuke.Services.Localization;
using NorteNor.Modules.License3;
using DotNetNuke.Common.Utilities;
using System.Text;

namespace NorteNor.Modules.xBlog
{
    public partial class View_DashBoard : basePortalModule, IActionable
    {

        #region  Main
        /// <summary>
        /// Read from the query string when the control is built and lowercased; it defaults to list
        /// when the parameter is absent.
        /// </summary>
        public string Token = WebHelper.GetStringParam(HttpContext.Current.Request, "Token", "List", true).ToLower();

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                }
                if (LoadLicense()){
                    BindContainer();
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion

        #region Methods
        private void BindContainer()
        {
            //Load default control
            var _Control = new PortalModuleBase();
            //Views
            var viewName = "View_DashBoardInfo.ascx";
            _Control.ID = Token;
            var viewPath = ResolveClientUrl(string.Format("{0}/{1}", TemplateSourceDirectory, viewName));
            // The loaded control replaces the instance above and must derive from
            // basePortalModule, or the cast throws.
            _Control = (basePortalModule)LoadControl(viewPath);
            _Control.ModuleConfiguration = ModuleConfiguration;
            _Control.LocalResourceFile = DotNetNuke.Services.Localization.Localization.GetResourceFile(this, string.Format("{0}.resx", viewName));
            phContainer.Controls.Add(_Control);
        }
        /// <summary>
        /// Same check as the article details view, except that an expired license also hides
        /// phContainer; returning false stops BindContainer.
        /// </summary>
        private bool LoadLicense()
        {
            var ret = false;
            BaseModuleName = "NorteNor.xBlog";
            AuthorizationEntity Authority = new AuthorizationEntity();
            try
            {
                Authority = this.Authorization;
            }
            catch
            { }
            if (IsExpiration)
            {
                lblMessages.Text = Localization.GetString("Overdue", Localization.GetResourceFile(this, "License.ascx.resx"));
                lblMessages.Visible = true;
                phContainer.Visible = plLicense.Visible = false;
                litTrial.Visible = false;
                ret = false;
            }
            else if (Authority.ModuleEdition == 0)
            {
                // Edition 0, which includes the default entity left when Authorization could not
                // be read, shows the trial panel.
                litTrial.Visible = true;
                pnlTrial.Visible = true;
                ret = true;
            }
            else
            {
                litTrial.Visible = false;
                pnlTrial.Visible = false;
                ret = true;
            }
            litTrial.Text = "<span class=\"Normal\">Trial Version, </span><span class=\"Normal\">Powered By </span><a class=\"Normal\" style=\"color:red\"  href=\"http://www.modulevendor.example\">NorteNor</a>";
            return ret;
        }

        #endregion

        #region Optional Interfaces
        public ModuleActionCollection ModuleActions
        {
            get
            {
                var Actions = new ModuleActionCollection();
                // Two actions, Effect_Options and Effect_List, each visible only with edit access
                // and linking to its own view.
                Actions.Add(GetNextActionID(), Localization.GetString("Effect_Options", LocalResourceFile), ModuleActionType.AddContent, "", "settings.gif", xUrl("Effect_Options"), false, SecurityAccessLevel.Edit, true, false);
                Actions.Add(GetNextActionID(), Localization.GetString("Effect_List", LocalResourceFile), ModuleActionType.AddContent, "", "settings.gif", xUrl("Effect_List"), false, SecurityAccessLevel.Edit, true, false);
                return Actions;
            }
        }
        #endregion
    }    
}
