/*
 * Shows and saves the blog module's general options: paging, ping service, feed, sitemap, avatars,
 * article review, search indexing, the detail-page binding and which roles or users may manage the
 * module. On the first load BindPageItem fills the lists from enum types, module permissions and
 * generated sitemap and stylesheet hints, then BindDataItem reads each setting from Settings with
 * a default and fills or selects the matching control. On save, SetDataItem writes every control
 * back through a static ModuleController, turns off module caching through the module controller
 * service, shows a success tip and resynchronizes the module before redirecting to the settings
 * view.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Security;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Framework;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using NorteNor.Modules.xBlog.Components;

namespace NorteNor.Modules.xBlog
{
    using DotNetNuke.Entities.Content;
    using DotNetNuke.Entities.Controllers;
    using DotNetNuke.Entities.Tabs;

    /// <summary>
    ///  选项页面
    /// </summary>
    public partial class Manager_Options : basePortalModule
    {
        MessageTips mTips = new MessageTips();

        #region PageLoad

        /// <summary>
        /// 来自页面的数据加载页面时
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps posted selections from being overwritten by
            // stored values before the save handler reads them.
            if (Page.IsPostBack == false)
            {
                try
                {
                    // Lists must be populated before BindDataItem selects stored values in them,
                    // including cblManagerModule, whose items come from module permissions.
                    BindPageItem();
                    BindDataItem();
                }
                catch (Exception exc)
                {
                    ProcessModuleLoadException(exc);
                }
            }
        }
        #endregion

        #region event click

        /// <summary>
        /// 保存操作
        /// </summary>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                SetDataItem();
                // Passing false keeps the request running instead of aborting the thread, so the
                // redirect does not land in the catch block.
                Response.Redirect(xUrl("Setting"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// 取消操作
        /// </summary>
        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel writes nothing and calls xUrl with no argument, unlike the save path,
                // which passes Setting.
                Response.Redirect(xUrl(), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        #endregion

        #region datafrom
        private void BindDataItem()
        {
            // Most reads here treat a missing or empty value as unset and use the literal default,
            // such as 10 posts per page.
            txtPageSize.Text = Settings["xBlog_PageSize"] != null && !string.IsNullOrEmpty(Settings["xBlog_PageSize"].ToString()) ? Convert.ToString(Settings["xBlog_PageSize"]) : "10";
            cbEnablePingService.Checked = Settings["xBlog_EnablePingService"] != null && !string.IsNullOrEmpty(Settings["xBlog_EnablePingService"].ToString()) ? Convert.ToBoolean(Settings["xBlog_EnablePingService"]) : false;
            // A default ping address is shown when none is stored.
            txtPingService.Text = Settings["xBlog_PingService"] != null && !string.IsNullOrEmpty(Settings["xBlog_PingService"].ToString()) ? Convert.ToString(Settings["xBlog_PingService"]) : "http://blogsearch.google.com/ping/RPC2";
            //rss
            txtFeedSize.Text = Settings["xBlog_FeedSize"] != null && !string.IsNullOrEmpty(Settings["xBlog_FeedSize"].ToString()) ? Convert.ToString(Settings["xBlog_FeedSize"]) : "50";
            // Only null is replaced here, so a stored empty string stays empty; for the two
            // stylesheet boxes that is the same as the default.
            txtRssStylesheet.Text = Settings["xBlog_Stylesheet"] != null ? Convert.ToString(Settings["xBlog_Stylesheet"]) : "";
            txtRssStylexsl.Text = Settings["xBlog_Stylexsl"] != null ? Convert.ToString(Settings["xBlog_Stylexsl"]) : "";
            // SetDataItem stores booleans with bool.ToString, giving True or False, which
            // Convert.ToBoolean reads back; a missing key defaults to true here.
            cbFeedFillExcerpt.Checked = Settings["xBlog_FeedFillExcerpt"] != null ? Convert.ToBoolean(Settings["xBlog_FeedFillExcerpt"]) : true;
            cbFeedDisplayReadMore.Checked = Settings["xBlog_FeedReadMore"] != null ? Convert.ToBoolean(Settings["xBlog_FeedReadMore"]) : true;
            cbFeedDisplayPicture.Checked = Settings["xBlog_FeedPicture"] != null ? Convert.ToBoolean(Settings["xBlog_FeedPicture"]) : true;
            // Value 1 is the default picture-link option; it is matched against the enum values
            // bound in BindPageItem.
            WebHelper.SelectedListByValue(rblFeedPictureLink, Settings["xBlog_FeedPictureLink"] != null ? Convert.ToInt32(Settings["xBlog_FeedPictureLink"]) : 1);
            txtAvatarSize.Text = Settings["xBlog_AvatarSize"] != null && !string.IsNullOrEmpty(Settings["xBlog_AvatarSize"].ToString()) ? Convert.ToString(Settings["xBlog_AvatarSize"]) : "62";
            //sitemap
            txtSitemapSize.Text = Settings["xBlog_SitemapSize"] != null && !string.IsNullOrEmpty(Settings["xBlog_SitemapSize"].ToString()) ? Convert.ToString(Settings["xBlog_SitemapSize"]) : "300";
            // Sitemap defaults are 300 entries and priority 0.5; the priority stays text and is
            // not parsed here.
            txtSitemapPriority.Text = Settings["xBlog_SitemapPriority"] != null && !string.IsNullOrEmpty(Settings["xBlog_SitemapPriority"].ToString()) ? Convert.ToString(Settings["xBlog_SitemapPriority"]) : "0.5";
            cbSitemapIncludeCategoryURLs.Checked = Settings["xBlog_SitemapIncludeCategoryURLs"] != null && !string.IsNullOrEmpty(Settings["xBlog_SitemapIncludeCategoryURLs"].ToString()) ? Convert.ToBoolean(Settings["xBlog_SitemapIncludeCategoryURLs"]) : true;
            //select
            WebHelper.SelectedListByValue(rblFeedExcerpt, Settings["xBlog_FeedExcerpt"] != null && !string.IsNullOrEmpty(Settings["xBlog_FeedExcerpt"].ToString()) ? Convert.ToInt32(Settings["xBlog_FeedExcerpt"]) : 0);
            // Avatar type and rating default to the item with value 2, the default avatar to 0 and
            // the list sort to 1.
            WebHelper.SelectedListByValue(rblAvatarType, Settings["xBlog_AvatarType"] != null && !string.IsNullOrEmpty(Settings["xBlog_AvatarType"].ToString()) ? Convert.ToInt32(Settings["xBlog_AvatarType"]) : 2);
            WebHelper.SelectedListByValue(rblAvatarRating, Settings["xBlog_AvatarRating"] != null && !string.IsNullOrEmpty(Settings["xBlog_AvatarRating"].ToString()) ? Convert.ToInt32(Settings["xBlog_AvatarRating"]) : 2);
            WebHelper.SelectedListByValue(rblDefaultAvatar, Settings["xBlog_DefaultAvatar"] != null && !string.IsNullOrEmpty(Settings["xBlog_DefaultAvatar"].ToString()) ? Convert.ToInt32(Settings["xBlog_DefaultAvatar"]) : 0);
            WebHelper.SelectedListByValue(rblListSort, Settings["xBlog_ListSort"] != null && !string.IsNullOrEmpty(Settings["xBlog_ListSort"].ToString()) ? Convert.ToInt32(Settings["xBlog_ListSort"]) : 1);
            // Selected by text because SetDataItem stores the chosen item's Text for this key, so
            // a stored value such as daily matches the item text directly.
            WebHelper.SelectedListByText(ddlSitemapChangefreq, Settings["xBlog_SitemapChangefreq"] != null && !string.IsNullOrEmpty(Settings["xBlog_SitemapChangefreq"].ToString()) ? Convert.ToString(Settings["xBlog_SitemapChangefreq"]) : "daily");
            cbEnablePublishTime.Checked = Settings["xBlog_EnablePublishTime"] != null && !string.IsNullOrEmpty(Settings["xBlog_EnablePublishTime"].ToString()) ? Convert.ToBoolean(Settings["xBlog_EnablePublishTime"]) : true;
            cbArticleCheck.Checked = Settings["xBlog_ArticleCheck"] != null && !string.IsNullOrEmpty(Settings["xBlog_ArticleCheck"].ToString()) ? Convert.ToBoolean(Settings["xBlog_ArticleCheck"]) : true;
            cbReviewNotification.Checked = Settings["xBlog_ReviewNotification"] != null ? Convert.ToBoolean(Settings["xBlog_ReviewNotification"]) : false;

            //multimodule
            var manageModuleString = Settings["xBlog_ManagerModule"] != null && !string.IsNullOrEmpty(Settings["xBlog_ManagerModule"].ToString()) ? Convert.ToString(Settings["xBlog_ManagerModule"]) : "";
            if (!string.IsNullOrEmpty(manageModuleString))
            {
                for (int i = 0; i < cblManagerModule.Items.Count; i++)
                {
                    // Stored as a comma-led list such as ",role:Editors,user:12", so a match is
                    // looked up with a leading comma. A trailing comma is added to both sides so
                    // "user:1" does not match inside ",user:12".
                    if ((manageModuleString + ",").IndexOf(string.Format(",{0},", cblManagerModule.Items[i].Value)) >= 0) cblManagerModule.Items[i].Selected = true;
                }
            }

            //sea
            cbSearchable.Checked = Settings["xBlog_Searchable"] != null && !string.IsNullOrEmpty(Settings["xBlog_Searchable"].ToString()) ? Convert.ToBoolean(Settings["xBlog_Searchable"]) : true;
            // An unset searchable count defaults to 10000000.
            txtSearchableCount.Text = Settings["xBlog_SearchableCount"] != null && !string.IsNullOrEmpty(Settings["xBlog_SearchableCount"].ToString()) ? Convert.ToString(Settings["xBlog_SearchableCount"]) : "10000000";
            // ViewSettingT reads a typed setting with the given default; these three default to
            // false.
            cbSearchSummary.Checked = ViewSettingT("xBlog_SearchSummary", false);
            cbSearchContentText.Checked = ViewSettingT("xBlog_SearchContentText", false);
            cbSearchTags.Checked = ViewSettingT("xBlog_SearchTags", false);

            //detail 
            WebHelper.SelectedListByValue(rblDetailPage, Settings["xBlog_DetailPage"] != null && !string.IsNullOrEmpty(Settings["xBlog_DetailPage"].ToString()) ? Convert.ToInt32(Settings["xBlog_DetailPage"]) : 0);
            // Ids of a details module and its tab, with 0 meaning unset.
            int detailsModuleID = ViewSettingT("xBlog_Details_Bind_ModuleID", 0);
            int detailsTabID = ViewSettingT("xBlog_Details_Bind_TabID", 0);
            // With a bound module the link text becomes 'TabName -> ModuleName '; for example, tab
            // id 5 named Blog and a module named Details give 'Blog -> Details ' and a link to tab
            // 5. The link target is set whenever the tab id is positive, the tab name only when
            // the tab is found, and the module name only when the module is found.
            if (detailsModuleID > 0)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (detailsTabID > 0)
                {
                    hlDetailPath.NavigateUrl = DotNetNuke.Common.Globals.NavigateURL(detailsTabID);
                    TabController ctlTab = new TabController();
                    TabInfo objTab = ctlTab.GetTab(detailsTabID);
                    if (objTab != null && objTab.TabID > 0)
                    {
                        sb.AppendFormat("{0} -> ", objTab.LocalizedTabName);
                    }
                }

                var moduleController = new DotNetNuke.Entities.Modules.ModuleController();
                var moduleInfo = moduleController.GetModule(detailsModuleID);
                if (moduleInfo != null && moduleInfo.ModuleID > 0)
                {
                    sb.AppendFormat("{0} ", ModuleProperty(moduleInfo, "ModuleName"));
                }

                hlDetailPath.Text = sb.ToString();
            }
            else
            {
                // Without a bound module the link shows the localized hint text and is not given a
                // target here.
                hlDetailPath.Text = ViewResourceText("lblRelatedDetailModule", "You have not related it in NorteNor.xBlog.ArticleDetails module.");
            }

        }

        /// <summary>
        /// Every setting is written as a string under the same keys BindDataItem reads; text boxes
        /// are trimmed and otherwise stored as typed.
        /// </summary>
        private void SetDataItem()
        {
            //base
            controller.UpdateModuleSetting(ModuleId, "xBlog_PageSize", txtPageSize.Text.Trim());
            // List values are read by SelectedIndex; with no item selected the index is -1, the
            // indexer throws, and the catch in cmdUpdate_Click reports it with the earlier keys
            // already written.
            controller.UpdateModuleSetting(ModuleId, "xBlog_ListSort", rblListSort.Items[rblListSort.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_EnablePingService", cbEnablePingService.Checked.ToString());
            controller.UpdateModuleSetting(ModuleId, "xBlog_PingService", txtPingService.Text.Trim());
            //rss
            controller.UpdateModuleSetting(ModuleId, "xBlog_FeedSize", txtFeedSize.Text.Trim());
            controller.UpdateModuleSetting(ModuleId, "xBlog_Stylesheet", txtRssStylesheet.Text.Trim());
            controller.UpdateModuleSetting(ModuleId, "xBlog_Stylexsl", txtRssStylexsl.Text.Trim());
            controller.UpdateModuleSetting(ModuleId, "xBlog_FeedReadMore", cbFeedDisplayReadMore.Checked.ToString());
            controller.UpdateModuleSetting(ModuleId, "xBlog_FeedPicture", cbFeedDisplayPicture.Checked.ToString());
            controller.UpdateModuleSetting(ModuleId, "xBlog_FeedPictureLink", rblFeedPictureLink.Items[rblFeedPictureLink.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_FeedFillExcerpt", cbFeedFillExcerpt.Checked.ToString());
            //sitemap
            controller.UpdateModuleSetting(ModuleId, "xBlog_SitemapSize", txtSitemapSize.Text.Trim());
            controller.UpdateModuleSetting(ModuleId, "xBlog_SitemapPriority", txtSitemapPriority.Text.Trim());
            controller.UpdateModuleSetting(ModuleId, "xBlog_SitemapChangefreq", ddlSitemapChangefreq.Items[ddlSitemapChangefreq.SelectedIndex].Text);
            controller.UpdateModuleSetting(ModuleId, "xBlog_SitemapIncludeCategoryURLs", cbSitemapIncludeCategoryURLs.Checked.ToString());

            controller.UpdateModuleSetting(ModuleId, "xBlog_EnablePublishTime", cbEnablePublishTime.Checked.ToString());
            controller.UpdateModuleSetting(ModuleId, "xBlog_FeedExcerpt", rblFeedExcerpt.Items[rblFeedExcerpt.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_AvatarType", rblAvatarType.Items[rblAvatarType.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_AvatarRating", rblAvatarRating.Items[rblAvatarRating.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_DefaultAvatar", rblDefaultAvatar.Items[rblDefaultAvatar.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_AvatarSize", txtAvatarSize.Text.Trim());
            controller.UpdateModuleSetting(ModuleId, "xBlog_ArticleCheck", cbArticleCheck.Checked.ToString());
            controller.UpdateModuleSetting(ModuleId, "xBlog_ReviewNotification", cbReviewNotification.Checked.ToString());

            //search
            controller.UpdateModuleSetting(ModuleId, "xBlog_SearchableCount", txtSearchableCount.Text.Trim());
            controller.UpdateModuleSetting(ModuleId, "xBlog_Searchable", cbSearchable.Checked.ToString());
            controller.UpdateModuleSetting(ModuleId, "xBlog_SearchSummary", cbSearchSummary.Checked.ToString());
            controller.UpdateModuleSetting(ModuleId, "xBlog_SearchContentText", cbSearchContentText.Checked.ToString());
            controller.UpdateModuleSetting(ModuleId, "xBlog_SearchTags", cbSearchTags.Checked.ToString());

            //detail 
            controller.UpdateModuleSetting(ModuleId, "xBlog_DetailPage", rblDetailPage.Items[rblDetailPage.SelectedIndex].Value);

            //multimodule
            string modules = string.Empty;
            for (int i = 0; i < cblManagerModule.Items.Count; i++)
            {
                if (cblManagerModule.Items[i].Selected) modules = string.Format("{0},{1}", modules, cblManagerModule.Items[i].Value);
            }
            controller.UpdateModuleSetting(ModuleId, "xBlog_ManagerModule", modules);

            //更新
            var objModule = ModuleConfiguration;
            objModule.CacheTime = 0;
            objModule.CacheMethod = DotNetNuke.Common.Utilities.Null.NullString;
            ServiceLocator<IModuleController, ModuleController>.Instance.UpdateModule(objModule);

            // The tip and resynchronization follow all writes, so they run only when every update
            // above has succeeded.
            mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, "");
            SynchronizeModule();
        }
        #endregion

        #region MyRegion
        /// <summary>
        /// Static, so one controller is shared by all instances and requests of this control.
        /// </summary>
        private static ModuleController controller = new ModuleController();

        /// <summary>
        /// 绑定页面所需要的列表数据
        /// </summary>
        public void BindPageItem()
        {
            // Most lists are bound straight from an enum type; the rating list goes through an
            // enum table's default view with Text and Value columns instead.
            WebHelper.BindList(rblFeedExcerpt, typeof(EnumFeedArticle));
            WebHelper.BindList(rblAvatarRating, EnumHelper.GetEnumTable(typeof(EnumAvatarRating)).DefaultView, "Text", "Value");
            WebHelper.BindList(rblAvatarType, typeof(EnumAvatarType));
            WebHelper.BindList(rblDetailPage, typeof(EnumDetailPage));
            WebHelper.BindList(rblFeedPictureLink, typeof(EnumFeedPictureLink));
            WebHelper.BindList(rblListSort, typeof(EnumListSort));

            //基础数据
            List<EnumEntity> enumList = EnumHelper.GetEnumList(typeof(EnumDefaultAvatar));
            for (int i = 0; i < enumList.Count; i++)
            {
                EnumDefaultAvatar ade = (EnumDefaultAvatar)enumList[i].Value;
                enumList[i].Text = string.Format("<img src=\"http://www.gravatar.com/avatar/00000000000000000000000000000000?d={0}&s=32\" /> {1}", ade.ToString(), enumList[i].Text);
            }
            WebHelper.BindList(rblDefaultAvatar, enumList, "Text", "Value");

            //multimodule            
            List<KeyValueEntity> dataModules = new List<KeyValueEntity>();
            // Offers one entry per role or user with an allowing permission on this module; the
            // list is bound only when permissions exist, otherwise it stays empty and saving
            // stores an empty string.
            if (ModuleConfiguration.ModulePermissions != null && ModuleConfiguration.ModulePermissions.Count > 0)
            {
                foreach (PermissionInfoBase pi in ModuleConfiguration.ModulePermissions)
                {
                    if (pi.AllowAccess)
                    {
                        if (!dataModules.Exists(r => r.Value.ToString().ToLower() == string.Format("role:{0}", pi.RoleName) || r.Value.ToString().ToLower() == string.Format("user:{0}", pi.UserID)))
                        {
                            // A UserID of -1 is treated as a role permission, keyed 'role: Name'
                            // with value role:Name; any other id is a user permission, keyed
                            // 'user: Username' with value user:ID, the forms the stored list
                            // holds. An entry whose display key already exists is skipped, so a
                            // role granted several permissions appears once.
                            if (pi.UserID == -1)
                            {
                                if (!dataModules.Exists(r => r.Key == string.Format("role: {0}", pi.RoleName)))
                                {
                                    dataModules.Add(new KeyValueEntity(string.Format("role: {0}", pi.RoleName), string.Format("role:{0}", pi.RoleName)));
                                }
                            }
                            else
                            {
                                if (!dataModules.Exists(r => r.Key == string.Format("user: {0}", pi.Username)))
                                {
                                    dataModules.Add(new KeyValueEntity(string.Format("user: {0}", pi.Username), string.Format("user:{0}", pi.UserID)));
                                }
                            }
                        }
                    }
                }
                WebHelper.BindList(cblManagerModule, dataModules, "Key", "Value");
            }


            //Sitemap
            TemplateFormat format = new TemplateFormat(this);
            string sitemapUrl = format.GoSitemapUrl();
            if (sitemapUrl.ToLower().IndexOf("http://") < 0 && sitemapUrl.ToLower().IndexOf("https://") < 0)
            {
                sitemapUrl = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(), sitemapUrl, IsSSL ? "https" : "http");
            }
            // The same address is used as both link target and link text, and it opens in a new
            // window.
            liSitemapUrl.Text = string.Format("<a href=\"{0}\" title=\"sitemap url\" target=\"_blank\">{0}</a>  ", sitemapUrl);
            WebHelper.BindList(ddlSitemapChangefreq, typeof(EnumSitemapChangefreq));

            //RSS
            liRssStylesheet.Text = string.Format(ViewHelp("lblRssStylesheet", "E.g. '{0}'"), string.Format("{0}Resource/css/rss_style.css", ModulePath));
            liRssStylexsl.Text = string.Format(ViewHelp("liRssStylexsl", "E.g. '{0}'"), string.Format("{0}Resource/css/rss_style.xsl", ModulePath));

        }
        #endregion


    }
}
