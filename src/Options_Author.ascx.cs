using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DotNetNuke.Common;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;

namespace NorteNor.Modules.xBlog
{
    public class Options_Author : basePortalModule
    {
        #region 变量

        private MessageTips mTips = new MessageTips();
        private static ModuleController controller = new ModuleController();

        #endregion

        #region 控件
        protected UserControl dshSettings;
        protected HtmlTable tbSettings;
        protected UserControl lblDisplayNumber;
        protected TextBox txtDisplayNumber;
        protected LinkButton cmdUpdate;
        protected LinkButton cmdCancel;
        #endregion

        #region

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Page.IsPostBack == false)
            {
                try
                {
                    //获取数据
                    BindDataItem();
                    //加载脚本文件
                    LoadManagerScript();
                }
                catch (Exception exc)
                {
                    Exceptions.ProcessModuleLoadException(this, exc);
                }
            }
        }
        #endregion

        #region 事件 - cmdUpdate_Click

        /// <summary>
        /// Handles the Click event of the cmdUpdate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                //绑定数据
                this.SetDataItem();

                Response.Redirect(this.EditUrl("Options"), true);
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        #endregion

        #region  cmdCancel_Click

        /// <summary>
        /// Handles the Click event of the cmdCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(Globals.NavigateURL(), true);
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void BindDataItem()
        {
            //绑定数量
            this.txtDisplayNumber.Text = this.Settings["xBlog_Author_DisplayNumber"] != null && !String.IsNullOrEmpty(this.Settings["xBlog_Author_DisplayNumber"].ToString()) ? Convert.ToString(this.Settings["xBlog_Author_DisplayNumber"]) : "5";
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        private void SetDataItem()
        {
            controller.UpdateModuleSetting(this.ModuleId, "xBlog_Author_DisplayNumber", this.txtDisplayNumber.Text.Trim());

            this.mTips.IsPostBack = true;
            this.mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, new string[] { "" });

            this.SynchronizeModule();
        }

        #endregion


    }
}
