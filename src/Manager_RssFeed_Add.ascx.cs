/*
 * Adds or edits a single RSS feed record selected by the ID query parameter. On first load
 * BindPageItem fills the category drop-down, then BindDataItem loads the record and selects its
 * category. On update SetDataItem copies the form into the record and either updates it or inserts
 * it with owner and module fields, then redirects to the feed list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using NorteNor.Modules.xBlog.WebControls;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_RssFeed_Add : basePortalModule
    {
        private static readonly ModuleController controller = new ModuleController();

        MessageTips mTips = new MessageTips();

        /// <summary>
        /// Read from the query string at construction. It stays 0 when absent, which selects the
        /// insert path in SetDataItem.
        /// </summary>
        private int ID = WebHelper.GetIntParam(HttpContext.Current.Request, "ID", 0);

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                try
                {
                    // 绑定页面数据
                    BindPageItem();
                    //绑定列表
                    BindDataItem();
                }
                catch (Exception exc) //Module failed to load
                {
                    ProcessModuleLoadException(exc);
                }
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                SetDataItem();
                Response.Redirect(xUrl("RssFeed"), false);
            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("RssFeed"), false);
            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }

        private void BindDataItem()
        {
            var model = NorteNor_xBlog_RssFeeds.FindByKeyForEdit(ID);
            txtTitle.Text = model.Title;
            txtUrl.Text = model.Url;
            cbActivation.Checked = model.Activation > 0;
            WebHelper.SelectedListByValue(ddlCategories, model.categories);
        }

        private void SetDataItem()
        {
            var model = NorteNor_xBlog_RssFeeds.FindByKeyForEdit(ID);
            model.Title = txtTitle.Text.Trim();
            model.Url = txtUrl.Text.Trim();
            // A feed switched from inactive to active has its error count reset. For example,
            // Activation 0 with ErrorNum 5, saved checked, becomes Activation 1 and ErrorNum 0.
            // Saving an already active feed keeps its count.
            if (cbActivation.Checked && model.Activation == 0)
            {
                model.ErrorNum = 0;
            }
            model.Activation = cbActivation.Checked ? 1 : 0;
            // The category is read from the raw posted form value under the drop-down's UniqueID,
            // giving 0 if it is missing or not an integer.
            model.categories = WebHelper.GetIntParam(Request, ddlCategories.UniqueID, 0);

            model.LastIP = WebHelper.UserHost;
            model.LastTime = xUserTime.UtcTime();
            model.LastUser = this.UserId;

            // An existing record (ID above 0) is updated. Otherwise the new feed gets GetLastTime
            // in local time, the current user as author, and this module and portal, and is
            // inserted.
            if (model != null && model.ID > 0)
            {
                model.Update();
            }
            else
            {
                model.GetLastTime = xUserTime.LocalTime();
                model.Author = base.UserId;
                model.ModuleId = base.ModuleId;
                model.PortalId = base.PortalId;
                model.Insert();
            }

            mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, new String[] { "" });
            SynchronizeModule();
        }

        public void BindPageItem()
        {
            // Categories of this module are sorted by Sort with OrderType 0 and handed to
            // CategoryDropDownTree to fill ddlCategories.
            var param2 = new QueryParam();
            param2.Orderfld = "Sort";
            param2.OrderType = 0;
            int TotalRecord2 = 0;
            param2.Where.Add(new SearchParam("ModuleId", base.ModuleId, SearchType.Equal));
            var CategorysInfoList = NorteNor_xBlog_Categorys.FindAll(param2, out TotalRecord2);

            CategoryDropDownTree tree2 = new CategoryDropDownTree();
            tree2.DropDownTree.BindToDropDownList(ddlCategories, CategorysInfoList);
        }
    }
}
