/*
 * Hosts the manager screen as a tab strip driven by the "Token" query parameter.
 * BindTokenCollection builds one top-level TokenItem per section. Each item's own token and
 * control are the sub-page named by Token when it belongs to that section, or otherwise the
 * section default; ThisItem is the section's fixed tab entry and ChildList its link bar. Page_Init
 * binds the collection to the repeater and writes the tab strip on every request, and
 * rpJqueryPanels_OnItemDataBound fills only the panel whose item matches Token. Page_Load sets
 * admin-only display and license state, and Page_PreRender shows queued messages.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Framework;
using DotNetNuke.Security;
using DotNetNuke.Services.Exceptions;
using System.Collections.Generic;
using NorteNor.Modules.License;
using System.IO;
using System.Text;
using DotNetNuke.Services.Localization;
namespace NorteNor.Modules.xBlog
{
    public class Setting_TonkenCenter : basePortalModule, IActionable
    {
        protected Panel plLicense;
        protected Literal liDisplayAdmin;
        protected PlaceHolder phScript;
        protected Literal litModuleTitle;
        protected Literal litModuleVersion;
        protected Literal litUpdateVersion;
        protected Literal litLicense;
        protected Label lblVersionBy;
        protected LinkButton lbBack;
        protected Label lblBack;
        protected HtmlGenericControl help_link;
        protected Label lblBuyIt;
        protected Label Label2;
        protected Label Label4;
        protected Label Label5;
        protected Label lblMessage;
        protected Literal LiJqueryTabs;
        protected Repeater rpJqueryPanels;
        protected Panel pnlTrial;
        protected Literal litTrial;
        protected Label lblMessages;

        /// <summary>
        /// Field initializers read HttpContext.Current.Request when the control is constructed, so
        /// it must be created during a request. Token is lowercased and defaults to "articlelist",
        /// which is why the == checks below use lowercase literals while the other checks ignore
        /// case.
        /// </summary>
        public string Token = WebHelper.GetStringParam(HttpContext.Current.Request, "Token", "ArticleList").ToLower();
        public int ArticleID = WebHelper.GetIntParam(HttpContext.Current.Request, "ArticleID", 0);
        public int CommentID = WebHelper.GetIntParam(HttpContext.Current.Request, "CommentID", 0);
        /// <summary>
        /// A non-zero CategoryID or TagID adds the "New Category" or "New Tag" link to its section.
        /// </summary>
        private int CategoryID = WebHelper.GetIntParam(HttpContext.Current.Request, "CategoryID", 0);
        private int TagID = WebHelper.GetIntParam(HttpContext.Current.Request, "TagID", 0);

        private TokenCollection _InitTokenCollection = new TokenCollection();

        /// <summary>
        /// Built lazily on first use. The Article and Comment sections are added for every user, so
        /// the collection is never empty after one build and is built once per control instance.
        /// </summary>
        public TokenCollection InitTokenCollection
        {
            get
            {
                if (_InitTokenCollection == null || _InitTokenCollection.Count < 1)
                {
                    BindTokenCollection();
                }
                return _InitTokenCollection;
            }
        }
        /// <summary>
        /// For each section: pick its own item from Token, set ThisItem to the section's main page,
        /// fill ChildList, then Add. The variable ti is reused for the next section, and the order
        /// of Add calls is the tab and repeater order.
        /// </summary>
        private void BindTokenCollection()
        {
            _InitTokenCollection = new TokenCollection();
            //-------------Article---------------
            TokenItem ti = new TokenItem();
            // The section's own item follows the current Token, so the collection holds that Token
            // as a key and rpJqueryPanels_OnItemDataBound can find the active section. For
            // example, Token "rssfeed" makes this item RssFeed.
            if (Token == "article")
            {
                ti = new TokenItem("Article", "New Article", "Setting_Article.ascx");

            }
            else if (Token.Equals("ImportExport", StringComparison.CurrentCultureIgnoreCase))
            {
                ti = new TokenItem("ImportExport", "Import Export", "Setting_Article_ImportExport.ascx");
            }
            else if (Token.Equals("RssFeed", StringComparison.CurrentCultureIgnoreCase))
            {
                ti = new TokenItem("RssFeed", "RssFeed", "Setting_RssFeed.ascx");
            }
            else if (Token.Equals("AddRssFeed", StringComparison.CurrentCultureIgnoreCase))
            {
                ti = new TokenItem("AddRssFeed", "Edit RssFeed", "Setting_RssFeed_Add.ascx");
            }
            else
            {
                ti = new TokenItem("ArticleList", "Article List", "Setting_ArticleList.ascx");
            }
            // ThisItem stays the article list whatever Token is, so this tab always links to the
            // article list.
            ti.ThisItem = new TokenItem("ArticleList", "Article List", "Setting_ArticleList.ascx");
            ti.ChildList.Add(new TokenItem("Article", "New Article", "Setting_Article.ascx"));
            ti.ChildList.Add(new TokenItem("ArticleList", "Article List", "Setting_ArticleList.ascx"));
            // Non-administrators get only the New Article and Article List links in this section.
            if (IsAdministrator)
            {
                ti.ChildList.Add(new TokenItem("ImportExport", "Import Export", "Setting_Article_ImportExport.ascx"));
            }
            if (IsAdministrator)
            {
                ti.ChildList.Add(new TokenItem("RssFeed", "RssFeed", "Setting_RssFeed.ascx"));
            }
            _InitTokenCollection.Add(ti);
            //-------------IsAdministrator  Menu---------------
            if (IsAdministrator)
            {
                //-------------Category---------------
                if (Token == "newcategory")
                {
                    // The Category and Tags sections exist only for administrators. Token
                    // "newcategory" makes the New Category page active inside the Category tab.
                    ti = new TokenItem("NewCategory", "New Category", "Setting_Category.ascx");
                }
                else
                {
                    ti = new TokenItem("Category", "Category", "Setting_Category.ascx");
                }
                ti.ThisItem = new TokenItem("Category", "Category", "Setting_Category.ascx");
                if (CategoryID > 0)
                {
                    // The New Category link appears only when the request carries a CategoryID
                    // above zero.
                    ti.ChildList.Add(new TokenItem("NewCategory", "New Category", "Setting_Category.ascx"));
                }
                ti.ThisItem = new TokenItem("Category", "Category", "Setting_Category.ascx");
                _InitTokenCollection.Add(ti);
                //-------------Tags---------------
                if (Token == "newtag")
                {
                    ti = new TokenItem("NewTag", "New Tag", "Setting_Tag.ascx");
                }
                else
                {
                    ti = new TokenItem("Tags", "Tags", "Setting_Tag.ascx");
                }
                ti.ThisItem = new TokenItem("Tags", "Tags", "Setting_Tag.ascx");
                if (TagID > 0)
                {
                    ti.ChildList.Add(new TokenItem("NewTag", "New Tag", "Setting_Tag.ascx"));
                }
                ti.ThisItem = new TokenItem("Tags", "Tags", "Setting_Tag.ascx");
                _InitTokenCollection.Add(ti);
            }
            //-------------Comment---------------
            if (Token == "commentpending")
            {
                // Comment List, Pending, Approved and Spam all use Setting_CommentList.ascx and
                // differ only by token; for example, Token "commentspam" gives CommentSpam.
                ti = new TokenItem("CommentPending", "Pending", "Setting_CommentList.ascx");
            }
            else if (Token == "commentspam")
            {
                ti = new TokenItem("CommentSpam", "Spam", "Setting_CommentList.ascx");
            }
            else if (Token == "commentapproved")
            {
                ti = new TokenItem("CommentApproved", "Approved", "Setting_CommentList.ascx");
            }
            else
            {
                ti = new TokenItem("CommentList", "Comment List", "Setting_CommentList.ascx");
            }
            ti.ThisItem = new TokenItem("CommentList", "Comment List", "Setting_CommentList.ascx");
            ti.ChildList.Add(new TokenItem("CommentPending", "Pending", "Setting_CommentList.ascx"));
            ti.ChildList.Add(new TokenItem("CommentApproved", "Approved", "Setting_CommentList.ascx"));
            ti.ChildList.Add(new TokenItem("CommentSpam", "Spam", "Setting_CommentList.ascx"));
            if (IsAdministrator)
            {
                // CommentSettings is also the Settings section's item when Token is
                // "commentsettings", so for administrators that token activates the Settings tab,
                // not Comments. For other users it matches no top item.
                ti.ChildList.Add(new TokenItem("CommentSettings", "Comment Settings", "Setting_Option_Comment.ascx"));
            }
            _InitTokenCollection.Add(ti);
            //-------------IsAdministrator  Menu---------------
            if (IsAdministrator)
            {
                //-------------subscribe----------------
                if (Token == "subscriptionrole")
                {
                    // The Subscription, Multimedia, Skin, Effect, Settings and License sections
                    // are added only for administrators.
                    ti = new TokenItem("SubscriptionRole", "Add Role", "Setting_Subscription.ascx");
                }
                else if (Token == "subscriptionemail")
                {
                    ti = new TokenItem("SubscriptionEmail", "Add Email", "Setting_Subscription.ascx");

                }
                else
                {
                    ti = new TokenItem("SubscriptionList", "Subscription List", "Setting_SubscriptionList.ascx");
                }
                ti.ThisItem = new TokenItem("SubscriptionList", "Subscription List", "Setting_SubscriptionList.ascx");
                ti.ChildList.Add(new TokenItem("SubscriptionRole", "Add Role", "Setting_Subscription.ascx"));
                List<string> subEmails = new List<string>();
                // The email link carries an extra "type=0" URL item, and the inline note marks 0
                // as email.
                subEmails.Add("type=0");//0 email
                ti.ChildList.Add(new TokenItem("SubscriptionEmail", "Add Email", "Setting_Subscription.ascx", subEmails));
                ti.ChildList.Add(new TokenItem("SubscriptionList", "Subscription List", "Setting_SubscriptionList.ascx"));
                // EmailSetting is also a key of the Settings section, so Token "emailsetting"
                // activates the Settings tab rather than this one.
                ti.ChildList.Add(new TokenItem("EmailSetting", "Email Settings", "Settings_Email.ascx"));
                _InitTokenCollection.Add(ti);
                //-------------Multimedia---------------
                if (Token == "multimedia")
                {
                    ti = new TokenItem("Multimedia", "Add Multimedia", "Setting_Multimedia.ascx");
                }
                else
                {
                    ti = new TokenItem("MultimediaList", "Multimedia List", "Setting_MultimediaList.ascx");
                }
                ti.ThisItem = new TokenItem("MultimediaList", "Multimedia List", "Setting_MultimediaList.ascx");
                ti.ChildList.Add(new TokenItem("Multimedia", "Upload Multimedia", "Setting_Multimedia.ascx"));
                ti.ChildList.Add(new TokenItem("MultimediaList", "Multimedia List", "Setting_MultimediaList.ascx"));
                _InitTokenCollection.Add(ti);
                //-------------Skin---------------

                if (Token.Equals("Skin_Install", StringComparison.CurrentCultureIgnoreCase))
                {
                    // The Install, Options and Style pages are matched ignoring case. Any other
                    // Token falls back to the skin list.
                    ti = new TokenItem("Skin_Install", "Install/Export Skin", "Setting_Skin_Install.ascx");
                }
                else if (Token.Equals("Skin_Options", StringComparison.CurrentCultureIgnoreCase))
                {
                    ti = new TokenItem("Skin_Options", "Skin Options", "Setting_Skin_Options.ascx");
                }
                else if (Token.Equals("Skin_Style", StringComparison.CurrentCultureIgnoreCase))
                {
                    ti = new TokenItem("Skin_Style", "Skin style", "Setting_Skin_Style.ascx");
                }
                else
                {
                    ti = new TokenItem("Skin_Skins", "Skin List", "Setting_Skins.ascx");
                }

                // The link bar is the same for every skin page; only the active child differs.
                ti.ChildList.Add(new TokenItem("Skin_Options", "Skin Options", "Setting_Skin_Options.ascx"));
                ti.ChildList.Add(new TokenItem("Skin_Skins", "Skin List", "Setting_Skins.ascx"));
                ti.ChildList.Add(new TokenItem("Skin_Install", "Install/Export Skin", "Setting_Skin_Install.ascx"));
                ti.ChildList.Add(new TokenItem("Skin_Style", "Skin style", "Setting_Skin_Style.ascx"));
                ti.ThisItem = new TokenItem("Skin_Skins", "Skin List", "Setting_Skins.ascx");

                _InitTokenCollection.Add(ti);
                //--------------Effect------------
                if (Token.Equals("Effect_Options", StringComparison.CurrentCultureIgnoreCase))
                {
                    ti = new TokenItem("Effect_Options", "Effect Options", "Setting_SkinEffect_Options.ascx");
                }
                else if (Token.Equals("Effect_Install", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Manager_Dashboard_EffectInstall returns to token "Effect_Install" and
                    // cancels to "Effect_Options", and both tokens select this section.
                    ti = new TokenItem("Effect_Install", "Install theme", "Setting_SkinEffect_Install.ascx");
                }
                else if (Token.Equals("Effect_Style", StringComparison.CurrentCultureIgnoreCase))
                {
                    ti = new TokenItem("Effect_Style", "Theme style", "Setting_SkinEffect_Style.ascx");
                }
                else
                {
                    ti = new TokenItem("Effect_List", "Effects", "Setting_SkinEffects.ascx");
                }

                ti.ChildList.Add(new TokenItem("Effect_Options", "Effect Options", "Setting_SkinEffect_Options.ascx"));
                ti.ChildList.Add(new TokenItem("Effect_List", "Effect List", "Setting_SkinEffects.ascx"));
                ti.ChildList.Add(new TokenItem("Effect_Install", "Install theme", "Setting_SkinEffect_Install.ascx"));
                ti.ChildList.Add(new TokenItem("Effect_Style", "Theme style", "Setting_SkinEffect_Style.ascx"));
                ti.ThisItem = new TokenItem("Effect_List", "Effect List", "Setting_SkinEffects.ascx");

                _InitTokenCollection.Add(ti);
                //-------------Setting---------------

                if (Token == "addthis")
                {
                    // Manager_Option_AddThis saves back to "AddThis" and cancels to "Setting", and
                    // both tokens keep this Settings tab active.
                    ti = new TokenItem("AddThis", "AddThis Settings", "Setting_Option_AddThis.ascx");
                }
                else if (Token == "commentsettings")
                {

                    ti = new TokenItem("CommentSettings", "Comment Settings", "Setting_Option_Comment.ascx");
                }
                else if (Token.Equals("jQuerySettings", StringComparison.CurrentCultureIgnoreCase))
                {
                    ti = new TokenItem("jQuerySettings", "jQuery Settings", "Setting_jQuery.ascx");

                }
                else if (Token.Equals("EmailSetting", StringComparison.CurrentCultureIgnoreCase))
                {
                    ti = new TokenItem("EmailSetting", "Email Settings", "Settings_Email.ascx");

                }
                else if (Token.Equals("SEOSettings", StringComparison.CurrentCultureIgnoreCase))
                {
                    ti = new TokenItem("SEOSettings", "SEO Settings", "Setting_Option_SEO.ascx");

                }
                else
                {
                    ti = new TokenItem("Setting", "Settings", "Setting_Options.ascx");
                }
                ti.ThisItem = new TokenItem("Setting", "Settings", "Setting_Options.ascx");
                ti.ChildList.Add(new TokenItem("Setting", "Settings", "Setting_Options.ascx"));
                ti.ChildList.Add(new TokenItem("AddThis", "AddThis Settings", "Setting_Option_AddThis.ascx"));
                ti.ChildList.Add(new TokenItem("CommentSettings", "Comment Settings", "Setting_Option_Comment.ascx"));
                ti.ChildList.Add(new TokenItem("EmailSetting", "Email Settings", "Settings_Email.ascx"));
                ti.ChildList.Add(new TokenItem("SEOSettings", "SEO Settings", "Setting_Option_SEO.ascx"));
                ti.ChildList.Add(new TokenItem("jQuerySettings", "jQuery Settings", "Setting_jQuery.ascx"));

                _InitTokenCollection.Add(ti);

                //-------------License---------------

                ti = new TokenItem("License", "License", "License.ascx");

                _InitTokenCollection.Add(ti);
            }

        }


        #region Event Handlers
        /// <summary>
        /// 页面初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Init(object sender, System.EventArgs e)
        {
            try
            {
                // The module title and versions are set only on first load; the literals keep them
                // across postbacks through view state.
                if (!Page.IsPostBack)
                {
                    ModuleInfo tModule = new ModuleController().GetModule(this.ModuleId, this.TabId);
                    litModuleTitle.Text = tModule.ModuleName;
                    litModuleVersion.Text = tModule.Version;
                    litUpdateVersion.Text = Common.LoadUpdateVersion(tModule.ModuleName, tModule.Version);
                }
                this.LoadManagerScript();
                // Also runs on postbacks. The labels added in rpJqueryPanels_OnItemDataBound are
                // dynamic and are not restored by view state, so the repeater is bound again on
                // each request.
                this.BindContainer();

            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);//Module failed to load
            }
        }
        protected void Page_Load(System.Object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                // The help link is shown only to administrators.
                help_link.Visible = IsAdministrator;
                if (!DisplayAdminOption)
                {
                    // The doubled braces escape string.Format, giving for example <style>#id
                    // .displayadmin{ display:none;}</style>, which hides .displayadmin elements
                    // only inside plLicense.
                    liDisplayAdmin.Text = string.Format("<style>#{0} .displayadmin{{ display:none;}}</style>", plLicense.ClientID);
                }

                LoadLicense();
            }


        }
        protected void Page_PreRender(object sender, System.EventArgs e)
        {
            MessageTips ms = new MessageTips();
            // Runs in PreRender, after the click handlers, so messages queued through MessageTips
            // during this request are shown. The label is hidden when nothing was queued.
            lblMessage.Text = ms.Post(this);
            if (!String.IsNullOrEmpty(lblMessage.Text))
            {
                lblMessage.Visible = true;
            }
            else
            {
                lblMessage.Visible = false;
            }
        }
        #endregion

        #region DataBinding
        /// <summary>
        /// Binding Panel
        /// </summary>
        private void BindContainer()
        {
            if (InitTokenCollection != null && InitTokenCollection.Count > 0)
            {
                List<TokenItem> containerItems = InitTokenCollection.ToList();
                rpJqueryPanels.DataSource = containerItems;
                rpJqueryPanels.DataBind();

                #region Comment Item
                //绑定顶部功能
                StringBuilder sbTopMenu = new StringBuilder();
                for (int i = 0; i < containerItems.Count; i++)
                {
                    TokenItem ti = containerItems[i];
                    if (ti.ThisItem != null)
                    {
                        // The tab's text and link come from ThisItem, the section's main page, so
                        // with Token "newtag" the Tags tab still links to Tags.
                        ti = ti.ThisItem;//Public Value
                    }
                    string isSelectOption = string.Empty;
                    // A tab is selected when Token equals the item's current token or its ThisItem
                    // token. Token "commentspam" selects Comments through the item itself, and
                    // "commentlist" through either.
                    if (Token.ToLower() == containerItems[i].Token.ToLower()||(containerItems[i].ThisItem!=null&&containerItems[i].ThisItem.Token.ToLower()==Token.ToLower()))
                    {
                        isSelectOption = "ui-tabs-selected ui-state-active";
                    }
                    // The li id is "tab" plus the token, for example "tabSetting". The link goes
                    // to the Manager control through EditUrl with the item's URL items.
                    sbTopMenu.AppendFormat("<li id=\"tab{3}\" class=\"ui-state-default ui-corner-top {4}\"><a href=\"{2}\">{1}</a></li>", i + 1, ShowMenuText(ti), base.EditUrl("", "", "Manager", ti.UrlItems),ti.Token,isSelectOption).AppendLine();
                }
                LiJqueryTabs.Text = sbTopMenu.ToString();
                #endregion
                return;

            }
        }

        protected void rpJqueryPanels_OnItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator rows are skipped.
            if ((e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem))
            {
                PlaceHolder theContainer = e.Item.FindControl("phContainer") as PlaceHolder;
                Literal liContainer = e.Item.FindControl("LiContainer") as Literal;

                TokenItem containerItem = e.Item.DataItem as TokenItem;
                // When Token matches no top item, as with a non-administrator and Token "setting",
                // no panel text is written for any row.
                if (theContainer != null && InitTokenCollection.Count > 0 && containerItem != null && InitTokenCollection.ContainsKey(Token))
                {
                    TokenItem ti = InitTokenCollection[Token];
                    // Only the row whose own token equals Token becomes the active panel. Every
                    // other row takes the else branch and opens a hidden panel.
                    if (ti != null && ti.Token.ToLower() == Token.ToLower() && containerItem.Token.ToLower() == Token.ToLower())
                    {
                        PortalModuleBase objModule = new PortalModuleBase();
                        string controlPath = ResolveClientUrl(string.Format("{0}/{1}", this.TemplateSourceDirectory, ti.Src));

                        // The control is loaded only if its .ascx file exists. It then gets this
                        // module's configuration, the token as its ID, and a resource file named
                        // after Src.
                        if (System.IO.File.Exists(this.MapPath(controlPath)))
                        {
                            objModule = (PortalModuleBase)this.LoadControl(controlPath);
                            objModule.ModuleConfiguration = this.ModuleConfiguration;
                            objModule.ID = ti.Token;
                            objModule.LocalResourceFile = Localization.GetResourceFile(this, string.Format("{0}.resx", ti.Src));
                        }
                        #region "wonderful"

                        // Edit rights, or a platform version value of 700 or more, add a fixed
                        // notice label. Otherwise the localized lblPopedomMessage text is shown.
                        if (IsEditable || Convert.ToInt32(Common.ViewDNNVersion(this)) >= 700)
                        {
                            Label lblTip = new Label();
                            lblTip.CssClass = "SubHead";
                            lblTip.Text = "Replace the new interface";
                            theContainer.Controls.Add(lblTip);
                        }
                        else
                        {
                            Label lblPopedom = new Label();
                            lblPopedom.CssClass = "SubHead";
                            lblPopedom.Text = Localization.GetString("lblPopedomMessage.Text", LocalResourceFile);
                            theContainer.Controls.Add(lblPopedom);
                        }

                        #endregion
                        StringBuilder sbChildMenu = new StringBuilder();
                        foreach (TokenItem c in ti.ChildList)
                        {
                            // Child links mark the current page with "ChildCurrent". Token is
                            // already lowercase, so only the child token is lowered.
                            sbChildMenu.AppendFormat(" &nbsp; <a href=\"{0}\" class=\"link_button {2}\">{1}</a>  ", base.EditUrl("", "", "Manager", c.UrlItems), ShowMenuText(c), c.Token.ToLower() == Token ? "ChildCurrent" : "");
                        }


                        // Panel ids count from 1 (tabs-1, tabs-2, ...) in repeater order, and the
                        // active panel has no hide class.
                        liContainer.Text = string.Format("<div id=\"tabs-{0}\" class=\"ui-tabs-panel ui-widget-content ui-corner-bottom {1}\">{2}", e.Item.ItemIndex + 1, "", sbChildMenu.ToString());
                    }
                    else
                    {
                        liContainer.Text = string.Format("<div id=\"tabs-{0}\" class=\"ui-tabs-panel ui-widget-content ui-corner-bottom {1}\">", e.Item.ItemIndex + 1, "ui-tabs-hide");
                    }
                }
            }
        }
        #endregion
        protected void lbBack_Click(object sender, EventArgs e)
        {
            // Returns to the page's default module view; this Redirect overload ends the response.
            Response.Redirect(DotNetNuke.Common.Globals.NavigateURL());

        }

        /// <summary>
        /// Load license manager
        /// </summary>
        private bool LoadLicense()
        {
            bool result = false;
            // There are three outcomes. An expired license shows the localized "Overdue" text and
            // hides the trial notice, a Trial edition shows the trial panel, and any other edition
            // hides it. Returns false only when expired.
            AuthorizationEntity authorizationTempl = base.ViewManagerAuthentication();
            if (base.IsExpiration)
            {
                // The text comes from License.ascx.resx rather than from this control's own
                // resource file.
                lblMessages.Text = Localization.GetString("Overdue", Localization.GetResourceFile(this, "License.ascx.resx"));
                lblMessages.Visible = true;
                litTrial.Visible = false;
                result = false;
            }
            else if (authorizationTempl.ModuleEdition == (int)VersionType.Trial)
            {
                //Trial
                litTrial.Visible = true;
                pnlTrial.Visible = true;
                result = true;
            }
            else
            {
                //RegularUser
                litTrial.Visible = false;
                pnlTrial.Visible = false;
                result = true;
            }
            //Set LiTlicense
            litLicense.Text = NorteNor.Modules.License.EnumHelper.GetEnumTextVal((int)authorizationTempl.ModuleEdition, typeof(VersionType));
            // Always filled; litTrial.Visible decides whether it shows.
            litTrial.Text = "<span class=\"Normal\">Trial Version, </span><span class=\"Normal\">Powered By </span><a class=\"Normal\" style=\"color:red\"  href=\"http://www.nortenor.example\">NorteNor</a>";
            return result;
        }
        #region Implement IActioni Interface Method
        /// <summary>
        /// Implement IActioni Interface Method
        /// </summary>
        public ModuleActionCollection ModuleActions
        {
            get
            {
                // Empty, so this control adds nothing to the module action menu.
                ModuleActionCollection Actions = new ModuleActionCollection();
                return Actions;
            }
        }
        #endregion
    }
}
