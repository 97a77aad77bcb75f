/*
 * Renders a search box whose queries go to the blog list of another configured module and tab.
 * Page_Load renders the view_search.html template on the first request. Render registers the
 * search button for event validation, and SearchButton_Click redirects to the target tab with the
 * search text in the query string.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security;
using DotNetNuke.Security.Roles;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.Entities.Tabs;
using System.Collections;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Common;

namespace NorteNor.Modules.xBlog
{
    public partial class View_Search : basePortalModule, IActionable
    {
        protected Literal liContent;

        #region "Show Data"
        private void BindDataItem(XmlDBEntity XmlDB)
        {
            // Renders the template only when Settings_ModuleID names a different module; 0 or this
            // module's own id shows a settings prompt instead. The template output is HTML-decoded
            // before it is placed in the literal.
            if (ModuleId != Settings_ModuleID && Settings_ModuleID != 0)
            {
                TemplateFormat tf = new TemplateFormat(this);
                tf.ViewButton = SearchButton;
                tf.ModuleId = Settings_ModuleID;
                liContent.Text = HttpUtility.HtmlDecode(ViewTemplate(XmlDB, "view_search.html", new Hashtable(), tf));
            }
            else
            {
                liContent.Text = ViewNoSettingBind("Effect_Settings");
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(Settings_SkinName))
                {
                    XmlDBEntity XmlDB = Setting_SkinDB;
                    if (!IsPostBack)
                    {
                        BindDataItem(XmlDB);
                    }
                    string cssControlKey = string.Format("{0}_Theme", Settings_SkinName);
                    string cssControlPath = string.Format("{0}Skins/{1}/Theme/Style.css", ModulePath, Settings_SkinName);
                    BindStyleFile(cssControlKey, cssControlPath);
                    BindXmlDBToPage(XmlDB, "Skin");
                }
                else
                {
                    liContent.Text = ViewNoTemplate();
                }
                // Scripts are loaded on every request, with or without a skin.
                LoadViewScript();
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion
        #region "Search Button"
        protected Button SearchButton;
        protected override void Render(HtmlTextWriter writer)
        {
            // Registering the button's UniqueID during Render lets its postback pass ASP.NET event
            // validation; ClientScript accepts this call only while rendering.
            Page.ClientScript.RegisterForEventValidation(this.SearchButton.UniqueID);
            base.Render(writer);
        }
        protected void SearchButton_Click(object sender, EventArgs e)
        {
            // The text field is read by the name SctlText followed by the target module id and
            // trimmed, so whitespace-only input counts as empty.
            String text = WebHelper.GetStringParam(Request, string.Format("SctlText{0}", Settings_ModuleID), "").Trim();
            if (!string.IsNullOrEmpty(text))
            {
                var searchUrl = ViewSettingT<string>("SEOSettings.SearchUrl", "Search");
                // The redirect goes to Settings_TabID with the configurable search key and
                // URL-encoded text, for example Search=blog+tips; empty text instead redirects to
                // the current page.
                Response.Redirect(Globals.NavigateURL(Settings_TabID, "", new String[] { string.Format("{0}={1}", searchUrl, HttpUtility.UrlEncode(text)) }));
            }
            else
            {
                Response.Redirect(Globals.NavigateURL());
            }
        }
        #endregion


        /// <summary>
        /// Returns an empty collection, so no action menu entries are added.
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
