/*
 * Edits one blog article inside a DotNetNuke module. It loads the article named by the ArticleID
 * query value and fills the form on the first request. On Publish or Save Draft it copies the
 * posted values back and inserts or updates the record. Page_Load binds the page and data only on
 * the first load, but it rebuilds the per-article option controls on every request, so their
 * posted values can be read back and divOptions.Visible is set before any button handler runs.
 * ArticleItem and ItemSettings cache the entity and its deserialized options for the request.
 * After a successful save, language links are written inline, while categories, tags, gallery
 * images and attachments go to ManagedThreadPool workers keyed by the article ID; journal sharing,
 * subscriber mail, review mail and pings follow when their settings allow.
 */
#region Using References
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Configuration;
using System.Text;
using System.Globalization;
using System.Threading;
using System.Drawing;
using DotNetNuke.Security;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.UI.Skins.Controls;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Icons;
#endregion
namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// Load, save and delete share one permission rule: IsAdministrator or IsAdmin users may work
    /// on any article, and everyone else only on articles whose CreateUser equals their UserId.
    /// Non-admins also get a reduced set of form controls.
    /// </summary>
    public class Manager_Article : basePortalModule
    {
        /// <summary>
        /// Articles Express ID
        ///</summary>
        public int ArticleID = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "ArticleID", 0);

        #region Controls
        protected TextBox txtTitle;
        protected TextBox txtSummary;
        protected HyperLink hlAddMedia;
        protected TextBox txtContentText;
        protected Repeater RepeaterLanguageLinks;
        protected TextBox txtFriendlyUrl;
        protected TextBox txtSearchTitle;
        protected TextBox txtSearchKeywords;
        protected TextBox txtSearchDescription;
        /// <summary>
        /// Shown only when the SEOSettings.PageHeaderTags setting is true, as decided at the end of
        /// BindDataItem.
        /// </summary>
        protected HtmlGenericControl divPageHeaderTags;
        protected TextBox txtPageHeaderTags;
        /// <summary>
        /// Hidden until BindGroupsToPage finds at least one option group. SaveDataItem rewrites
        /// Article.Options only while this panel is visible.
        /// </summary>
        protected HtmlGenericControl divOptions;
        protected Repeater RepeaterGroup;
        protected Button cmdSaveDraft;
        protected HyperLink hlPreview;
        protected Label liArticleStatus;
        /// <summary>
        /// BindPageItem leaves only one of the two status lists visible: ddlArticleStatus for
        /// admins and ddlStatusByUser for everyone else. Both loading and saving branch on which
        /// list is visible.
        /// </summary>
        protected DropDownList ddlArticleStatus;
        protected DropDownList ddlStatusByUser;
        protected HtmlGenericControl divFeature;
        protected Label liFeature;
        protected DropDownList ddlFeature;
        protected HtmlGenericControl divTopStatus;
        protected Label liTopStatus;
        protected DropDownList ddlTopStatus;
        protected Label liPublishDateTime;
        protected TextBox txtPublishDate;
        protected TextBox txtPublishTime;
        protected Label liDisableDateTime;
        protected TextBox txtDisableDate;
        protected TextBox txtDisableTime;
        protected Button cmdDelete;
        protected Button cmdPublish;
        protected Button cmdCancel;
        protected HtmlGenericControl divArticleAuthor;
        /// <summary>
        /// Holds the author's user ID as text. On save the posted value is used only for admins;
        /// other users are stored as the author themselves.
        /// </summary>
        protected HiddenField hfArticleAuthor;
        protected System.Web.UI.WebControls.Image imgArticleAuthor;
        protected Label lbArticleAuthor;
        protected HyperLink hlArticleAuthor;
        protected Literal liCategory;
        protected HyperLink hlAddCategory;
        /// <summary>
        /// Holds only the article's currently linked categories. The full tree is written as raw
        /// checkboxes into liCategory, and SaveDataItem reads those posted checkboxes, not this
        /// list.
        /// </summary>
        protected CheckBoxList cblCategory;
        /// <summary>
        /// Made visible only when the Share.ShareEnable setting lists Journal, which also fills the
        /// journal view and group lists inside it.
        /// </summary>
        protected HtmlGenericControl divSocaialGloups;
        protected CheckBox cbJournalPost;
        protected DropDownList ddlJournalView;
        protected DropDownList ddlJournalGroups;
        protected CheckBox cbPermissionsAllUsers;
        protected CheckBoxList cblPermissionsRoles;
        protected TextBox txtTags;
        /// <summary>
        /// Holds the multimedia ID of the featured picture as text. SaveDataItem converts it with
        /// Convert.ToInt32, so it must contain an integer. A value above zero makes BindDataItem
        /// show the image.
        /// </summary>
        protected HiddenField hfAdditionalPicture;
        protected HyperLink hlAdditionalPicture;
        protected HyperLink hlRemovePicture;
        protected System.Web.UI.WebControls.Image imgAdditionalPicture;
        protected HyperLink hlAddAlbums;
        protected HiddenField hfAddAlbums;
        protected Literal liAddAlbums;
        protected HyperLink hlAddAttachments;
        protected HiddenField hfAddAttachments;
        protected Literal liAddAttachments;
        #endregion

        #region Parameter

        /// <summary>
        /// Ping Service Urls
        /// </summary>
        public List<string> PingServices
        {
            get
            {
                // When the setting is missing or empty, a single built-in endpoint is used. CRLF
                // and LF line breaks are both turned into commas, so one-per-line and
                // comma-separated values reach WebHelper.GetList in the same form.
                string Urls = (Settings["xBlog_PingService"] != null && !string.IsNullOrEmpty(Settings["xBlog_PingService"].ToString())) ? Convert.ToString(Settings["xBlog_PingService"]) : "http://blogsearch.google.com/ping/RPC2";
                return WebHelper.GetList(Urls.Replace("\r\n", ",").Replace("\n", ","));
            }
        }

        /// <summary>
        /// Enable Ping Service
        /// </summary>
        public bool EnablePingService
        {
            get
            {
                // A missing or empty setting means false. Any other value goes through
                // Convert.ToBoolean, so the stored text must parse as a boolean.
                return (Settings["xBlog_EnablePingService"] != null && !string.IsNullOrEmpty(Settings["xBlog_EnablePingService"].ToString())) ? Convert.ToBoolean(Settings["xBlog_EnablePingService"]) : false;
            }
        }

        /// <summary>
        /// Per-request cache behind ArticleItem; SaveDataItem modifies and inserts this same
        /// instance.
        /// </summary>
        private NorteNor_xBlog_Articles _ArticleItem = null;
        /// <summary>
        /// Articles Express Entity Object
        /// </summary>
        public NorteNor_xBlog_Articles ArticleItem
        {
            get
            {
                // The cached value is reused only once it has a positive ID. While ArticleID is 0,
                // each read builds a fresh unsaved entity until SaveDataItem's insert gives the
                // held instance an ID. From then on, reads such as the SendSubscribe update return
                // that same object.
                if (_ArticleItem == null || _ArticleItem.ID <= 0)
                {
                    // BindDataItem treats a null result, or one whose ID differs from ArticleID,
                    // as a load error and redirects to the list.
                    if (ArticleID > 0)
                        _ArticleItem = Entity<NorteNor_xBlog_Articles>.FindByKeyForEdit(ArticleID);
                    else
                        _ArticleItem = new NorteNor_xBlog_Articles();
                }
                return _ArticleItem;
            }
        }

        /// <summary>
        /// Option values for this article, deserialized from ArticleItem.Options and used to
        /// prefill the option controls.
        /// </summary>
        private List<KeyValueEntity> _ItemSettings = null;
        public List<KeyValueEntity> ItemSettings
        {
            get
            {
                // An empty list counts as not cached, so an article with no stored options
                // re-checks Options on every read.
                if (_ItemSettings == null || _ItemSettings.Count <= 0)
                {
                    if (ArticleItem != null && ArticleItem.ID > 0 && !string.IsNullOrEmpty(ArticleItem.Options))
                    {
                        // Unreadable Options text gives an empty list instead of an exception, so
                        // every option control falls back to its default value.
                        try { _ItemSettings = ConvertTo.Deserialize<List<KeyValueEntity>>(ArticleItem.Options); }
                        catch { _ItemSettings = new List<KeyValueEntity>(); }
                    }
                    else
                        _ItemSettings = new List<KeyValueEntity>();
                }
                return _ItemSettings;
            }
        }

        /// <summary>
        /// Gathers the success, error and info messages. Handlers load a message before they
        /// redirect.
        /// </summary>
        private MessageTips mTips = new MessageTips();

        #endregion

        #region event
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Initial values are bound only on the first request. On postback the controls
                // keep their posted state, which SaveDataItem reads.
                if (!IsPostBack)
                {
                    BindPageItem();
                    BindDataItem();
                    BindRepeaterLanguageLinks();
                }
                // Runs on every request because the option controls are created dynamically and
                // must exist again before the button handlers read their posted values. It also
                // sets divOptions.Visible, which SaveDataItem checks.
                BindGroupsToPage();
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            try { }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        
        /// <summary>
        /// Save Data to Data Source
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void cmdPublish_Click(object sender, EventArgs e)
        {
            try
            {
                NorteNor_xBlog_Articles Article = new NorteNor_xBlog_Articles();
                // Passing -1 tells SaveDataItem to take the status from whichever status list is
                // visible instead of forcing a value.
                bool HasSuccess = this.SaveDataItem(-1, out Article);
                if (HasSuccess)
                {
                    mTips.LoadMessage("SaveArticleSuccess", EnumTips.Success, this, Article.Title);
                    // Redirect with endResponse false does not stop the request, so execution
                    // continues past this line. The target is the edit view for the saved ID,
                    // which also covers a newly inserted article.
                    Response.Redirect(xUrl("ArticleID", Article.ID.ToString(), "Article"), false);
                }
                else
                {
                    mTips.IsPostBack = false;
                    mTips.LoadMessage("SaveArticleError", EnumTips.Errored, this, Article.Title);
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("ArticleList"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void cmdSaveDraft_Click(object sender, EventArgs e)
        {
            try
            {
                // A status of 0 is forced here, whatever the status lists show.
                int ArticleStatus = 0;
                NorteNor_xBlog_Articles Article = new NorteNor_xBlog_Articles();
                bool HasSuccess = this.SaveDataItem(ArticleStatus, out Article);
                if (HasSuccess)
                {
                    mTips.LoadMessage("SaveArticleSuccess", EnumTips.Success, this, Article.Title);
                    Response.Redirect(xUrl("ArticleID", Article.ID.ToString(), "Article"), false);
                }
                else
                {
                    mTips.IsPostBack = false;
                    mTips.LoadMessage("SaveArticleError", EnumTips.Errored, this, Article.Title);
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// Delete Data from Data Source
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void cmdDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Reloads the article directly by ArticleID instead of going through the
                // ArticleItem cache.
                NorteNor_xBlog_Articles Article = Entity<NorteNor_xBlog_Articles>.FindByKeyForEdit(this.ArticleID);
                // Only admins or the article's creator may delete, and a null or unsaved article
                // is never deletable.
                bool CanDelete = Article != null && Article.ID > 0 && (IsAdministrator || IsAdmin || Article.CreateUser == UserId);
                // Deleting only sets Status to 4 and saves through Update. No delete call is made,
                // so the record remains with that status.
                if (CanDelete) Article.Status = 4;
                // Success requires a positive return from Update. When CanDelete is false,
                // short-circuit evaluation skips Update and the error branch runs.
                if (CanDelete && Article.Update() > 0)
                {
                    mTips.LoadMessage("DeleteArticleSuccess", EnumTips.Success, this, Article.Title);
                    Response.Redirect(xUrl("ArticleList"), false);
                }
                else
                {
                    mTips.IsPostBack = false;
                    // Article may be null here, so the message uses an empty title in that case.
                    mTips.LoadMessage("DeleteArticleError", EnumTips.Errored, this, Article != null ? Article.Title : "");
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion

        #region Methods

        protected void RepeaterOptions_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // Each item is one option definition. A stored value with the same Key as its Name
                // replaces DefaultValue, so the generated control shows the article's saved value
                // instead of the default.
                SettingEntity ThemeSetting = e.Item.DataItem as SettingEntity;
                KeyValueEntity valueEntity = this.ItemSettings.Find(r1 => r1.Key == ThemeSetting.Name);
                if (valueEntity != null && !string.IsNullOrEmpty(valueEntity.Key))
                {
                    ThemeSetting.DefaultValue = valueEntity.Value.ToString();
                }
                PlaceHolder ControlPH = e.Item.FindControl("ThemePH") as PlaceHolder;
                ControlHelper viewHelper = new ControlHelper(this);
                // ControlHelper builds the input control for the setting and adds it to the item's
                // placeholder. This runs from BindGroupsToPage on every request, so the control
                // exists again on postback for SetItemSettings to read.
                ControlPH.Controls.Add(viewHelper.ViewControl(ThemeSetting));

                Literal liTitle = e.Item.FindControl("liTitle") as Literal;
                // The label shows Alias when it is set, otherwise Name. Its for attribute points
                // at the same ID that ViewControlID gives the generated control.
                liTitle.Text = string.Format("<label class=\"col-sm-3 control-label\" for=\"{1}\">{0}:</label>", !string.IsNullOrEmpty(ThemeSetting.Alias) ? ThemeSetting.Alias : ThemeSetting.Name, viewHelper.ViewControlID(ThemeSetting));
                // Help text is written only when a description exists; otherwise liHelp is left
                // untouched.
                if (!string.IsNullOrEmpty(ThemeSetting.Description))
                {
                    Literal liHelp = e.Item.FindControl("liHelp") as Literal;
                    liHelp.Text = string.Format("<span class=\"help-block\"><i class=\"fa fa-info-circle\"></i> {0}</span>", ThemeSetting.Description);
                }
            }
        }

        protected void RepeaterGroup_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // Binds the nested options repeater for this group. A group with no matching
                // settings is hidden, so no empty section appears.
                Repeater RepeaterOptions = e.Item.FindControl("RepeaterOptions") as Repeater;
                GroupEntity Group = e.Item.DataItem as GroupEntity;
                int OptionCount = 0;
                BindOptionsToPage(RepeaterOptions, Group.Name, out OptionCount);
                if (OptionCount == 0)
                {
                    e.Item.Visible = false;
                }
            }
        }
        #endregion

        #region function
        /// <summary>
        /// BindPageItem
        /// </summary>
        private void BindPageItem()
        {
            if (ArticleID > 0)
            {
                // The localized confirm text goes through JavaScriptStringEncode, so quotes in it
                // stay inside the script's string literal. Only existing articles get the delete
                // button and the preview link.
                cmdDelete.Attributes.Add("onClick", "javascript:return confirm('" + System.Web.HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");
                cmdDelete.Visible = true;
                // The preview link goes to the module's tab with Preview=true and the article ID
                // under the configured SEO parameter name, passed as a single extra parameter
                // string.
                hlPreview.NavigateUrl = DotNetNuke.Common.Globals.NavigateURL(this.TabId, "", new string[] { string.Format("Preview=true&{0}={1}", Settings_Seo_UrlParameterName, this.ArticleID) });
                hlPreview.Visible = true;
            }

            hlAddCategory.NavigateUrl = xUrl("Categories");
            hlAddCategory.Attributes.Add("onclick", string.Format("return confirm('{0}');", System.Web.HttpUtility.JavaScriptStringEncode(Localization.GetString("hlAddCategory.Confirm", this.LocalResourceFile))));

            // Each popup page takes its portal, tab, module and language context from these
            // data-href query values. The media insert link below reuses the featured image page
            // with Insert=true.
            hlAdditionalPicture.Attributes.Add("data-href", string.Format("{0}Resource_FeaturedImage.aspx?PortalId={1}&TabId={2}&ModuleId={3}&language={4}", ModulePath, PortalId, TabId, ModuleId, language));

            hlAddAlbums.Attributes.Add("data-href", string.Format("{0}Resource_GalleryImage.aspx?PortalId={1}&TabId={2}&ModuleId={3}&language={4}", ModulePath, PortalId, TabId, ModuleId, language));

            hlAddAttachments.Attributes.Add("data-href", string.Format("{0}Resource_Attachments.aspx?PortalId={1}&TabId={2}&ModuleId={3}&language={4}", ModulePath, PortalId, TabId, ModuleId, language));

            hlAddMedia.Attributes.Add("data-href", string.Format("{0}Resource_FeaturedImage.aspx?PortalId={1}&TabId={2}&ModuleId={3}&language={4}&Insert=true", ModulePath, PortalId, TabId, ModuleId, language));

            hlArticleAuthor.Attributes.Add("data-href", GetPopupUrl("Popup_Authors"));

            // These lists are filled from their enums here, on the first load. BindDataItem later
            // selects the article's stored values in them.
            WebHelper.BindList(ddlArticleStatus, typeof(EnumArticleStatus));
            WebHelper.BindList(ddlStatusByUser, typeof(EnumArticleStatusByUser));
            WebHelper.BindList(ddlTopStatus, typeof(EnumArticleTopStatus));
            WebHelper.BindList(ddlFeature, typeof(EnumTrueFalse));

            // Non-admins lose category creation, the full status list, author choice, and the
            // feature and top controls. Admins instead lose the simplified status list, so exactly
            // one status list stays visible.
            if (!IsAdministrator && !IsAdmin)
            {
                hlAddCategory.Visible = false;
                ddlArticleStatus.Visible = false;
                divArticleAuthor.Visible = false;
                divFeature.Visible = false;
                divTopStatus.Visible = false;
            }
            else
            {
                ddlStatusByUser.Visible = false;
            }
        }

        /// <summary>
        /// BindDataItem
        /// </summary>
        private void BindDataItem()
        {
            NorteNor_xBlog_Articles Article = this.ArticleItem;

            // A requested ID that fails to load sends the user to the list. Redirect with false
            // lets the method keep running, so the null fallback below keeps the rest of the
            // binding from touching a null article.
            if (ArticleID > 0 && (Article == null || ArticleID != Article.ID))
            {
                mTips.LoadMessage("LoadingArticleError", EnumTips.Errored, this, "");
                Response.Redirect(xUrl("ArticleList"), false);
            }

            if (Article == null) Article = new NorteNor_xBlog_Articles();

            // Non-admins who open another user's saved article get an info message and are sent to
            // the list.
            if (Article != null && Article.ID > 0 && !IsAdministrator && !IsAdmin && Article.CreateUser != UserId)
            {
                mTips.LoadMessage("NoPermissionArticleAlert", EnumTips.Info, this, Article.Title);
                Response.Redirect(xUrl("ArticleList"), false);
            }

            // Categories are bound from the article's ID. An unsaved article gets the full tree
            // with nothing checked.
            this.BindTreeCategory(Article);

            // RestoreEscape undoes the ReplaceEscape that SaveDataItem applies, and HtmlDecode
            // undoes its HtmlEncode of the body, so the text round-trips through the form
            // unchanged.
            txtTitle.Text = Common.RestoreEscape(Article.Title);
            txtSummary.Text = Common.RestoreEscape(Article.Summary);
            txtContentText.Text = Server.HtmlDecode(Article.ContentText);
            txtFriendlyUrl.Text = Article.FriendlyUrl;
            txtSearchTitle.Text = Common.RestoreEscape(Article.SearchTitle);
            txtSearchKeywords.Text = Common.RestoreEscape(Article.SearchKeywords);
            txtSearchDescription.Text = Common.RestoreEscape(Article.SearchDescription);
            txtPageHeaderTags.Text = Article.PageHeaderTags;

            // The featured picture ID is written to the hidden field as text, and SaveDataItem
            // parses it back with Convert.ToInt32.
            hfAdditionalPicture.Value = Article.AdditionalPicture.ToString();

            DotNetNuke.Security.Roles.RoleController ctrl = new DotNetNuke.Security.Roles.RoleController();
            // Every portal role is listed by name, and the article's Per_Roles value selects the
            // matching entries. SaveDataItem writes the selected values back into Per_Roles.
            WebHelper.BindList(cblPermissionsRoles, ctrl.GetPortalRoles(PortalId), "RoleName", "RoleName");
            WebHelper.SelectedListMultiByValue(cblPermissionsRoles, Article.Per_Roles);
            // A Per_AllUsers value of 0 maps to a checked box. Saving writes 0 when the box is
            // checked and 1 when it is not.
            cbPermissionsAllUsers.Checked = (Article.Per_AllUsers == 0);

            // The label shows the enum text for the stored value, and the list selects that same
            // value. The same pattern is used for Feature below.
            liTopStatus.Text = EnumHelper.GetEnumTextVal(Article.TopStatus, typeof(EnumArticleTopStatus));
            WebHelper.SelectedListByValue(ddlTopStatus, Article.TopStatus);

            liFeature.Text = EnumHelper.GetEnumTextVal(Article.Feature, typeof(EnumTrueFalse));
            WebHelper.SelectedListByValue(ddlFeature, Article.Feature);

            #region ArticleAuthor
            //Author
            Article.CreateUser = Article.CreateUser == 0 ? UserId : Article.CreateUser;
            // A new article, whose CreateUser is 0, is shown with the current user as author. The
            // name shows None when no user is found, and the hidden field carries the ID that
            // admins may change.
            DotNetNuke.Entities.Users.UserInfo user = DotNetNuke.Entities.Users.UserController.GetUserById(PortalId, Article.CreateUser);
            hfArticleAuthor.Value = Article.CreateUser.ToString();
            lbArticleAuthor.Text = (user != null && user.UserID > 0) ? user.DisplayName : "None";
            imgArticleAuthor.ImageUrl = ViewUserPic(user);
            #endregion

            txtTags.Text = Article.Tags;

            #region ArticleStatus
            // The status label always shows the stored status. Only the status list that is
            // visible gets a selection.
            liArticleStatus.Text = EnumHelper.GetEnumTextVal(Article.Status, typeof(EnumArticleStatus));
            if (ddlArticleStatus.Visible)
            {
                WebHelper.SelectedListByValue(ddlArticleStatus, Article.Status);
            }
            else if (ddlStatusByUser.Visible)
            {
                // The simplified list holds two values. An existing article still in status 0
                // selects 0, and anything else selects 1. A new article has ID 0, so it selects 1.
                WebHelper.SelectedListByValue(ddlStatusByUser, (Article.ID > 0 && Article.Status == 0) ? 0 : 1);
            }
            #endregion

            #region DateTime
            // The current publish and disable times are shown as labels only for an article that
            // already exists.
            if (ArticleID > 0 && Article != null && Article.ID > 0)
            {
                liPublishDateTime.Text = Article.PublishTime.ToString("MM/dd/yyyy hh:mm tt", DateTimeFormatInfo.InvariantInfo);
                liDisableDateTime.Text = Article.EndTime.ToString("MM/dd/yyyy hh:mm tt", DateTimeFormatInfo.InvariantInfo);
            }
            // The edit boxes use the MM/dd/yyyy and hh:mm tt patterns that SaveDataItem parses
            // with en-US. For example, 14:05 is written as 02:05 PM and reads back as 14:05.
            txtPublishDate.Text = Article.PublishTime.ToString("MM/dd/yyyy", new CultureInfo("en-US", false));
            txtPublishTime.Text = Article.PublishTime.ToString("hh:mm tt", new CultureInfo("en-US", false));
            txtDisableDate.Text = Article.EndTime.ToString("MM/dd/yyyy", DateTimeFormatInfo.InvariantInfo);
            txtDisableTime.Text = Article.EndTime.ToString("hh:mm tt", DateTimeFormatInfo.InvariantInfo);
            #endregion

            #region Module Settings
            // With a positive picture ID, the image is shown (or a placeholder when its multimedia
            // record is missing) and the add link is hidden. With no picture, the image and the
            // remove link are hidden and the add link stays.
            if (Article.AdditionalPicture > 0)
            {
                NorteNor_xBlog_Multimedia Multimedia = NorteNor_xBlog_Multimedia.FindByID(Article.AdditionalPicture);
                if (Multimedia != null && Multimedia.ID > 0)
                    imgAdditionalPicture.ImageUrl = string.Format("{0}{1}", PortalSettings.HomeDirectory, Multimedia.FilePath);
                else
                    imgAdditionalPicture.ImageUrl = string.Format("{0}Resource/images/no_image.png", this.ModulePath); 

                imgAdditionalPicture.Attributes.Add("style", "max-width:300px; max-height:300px;");
                hlAdditionalPicture.Attributes.Add("style", "display:none;");
            }
            else
            {
                imgAdditionalPicture.Attributes.Add("style", "max-width:300px; max-height:300px;display:none;");
                hlRemovePicture.Attributes.Add("style", "display:none;");
            }
            
            // Journal sharing is offered only when the Share.ShareEnable list contains Journal.
            // The default "-" is not empty, but it cannot match Journal.
            string ShareItems = this.ViewSettingT<string>("Share.ShareEnable", "-");
            if (!string.IsNullOrEmpty(ShareItems))
            {
                List<string> ShareItemList = WebHelper.GetList(ShareItems);
                if (ShareItemList != null && ShareItemList.Count > 0 && ShareItemList.Exists(r => r == "Journal"))
                {
                    divSocaialGloups.Visible = true;
                    WebHelper.BindList(ddlJournalView, typeof(EnumJournalView));
                    // The group list holds the portal's social-group roles keyed by RoleID, plus a
                    // None entry with value -1. SaveDataItem also falls back to -1 when nothing is
                    // posted.
                    WebHelper.BindList<DotNetNuke.Security.Roles.RoleInfo>(ddlJournalGroups, new List<DotNetNuke.Security.Roles.RoleInfo>(DotNetNuke.Framework.ServiceLocator<DotNetNuke.Security.Roles.Internal.IRoleController, DotNetNuke.Security.Roles.Internal.TestableRoleController>.Instance.GetRoles(PortalId, r => r.PortalID == PortalId && r.SecurityMode == DotNetNuke.Security.Roles.SecurityMode.SocialGroup)), "RoleName", "RoleID");
                    WebHelper.BindItem(ddlJournalGroups, "None", "-1");
                }
            }
            #endregion

            // The raw header-tags box is shown only when the SEOSettings.PageHeaderTags setting is
            // enabled; its default is off.
            divPageHeaderTags.Visible = this.ViewSettingT<bool>("SEOSettings.PageHeaderTags", false);
        }

        /// <summary>
        /// SaveDataItem
        /// </summary>
        private bool SaveDataItem(int ArticleStatus, out NorteNor_xBlog_Articles Article)
        {
            bool result = false;
            bool HasPending = false;

            // Works on the cached ArticleItem, so the same instance is filled, inserted or
            // updated, and then read again through ArticleItem later in this method.
            Article = this.ArticleItem;

            // Non-admins cannot save over another user's existing article. The out Article is
            // already set by then, so the caller can still show its title in the error message.
            if (Article.ID > 0 && !IsAdministrator && !IsAdmin && Article.CreateUser != UserId)
                return false;

            // Text fields are stored escaped and the body HTML-encoded. BindDataItem reverses both
            // when loading.
            Article.Title = Common.ReplaceEscape(txtTitle.Text);
            Article.Summary = Common.ReplaceEscape(txtSummary.Text);
            Article.ContentText = Server.HtmlEncode(txtContentText.Text);
            Article.FriendlyUrl = txtFriendlyUrl.Text;
            Article.SearchTitle = Common.ReplaceEscape(txtSearchTitle.Text);
            Article.SearchKeywords = Common.ReplaceEscape(txtSearchKeywords.Text);
            Article.SearchDescription = Common.ReplaceEscape(txtSearchDescription.Text);
            Article.PageHeaderTags = txtPageHeaderTags.Text;
            Article.Tags = txtTags.Text;
            // Convert.ToInt32 throws for text that is not an integer. The handler's catch then
            // reports the exception through ProcessModuleLoadException.
            Article.AdditionalPicture = Convert.ToInt32(hfAdditionalPicture.Value);

            if (IsAdministrator || IsAdmin)
            {
                // Only admins change feature and top status. Values are read from the posted form
                // by UniqueID with a default of 0; for other users the stored values are kept.
                Article.Feature = WebHelper.GetIntParam(Request, ddlFeature.UniqueID, 0);
                Article.TopStatus = WebHelper.GetIntParam(Request, ddlTopStatus.UniqueID, 0);
            }
            // A checked all-users box stores 0 and an unchecked box stores 1, mirroring
            // BindDataItem.
            Article.Per_AllUsers = cbPermissionsAllUsers.Checked ? 0 : 1;
            string AllText, AllValue;
            WebHelper.GetSelected(cblPermissionsRoles, out AllText, out AllValue);
            Article.Per_Roles = AllValue;

            // A value of -1 (Publish) takes the status from the visible list. Any other value,
            // such as 0 from Save Draft, is stored as given.
            if (ArticleStatus == -1)
            {
                if (ddlArticleStatus.Visible)
                {
                    // Admins may pick any status. When no value is posted, the default is 1.
                    Article.Status = WebHelper.GetIntParam(Request, ddlArticleStatus.UniqueID, 1);
                }
                else if (ddlStatusByUser.Visible)
                {
                    // Users pick 0 or a non-zero value. A non-zero pick becomes 2 when
                    // xBlog_ArticleCheck (default true) is on, which also sets HasPending for the
                    // review mail; otherwise it becomes 1. With default settings, choosing 1
                    // stores 2.
                    int Pending = WebHelper.GetIntParam(Request, ddlStatusByUser.UniqueID, 0);
                    if (Pending == 0)
                    {
                        Article.Status = Pending;
                    }
                    else
                    {
                        bool IsCheck = this.ViewSettingT<bool>("xBlog_ArticleCheck", true);
                        Article.Status = IsCheck ? 2 : 1;
                        HasPending = IsCheck;
                    }
                }
            }
            else
            {
                Article.Status = ArticleStatus;
            }
            // Options are rewritten only when the option panel was built during this request;
            // otherwise the stored Options text stays as it was.
            if (this.divOptions.Visible)
                Article.Options = this.SetItemSettings();
            // Audit fields record the caller's host, the UTC time and the user for every save.
            Article.LastIP = WebHelper.UserHost;
            Article.LastTime = xUserTime.UtcTime();
            Article.LastUser = this.UserId;

            #region Time Processing
            // Missing publish fields default to the user's current local time. If the combined
            // text fails to parse with the en-US MM/dd/yyyy hh:mm tt pattern, the article keeps
            // its previous PublishTime.
            DateTime DateTimeUpdate = xUserTime.LocalTime();
            string PublishDate = WebHelper.GetStringParam(Request, this.txtPublishDate.UniqueID, DateTimeUpdate.ToString("MM/dd/yyyy"), true);
            string PublishTime = WebHelper.GetStringParam(Request, this.txtPublishTime.UniqueID, DateTimeUpdate.ToString("hh:mm tt"), true);
            if (DateTime.TryParseExact(string.Format("{0} {1}", PublishDate, PublishTime), "MM/dd/yyyy hh:mm tt", new CultureInfo("en-US", false), DateTimeStyles.AllowWhiteSpaces, out DateTimeUpdate))
            {
                Article.PublishTime = DateTimeUpdate;
            }

            // The disable time defaults to ten years after the user's current local time. A failed
            // parse keeps the previous EndTime.
            DateTime EndDate = xUserTime.LocalTime().AddYears(10);
            string DisableDate = WebHelper.GetStringParam(Request, this.txtDisableDate.UniqueID, EndDate.ToString("MM/dd/yyyy"), true);
            string DisableTime = WebHelper.GetStringParam(Request, this.txtDisableTime.UniqueID, EndDate.ToString("hh:mm tt"), true);
            if (DateTime.TryParseExact(string.Format("{0} {1}", DisableDate, DisableTime), "MM/dd/yyyy hh:mm tt", new CultureInfo("en-US", false), DateTimeStyles.AllowWhiteSpaces, out EndDate))
            {
                Article.EndTime = EndDate;
            }
            #endregion
            #region ArticleAuthor
            // Admins may assign the author from the hidden field, which defaults to themselves.
            // Everyone else is always stored as the author.
            Article.CreateUser = (IsAdministrator || IsAdmin) ? WebHelper.GetIntParam(Request, hfArticleAuthor.UniqueID, UserId) : UserId;
            #endregion

            // An empty friendly URL is generated from the title by Common.CreateFriendlySlugTitle.
            if (string.IsNullOrEmpty(Article.FriendlyUrl))
            {
                Article.FriendlyUrl = Common.CreateFriendlySlugTitle(Article.Title);
            }

            #region Article
            if (Article.ID > 0)
            {
            }
            else
            {
                // Module, portal and creation time are set only for a new article; an update
                // leaves the stored values as they are.
                Article.ModuleId = ModuleId;
                Article.PortalId = PortalId;
                Article.CreateTime = xUserTime.LocalTime();
            }
            #endregion

            int k = 0;
            // The return of Insert becomes both the new ID and the success value. A result of 0 or
            // less counts as failure and skips all of the follow-up work.
            if (Article.ID > 0)
                k = Article.Update();
            else
                k = Article.ID = Article.Insert();

            if (k > 0)
            {
                // Language links are saved on the request thread before any background work is
                // queued.
                UpdateLanguageLinks(Article);

                //Update to Category
                string CategoryIDs = WebHelper.GetStringParam(Request, string.Format("post$category${0}", ModuleId), "", true);
                // All tree checkboxes share the name post$category${ModuleId}, as rendered by
                // CreateCategoryJson, so the posted value holds the checked IDs. That value goes
                // to a pool worker with the article ID as text in the Key.
                ManagedThreadPool.QueueUserWorkItem(new WaitCallback(ThreadUpdateCategorys), new KeyValueEntity(Article.ID.ToString(), CategoryIDs));

                // Tags, albums and attachments are also updated on pool threads. The file lists
                // are built from the request here, before queuing, so the workers receive only
                // ready entities.
                ManagedThreadPool.QueueUserWorkItem(new WaitCallback(ThreadUpdateTag), Article);

                List<NorteNor_xBlog_Articles_Files> AlbumsList = this.GetFileList("gallery");
                ManagedThreadPool.QueueUserWorkItem(new WaitCallback(ThreadUpdateAlbums), new KeyValueEntity(Article.ID.ToString(), AlbumsList));

                List<NorteNor_xBlog_Articles_Files> AttachmentsList = this.GetFileList("file");
                ManagedThreadPool.QueueUserWorkItem(new WaitCallback(ThreadUpdateAttachments), new KeyValueEntity(Article.ID.ToString(), AttachmentsList));

                // Sharing runs only when the journal box is checked. The chosen group and view are
                // copied onto the article before ShareProviders runs.
                if (cbJournalPost.Checked)
                {
                    Article.JournalPost = cbJournalPost.Checked;
                    Article.SocialGroupId = WebHelper.GetIntParam(Request, ddlJournalGroups.UniqueID, -1);
                    Article.SecuritySet = WebHelper.GetIntParam(Request, ddlJournalView.UniqueID, 0);
                    ShareProviders.Instance().Execute(this, Article);
                }

                //email subscribe
                if (this.ViewSettingT<bool>("xBlog_SubscribeEmail", true) && Article.Status == 1 && Article.SendSubscribe == 0 && Article.PublishTime <= xUserTime.LocalTime())
                {
                    // Subscriber mail is sent at most once. It goes out only when
                    // xBlog_SubscribeEmail (default true) is on, the status is 1, SendSubscribe is
                    // still 0 and the publish time has passed. SendSubscribe is then set to 1 and
                    // saved through ArticleItem, which is the same instance as Article here.
                    SubscribeEmail emailEntity = new SubscribeEmail(this, Article);
                    NorteNor_xBlog_Template.LoadTemplate(ref emailEntity, this);
                    emailEntity.SendMail();
                    ArticleItem.SendSubscribe = 1;
                    ArticleItem.Update();
                }

                // Reviewers are mailed only when this save made a user's article pending and
                // xBlog_ReviewNotification, off by default, is enabled.
                bool ReviewNotification = this.ViewSettingT<bool>("xBlog_ReviewNotification", false);
                if (HasPending && ReviewNotification)
                {
                    ReviewNotificationEamil emailEntity = new ReviewNotificationEamil();
                    emailEntity.Template = new EmailTemplate("ArticleReview", this);
                    emailEntity.BaseModule = this;
                    emailEntity.Article = Article;
                    emailEntity.SendMail();
                }

                // Pinging is queued only for status 1 articles, when the ping setting is on and at
                // least one URL is configured. PingServices re-reads the setting on each access.
                if (this.EnablePingService && Article.Status == 1 && this.PingServices.Count > 0)
                {
                    ManagedThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPingServices), new PingArticleInfo(Article, this.PingServices, this));
                }

                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Builds file links from form fields named after FileType. The {FileType}_file_id[] field
        /// lists multimedia IDs, and each ID has its own title, description, sort, width and height
        /// fields indexed by that ID.
        /// </summary>
        public List<NorteNor_xBlog_Articles_Files> GetFileList(string FileType)
        {
            List<NorteNor_xBlog_Articles_Files> FilesList = new List<NorteNor_xBlog_Articles_Files>();
            string AlbumIDs = WebHelper.GetStringParam(Request, string.Format("{0}_file_id[]", FileType), "", false);
            List<string> AlbumIDList = WebHelper.GetList(AlbumIDs);
            foreach (string a in AlbumIDList)
            {
                int k = 0;
                // Entries whose ID is not a positive integer are skipped. For example, the IDs 5,
                // x and 0 give a single entry for 5.
                if (int.TryParse(a, out k) && k > 0)
                {
                    NorteNor_xBlog_Articles_Files Entity = new NorteNor_xBlog_Articles_Files();
                    Entity.Title = WebHelper.GetStringParam(Request, string.Format("{1}_title[{0}]", a, FileType), "", true);
                    Entity.Description = WebHelper.GetStringParam(Request, string.Format("{1}_description[{0}]", a, FileType), "", true);
                    // Sort defaults to 99 and both size fields default to 200px when they are not
                    // posted.
                    Entity.Sort = WebHelper.GetIntParam(Request, string.Format("{1}_sort[{0}]", a, FileType), 99);
                    Entity.ImageWidth = WebHelper.GetStringParam(Request, string.Format("{1}_width[{0}]", a, FileType), "200px", true);
                    Entity.ImageHeight = WebHelper.GetStringParam(Request, string.Format("{1}_height[{0}]", a, FileType), "200px", true);
                    // Type is 0 for gallery and 1 for any other FileType, matching the last
                    // argument the album and attachment workers pass to
                    // NorteNor_xBlog_Articles_Files.Update.
                    Entity.Type = FileType == "gallery" ? 0 : 1;
                    Entity.MultimediaID = k;
                    Entity.LastIP = WebHelper.UserHost;
                    Entity.LastTime = DateTime.Now;
                    Entity.LastUser = UserId;
                    FilesList.Add(Entity);
                }
            }
            return FilesList;
        }

        private void BindTreeCategory(NorteNor_xBlog_Articles Article)
        {
            List<int> ExistsCategorys = new List<int>();
            StringBuilder ExistsCategorysText = new StringBuilder();
            if (Article != null && Article.ID > 0)
            {
                // Collects the IDs of the categories already linked to the article; a new article
                // has none.
                List<NorteNor_xBlog_Category_Relationships> lstCategory = NorteNor_xBlog_Category_Relationships.FindAllByArticleID(Article.ID);
                foreach (NorteNor_xBlog_Category_Relationships cate in lstCategory)
                {
                    ExistsCategorys.Add(cate.CategoryID);
                    ExistsCategorysText.AppendFormat("{0},", cate.CategoryID);
                }
            }

            QueryParam qp = new QueryParam();
            int rtotal = 0;
            qp.Orderfld = "Sort";
            qp.OrderType = 0;
            qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
            // Loads all of the module's categories in Sort order, to feed both the quick list and
            // the tree.
            List<NorteNor_xBlog_Categorys> lstCategorys = Entity<NorteNor_xBlog_Categorys>.FindAll(qp, out rtotal);
            List<NorteNor_xBlog_Categorys> HotCategorys = new List<NorteNor_xBlog_Categorys>();
            foreach (NorteNor_xBlog_Categorys category in lstCategorys)
            {
                // The quick list takes linked categories in sort order and stops once it holds
                // more than ten, so at most eleven are listed.
                if (HotCategorys.Count > 10) break;
                if (ExistsCategorys.Contains(category.ID))
                {
                    HotCategorys.Add(category);
                    cblCategory.Items.Add(new ListItem(category.Name, category.ID.ToString()));
                }
            }

            StringBuilder mBuilder = new StringBuilder();
            mBuilder.Append("<div id=\"category-all\" class=\"tabs-panel\">");
            // The full tree starts at ParentID 0. When there are no root categories,
            // CreateCategoryJson returns an empty string and only the empty container div is
            // written.
            string CategoryEntity = CreateCategoryJson(lstCategorys, 0, ExistsCategorys);
            if (!string.IsNullOrEmpty(CategoryEntity))
            {
                mBuilder.Append(CategoryEntity);
            }
            mBuilder.Append("</div>");

            liCategory.Text = mBuilder.ToString();

            WebHelper.BindList(cblCategory, HotCategorys, "Name", "ID");
            for (int i = 0; i < cblCategory.Items.Count; i++)
            {
                // Checks each quick-list item whose value is a linked category ID. The values are
                // category IDs, so int.Parse succeeds.
                cblCategory.Items[i].Selected = ExistsCategorys.Contains(int.Parse(cblCategory.Items[i].Value));
            }
        }
        
        /// <summary>
        /// CreateCategoryJson
        /// </summary>
        private string CreateCategoryJson(List<NorteNor_xBlog_Categorys> lst, int ParentID, List<int> SelectList)
        {
            // Each call queries the children of ParentID in this module in Sort order, so the tree
            // costs one query per category plus one for the root.
            QueryParam qp = new QueryParam();
            qp.Orderfld = "Sort";
            qp.OrderType = 0;
            qp.Where.Add(new SearchParam("ParentID", ParentID, SearchType.Equal));
            qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
            int rtotal = 0;
            List<NorteNor_xBlog_Categorys> lstCategorys = Entity<NorteNor_xBlog_Categorys>.FindAll(qp, out rtotal);

            StringBuilder mBuilder = new StringBuilder();
            // Only the root list carries the categorychecklist id; nested levels get the children
            // class.
            if (ParentID == 0) mBuilder.Append("<ul id=\"categorychecklist\" class=\"Categories_list list:category categorychecklist form-no-clear\">");
            else mBuilder.Append("<ul class=\"children\">");
            foreach (NorteNor_xBlog_Categorys c in lstCategorys)
            {
                mBuilder.AppendFormat("<li id=\"category-{0}\">", c.ID);
                mBuilder.Append(@"<label class=""selectit"">");
                // Every checkbox shares the name post$category${ModuleId}, which SaveDataItem
                // reads back as the checked IDs. Categories already linked to the article are
                // rendered checked.
                mBuilder.AppendFormat("<input value=\"{0}\" type=\"checkbox\" name=\"{1}\" id=\"post_category_{2}\" {4} />{3}</label>", c.ID, string.Format("post$category${0}", ModuleId), string.Format("post_category_{0}", ModuleId), c.Name, SelectList.Contains(c.ID) ? "checked=\"checked\"" : "");
                // Recurses into each category's children, and a leaf returns an empty string so no
                // empty nested list is written. A root A with a child B gives ul > li A >
                // ul.children > li B.
                string CategoryEntity = CreateCategoryJson(lst, c.ID, SelectList);
                if (!string.IsNullOrEmpty(CategoryEntity))
                {
                    mBuilder.Append(CategoryEntity);
                }
                mBuilder.Append("</li>");
            }
            mBuilder.Append("</ul>");
            // A level with no categories returns an empty string, and the ul tags built above are
            // discarded.
            if (lstCategorys.Count > 0)
                return mBuilder.ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// GetLanguageLinks
        /// </summary>
        public List<LocaleEntity> GetLanguageLinks(NorteNor_xBlog_Articles Article)
        {
            // Each portal locale other than the current language gets one entry tied to the
            // article. With English, French and German enabled while editing in English, two
            // entries result.
            Dictionary<string, DotNetNuke.Services.Localization.Locale> _SupportedLocales = DotNetNuke.ComponentModel.ComponentBase<DotNetNuke.Services.Localization.ILocaleController, DotNetNuke.Services.Localization.LocaleController>.Instance.GetLocales(PortalId);
            List<LocaleEntity> LinkLocales = new List<LocaleEntity>();
            foreach (KeyValuePair<string, DotNetNuke.Services.Localization.Locale> k in _SupportedLocales)
            {
                if (language != k.Value.Code)
                {
                    LinkLocales.Add(new LocaleEntity(k.Value, Article));
                }
            }
            return LinkLocales;
        }

        private void BindRepeaterLanguageLinks()
        {
            // Bound only on the first load. UpdateLanguageLinks rebuilds the same locale list on
            // save to match the posted rows.
            RepeaterLanguageLinks.DataSource = GetLanguageLinks(ArticleItem);
            RepeaterLanguageLinks.DataBind();
        }

        /// <summary>
        /// UpdateLanguageLinks
        /// </summary>
        public void UpdateLanguageLinks(NorteNor_xBlog_Articles Article)
        {
            List<LocaleEntity> LinkLocales = GetLanguageLinks(Article);
            foreach (LocaleEntity en in LinkLocales)
            {
                // Each row posts LanguageLink{LanguageId} and LanguageEnable{LanguageId}. The row
                // counts as enabled only when the second value equals checked.
                string LanguageLink = WebHelper.GetStringParam(Request, string.Format("LanguageLink{0}", en.LanguageId), "", true);
                bool LanguageEnable = WebHelper.GetStringParam(Request, string.Format("LanguageEnable{0}", en.LanguageId), "", true) == "checked";

                // An existing language record is always updated, even when its link is empty. A
                // new record is inserted only when a link was entered.
                if (en.ArticleID > 0 && en.LanguageItem != null && en.LanguageItem.ID > 0)
                {
                    en.LanguageItem.ArticleLink = LanguageLink;
                    en.LanguageItem.Status = LanguageEnable ? 1 : 0;
                    en.LanguageItem.LastTime = xUserTime.UtcTime();
                    en.LanguageItem.LastUser = UserId;
                    en.LanguageItem.Update();
                }
                else if (!string.IsNullOrEmpty(LanguageLink))
                {
                    NorteNor_xBlog_Articles_Language itemLanguage = new NorteNor_xBlog_Articles_Language();
                    itemLanguage.Language = en.Code;
                    itemLanguage.ArticleLink = LanguageLink;
                    itemLanguage.ArticleID = Article.ID;
                    itemLanguage.LastTime = itemLanguage.CreateTime = xUserTime.UtcTime();
                    itemLanguage.LastUser = itemLanguage.CreateUser = UserId;
                    itemLanguage.ModuleId = ModuleId;
                    itemLanguage.PortalId = PortalId;
                    itemLanguage.Status = LanguageEnable ? 1 : 0;
                    itemLanguage.Insert();
                }
            }
        }

        private void BindGroupsToPage()
        {
            // Uses the configured groups. When there are none, the distinct Group names of the
            // item settings are used, in order of first appearance.
            List<GroupEntity> _ItemGroupDB = Setting_ItemGroupDB;
            if (_ItemGroupDB == null || _ItemGroupDB.Count <= 0)
            {
                if (_ItemGroupDB == null) _ItemGroupDB = new List<GroupEntity>();
                foreach (SettingEntity ItemSetting in Setting_ItemSettingDB)
                {
                    if (!_ItemGroupDB.Exists(r1 => r1.Name == ItemSetting.Group))
                    {
                        _ItemGroupDB.Add(new GroupEntity { Name = ItemSetting.Group });
                    }
                }
            }

            // divOptions becomes visible only when at least one group exists, and SaveDataItem
            // relies on that flag to decide whether to rewrite Options.
            if (_ItemGroupDB != null && _ItemGroupDB.Count > 0)
            {
                RepeaterGroup.DataSource = _ItemGroupDB;
                RepeaterGroup.DataBind();
                divOptions.Visible = true;
            }
        }

        private void BindOptionsToPage(Repeater RepeaterOptions, string Group, out int OptionCount)
        {
            OptionCount = 0;
            List<SettingEntity> _ItemSettingDB = Setting_ItemSettingDB;
            if (_ItemSettingDB != null && _ItemSettingDB.Count > 0)
            {
                // Only this group's settings are bound. Their count lets
                // RepeaterGroup_ItemDataBound hide groups that turn out empty.
                _ItemSettingDB = _ItemSettingDB.FindAll(r1 => r1.Group == Group);
                OptionCount = _ItemSettingDB.Count;

                RepeaterOptions.DataSource = _ItemSettingDB;
                RepeaterOptions.DataBind();
            }
        }

        /// <summary>
        /// SetItemSettings
        /// </summary>
        public string SetItemSettings()
        {

            // Reads each setting's posted value through ControlHelper and serializes the Name and
            // value pairs in the same list form that ItemSettings deserializes. With no settings,
            // an empty list is serialized.
            List<SettingEntity> _UserSettingDB = Setting_ItemSettingDB;
            List<KeyValueEntity> _ItemSettings = new List<KeyValueEntity>();
            if (_UserSettingDB != null && _UserSettingDB.Count > 0)
            {
                ControlHelper ControlHelper = new ControlHelper(ModuleId);
                foreach (SettingEntity Setting in _UserSettingDB)
                {
                    KeyValueEntity KeyValue = new KeyValueEntity();
                    KeyValue.Key = Setting.Name;
                    KeyValue.Value = ControlHelper.GetWebFormValue(Setting, this);

                    _ItemSettings.Add(KeyValue);
                }
            }
            return ConvertTo.Serialize<List<KeyValueEntity>>(_ItemSettings);
        }

        #region thread

        /// <summary>
        /// ThreadUpdateTag
        /// </summary>
        /// <param name="Article"></param>
        public void ThreadUpdateTag(object Article)
        {
            // Runs on a pool thread with the saved article as its state object. A state of another
            // type, or an unsaved article, is ignored.
            NorteNor_xBlog_Articles _Article = Article as NorteNor_xBlog_Articles;
            if (_Article != null && _Article.ID > 0)
            {
                NorteNor_xBlog_Tags.Update(_Article);
            }
        }

        /// <summary>
        /// ThreadUpdateCategorys
        /// </summary>
        /// <param name="KeyValue"></param>
        public void ThreadUpdateCategorys(object KeyValue)
        {
            // Key is the article ID as text and is parsed back with int.Parse. Value is the posted
            // category ID string passed to the relationship update.
            KeyValueEntity _KeyValue = KeyValue as KeyValueEntity;
            if (_KeyValue != null && !string.IsNullOrEmpty(_KeyValue.Key))
            {
                NorteNor_xBlog_Category_Relationships.Update(int.Parse(_KeyValue.Key), _KeyValue.Value.ToString());
            }
        }

        public void ThreadUpdateAlbums(object KeyValue)
        {
            KeyValueEntity _KeyValue = KeyValue as KeyValueEntity;
            if (_KeyValue != null && !string.IsNullOrEmpty(_KeyValue.Key))
            {
                // The last argument 0 selects gallery items, matching the Type that GetFileList
                // gives gallery entries.
                NorteNor_xBlog_Articles_Files.Update(int.Parse(_KeyValue.Key), _KeyValue.Value as List<NorteNor_xBlog_Articles_Files>, 0);
            }
        }

        public void ThreadUpdateAttachments(object KeyValue)
        {
            KeyValueEntity _KeyValue = KeyValue as KeyValueEntity;
            if (_KeyValue != null && !string.IsNullOrEmpty(_KeyValue.Key))
            {
                // The last argument 1 selects attachments, matching the Type that GetFileList
                // gives non-gallery entries.
                NorteNor_xBlog_Articles_Files.Update(int.Parse(_KeyValue.Key), _KeyValue.Value as List<NorteNor_xBlog_Articles_Files>, 1);
            }
        }

        /// <summary>
        /// ThreadPingServices
        /// </summary>
        public void ThreadPingServices(object oPingInfo)
        {
            PingArticleInfo ArticleEntity = oPingInfo as PingArticleInfo;
            // Pings are sent only when the info object carries a page URL. Each configured service
            // URL is passed to PingHelper together.
            if (ArticleEntity != null && !string.IsNullOrEmpty(ArticleEntity.PageUrl))
            {
                PingHelper ping = new PingHelper(ArticleEntity);
                ping.SendPing(ArticleEntity.Urls);
            }
        }
        #endregion

        #endregion
    }
}
