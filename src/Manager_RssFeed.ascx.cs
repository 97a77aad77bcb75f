/*
 * Manages the RSS feed list and the feed-import schedule for one module. On first load
 * BindPageItem fills the schedule form from module settings and BindDataItem binds one page of
 * this module's feeds. RowDataBound then fills each row with edit and delete links, activation,
 * author and category name. Delete rebinds the list after removing a feed. Update parses and
 * stores the schedule settings, then passes them to RSSFeedSchedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.Entities.Users;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_RssFeed : basePortalModule
    {
        private static readonly ModuleController controller = new ModuleController();

        MessageTips mTips = new MessageTips();
        /// <summary>
        /// Read from the query string when the control is constructed, defaulting to 1 when absent.
        /// BindDataItem uses it as the page to fetch.
        /// </summary>
        public int PageIndex = WebHelper.GetIntParam(HttpContext.Current.Request, "PageIndex", 1);

        /// <summary>
        /// Set by BindDataItem from the query's page count after the total is known.
        /// </summary>
        public int RecordPages { get; set; }

        /// <summary>
        /// Builds the RssFeed view URL with no extra parameters, since the list stays empty.
        /// </summary>
        public string CurrentUrl
        {
            get
            {
                List<string> Params = new List<string>();
                return xUrl("", "", "RssFeed", Params.ToArray());
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both binds run only on the first request. A postback keeps the grid and form from
            // view state, so typed schedule values are not overwritten before cmdUpdate_Click
            // reads them.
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
                Response.Redirect(xUrl(), false);
            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void gvArticleList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and empty rows are skipped because only data rows carry a feed
            // record.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var model = e.Row.DataItem as NorteNor_xBlog_RssFeeds;

                LinkButton lbtnRemove = e.Row.FindControl("btnRemove") as LinkButton;
                LinkButton lbtnRemove2 = e.Row.FindControl("btnMobileRemove") as LinkButton;
                // The desktop and mobile variants of each button get the same feed ID, so either
                // one deletes the same record. The localized prompt is JavaScript-encoded so that
                // quotes in it cannot break the single-quoted confirm string.
                lbtnRemove.CommandArgument = lbtnRemove2.CommandArgument = model.ID.ToString();
                lbtnRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");
                lbtnRemove2.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");

                HyperLink hlEdit = e.Row.FindControl("hlEdit") as HyperLink;
                HyperLink hlEdit2 = e.Row.FindControl("hlMobileEdit") as HyperLink;
                hlEdit.NavigateUrl = hlEdit2.NavigateUrl = xUrl("ID", model.ID.ToString(), "RssFeed_add");

                // Cells are addressed by position: 7 shows activation as True or False, 3 the
                // author, 2 the category.
                e.Row.Cells[7].Text = model.Activation > 0 ? "True" : "False";

                UserInfo PostAuthor = UserController.GetUserById(this.PortalId, model.Author);
                // If the author cannot be found, cell 3 keeps whatever the grid bound there.
                if (PostAuthor != null && PostAuthor.UserID > 0)
                {
                    e.Row.Cells[3].Text = PostAuthor.DisplayName;
                }

                // Looks up the category Name whose ID equals the feed's categories value; a null
                // result becomes an empty string.
                var param = new QueryParam();
                param.ReturnFields = "Name,ID";
                param.Where.Add(new SearchParam("ID", model.categories, SearchType.Equal));
                e.Row.Cells[2].Text = Convert.ToString(NorteNor_xBlog_Categorys.FindScalar(param));
            }
        }

        protected void imbDelete_Command(object sender, EventArgs e)
        {
            try
            {
                LinkButton lbtnRemove = (LinkButton)sender;
                // The ID comes from the button's CommandArgument set in RowDataBound. The list is
                // rebound only when Delete reports at least one affected row.
                var model = NorteNor_xBlog_RssFeeds.FindByKeyForEdit(lbtnRemove.CommandArgument);
                if (model != null && model.ID > 0)
                {
                    if (model.Delete() > 0)
                        BindDataItem();
                }
            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }

        private void BindDataItem()
        {
            //开始行 和 行数
            var param = new QueryParam();
            int TotalRecord = 0;
            // Fixed page size of 10. PageIndex comes from the query string.
            int PageSize = param.PageSize = 10;
            param.PageIndex = PageIndex;

            param.Where.Add(new SearchParam("ModuleId", base.ModuleId, SearchType.Equal));

            var list = NorteNor_xBlog_RssFeeds.FindAll(param, out TotalRecord);
            // The total returned by FindAll is copied into param so that param.Pages is computed
            // from it for RecordPages.
            param.RecordCount = TotalRecord;

            RecordPages = param.Pages;
            gvArticleList.DataSource = list;
            gvArticleList.DataBind();
            base.BindGridViewEmpty<NorteNor_xBlog_RssFeeds>(gvArticleList, new NorteNor_xBlog_RssFeeds());
        }

        private void SetDataItem()
        {
            bool enable = this.cbScheduleEnabled.Checked;
            // All three numbers are parsed before anything is written, so a non-numeric entry
            // throws here, reaches cmdUpdate_Click's catch, and leaves every setting unchanged.
            int timeLapse = Convert.ToInt32(this.txtTimeLapse.Text);
            int retryFrequency = Convert.ToInt32(this.txtRetryFrequency.Text);
            int retainScheduleHistory = Convert.ToInt32(this.txtRetainScheduleHistory.Text);
            controller.UpdateModuleSetting(base.ModuleId, "xBlog_Schedule_Enabled", this.cbScheduleEnabled.Checked.ToString());
            controller.UpdateModuleSetting(base.ModuleId, "xBlog_Schedule_TimeLapse", this.txtTimeLapse.Text.Trim());
            controller.UpdateModuleSetting(base.ModuleId, "xBlog_Schedule_RetryFrequency", this.txtRetryFrequency.Text.Trim());
            controller.UpdateModuleSetting(base.ModuleId, "xBlog_Schedule_History", this.txtRetainScheduleHistory.Text.Trim());
            controller.UpdateModuleSetting(base.ModuleId, "xBlog_Schedule_Publish", this.cbPublish.Checked.ToString());
            // The scheduler gets the parsed values plus this module instance, after the settings
            // have been stored.
            RSSFeedSchedule scheduler = new RSSFeedSchedule();
            scheduler.UpdateScheduler(enable, timeLapse, retryFrequency, retainScheduleHistory, this);

            mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, new String[] { "" });
            SynchronizeModule();
        }

        public void BindPageItem()
        {
            this.cbScheduleEnabled.Checked = (Settings["xBlog_Schedule_Enabled"] == null || string.IsNullOrEmpty(Settings["xBlog_Schedule_Enabled"].ToString())) ? false : Convert.ToBoolean(Settings["xBlog_Schedule_Enabled"]);
            // Missing settings show fixed default text in the boxes. Publish defaults to on.
            this.txtTimeLapse.Text = (Settings["xBlog_Schedule_TimeLapse"] == null || string.IsNullOrEmpty(Settings["xBlog_Schedule_TimeLapse"].ToString())) ? "24" : Convert.ToString(Settings["xBlog_Schedule_TimeLapse"]);
            this.txtRetryFrequency.Text = (Settings["xBlog_Schedule_RetryFrequency"] == null || string.IsNullOrEmpty(Settings["xBlog_Schedule_RetryFrequency"].ToString())) ? "10" : Convert.ToString(Settings["xBlog_Schedule_RetryFrequency"]);
            this.txtRetainScheduleHistory.Text = (Settings["xBlog_Schedule_History"] == null || string.IsNullOrEmpty(Settings["xBlog_Schedule_History"].ToString())) ? "60" : Convert.ToString(Settings["xBlog_Schedule_History"]);
            hlAddNew.NavigateUrl = hlAddNewLink.NavigateUrl = xUrl("RssFeed_add");

            this.cbPublish.Checked = (Settings["xBlog_Schedule_Publish"] == null || string.IsNullOrEmpty(Settings["xBlog_Schedule_Publish"].ToString())) ? true : Convert.ToBoolean(Settings["xBlog_Schedule_Publish"]);
        }
    }
}
