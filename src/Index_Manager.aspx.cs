/*
 * Drives the module's management page: it picks a menu definition XML file by module type, renders
 * a left-hand HTML menu from it, and loads the user control for the current "Token" query value
 * into a placeholder. Page_Init runs everything in a fixed order on every request. First comes the
 * base initialisation and the author check. Header literals are filled on the first request only.
 * Then the license banner, the menu and the content control are bound. The menu collection is read
 * lazily and cached per page instance, and every method that needs it reads it through
 * InitMenuTabCollection.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using DotNetNuke.Common;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using System.IO;
using System.Web;

namespace NorteNor.Modules.xBlog
{
    public partial class Index_Manager : BasePage
    {
        #region Variable

        /// <summary>
        /// Starts empty so the InitMenuTabCollection getter sees Count 0 and loads the XML file on
        /// its first read.
        /// </summary>
        MenuTabCollection _InitMenuTabCollection = new MenuTabCollection();
        /// <summary>
        /// Receives the access-denied warning that BindContainer fills in and posts with Put.
        /// </summary>
        private MessageTips mTips = new MessageTips();
        public string Token
        {
            get
            {
                // Without a Token parameter the main module opens "articlelist" and other module
                // types open "effect_options". The result is always lower-cased.
                return NorteNor.Modules.xBlog.WebHelper.GetStringParam(HttpContext.Current.Request, "Token", MainModule ? "ArticleList" : "Effect_Options",true).ToLower();
            }
        }
        private bool MainModule {
            get
            {
                // True only for an exact, case-sensitive match with the main module name; a null
                // or empty name gives false.
                return !string.IsNullOrEmpty(BaseModuleName) && BaseModuleName == "NorteNor.xBlog";
            }
        }
        /// <summary>
        /// Read once when the page object is constructed. An empty value means every menu item is
        /// loaded; otherwise only the item with this token is loaded.
        /// </summary>
        string OnlyMenu = NorteNor.Modules.xBlog.WebHelper.GetStringParam(HttpContext.Current.Request, "OnlyMenu", "", true);
        public string QueryString
        {
            get
            {
                // Appends ModulePath, URL-encoded, as a ModulePath parameter after the script name
                // and query string that WebHelper supplies.
                return string.Format("{0}&ModulePath={1}", NorteNor.Modules.xBlog.WebHelper.GetScriptNameQueryString, HttpUtility.UrlEncode(ModulePath));
            }
        }

        public MenuTabCollection InitMenuTabCollection
        {
            get
            {
                // If nothing was added on an earlier read, for example because OnlyMenu matched no
                // item, the file is read again on the next access.
                if (_InitMenuTabCollection == null || _InitMenuTabCollection.Count < 1)
                {
                    string xmlFile = MapPath(string.Format("{0}Resource/xml/Tabs.xml", ModulePath));
                    // The main module uses Resource/xml/Tabs.xml. The ArticleDetails module uses
                    // Tabs.ArticleDetails.xml, and every other module type uses
                    // Tabs.DashBoard.xml, all under ModulePath.
                    if (!MainModule)
                    {
                        if (BaseModuleName == "NorteNor.xBlog.ArticleDetails")
                        {
                            //添加一个扩展模块的菜单支持，4.0 ArticleDetails
                            xmlFile = MapPath(string.Format("{0}Resource/xml/Tabs.ArticleDetails.xml", ModulePath));
                        }
                        else
                        {
                            xmlFile = MapPath(string.Format("{0}Resource/xml/Tabs.DashBoard.xml", ModulePath));
                        }
                    }
                    
                    NorteNor.Modules.xBlog.XmlFormat xml = new NorteNor.Modules.xBlog.XmlFormat(xmlFile);
                    // Each entry of the chosen file becomes one MenuTabItem, in file order, which
                    // is also the order the menu renders in.
                    List<MenuTabItem> items = xml.ToList<MenuTabItem>();

                    //取所有的菜单
                    if (string.IsNullOrEmpty(OnlyMenu))
                    {
                        foreach (var item in items)
                        {
                            _InitMenuTabCollection.Add(item);
                        }
                    }
                    else
                    {
                        //只取指定菜单
                        var onlyItem = items.Find(r => r.Token == OnlyMenu);
                        // Find matches the token case-sensitively and adds only that one item. Its
                        // children are not added, so the menu shows it without a submenu.
                        if (onlyItem != null)
                        {
                            _InitMenuTabCollection.Add(onlyItem);
                        }
                    } 
                }
                return _InitMenuTabCollection;
            }
        }
        #endregion

        #region BindMenu
        /// <summary>
        /// Walks every item and renders only top-level ones (empty Parent) that are Visible and
        /// allowed for the user. Each becomes an li element, with its children rendered by
        /// BindLeftMenuBySubmenu. The whole HTML string goes into the liLeftMenu literal, and
        /// nothing is written when the collection is empty.
        /// </summary>
        public void BindLeftMenu()
        {

            if (InitMenuTabCollection != null && InitMenuTabCollection.Count > 0)
            {
                List<MenuTabItem> ParentItems = InitMenuTabCollection.ToList();
                StringBuilder strList = new StringBuilder();
                for (int i = 0; i < ParentItems.Count; i++)
                {
                    if (string.IsNullOrEmpty(ParentItems[i].Parent) && ParentItems[i].Visible)
                    {
                        var item = ParentItems[i];
                        // Items flagged IsAdministrator are rendered only for administrators.
                        if (!item.IsAdministrator || IsAdministrator)
                        {
                            string subStr = string.Empty;
                            bool is_active = false;
                            bool is_sub = false;
                            List<MenuTabItem> ListItems = InitMenuTabCollection.FindByParent(ParentItems[i].Token);
                            if (ListItems.Count > 0)
                            {
                                // The parent is marked open when any of its children matches the
                                // current token, including children that are hidden or not
                                // rendered.
                                subStr = BindLeftMenuBySubmenu(ListItems, out is_active);
                                is_sub = true;
                            }

                            if (item.Token.ToLower() == Token.ToLower())
                            {
                                is_active = true;
                            }
                            
                            string is_Active = (is_active ? "active open" : "");
                            string currentLanguage = NorteNor.Modules.xBlog.WebHelper.GetStringParam(Request, "language", PortalSettings.DefaultLanguage, true);
                            // Only items with no children and a non-empty Src get a real URL;
                            // parents get "javascript:;". For example, ModulePath
                            // "/DesktopModules/xBlog/", PortalId 0, TabId 55, ModuleId 400, Token
                            // ArticleList and language en-US give
                            // "/DesktopModules/xBlog/Index_Manager.aspx?PortalId=0&TabId=55&ModuleId=400&Token=ArticleList&language=en-US".
                            // The language comes from the "language" query value and falls back to
                            // the portal default.
                            var link = ((ListItems == null || ListItems.Count <= 0) && !string.IsNullOrEmpty(item.Src)) ? string.Format("{0}Index_Manager.aspx?PortalId={1}&TabId={2}&ModuleId={3}&Token={4}&language={5}{6}", ModulePath, PortalId, TabId, ModuleId, item.Token,HttpUtility.UrlEncode(currentLanguage), ConvertParameter(item.Parameter)) : "javascript:;";
                            var img = string.IsNullOrEmpty(item.Icon) ? "" : string.Format("<i class=\"{0}\"></i>", item.Icon);
                            strList.AppendFormat("<li class=\"{0}\">",is_Active).AppendLine();
                            strList.AppendFormat("<a href=\"{0}\">{1} <span class=\"title\"> {2} </span> <span class=\"selected\"></span>", link, img,ViewMenuText(item));
                            if (is_sub)
                            {
                                // The arrow icon is added only to items that have children.
                                strList.Append("<i class=\"icon-arrow\"></i> ");
                            }
                            strList.Append("</a>").AppendLine();

                            //Sublist
                            strList.Append(subStr).AppendLine();

                            strList.Append("</li>").AppendLine();
                        }
                    }
                }
                liLeftMenu.Text = strList.ToString();
            }
        }

        /// <summary>
        /// Wraps the children in a ul with class sub-menu. The out flag is set before the Visible
        /// and administrator checks, so a hidden child can still mark its parent active. A child
        /// also counts as active when its Link equals the current token, compared
        /// case-insensitively.
        /// </summary>
        public string BindLeftMenuBySubmenu(List<MenuTabItem> TokenItems, out bool is_active)
        {
            StringBuilder strList = new StringBuilder();
            is_active = false;
            strList.Append("<ul class=\"sub-menu\">").AppendLine();
            foreach (var item in TokenItems)
            {
                string is_Active = string.Empty;

                if (item.Token.ToLower() == Token.ToLower() || (!string.IsNullOrEmpty(item.Link) && item.Link.ToLower() == Token.ToLower()))
                {
                    is_active = true;
                    is_Active = "active open";
                }
                if (item.Visible)
                {
                    if (!item.IsAdministrator || IsAdministrator)
                    {
                        string currentLanguage = NorteNor.Modules.xBlog.WebHelper.GetStringParam(Request, "language", PortalSettings.DefaultLanguage, true);
                        // Children always link to their own token, unlike top-level items, which
                        // need a Src and no children.
                        var link = string.Format("{0}Index_Manager.aspx?PortalId={1}&TabId={2}&ModuleId={3}&Token={4}&language={5}{6}", ModulePath, PortalId, TabId, ModuleId, item.Token, HttpUtility.UrlEncode(currentLanguage), ConvertParameter(item.Parameter));
                        var img = string.IsNullOrEmpty(item.Icon) ? "" : string.Format("<i class=\"{0}\"></i>", item.Icon);
                        strList.AppendFormat("<li class=\"{0}\">", is_Active).AppendLine();
                        strList.AppendFormat("<a href=\"{0}\">{1} <span class=\"title\"> {2} </span> </a>", link, img , ViewMenuText(item)).AppendLine();
                        strList.Append("</li>").AppendLine();
                    }
                }
            }
            strList.Append("</ul>").AppendLine();

            return strList.ToString();
        }

        /// <summary>
        /// Looks up a resource key "Menu_" plus the token and falls back to the item's Title. For
        /// example, token ArticleList reads key "Menu_ArticleList".
        /// </summary>
        public string ViewMenuText(MenuTabItem item)
        {
            var key = string.Format("Menu_{0}", item.Token);
            return ViewResourceText(key, item.Title);
        }
        #endregion

        /// <summary>
        /// Prefixes each value from Common.GetList with "&amp;" so the result can be appended to a
        /// query string as it is. For example, values "a=1" and "b=2" give "&amp;a=1&amp;b=2", and
        /// a null or empty parameter gives "".
        /// </summary>
        public string ConvertParameter(string parameter)
        {
            StringBuilder strList = new StringBuilder();
            if (!string.IsNullOrEmpty(parameter))
            {
                List<string> list = NorteNor.Modules.xBlog.Common.GetList(parameter);
                foreach (string value in list)
                {
                    strList.AppendFormat("&{0}", value);
                }
            }
            return strList.ToString();
        }

        public void BindContainer()
        {
            // An unknown token yields an item with an empty Token. That skips the first branch and
            // leaves only the error branch or no content.
            var item = InitMenuTabCollection.ContainsKey(Token) ? InitMenuTabCollection[Token] : new MenuTabItem();

            if (item != null && !string.IsNullOrEmpty(item.Token) && !DesignMode)
            {
                // Administrator-only items hide the container and post a warning; the page title
                // below is still set.
                if (item.IsAdministrator && !IsAdministrator)
                {
                    phContainer.Visible = false;
                    mTips.MsgType = EnumTips.Warning;
                    mTips.Content = ViewResourceText("HasModuleAccess", "You are not permitted to access this page! :(");
                    mTips.Put();
                }
                else
                {
                    basePortalModule ctrl = new basePortalModule();
                    // The control path is resolved against this page's directory. When the file
                    // does not exist, the container stays empty and no message is shown.
                    string itemsrc = ResolveClientUrl(string.Format("{0}/{1}", TemplateSourceDirectory, item.Src));
                    if (File.Exists(MapPath(itemsrc)))
                    {
                        ctrl = (basePortalModule)LoadControl(itemsrc);
                        ctrl.ModuleConfiguration = ModuleConfiguration;
                        ctrl.ID = item.Token;
                        // The resource file is named after the control's Src plus ".resx", and ID
                        // takes the item's token.
                        ctrl.LocalResourceFile = Localization.GetResourceFile(this, string.Format("{0}.resx", item.Src));
                        phContainer.Controls.Add(ctrl);
                    }
                }
                //设置头部集合等内容
                this.Page.Title = string.Format("{0} - {1} - {2}"
                    ,ViewMenuText(item)
                    ,ModuleConfiguration.ModuleTitle
                    ,PortalSettings.ActiveTab != null ? PortalSettings.ActiveTab.LocalizedTabName : "");
            }
            else if (!string.IsNullOrEmpty(Token) && Token.ToLower() == "error")
            {
                // Token "error" with no matching menu item loads Manager_ErrorCatch.ascx instead.
                basePortalModule ctrl = new basePortalModule();
                string itemsrc = ResolveClientUrl(string.Format("{0}/{1}", TemplateSourceDirectory, "Manager_ErrorCatch.ascx"));
                if (File.Exists(MapPath(itemsrc)))
                {
                    ctrl = (basePortalModule)LoadControl(itemsrc);
                    ctrl.ModuleConfiguration = ModuleConfiguration;
                    ctrl.ID = "ErrorCatch";
                    ctrl.LocalResourceFile = Localization.GetResourceFile(this, string.Format("{0}.resx", "Manager_ErrorCatch.ascx"));
                    phContainer.Controls.Add(ctrl);
                }
                //设置头部集合等内容
                this.Page.Title = string.Format("{0} - {1}"
                    , "Error"
                    , ModuleConfiguration.ModuleTitle);
            }
            // Runs after every branch, so the home link always points to the module's tab.
            hlHome.NavigateUrl =  DotNetNuke.Common.Globals.NavigateURL(TabId);
        }

        /// <summary>
        /// Adds License_Top.ascx to phLicense when the file exists; otherwise the banner area stays
        /// empty.
        /// </summary>
        public void BindLicense()
        {
            basePortalModule ctrl = new basePortalModule();
            string itemsrc = ResolveClientUrl(string.Format("{0}/{1}", TemplateSourceDirectory, "License_Top.ascx"));
            if (File.Exists(MapPath(itemsrc)))
            {
                ctrl = (basePortalModule)LoadControl(itemsrc);
                ctrl.ModuleConfiguration = ModuleConfiguration;
                ctrl.ID = "License_Top";
                ctrl.LocalResourceFile = Localization.GetResourceFile(this, string.Format("{0}.resx", "License_Top.ascx"));
                phLicense.Controls.Add(ctrl);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binds the head section so data-binding expressions in it are evaluated.
            Page.Header.DataBind();
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            MessageTips mTips = new MessageTips();
            // The label is shown only when PostHtml returns non-empty markup.
            lblMessage.Text = mTips.PostHtml(this);
            if (!string.IsNullOrEmpty(lblMessage.Text))
                lblMessage.Visible = true;
            else
                lblMessage.Visible = false;
        }

        /// <summary>
        /// The license banner, menu and content control are bound on every request, postbacks
        /// included, because dynamically loaded controls must be re-added each time to keep their
        /// view state and events. Any exception is passed to ProcessModuleLoadException.
        /// </summary>
        protected override void Page_Init(object sender, EventArgs e)
        {
            base.Page_Init(sender, e);
            try
            {
                // Only those who may edit the module's articles reach the manager.
                VerificationAuthor();
                // The header literals are filled only on the first request.
                if (!(Page.IsPostBack))
                {
                    var choreography = ModuleConfiguration;
                        litModuleTitle.Text = this.ModuleProperty(choreography, "ModuleName");
                        litModuleVersion.Text = ModuleProperty(choreography, "Version");

                        var currentVersion = string.Empty;
                        var latestVersion = string.Empty;

                        //当前使用版本 + 更新版本
                        hlModuleLink.NavigateUrl = currentVersion;
                        hlModuleLink.Attributes.Add("data-original-title", string.Format(ViewResourceText("latest_version", "Click to download the latest version:{0}"), latestVersion));
                }
                BindLicense();
                BindLeftMenu();
                BindContainer();
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
    }
}
