/*
 * Settings control that lets the user pick dashboard categories. It fills a list box with the
 * categories of Settings_ModuleID plus an 'All Categories' item, then selects the values stored in
 * the 'xBlog_DashBoard_ChooseCategories' setting. UpdateSettings saves the list box's raw posted
 * value back to that setting. Binding happens only on the first load.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_DashBoardOptionCategories : baseModuleSettings
    {
        #region Private Memebers

        /// <summary>
        /// Loads the initial data.
        /// </summary>
        private void BindDataToPage()
        {
            NorteNor.Modules.xBlog.WebControls.CategoryDropDownTree dropList = new WebControls.CategoryDropDownTree();
            List<NorteNor_xBlog_Categorys> resultList = NorteNor_xBlog_Categorys.FindAllByModuleID(Settings_ModuleID, -1);
            dropList.DropDownTree.BindToDropDownList(lboxChooseCategories, resultList);

            // 插入默认项
            WebHelper.BindItem(lboxChooseCategories, "All Categories", "");

            // 已绑定当前的值
            List<string> CategoryIDlist = WebHelper.GetList(Settings["xBlog_DashBoard_ChooseCategories"] != null
                ? Convert.ToString(Settings["xBlog_DashBoard_ChooseCategories"]) : "");
            // With stored IDs, every item's Selected flag is set by whether its value is in the
            // list, which also clears unmatched items. With nothing stored, 'All Categories' is
            // selected by its text.
            if (CategoryIDlist != null && CategoryIDlist.Count > 0)
            {
                foreach (ListItem li in lboxChooseCategories.Items)
                {
                    li.Selected = CategoryIDlist.Contains(li.Value);
                }
            }
            else // 所有分类
            {
                WebHelper.SelectedListByText(lboxChooseCategories, "All Categories");
            }
        }

        #endregion

        #region Base Method

        /// <summary>
        /// 加载配置
        /// </summary>
        public override void LoadSettings()
        {
            try
            {
                if (!IsPostBack)
                {
                    BindDataToPage();
                }
            }
            catch (System.Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// 更新配置
        /// </summary>
        public override void UpdateSettings()
        {
            try
            {
                DotNetNuke.Entities.Modules.ModuleController cachedTimeController = new DotNetNuke.Entities.Modules.ModuleController();
                // Reads the posted value by the list box's UniqueID. When several items are
                // selected, the values arrive comma-joined.
                string _ChooseCategories = WebHelper.GetStringParam(Request, lboxChooseCategories.UniqueID, "", true);
                cachedTimeController.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_ChooseCategories", _ChooseCategories);
            }
            catch (System.Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion

        /// <summary>
        /// Reruns the full binding, so the selection comes from the saved setting rather than from
        /// this postback.
        /// </summary>
        protected void rblDataListType_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindDataToPage();
        }
    }
}
