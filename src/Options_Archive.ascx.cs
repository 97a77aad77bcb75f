using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DotNetNuke;
using DotNetNuke.Services;
using DotNetNuke.Services.Localization;
using DotNetNuke.Security;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Common;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Entities.Modules;

namespace NorteNor.Modules.xBlog
{
    /// <summary>			
    /// 文章归档			
    /// </summary>			
    public class Options_Archive : basePortalModule
    {
        protected UserControl dshSettings;
        protected HtmlTable tbSettings;
        protected UserControl lblDisplayNumber;
        protected TextBox txtDisplayNumber;
        protected LinkButton cmdUpdate;
        protected LinkButton cmdCancel;

        /// <summary>
        /// 模块控制器
        /// </summary>
        private static ModuleController controller = new ModuleController();

        /// <summary>
        /// 信息提示
        /// </summary>
        private MessageTips mTips = new MessageTips();

        #region DataBind - 数据加载相关
        /// <summary>
        /// 加载数据列表
        /// </summary>
        private void BindDataItem()
        {
            this.txtDisplayNumber.Text = Settings["xBlog_Archive_DisplayNumber"] != null && !string.IsNullOrEmpty(Settings["xBlog_Archive_DisplayNumber"].ToString()) ? Convert.ToString(Settings["xBlog_Archive_DisplayNumber"]) : "5";
        }
        #endregion

        #region DataBind - 数据保存相关
        /// <summary>
        /// 保存数据
        /// </summary>
        private void SetDataItem()
        {
            controller.UpdateModuleSetting(ModuleId, "xBlog_Archive_DisplayNumber", txtDisplayNumber.Text.Trim());
            mTips.IsPostBack = true;
            mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, new string[] { "" });
            SynchronizeModule();
        }
        #endregion

        #region 页面加载
        /// <summary>			
        /// 初始化页面内容			
        /// </summary>			
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                try
                {
                    this.BindDataItem();
                    this.LoadManagerScript();
                }
                catch (Exception exc) //模块失败处理
                {
                    Exceptions.ProcessModuleLoadException(this, exc);
                }
            }
        }
        #endregion

        #region 事件

        /// <summary>
        /// 更新文章归档显示数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetDataItem();
                Response.Redirect(EditUrl("Options"), true);
            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        /// <summary>
        /// 取消更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(Globals.NavigateURL(), true);
            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion
    }
}
