/*
 * Hosts an article view, chosen from the request token, inside a placeholder, after a license
 * check decides whether anything is shown. Page_Load registers the view script, then LoadLicense
 * sets the trial or expiry display. When that check returns true, BindContainer loads either the
 * messages view or the article info view and hands it this module's configuration. On first
 * requests, PreRender also sets the page's SEO meta tags.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Security;
using System.Web;
using DotNetNuke.Services.Localization;
using System.Text;
using DotNetNuke.Common.Utilities;
using NorteNor.Modules.License3;

namespace NorteNor.Modules.xBlog
{
    public partial class View_Article_Details : basePortalModule, IActionable
    {
        #region  Page >> Events
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                LoadViewScript();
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

        protected void Page_PreRender(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    SetPageSeoMetas();
                }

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
            var viewName = "View_Article_Info.ascx";
            // A token containing Messages, in any letter case, selects the messages view; every
            // other request gets the info view, whatever IsDetail says.
            if (!string.IsNullOrEmpty(Token) && Token.IndexOf("Messages", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                viewName = "View_Article_Messages.ascx";
            }
            else
            {
                //article detail
                if (IsDetail)
                {
                    viewName = "View_Article_Info.ascx";
                }
            }

            _Control.ID = Token;
            var viewPath = ResolveClientUrl(string.Format("{0}/{1}", TemplateSourceDirectory, viewName));
            // The loaded control replaces the instance created above, and sharing
            // ModuleConfiguration makes it act as this same module instance.
            _Control = (PortalModuleBase)LoadControl(viewPath);
            _Control.ModuleConfiguration = ModuleConfiguration;
            // Each child view reads its own resource file named after its .ascx, such as
            // View_Article_Info.ascx.resx.
            _Control.LocalResourceFile = DotNetNuke.Services.Localization.Localization.GetResourceFile(this, string.Format("{0}.resx", viewName));

            phContainer.Controls.Add(_Control);
        }
        /// <summary>
        /// Returns false only when the license has expired, which stops BindContainer from running;
        /// trial and full editions both return true.
        /// </summary>
        private bool LoadLicense()
        {
            var ret = false;
            BaseModuleName = "NorteNor.xBlog";
            AuthorizationEntity Authority = new AuthorizationEntity();
            try
            {
                // If reading Authorization throws, the default entity stays in place, and its
                // ModuleEdition decides the branch below.
                Authority = this.Authorization;
            }
            catch
            { }
            if (IsExpiration)
            {
                lblMessages.Text = Localization.GetString("Overdue", Localization.GetResourceFile(this, "License.ascx.resx"));
                lblMessages.Visible = true;
                plLicense.Visible = false;
                litTrial.Visible = false;
                ret = false;
            }
            else if (Authority.ModuleEdition == 0)
            {
                // Edition 0 is handled as the trial edition and shows the trial notice.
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
            // The trial markup is set in every branch; the visibility flags above decide whether
            // it appears.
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
                // Adds one Settings entry, shown only to users with edit access, that links to
                // this module's Settings view.
                Actions.Add(GetNextActionID(), Localization.GetString("Settings", LocalResourceFile), ModuleActionType.AddContent, "", "settings.gif", xUrl("Settings"), false, SecurityAccessLevel.Edit, true, false);
                return Actions;
            }
        }
        #endregion
    }
}
