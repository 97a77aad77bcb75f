/*
 * Settings control for two dashboard values: the display size and the tag sort order. The display
 * size is shown in a text box and defaults to '10'. The sort order is a radio list built from
 * EnumTagSort and defaults to ByCountDesc. UpdateSettings stores both values as entered, and
 * binding happens only on first load.
 */
using System;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_DashBoardOptionTag : baseModuleSettings
    {
        #region Private Memebers

        /// <summary>
        /// Loads the initial data.
        /// </summary>
        private void BindDataToPage()
        {
            txtDisplaySize.Text = Settings["xBlog_DashBoard_DisplaySize"] != null
                ? Convert.ToString(Settings["xBlog_DashBoard_DisplaySize"]) : "10";
            WebHelper.BindList(rblSorting, typeof(EnumTagSort));
            // Appending "" turns a null setting into an empty string, so both a null and an empty
            // setting fall back to ByCountDesc.
            WebHelper.SelectedListByValue(rblSorting, !string.IsNullOrEmpty(Settings["xBlog_DashBoard_TagSort"] + "")
                ? Convert.ToInt32(Settings["xBlog_DashBoard_TagSort"]) : (int)EnumTagSort.ByCountDesc);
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
                // The text is stored exactly as typed, with no number check here.
                cachedTimeController.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_DisplaySize", txtDisplaySize.Text);
                // Relies on a selected item. If SelectedIndex is -1, the indexer throws and the
                // catch passes the exception to ProcessModuleLoadException.
                cachedTimeController.UpdateModuleSetting(ModuleId, "xBlog_DashBoard_TagSort", rblSorting.Items[rblSorting.SelectedIndex].Value);
            }
            catch (System.Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion
    }
}
