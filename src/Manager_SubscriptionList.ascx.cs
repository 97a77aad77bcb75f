/*
 * Lists this module's newsletter subscriptions in a paged, sortable grid, with one tab per
 * approval status. It also offers an email search, bulk status changes, single deletes and an
 * Excel export. Query values for page, status, sort field, sort direction and search text are read
 * into fields when the control is built. BindSearch and BindDataList turn these values into a
 * QueryParam, and CurrentUrl writes them back into a list URL. Sorting and searching change those
 * fields and redirect to CurrentUrl rather than rebinding in place. Deletes and status changes act
 * on the posted data and rebind the grid directly, and the grid's row events add a checkbox column
 * and fill the display cells of each row.
 */
namespace NorteNor.Modules.xBlog
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using DotNetNuke.Entities.Users;
    using DotNetNuke.Security.Roles;
    using DotNetNuke.Services.Localization;

    using global::MiniExcelLibs;
    using global::MiniExcelLibs.OpenXml;

    #endregion

    public class Manager_SubscriptionList : basePortalModule
    {
        #region Controls

        protected HyperLink hlLinkAddEmail;

        protected HyperLink hlLinkAddRole;

        protected HyperLink hlAllSubscriptions;

        protected HyperLink hlApprovedSubscription;

        protected HyperLink hlPendingSubscription;

        protected HyperLink hlLockSubscription;

        protected HyperLink hlRecycleSubscription;

        protected LinkButton LinkButton1;

        protected TextBox txtSearch;

        protected LinkButton btnSearch;

        protected DropDownList ddlStatus;

        protected Button btnApply;

        protected Label lblRecordCount;

        /// <summary>
        /// The grid's first column is the checkbox cell inserted by gvSubscriptionList_RowCreated,
        /// not one declared in the markup.
        /// </summary>
        protected GridView gvSubscriptionList;

        #endregion

        #region Private Properties

        /// <summary>
        ///     获得消息提示对象
        /// </summary>
        private readonly MessageTips mTips = new MessageTips();

        #endregion

        #region Public Properties

        /// <summary>
        /// Like the fields below, this is set from the query string when the control is
        /// constructed. CurrentUrl does not write PageIndex, so every redirect through it lands on
        /// the fallback page 1.
        /// </summary>
        public int PageIndex = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "PageIndex", 1);

        /// <summary>
        /// Defaults to the approved tab. A negative value, such as the "-1" sent by the All tab's
        /// link, removes the status filter in BindSearch.
        /// </summary>
        public int SubscriptionStatus = WebHelper.GetIntParam(
                                                              System.Web.HttpContext.Current.Request, "Status",
                                                              (int)EnumApprovalStatus.Approve);

        /// <summary>
        /// Plain search text from the query. BindSearch matches it against the email column and
        /// echoes it into the search box.
        /// </summary>
        public string Search_Title = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "SearchText", "", true);

        /// <summary>
        /// BindDataList falls back to "ID" when this sort field is empty. RowCreated compares it
        /// with each header's sort argument to place the sort icon.
        /// </summary>
        public string Orderfld = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "sort_f", "", true);

        /// <summary>
        /// For the header icon, RowCreated treats 0 as ascending and any other value as descending.
        /// </summary>
        public int OrderType = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "sort_t", 1);

        /// <summary>
        /// Holds the page count set by the last BindDataList call.
        /// </summary>
        public int RecordPages { get; set; }

        /// <summary>
        /// Rebuilds the list URL from the status, sort and search fields so that a redirect keeps
        /// them, leaving out an empty sort field or search text. For example, sort field
        /// SubscriptionEmail with sort_t 0 and no search adds Status, sort_f=SubscriptionEmail and
        /// sort_t=0.
        /// </summary>
        public string CurrentUrl
        {
            get
            {
                var args = new List<string>();
                args.Add(string.Format("Status={0}", SubscriptionStatus));
                if (!String.IsNullOrEmpty(Orderfld))
                {
                    args.Add(string.Format("sort_f={0}", Orderfld));
                }

                // Writes sort_t for 0 as well, so an ascending sort is carried over to the next
                // request instead of falling back to the default of 1.
                if (OrderType >= 0)
                {
                    args.Add(string.Format("sort_t={0}", OrderType));
                }

                if (!String.IsNullOrEmpty(Search_Title))
                {
                    // Search_Title holds plain text and is URL-encoded here. The request decodes
                    // it again when the query string is read.
                    args.Add(string.Format("SearchText={0}", HttpUtility.UrlEncode(Search_Title)));
                }

                return xUrl("", "", "NewsletterList", args.ToArray());
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 方法说明：	绑定订阅列表
        /// </summary>
        private void BindDataList()
        {
            // Sorting falls back to "ID" when no field was requested. The page size is fixed at
            // 10, and the filters come from BindSearch.
            var eParam = new QueryParam();
            eParam.OrderType = this.OrderType;
            if (!String.IsNullOrEmpty(this.Orderfld))
            {
                eParam.Orderfld = this.Orderfld;
            }
            else
            {
                eParam.Orderfld = "ID";
            }

            int itemCount = 0;
            eParam.PageSize = 10;
            eParam.PageIndex = this.PageIndex;
            eParam.Where = this.BindSearch();
            List<NorteNor_xBlog_Subscription> MailList;
            // FindAll returns only the requested page and reports the total number of matches
            // through itemCount.
            MailList = Entity<NorteNor_xBlog_Subscription>.FindAll(eParam, out itemCount);
            // RecordCount is assigned before Pages is read, so the page count is taken from this
            // query's total.
            eParam.RecordCount = itemCount;
            this.RecordPages = eParam.Pages;
            // The format puts the counts before their labels. With 23 matches over 3 pages and the
            // default texts, it reads "23 Items / 3 Pages".
            lblRecordCount.Text = string.Format(
                                                "{0} {2} / {1} {3}", itemCount, this.RecordPages,
                                                this.ViewResourceText("Title_Items", "Items"),
                                                this.ViewResourceText("Title_Pages", "Pages"));
            // Each tab label shows the status name followed by that status's count for the whole
            // module, for example "Pending (4)". These counts ignore the search text and the
            // current tab, since FindCountByStatus is given only the module and the status.
            hlAllSubscriptions.Text = string.Format(
                                                    "{1} ({0})",
                                                    NorteNor_xBlog_Subscription.FindCountByStatus(
                                                                                               this.ModuleId,
                                                                                               (int)EnumApprovalStatus.All),
                                                    this.ViewResourceText("hlAllSubscriptions", "All"));
            hlApprovedSubscription.Text = string.Format(
                                                        "{1} ({0})",
                                                        NorteNor_xBlog_Subscription.FindCountByStatus(
                                                                                                   this.ModuleId,
                                                                                                   (int)
                                                                                                   EnumApprovalStatus.
                                                                                                       Approve),
                                                        this.ViewResourceText(
                                                                              "hlApprovedSubscription",
                                                                              "Approve"));
            hlPendingSubscription.Text = string.Format(
                                                       "{1} ({0})",
                                                       NorteNor_xBlog_Subscription.FindCountByStatus(
                                                                                                  this.ModuleId,
                                                                                                  (int)
                                                                                                  EnumApprovalStatus.
                                                                                                      Pending),
                                                       this.ViewResourceText(
                                                                             "hlPendingSubscription",
                                                                             "Pending"));
            hlLockSubscription.Text = string.Format(
                                                    "{1} ({0})",
                                                    NorteNor_xBlog_Subscription.FindCountByStatus(
                                                                                               this.ModuleId,
                                                                                               (int)EnumApprovalStatus.Lock),
                                                    this.ViewResourceText("hlLockSubscription", "Lock"));
            hlRecycleSubscription.Text = string.Format(
                                                       "{1} ({0})",
                                                       NorteNor_xBlog_Subscription.FindCountByStatus(
                                                                                                  this.ModuleId,
                                                                                                  (int)
                                                                                                  EnumApprovalStatus.
                                                                                                      Recycle),
                                                       this.ViewResourceText(
                                                                             "hlRecycleSubscription",
                                                                             "Recycle"));
            // DataBind raises RowCreated and RowDataBound for each row, which add the checkbox
            // cells and fill the lookup columns.
            this.gvSubscriptionList.DataSource = MailList;
            this.gvSubscriptionList.DataBind();
            this.BindGridViewEmpty(this.gvSubscriptionList, new NorteNor_xBlog_Subscription());
        }

        /// <summary>
        /// Sets the link targets and the highlighted tab. The tab texts and counts are set
        /// separately in BindDataList.
        /// </summary>
        private void BindPageItem()
        {
            // Both add links carry the subscription type as "type", the query value the edit form
            // reads to choose between role and email input.
            this.hlLinkAddEmail.NavigateUrl = this.xUrl(
                                                        "type", ((int)EnumSubscriptionType.Email).ToString(),
                                                        "NewsletterEmail");
            this.hlLinkAddRole.NavigateUrl = this.xUrl(
                                                       "type", ((int)EnumSubscriptionType.UserRoles).ToString(),
                                                       "NewsletterRole");
            // The All tab sends -1, which BindSearch treats as no status filter.
            this.hlAllSubscriptions.NavigateUrl = this.xUrl("Status", "-1", "NewsletterList");
            this.hlApprovedSubscription.NavigateUrl = this.xUrl(
                                                                "Status", ((int)EnumApprovalStatus.Approve).ToString(),
                                                                "NewsletterList");
            this.hlPendingSubscription.NavigateUrl = this.xUrl(
                                                               "Status", ((int)EnumApprovalStatus.Pending).ToString(),
                                                               "NewsletterList");
            this.hlLockSubscription.NavigateUrl = this.xUrl(
                                                            "Status", ((int)EnumApprovalStatus.Lock).ToString(),
                                                            "NewsletterList");
            this.hlRecycleSubscription.NavigateUrl = this.xUrl(
                                                               "Status", ((int)EnumApprovalStatus.Recycle).ToString(),
                                                               "NewsletterList");
            //设置链接按钮
            switch (this.SubscriptionStatus)
            {
                // Highlights the tab that matches the current status. A value matching none of the
                // listed cases falls to the default and highlights All as well.
                case (int)EnumApprovalStatus.All:
                    this.hlAllSubscriptions.CssClass = "btn btn-default active";
                    break;
                case (int)EnumApprovalStatus.Approve:
                    this.hlApprovedSubscription.CssClass = "btn btn-default active";
                    break;
                case (int)EnumApprovalStatus.Pending:
                    this.hlPendingSubscription.CssClass = "btn btn-default active";
                    break;
                case (int)EnumApprovalStatus.Lock:
                    this.hlLockSubscription.CssClass = "btn btn-default active";
                    break;
                case (int)EnumApprovalStatus.Recycle:
                    this.hlRecycleSubscription.CssClass = "btn btn-default active";
                    break;
                default:
                    this.hlAllSubscriptions.CssClass = "btn btn-default active";
                    break;
            }
        }

        /// <summary>
        ///     方法说明：	检索条件拼装
        /// </summary>
        /// <returns></returns>
        private List<SearchParam> BindSearch()
        {
            // Every query is limited to this module's records.
            var where = new List<SearchParam>();
            where.Add(new SearchParam("ModuleId", this.ModuleId, SearchType.Equal));
            // A negative status, as sent by the All tab, skips the status condition, while zero
            // and above are matched exactly.
            if (this.SubscriptionStatus >= 0)
            {
                where.Add(new SearchParam("Status", this.SubscriptionStatus, SearchType.Equal));
            }

            // The search is a Like match on the email column. The text is also written back into
            // the search box so it stays visible after the redirect that carried it.
            if (!String.IsNullOrEmpty(this.Search_Title))
            {
                this.txtSearch.Text = this.Search_Title;
                where.Add(new SearchParam("SubscriptionEmail", this.Search_Title, SearchType.Like));
            }

            return where;
        }

        #endregion

        #region Event handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Binding runs only on the first request. Handlers that change data call
                // BindDataList themselves after their updates, and on other postbacks the grid is
                // restored from view state.
                if (!this.IsPostBack)
                {
                    this.BindDataList();
                    this.BindPageItem();
                }
            }
            catch (Exception ex)
            {
                this.ProcessModuleLoadException(ex);
            }
        }

        /// <summary>
        /// Runs for every grid row as it is created, before its data is bound, and inserts an extra
        /// first cell: a select-all checkbox in the header and a per-row checkbox elsewhere.
        /// Because this runs before RowDataBound, the cell indexes used there already count this
        /// inserted cell.
        /// </summary>
        protected void gvSubscriptionList_RowCreated(object sender, GridViewRowEventArgs e)
        {
            var ArticleID = 0;
            if (e.Row.RowType == DataControlRowType.Header)
            {
                //增加全选栏
                TableCell Cell = new TableCell();
                Cell.Width = Unit.Pixel(5);
                Cell.Text = "<label> <input id='CheckboxAll' value='0' type='checkbox' class='input_text' onclick='SelectAll()'/></label>";
                e.Row.Cells.AddAt(0, Cell);

                // Marks the current sort column by matching each header sort link's
                // CommandArgument against Orderfld. Title gets the alphabetic icon and every other
                // field the amount icon, with the direction suffix taken from OrderType.
                foreach (TableCell c in e.Row.Cells)
                {
                    if (c.Controls.Count > 0 && c.Controls[0] is LinkButton)
                    {
                        var fldStr = ((LinkButton)c.Controls[0]).CommandArgument;
                        if (fldStr == this.Orderfld)
                        {
                            var lnkButton = (LinkButton)c.Controls[0];
                            lnkButton.Text += string.Format(
                                                            "<i class=\"fa {0}{1}\"></i>",
                                                            this.Orderfld == "Title" ? "fa-sort-alpha-" : "fa-sort-amount-",
                                                            this.OrderType == 0 ? "asc" : "desc");
                        }
                    }
                }
            }
            else
            {
                // RowCreated also fires for footer and pager rows, and for rows recreated from
                // view state. The ID is read only when a DataItem is present.
                if (e.Row.DataItem != null)
                {
                    ArticleID = Convert.ToInt32(DataBinder.Eval(e.Row.DataItem, "ID"));
                }

                //添加复选框
                TableCell Cell = new TableCell();
                Cell.Width = Unit.Pixel(5);
                // Every row checkbox shares the name "Checkbox" and carries the subscription ID.
                // The browser therefore posts all checked IDs under one name, which btnApply_Click
                // reads as a comma-separated value such as "12,15". Rows without a data item carry
                // 0.
                Cell.Text =
                    string.Format(
                                  "<label> <input name='Checkbox' id='Checkbox' value='{0}' type='checkbox' type-item=\"true\" class=\"input_text\" /></label>",
                                  ArticleID);
                e.Row.Cells.AddAt(0, Cell);
            }
        }

        /// <summary>
        /// Fills the cells that need lookups or formatting, only for data rows bound to a
        /// subscription with a positive ID.
        /// </summary>
        protected void gvSubscriptionList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var item = e.Row.DataItem as NorteNor_xBlog_Subscription;
                if (item != null && item.ID > 0)
                {
                    var hlEdit = e.Row.FindControl("hlEdit") as HyperLink;
                    var hlMobileEdit = e.Row.FindControl("hlMobileEdit") as HyperLink;

                    var btnRemove = e.Row.FindControl("btnRemove") as LinkButton;
                    var btnMobileRemove = e.Row.FindControl("btnMobileRemove") as LinkButton;
                    // The desktop and mobile remove buttons both carry the ID that btnRemove_Click
                    // loads.
                    btnRemove.CommandArgument = btnMobileRemove.CommandArgument = item.ID.ToString();
                    btnRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");
                    btnMobileRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");
                    // Both edit links point to the NewsletterEmail view with the item's own type
                    // and ID, whichever type the subscription has.
                    hlMobileEdit.NavigateUrl =
                    hlEdit.NavigateUrl =
                    this.xUrl(
                              "type", ((int)item.SubscriptionType).ToString(), "NewsletterEmail", false, string.Format("ID={0}", item.ID));

                    //状态
                    e.Row.Cells[8].Text = EnumHelper.GetEnumTextVal(item.Status, typeof(EnumSubscriptionStatus));
                    // Indexes count the checkbox cell at position 0, so cell 8 holds the status
                    // text and cell 7 the type text.
                    e.Row.Cells[7].Text = EnumHelper.GetEnumTextVal(item.SubscriptionType, typeof(EnumSubscriptionType));
                    // A positive user ID is shown as the user name, or as "Query Error" when no
                    // user is found. Without a user ID the cell shows "--".
                    if (item.SubscriptionUserID > 0)
                    {
                        UserInfo user = UserController.GetUserById(this.PortalId, item.SubscriptionUserID);
                        e.Row.Cells[3].Text = user != null && user.UserID > 0 ? user.Username : "Query Error";
                    }
                    else
                    {
                        e.Row.Cells[3].Text = "--";
                    }

                    // The role column follows the same rule as the user column, using a role
                    // lookup within this portal.
                    if (item.SubscriptionRoleID > 0)
                    {
                        RoleController roleList = new RoleController();
                        RoleInfo objRole = roleList.GetRole(item.SubscriptionRoleID, this.PortalId);
                        e.Row.Cells[4].Text = objRole != null && objRole.RoleID > 0 ? objRole.RoleName : "Query Error";
                    }
                    else
                    {
                        e.Row.Cells[4].Text = "--";
                    }

                    // ToShortDateString follows the current culture, unlike the fixed MM/dd/yyyy
                    // text used by the edit form and the export.
                    e.Row.Cells[5].Text = item.StartTime.ToShortDateString();
                    e.Row.Cells[6].Text = item.EndTime.ToShortDateString();
                }
            }
        }

        /// <summary>
        /// Clicking the column that is already sorted flips the direction between OrderByAsc and
        /// OrderByDesc, while a different column keeps the current direction. The new sort is
        /// applied by redirecting to CurrentUrl, which also returns to page 1.
        /// </summary>
        protected void gvSubscriptionList_Sorting(object sender, GridViewSortEventArgs e)
        {
            if (this.Orderfld == e.SortExpression)
            {
                if (this.OrderType == (int)EnumSortType.OrderByAsc)
                {
                    this.OrderType = (int)EnumSortType.OrderByDesc;
                }
                else
                {
                    this.OrderType = (int)EnumSortType.OrderByAsc;
                }
            }

            this.Orderfld = e.SortExpression;
            Response.Redirect(this.CurrentUrl);
        }

        protected void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                // sender is the clicked remove button, whose CommandArgument holds the ID set in
                // RowDataBound.
                var btn = (LinkButton)sender;
                if (btn != null && !String.IsNullOrEmpty(btn.CommandArgument))
                {
                    this.mTips.IsPostBack = true;
                    NorteNor_xBlog_Subscription item = Entity<NorteNor_xBlog_Subscription>.FindByKeyForEdit(btn.CommandArgument);
                    // Only a record that exists and belongs to this module is deleted. Any other
                    // ID changes nothing and adds no message.
                    if (item != null && item.ID > 0 && item.ModuleId == this.ModuleId)
                    {
                        if (item.Delete() > 0)
                        {
                            this.mTips.LoadMessage("DeleteSubscriptionSuccess", EnumTips.success, this, item.SubscriptionEmail);
                        }
                        else
                        {
                            this.mTips.LoadMessage("DeleteSubscriptionError", EnumTips.error, this, item.SubscriptionEmail);
                        }

                        // Rebinds in place so the grid and the tab counts reflect the deletion
                        // without a redirect.
                        this.BindDataList();
                    }
                }
            }
            catch (Exception ex)
            {
                this.ProcessModuleLoadException(ex);
            }
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Kept as plain text here. CurrentUrl encodes it, so text with & or = cannot break
                // the query string it builds.
                this.Search_Title = this.txtSearch.Text.Trim();
                // Redirecting through CurrentUrl carries the new text in the query, where
                // Search_Title picks it up on the next request.
                Response.Redirect(this.CurrentUrl, false);
            }
            catch (Exception ex)
            {
                this.ProcessModuleLoadException(ex);
            }
        }

        protected void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                // The fallback -1 applies nothing when the posted status is missing or unreadable.
                // Any value below zero is likewise ignored.
                int status = WebHelper.GetIntParam(Request, ddlStatus.UniqueID, -1);
                
                if (status >= 0)
                {
                    var article = WebHelper.GetStringParam(Request, "Checkbox", "", true);
                    // Pieces that do not parse as integers, such as the empty string posted when
                    // no box is checked, are skipped by TryParse below.
                    string[] aArrary = article.Split(',');
                    int articleId = 0;
                    this.mTips.IsPostBack = true;
                    for (int i = 0; i < aArrary.Length; i++)
                    {
                        if (int.TryParse(aArrary[i], out articleId))
                        {
                            var item = NorteNor_xBlog_Subscription.FindByKeyForEdit(articleId);
                            // Each posted ID is checked again, so an unknown ID or one from
                            // another module is skipped.
                            if (item != null && item.ID > 0 && item.ModuleId == this.ModuleId)
                            {
                                // Choosing the Recycle status deletes the selected records rather
                                // than setting that status on them.
                                if (status == (int)EnumApprovalStatus.Recycle)
                                {
                                    //删除订阅
                                    if (item.Delete() > 0)
                                    {
                                        this.mTips.LoadMessage("DeleteSubscriptionSuccess", EnumTips.success, this, item.SubscriptionEmail);
                                    }
                                    else
                                    {
                                        this.mTips.LoadMessage("DeleteSubscriptionError", EnumTips.error, this, item.SubscriptionEmail);
                                    }
                                }
                                else
                                {
                                    //批量修改订阅状态
                                    item.Status = status;
                                    // A failed update adds no message, and a success message is
                                    // loaded once per updated record.
                                    if (item.Update() > 0)
                                    {
                                        this.mTips.LoadMessage("ApplyStatusSuccess", EnumTips.success, this, EnumHelper.GetEnumTextVal(status, typeof(EnumSubscriptionStatus)));
                                    }
                                }
                            }
                        }
                    }

                    // Rebinds once after the loop so the grid and the tab counts show every change
                    // together.
                    this.BindDataList();
                }
            }
            catch (Exception ex)
            {
                this.ProcessModuleLoadException(ex);
            }
        }

        /// <summary>
        /// Exports every subscription of this module as mails.xlsx, regardless of the current tab,
        /// search or page.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                int count = 0;
                var mParam = new QueryParam();
                mParam.Where.Add(new SearchParam("ModuleId", this.ModuleId, SearchType.Equal));
                mParam.Orderfld = "ID"; //指定排序字段
                mParam.OrderType = (int)EnumSortType.OrderByAsc;
                // Sorted by ascending ID, so the Number column follows record order.
                var mMailList = Entity<NorteNor_xBlog_Subscription>.FindAll(mParam, out count);

                var mSubscription = new List<SubscriptionMailExcelOutput>();
                if (mMailList != null && mMailList.Count > 0)
                {
                    foreach (var item in mMailList)
                    {
                        // Number is the running position starting at 1. Dates use fixed MM/dd/yyyy
                        // text, and status and type are exported as their enum display text.
                        var email = new SubscriptionMailExcelOutput
                                         {
                                             Number = mSubscription.Count + 1,
                                             Email = item.SubscriptionEmail,
                                             Name = item.SubscriptionName,
                                             StartTime = item.StartTime.ToString("MM/dd/yyyy"),
                                             EndTime = item.EndTime.ToString("MM/dd/yyyy"),
                                             Status = EnumHelper.GetEnumTextVal(item.Status, typeof(EnumSubscriptionStatus)),
                                             Type = EnumHelper.GetEnumTextVal(item.SubscriptionType, typeof(EnumSubscriptionType))
                                         };

                        // Unlike the grid, a user or role that cannot be found leaves its cell
                        // empty rather than "Query Error". A record without the ID leaves the
                        // field unset.
                        if (item.SubscriptionUserID > 0)
                        {
                            UserInfo user = UserController.GetUserById(this.PortalId, item.SubscriptionUserID);
                            email.User = user != null && user.UserID > 0 ? user.Username : "";
                        }

                        if (item.SubscriptionRoleID > 0)
                        {
                            RoleController roleList = new RoleController();
                            RoleInfo objRole = roleList.GetRole(item.SubscriptionRoleID, this.PortalId);
                            email.Role = objRole != null && objRole.RoleID > 0 ? objRole.RoleName : "";
                        }

                        mSubscription.Add(email);
                    }
                }

                using (MemoryStream stream = new MemoryStream())
                {
                    // MiniExcel writes the collected rows into a single sheet named "Sheet1", with
                    // the header auto-filter turned off.
                    stream.SaveAs(mSubscription, sheetName: "Sheet1", configuration: new OpenXmlConfiguration { AutoFilter = false });
                    // Rewinds the stream, since writing leaves its position at the end and the
                    // download would otherwise start reading from there.
                    stream.Seek(0, SeekOrigin.Begin);
                    FileSystemUtils.DownloadFile(stream, "mails.xlsx");

                }

            }
            catch (Exception ex)
            {
                this.ProcessModuleLoadException(ex);
            }
        }

        #endregion
    }
}
