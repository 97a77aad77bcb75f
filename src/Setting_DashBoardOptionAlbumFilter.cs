/*
 * A settings panel for the dashboard's album filter, loaded and saved through the LoadSettings and
 * UpdateSettings overrides. On the first request, loading fills the display size and binds the
 * sequence list from EnumArticleSequence. It also selects the stored albums display option and
 * builds a multi-select category list with an extra "All Categories" item. Saving always writes
 * the display size, but writes each other setting only when its surrounding div is visible, so
 * hidden sections keep their stored values.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DotNetNuke;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Security;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;

namespace NorteNor.Modules.xBlog
{
    public class Setting_DashBoardOptionAlbumFilter : baseModuleSettings
    {
        protected TextBox txtDisplaySize;
        protected HtmlGenericControl divChooseCategories;
        protected ListBox lboxChooseCategories;
        protected HtmlGenericControl divSequence;
        protected RadioButtonList rblSequence;
        protected HtmlGenericControl divAlbumsDisplay;
        protected RadioButtonList rblAlbumsDisplay;

        #region Page Action
        private void BindDataToPage()
        {
            // Only null is checked here. A stored empty string shows as empty, and a missing
            // setting shows "0".
            txtDisplaySize.Text = Settings["xBlog_DashBoard_DisplaySize"] != null ? Convert.ToString(Settings["xBlog_DashBoard_DisplaySize"]) : "0";
            WebHelper.BindList(rblSequence, typeof(EnumArticleSequence));
            WebHelper.SelectedListByValue(rblSequence, Settings["xBlog_DashBoard_ArticleSequence"] != null ? Convert.ToInt32(Settings["xBlog_DashBoard_ArticleSequence"]) : 0);
            // The stored option is selected only if an item with that value exists; otherwise the
            // selection set in markup remains.
            ListItem liAlbumsDisplay = rblAlbumsDisplay.Items.FindByValue(Settings["xBlog_DashBoard_AlbumsDisplay"] != null ? Convert.ToString(Settings["xBlog_DashBoard_AlbumsDisplay"]) : "");
            if (liAlbumsDisplay != null)
            {
                rblAlbumsDisplay.ClearSelection();
                liAlbumsDisplay.Selected = true;
            }
            // Categories come from Settings_ModuleID, and the "All Categories" item added next
            // carries an empty value.
            WebHelper.BindList<NorteNor_xBlog_Categorys>(lboxChooseCategories, NorteNor_xBlog_Categorys.FindAllByModuleID(Settings_ModuleID), "Name", "ID");
            WebHelper.BindItem(lboxChooseCategories, "All Categories", "");
            // Stored IDs are split by WebHelper.GetList, and each item is selected exactly when
            // its value is among them, so several categories can be selected at once. With nothing
            // stored, "All Categories" is selected.
            List<string> lCategoryIDs = WebHelper.GetList(Settings["xBlog_DashBoard_ChooseCategories"] != null ? Convert.ToString(Settings["xBlog_DashBoard_ChooseCategories"]) : "");
            if (lCategoryIDs != null && lCategoryIDs.Count > 0)
            {
                foreach (ListItem ListItem in lboxChooseCategories.Items)
                {
                    ListItem.Selected = lCategoryIDs.Contains(ListItem.Value);
                }
            }
            else
            {
                WebHelper.SelectedListByText(lboxChooseCategories, "All Categories");
            }
        }

        #endregion
        #region Base Method
        /// <summary>
        /// 方法: Load
        /// 作用: 加载页面
        /// 时间: 2010年1月11日16:35:16
        /// </summary>
        public override void LoadSettings()
        {
            try
            {
                // Binding only on the first request keeps the posted choices for UpdateSettings to
                // read.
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
        /// 方法: Update
        /// 作用: 绑定保存状态
        /// 时间: 2010年1月11日16:35:41
        /// </summary>
        public override void UpdateSettings()
        {
            try
            {
                ModuleController objModules = new ModuleController();

                objModules.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_DisplaySize", txtDisplaySize.Text);

                // A visible sequence list must have a selection, because its Items indexer is used
                // without a check.
                if (divSequence.Visible)
                {
                    objModules.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_ArticleSequence", rblSequence.Items[rblSequence.SelectedIndex].Value);
                }

                // The albums option is guarded, so with no selection the stored value is kept.
                if (divAlbumsDisplay.Visible && rblAlbumsDisplay.SelectedIndex >= 0)
                {
                    objModules.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_AlbumsDisplay", rblAlbumsDisplay.Items[rblAlbumsDisplay.SelectedIndex].Value);
                }
                //选择类目
                if (divChooseCategories.Visible)
                {
                    // Takes the raw posted value for the list box's UniqueID rather than the
                    // control's own selection. With nothing posted, the empty default is stored.
                    string Categories = WebHelper.GetStringParam(Request, lboxChooseCategories.UniqueID, "");
                    objModules.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_ChooseCategories", Categories);
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        #endregion

        #region 通知
        /// <summary>
        /// 方法: rblDataListType_SelectedIndexChanged
        /// 作用: 选择类型改变时触发
        /// 时间: 2010年1月11日16:35:49
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void rblDataListType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebinding reloads every control from the stored settings, so unsaved choices on the
            // form are replaced.
            BindDataToPage();
        }
        #endregion
    }
}
