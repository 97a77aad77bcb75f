/*
 * Shows and saves the comment settings of one blog module instance. On the first, non-postback
 * load, BindPageItem fills the radio lists and drop-down from enum types, then BindDataItem
 * selects the stored values from the module's Settings, using a default when a key is missing or
 * empty. Saving runs SetDataItem, which writes each control's value under the same keys through a
 * static ModuleController, shows a success tip and resynchronizes the module, and then redirects
 * to the comment settings view; cancelling redirects to the settings view without writing.
 */
using System;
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
    /// <summary>
    ///  选项页面
    /// </summary>
    public partial class Manager_Option_Comment : basePortalModule
    {
        MessageTips mTips = new MessageTips();

        #region PageLoad

        /// <summary>
        /// 来自页面的数据加载页面时
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding runs only on the first request, so on postback the controls keep what the
            // user posted and cmdUpdate_Click saves the edited values, not freshly reloaded ones.
            if (Page.IsPostBack == false)
            {
                try
                {
                    // Lists must be filled before BindDataItem, because selecting a stored value
                    // needs its item to exist.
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
                // Passing false lets the request finish instead of aborting the thread, so the
                // redirect itself does not land in the catch block.
                Response.Redirect(xUrl("CommentSettings"), false);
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
                Response.Redirect(xUrl("Setting"), false);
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
            // A key that is absent or empty falls back to a default: 15 for the comment count, and
            // for the lists the item whose value is 0. A stored value that is not a number makes
            // Convert.ToInt32 throw, and Page_Load's catch reports it.
            txtNumberComments.Text = Settings["xBlog_NumberComments"] != null && !string.IsNullOrEmpty(Settings["xBlog_NumberComments"].ToString()) ? Convert.ToString(Settings["xBlog_NumberComments"]) : "15";
            WebHelper.SelectedListByValue(rblLoginComment, Settings["xBlog_LoginComment"] != null && !string.IsNullOrEmpty(Settings["xBlog_LoginComment"].ToString()) ? Convert.ToInt32(Settings["xBlog_LoginComment"]) : 0);
            WebHelper.SelectedListByValue(rblEnabledComment, Settings["xBlog_EnabledComment"] != null && !string.IsNullOrEmpty(Settings["xBlog_EnabledComment"].ToString()) ? Convert.ToInt32(Settings["xBlog_EnabledComment"]) : 0);
            WebHelper.SelectedListByValue(rblCommentNotification, Settings["xBlog_CommentNotification"] != null && !string.IsNullOrEmpty(Settings["xBlog_CommentNotification"].ToString()) ? Convert.ToInt32(Settings["xBlog_CommentNotification"]) : 0);
            WebHelper.SelectedListByValue(ddlCommentInitialstate, Settings["xBlog_CommentInitialstate"] != null && !string.IsNullOrEmpty(Settings["xBlog_CommentInitialstate"].ToString()) ? Convert.ToInt32(Settings["xBlog_CommentInitialstate"]) : 0);
            WebHelper.SelectedListByValue(rblCommentService, Settings["xBlog_CommentService"] != null && !string.IsNullOrEmpty(Settings["xBlog_CommentService"].ToString()) ? Convert.ToInt32(Settings["xBlog_CommentService"]) : 0);
            txtDisqusShortname.Text = Settings["xBlog_Comment_DisqusShortname"] != null && !string.IsNullOrEmpty(Settings["xBlog_Comment_DisqusShortname"].ToString()) ? Convert.ToString(Settings["xBlog_Comment_DisqusShortname"]) : "nortenor";
        }

        private void SetDataItem()
        {
            //base
            controller.UpdateModuleSetting(ModuleId, "xBlog_NumberComments", txtNumberComments.Text.Trim());
            // Values are read by SelectedIndex; with no item selected the index is -1 and the
            // indexer throws, and cmdUpdate_Click's catch reports it with the keys before it
            // already written.
            controller.UpdateModuleSetting(ModuleId, "xBlog_LoginComment", rblLoginComment.Items[rblLoginComment.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_EnabledComment", rblEnabledComment.Items[rblEnabledComment.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_CommentNotification", rblCommentNotification.Items[rblCommentNotification.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_CommentInitialstate", ddlCommentInitialstate.Items[ddlCommentInitialstate.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_Comment_DisqusShortname", txtDisqusShortname.Text); ;
            controller.UpdateModuleSetting(ModuleId, "xBlog_CommentService", rblCommentService.Items[rblCommentService.SelectedIndex].Value);
            mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, "");
            SynchronizeModule();
        }
        #endregion

        #region MyRegion
        /// <summary>
        /// Static, so one controller is shared by every instance of this control and every request.
        /// </summary>
        private static ModuleController controller = new ModuleController();

        /// <summary>
        /// 绑定页面所需要的列表数据
        /// </summary>
        public void BindPageItem()
        {
            // SetDataItem stores each chosen item's Value, so the enum values bound here are what
            // the settings keys hold.
            WebHelper.BindList(rblLoginComment, typeof(EnumYesNo));
            WebHelper.BindList(rblEnabledComment, typeof(EnumYesNo));
            WebHelper.BindList(rblCommentNotification, typeof(EnumYesNo));
            WebHelper.BindList(ddlCommentInitialstate, typeof(EnumCommentStatus));
            WebHelper.BindList(rblCommentService, typeof(EnumCommentService));
        }
        #endregion


    }
}
