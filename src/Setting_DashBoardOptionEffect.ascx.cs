/*
 * Loads the dashboard article-list options from the module's stored settings into the panel's
 * controls, and writes the controls' values back as module settings on save. LoadSettings binds
 * only on the first request, so choices posted back are kept. UpdateSettings reads most values
 * from the controls but takes the tag text and category selection straight from the posted form.
 * Load and save use the same setting keys, so a key renamed in only one place stops the value from
 * round-tripping.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

using DotNetNuke;
using DotNetNuke.Data;
using DotNetNuke.Common;
using DotNetNuke.Common.Lists;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Portals;
using DotNetNuke.UI.Utilities;
using DotNetNuke.UI.Skins.Controls;
using DotNetNuke.Security.Membership;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Modules;

using NorteNor.Modules.xBlog.WebControls;


namespace NorteNor.Modules.xBlog
{
    public partial class Setting_DashBoardOptionEffect : baseModuleSettings
    {

        #region 私有方法

        private void BindDataToPage()
        {
            // When the setting is missing, ten articles are shown; otherwise the stored text goes
            // into the box unchanged.
            txtDisplaySize.Text = (this.Settings["xBlog_DashBoard_DisplaySize"] != null ? Convert.ToString(this.Settings["xBlog_DashBoard_DisplaySize"]) : "10");

            txtChooseTags.Text = (this.Settings["xBlog_DashBoard_ChooseTags"] != null ? Convert.ToString(this.Settings["xBlog_DashBoard_ChooseTags"]) : "");

            // Each list is filled from its enum type first, so the stored integer has an item to
            // select; the sequence defaults to 0 and the order to 1.
            WebHelper.BindList(rblSequence, typeof(EnumOrderBy)); WebHelper.SelectedListByValue(rblSequence, this.Settings["xBlog_DashBoard_ArticleSequence"] != null ? Convert.ToInt32(this.Settings["xBlog_DashBoard_ArticleSequence"]) : 0);
            WebHelper.BindList(rblOrder, typeof(EnumOrder)); WebHelper.SelectedListByValue(rblOrder, this.Settings["xBlog_DashBoard_Order"] != null ? Convert.ToInt32(this.Settings["xBlog_DashBoard_Order"]) : 1);

            CategoryDropDownTree ddtree = new CategoryDropDownTree();
            List<NorteNor_xBlog_Categorys> categories = NorteNor_xBlog_Categorys.FindAllByModuleID(this.Settings_ModuleID, -1);
            ddtree.DropDownTree.BindToDropDownList(lboxChooseCategories, categories);
            // The "All Categories" item is added after the tree binding and is later selected by
            // its text, not its value.
            WebHelper.BindItem(lboxChooseCategories, "All Categories", "");

            // When the stored category string yields no entries, the "All Categories" item is
            // selected instead.
            List<string> selectedCategories = WebHelper.GetList(this.Settings["xBlog_DashBoard_ChooseCategories"] != null ? Convert.ToString(this.Settings["xBlog_DashBoard_ChooseCategories"]) : "");
            if (selectedCategories != null && selectedCategories.Count > 0)
            {
                foreach (ListItem li in lboxChooseCategories.Items)
                {
                    // Every item is set, so an item whose value is not in the stored list is
                    // deselected.
                    li.Selected = selectedCategories.Contains(li.Value);
                }
            }
            else
            {
                WebHelper.SelectedListByText(lboxChooseCategories, "All Categories");
            }

            WebHelper.BindList(rblFeature, typeof(EnumTrueFalse)); WebHelper.SelectedListByValue(rblFeature, this.Settings["xBlog_DashBoard_Feature"] != null ? Convert.ToInt32(this.Settings["xBlog_DashBoard_Feature"]) : 0);
            WebHelper.BindList(rblHideOldArticles, typeof(EnumHideOldArticles)); WebHelper.SelectedListByValue(rblHideOldArticles, this.Settings["xBlog_DashBoard_HideOldArticles"] != null ? Convert.ToInt32(this.Settings["xBlog_DashBoard_HideOldArticles"]) : 0);

            cbOnlyDisplayExpiredArticles.Checked = (this.Settings["xBlog_DashBoard_OnlyDisplayExpiredArticles"] != null ? Convert.ToBoolean(this.Settings["xBlog_DashBoard_OnlyDisplayExpiredArticles"]) : false);
        }



        #endregion


        #region 事件

        public override void LoadSettings()
        {
            try
            {
                // Rebinding on a postback would rebuild the lists and reset their selections
                // before UpdateSettings reads them.
                if (!IsPostBack)
                {
                    BindDataToPage();
                }
            }
            catch (Exception exc)
            {
                // Load and save errors both go through this same handler.
                ProcessModuleLoadException(exc);
            }

        }

        public override void UpdateSettings()
        {
            try
            {
                ModuleController controller = new ModuleController();
                controller.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_DisplaySize", txtDisplaySize.Text);
                controller.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_ChooseTags", WebHelper.GetStringParam(Request, txtChooseTags.UniqueID, "", true));
                // If no item is selected, SelectedIndex is -1 and indexing throws; the catch below
                // handles it.
                controller.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_ArticleSequence", rblSequence.Items[rblSequence.SelectedIndex].Value);
                controller.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_Order", rblOrder.Items[rblOrder.SelectedIndex].Value);
                // This reads the raw posted value under the list's UniqueID. For a multi-select
                // list, that value carries every selected category as one string, which GetList
                // later splits.
                string strChooseCategories = WebHelper.GetStringParam(Request, lboxChooseCategories.UniqueID, "", true);
                controller.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_ChooseCategories", strChooseCategories);
                controller.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_Feature", rblFeature.Items[rblFeature.SelectedIndex].Value);
                controller.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_HideOldArticles", rblHideOldArticles.Items[rblHideOldArticles.SelectedIndex].Value);
                // This stores "True" or "False", which Convert.ToBoolean reads back on load.
                controller.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_OnlyDisplayExpiredArticles", cbOnlyDisplayExpiredArticles.Checked.ToString());


            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion

        /// <summary>
        /// Rebinds every control from the stored settings, so choices not yet saved are replaced.
        /// </summary>
        protected void rblDataListType_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindDataToPage();
        }
    }
}
