/*
 * Lets an administrator set two yes/no options, xBlog_SeoTitle and xBlog_FriendlyUrl, and saves
 * them as module settings. On the first load, BindPageItem fills both radio lists from EnumYesNo,
 * and BindDataItem then selects the stored values. The lists have no items until BindPageItem
 * runs, so it must come first. Update writes both choices, shows a success tip, synchronizes the
 * module and redirects to the SEO settings view. Cancel only redirects to the settings view.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DotNetNuke;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.Entities.Modules;

namespace NorteNor.Modules.xBlog
{
    public class Manager_Option_SEO : basePortalModule
    {
        protected System.Web.UI.WebControls.RadioButtonList rblSeoTitle;
        protected System.Web.UI.WebControls.RadioButtonList rblFriendlyUrl;
        protected System.Web.UI.WebControls.Button cmdUpdate;
        protected System.Web.UI.WebControls.Button cmdCancel;

        /// <summary>
        /// Static, so one controller instance is shared by every instance of this control across
        /// requests.
        /// </summary>
        private static ModuleController controller = new ModuleController();
        private MessageTips mTips = new MessageTips();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the user's posted choices. Page_Load runs
            // before the click handlers, so rebinding on a postback would reset both lists to the
            // stored values before cmdUpdate_Click reads them.
            if (!IsPostBack)
            {
                try
                {
                    BindPageItem();
                    BindDataItem();
                }
                catch (Exception ex)
                {
                    ProcessModuleLoadException(ex);
                }
            }
        }

        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                SetDataItem();
                // Passing false lets the response finish normally instead of ending it at once, so
                // the redirect does not abort the thread inside this try block.
                Response.Redirect(xUrl("SEOSettings"), false);
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }

        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("Setting"), false);
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }

        #region 绑定页面控件
        private void BindDataItem()
        {
            //更新SEO链接
            WebHelper.SelectedListByValue(rblFriendlyUrl, Settings["xBlog_FriendlyUrl"] != null && !string.IsNullOrEmpty(Settings["xBlog_FriendlyUrl"].ToString()) ? Convert.ToInt32(Settings["xBlog_FriendlyUrl"]) : 1);
            WebHelper.SelectedListByValue(rblSeoTitle, Settings["xBlog_SeoTitle"] != null && !string.IsNullOrEmpty(Settings["xBlog_SeoTitle"].ToString()) ? Convert.ToInt32(Settings["xBlog_SeoTitle"]) : 1);
        }


        private void SetDataItem()
        {
            //记录SEO链接地址的组合模式到SEO模块设置
            controller.UpdateModuleSetting(ModuleId, "xBlog_SeoTitle", rblSeoTitle.Items[rblSeoTitle.SelectedIndex].Value);
            // Both radio lists need a selection. With none, SelectedIndex is -1, the Items indexer
            // throws, and the tip and synchronization below are skipped.
            controller.UpdateModuleSetting(ModuleId, "xBlog_FriendlyUrl", rblFriendlyUrl.Items[rblFriendlyUrl.SelectedIndex].Value);
            mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, "");
            // Called last, after both settings have been written.
            SynchronizeModule();
        }

        /// <summary>
        /// 绑定页面字典类型
        /// </summary>
        public void BindPageItem()
        {
            WebHelper.BindList(rblSeoTitle, typeof(EnumYesNo));
            WebHelper.BindList(rblFriendlyUrl, typeof(EnumYesNo));
        }
        #endregion
        
    }
}
