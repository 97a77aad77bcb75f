/*
 * Hosts the blog front end and chooses which child view it shows. During Init it loads scripts,
 * runs module initialization and checks the license; if that check passes, BindContainer loads one
 * child view control, picked from Token and query parameters, into phContainer. Page_Load sets up
 * the editor links, and Page_PreRender sets page SEO metas on the first request.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.Security;
using DotNetNuke.Security.Roles;
using DotNetNuke.Entities.Users;
using NorteNor.Modules.License3;


namespace NorteNor.Modules.xBlog
{
    public partial class View_Index : basePortalModule, IActionable
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!Page.IsPostBack)
                {
                    // The manager, new-article and license links appear only in edit mode, and the
                    // license link also needs administrator rights.
                    panNavigation.Visible = IsEdit;
                    hlLicense.NavigateUrl = xUrl("License");
                    hlLicense.Visible = IsAdministrator;
                    hlManager.NavigateUrl = xUrl();
                    hlNewArticle.NavigateUrl = xUrl("Article");
                }
            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            try
            {
                LoadViewScript();
                Initialization xBlogInit = new Initialization(this);
                xBlogInit.Init();
                // The child view is loaded only when LoadLicense succeeds; an expired license
                // leaves phContainer empty and hidden.
                if (LoadLicense())
                {
                    BindContainer();
                }
            }
            catch (Exception exc) //Module failed to load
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
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        #region "Container"
        protected Panel panNavigation;
        protected HyperLink hlNewArticle;
        protected HyperLink hlManager;
        protected HyperLink hlLicense;
        /// <summary>
        /// Token picks the view by case-insensitive substring, checked in the order Unsubscribe,
        /// SubscribeConfirm, Messages. Otherwise a category parameter above 0 keeps the list view,
        /// and only without it does IsDetail switch to the article view, so a detail request that
        /// also carries a category still shows the list.
        /// </summary>
        private void BindContainer()
        {
            PortalModuleBase ascxContainer = new PortalModuleBase();
            var viewControl = "View_Article_List.ascx";
            if (!string.IsNullOrEmpty(Token) && !(Token.IndexOf("Unsubscribe", StringComparison.CurrentCultureIgnoreCase) < 0))
            {
                viewControl = "View_Article_Unsubscribe.ascx";
            }
            else if (!string.IsNullOrEmpty(Token) && !(Token.IndexOf("SubscribeConfirm", StringComparison.CurrentCultureIgnoreCase) < 0))
            {
                viewControl = "View_Article_SubscribeConfirm.ascx";
            }
            else if (!string.IsNullOrEmpty(Token) && !(Token.IndexOf("Messages", StringComparison.CurrentCultureIgnoreCase) < 0))
            {
                viewControl = "View_Article_Messages.ascx";
            }
            else
            {
                int _search_Category = WebHelper.GetIntParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID"), 0);
                if (_search_Category > 0)
                {
                }
                else if (IsDetail)
                {
                    viewControl = "View_Article_Info.ascx";
                }
            }
            ascxContainer.ID = Token;
            var ascxTemplate = ResolveClientUrl(String.Format("{0}/{1}", TemplateSourceDirectory, viewControl));
            // The loaded control must derive from basePortalModule or the cast throws. It gets
            // this module's configuration and a resource file named after the control, for example
            // View_Article_List.ascx.resx.
            ascxContainer = (basePortalModule)LoadControl(ascxTemplate);
            ascxContainer.ModuleConfiguration = ModuleConfiguration;
            ascxContainer.LocalResourceFile = Localization.GetResourceFile(this, string.Format("{0}.resx", viewControl));
            // Adding the child during Init lets it take part in the rest of the page lifecycle,
            // including its own Load and PreRender.
            phContainer.Controls.Add(ascxContainer);
        }
        #endregion
        #region "License"
        protected System.Web.UI.WebControls.Label lblMessages;
        protected Panel plLicense;
        protected Panel pnlTrial;
        protected Literal litTrial;
        protected System.Web.UI.WebControls.PlaceHolder phScript;
        protected System.Web.UI.WebControls.PlaceHolder phContainer;
        /// <summary>
        /// On the first call for a module, remote authentication runs and InitAuth is stored as
        /// true so it is not repeated. Any exception in that block is swallowed and leaves a
        /// default AuthorizationEntity. IsExpiration then decides: expired hides the content and
        /// returns false, trial shows the trial panel, and any other edition hides it.
        /// </summary>
        private bool LoadLicense()
        {
            bool authStatus = false;
            NorteNor.Modules.License3.AuthorizationEntity authorization = new NorteNor.Modules.License3.AuthorizationEntity();
            try
            {
                bool initAuth = Settings["InitAuth"] != null ? Convert.ToBoolean(Settings["InitAuth"]) : false;
                if (!initAuth)
                {
                    RemoteAuthentication();
                    UpdateModuleSetting(this.ModuleId, "InitAuth", "true");
                }
                authorization = Authorization;
            }
            catch { }
            if (IsExpiration)
            {
                lblMessages.Text = DotNetNuke.Services.Localization.Localization.GetString("Overdue", DotNetNuke.Services.Localization.Localization.GetResourceFile(this, "License.ascx.resx")); ;
                lblMessages.Visible = true;
                phContainer.Visible = plLicense.Visible = false;
                litTrial.Visible = false;
                authStatus = false;
            }
            else if (authorization.ModuleEdition == ModuleEditionOption.Trial)
            {
                litTrial.Visible = true;
                pnlTrial.Visible = true;
                authStatus = true;
            }
            else
            {
                litTrial.Visible = false;
                pnlTrial.Visible = false;
                authStatus = true;
            }
            // The trial text is always assigned; litTrial's visibility, set above, decides whether
            // it appears.
            litTrial.Text = @"<span class=""Normal"">Trial Version, </span><span class=""Normal"">Powered By </span><a class=""Normal"" style=""color:red""  href=""http://www.vendor.example"">NorteNor</a>";
            return authStatus;
        }
        #endregion


        /// <summary>
        /// Returns an empty collection, so the module adds no entries to its action menu.
        /// </summary>
        public ModuleActionCollection ModuleActions
        {
            get
            {
                ModuleActionCollection Actions = new ModuleActionCollection();

                return Actions;
            }
        }
    }
}
