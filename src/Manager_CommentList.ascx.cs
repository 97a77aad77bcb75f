/*
 * Lists blog comments for management as a paged, sortable grid, with status tabs, text search,
 * single delete and bulk status changes. Filter, sort and page state live in the query string: the
 * public fields read it on every request, and sorting and search change those fields and then
 * redirect to CurrentUrl. BindSearch builds the query conditions that BindDataList runs.
 * IsCommentInScope repeats the module and ownership rules so that delete and bulk actions act only
 * on comments the list could show the user. RowCreated adds a checkbox column first, and
 * RowDataBound then fills the data cells by index.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// Summary description for comment_list.
    /// </summary>
    public partial class Manager_CommentList : basePortalModule
    {
        private MessageTips mTips = new MessageTips();
        /// <summary>
        /// Each of these public fields is read from the query string when the control is
        /// constructed, falling back to the given default when the parameter is missing. The
        /// sorting and search handlers overwrite them and then rebuild CurrentUrl from them.
        /// </summary>
        public int PageIndex = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "PageIndex", 1);
        public int RecordPages { get; set; }

        public int CommentStatus = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "Status", (int)EnumCommentStatus.Approved);
        public string Search_Title = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "SearchText", "", true);
        public string Orderfld = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "sort_f", "", true);
        public int OrderType = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "sort_t", 1);
        /// <summary>
        /// Builds the list URL from the current filter and sort state. PageIndex is not included,
        /// so after a redirect through this URL the list starts again at the default page 1. The
        /// direction is written only when ascending; otherwise sort_t is left out and the next
        /// request reads its default of 1. Search text is URL-encoded, so 'a b' becomes 'a+b'.
        /// </summary>
        public string CurrentUrl
        {
            get
            {
                List<string> strList = new List<string>();
                strList.Add(string.Format("Status={0}", CommentStatus));
                if (!string.IsNullOrEmpty(Orderfld))
                {
                    strList.Add(string.Format("sort_f={0}", Orderfld));
                }
                if (OrderType == (int)EnumPostOrderType.ASC)
                {
                    strList.Add(string.Format("sort_t={0}", OrderType));
                }
                if (!string.IsNullOrEmpty(Search_Title))
                {
                    strList.Add(string.Format("SearchText={0}", System.Web.HttpUtility.UrlEncode(Search_Title)));
                }
                return this.xUrl("", "", EnumPageItem.Comments.ToString(), strList.ToArray());
            }
        }

        #region Private Memebers

        /// <summary>
        /// Runs the paged comment query for the current page and filters, fills the record-count
        /// label and the four status tabs, then binds the grid. It runs on first load and again
        /// after a delete or bulk action, so the grid reflects the change.
        /// </summary>
        private void BindDataList()
        {
            QueryParam queryParam = new QueryParam();
            queryParam.OrderType = OrderType;
            if (!string.IsNullOrEmpty(Orderfld))
            {
                queryParam.Orderfld = Orderfld;
            }
            else
            {
                // Falls back to sorting by ID when no sort field came in the query string.
                queryParam.Orderfld = "ID";
            }

            int Totalitems = 0;
            // Page size is fixed at 10 rows, while PageIndex comes straight from the query string.
            int pageSize = queryParam.PageSize = 10;
            queryParam.PageIndex = PageIndex;
            queryParam.Where = BindSearch();

            List<NorteNor_xBlog_Comments> resultList = Entity<NorteNor_xBlog_Comments>.FindAll(queryParam, out Totalitems);
            // RecordCount is filled from the query's total before Pages is read into RecordPages
            // for the label.
            queryParam.RecordCount = Totalitems;
            RecordPages = queryParam.Pages;

            // The arguments are count, pages, then the two texts. With 23 matches, 3 pages and the
            // texts 'Items' and 'Pages', the label reads '23 Items / 3 Pages'.
            lblRecordCount.Text = string.Format("{0} {2} / {1} {3}", Totalitems, RecordPages
                , ViewResourceText("Title_Items", "Items"), ViewResourceText("Title_Pages", "Pages"));

            // 统计评论数量
            bool isNormal = !IsAdministrator && !IsAdmin;
            // Each tab label gets its count from a separate FindCountByStatus call. The All tab
            // passes -1. Every call also passes whether the user is neither Administrator nor
            // Admin, together with UserId. The text comes first in the label, as in 'Pending (4)'.
            hlAllComments.Text = string.Format("{1} ({0})",
                NorteNor_xBlog_Comments.FindCountByStatus(this.ModuleId, -1, isNormal, this.UserId), ViewResourceText("hlAllComments", "All"));
            hlApprovedComment.Text = string.Format("{1} ({0})",
                NorteNor_xBlog_Comments.FindCountByStatus(this.ModuleId, (int)EnumCommentStatus.Approved, isNormal, this.UserId), ViewResourceText("hlApprovedComment", "Approved"));
            hlPendingComment.Text = string.Format("{1} ({0})",
                NorteNor_xBlog_Comments.FindCountByStatus(this.ModuleId, (int)EnumCommentStatus.Pending, isNormal, this.UserId), ViewResourceText("hlPendingComment", "Pending"));
            hlSpamComment.Text = string.Format("{1} ({0})",
                NorteNor_xBlog_Comments.FindCountByStatus(this.ModuleId, (int)EnumCommentStatus.Spam, isNormal, this.UserId), ViewResourceText("hlSpamComment", "Spam"));

            gvCommentList.DataSource = resultList;
            gvCommentList.DataBind();

            BindGridViewEmpty<NorteNor_xBlog_Comments>(gvCommentList, new NorteNor_xBlog_Comments());
        }

        /// <summary>
        /// Points each status tab at the Comments page with its Status value, then marks the tab
        /// matching CommentStatus with the 'active' class.
        /// </summary>
        private void BindPageItem()
        {
            hlAllComments.NavigateUrl = this.xUrl("Status", "-1", EnumPageItem.Comments.ToString());
            hlApprovedComment.NavigateUrl = this.xUrl("Status", ((int)EnumCommentStatus.Approved).ToString(), EnumPageItem.Comments.ToString());
            hlPendingComment.NavigateUrl = this.xUrl("Status", ((int)EnumCommentStatus.Pending).ToString(), EnumPageItem.Comments.ToString());
            hlSpamComment.NavigateUrl = this.xUrl("Status", ((int)EnumCommentStatus.Spam).ToString(), EnumPageItem.Comments.ToString());

            // Only one tab is highlighted. Any Status value not listed falls to the default case
            // and highlights Approved, which is also the field's default.
            switch (CommentStatus)
            {
                case (int)EnumCommentStatus.All://全部
                    hlAllComments.CssClass = "btn btn-default active";
                    break;
                case (int)EnumCommentStatus.Approved://公开显示
                    hlApprovedComment.CssClass = "btn btn-default active";
                    break;
                case (int)EnumCommentStatus.Pending://等待审核
                    hlPendingComment.CssClass = "btn btn-default active";
                    break;
                case (int)EnumCommentStatus.Spam://垃圾评论
                    hlSpamComment.CssClass = "btn btn-default active";
                    break;
                default://公开显示
                    hlApprovedComment.CssClass = "btn btn-default active";
                    break;
            }

            // 评论设置
            hlLinkCommentSettings.NavigateUrl = this.xUrl(EnumPageItem.CommentSettings.ToString());
        }

        // get search option
        private List<SearchParam> BindSearch()
        {
            // Collects the query conditions. The module is always added. Users who are neither
            // Administrator nor Admin get the ownership restriction. The status is added only when
            // CommentStatus is 0 or more. A Like match on ContentText is added when search text is
            // set.
            List<SearchParam> queryParamList = new List<SearchParam>();

            //模块ID
            queryParamList.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));

            // 普通用户 仅限显示作者文章评论
            if (!IsAdministrator && !IsAdmin)
            {
                // This subquery returns the IDs of this module's articles created by the current
                // user, so ordinary users see only comments on their own articles.
                string innerQueryTxt = string.Format("select ID from {0} where CreateUser = {1} and ModuleId ={2}",
                    Entity<NorteNor_xBlog_Articles>.Meta.TableName, UserId, ModuleId);

                // article of  create by current user
                queryParamList.Add(new SearchParam("ArticleID", innerQueryTxt, SearchType.In));
            }

            // A negative status, such as the -1 sent by the All tab, adds no status condition, so
            // comments of every status are listed.
            if (CommentStatus >= 0)
            {
                queryParamList.Add(new SearchParam("Status", CommentStatus, SearchType.Equal));
            }

            if (!string.IsNullOrEmpty(Search_Title))
            {
                // Writes the search text back into the box so it still shows after the redirect
                // from btnSearch_Click.
                txtSearch.Text = Search_Title;
                queryParamList.Add(new SearchParam("ContentText", Search_Title, SearchType.Like));
            }

            return queryParamList;
        }

        // whether the comment is one of the comments this list shows to the current user
        private bool IsCommentInScope(int commentId)
        {
            // Applies the same module and ownership conditions as BindSearch, plus an ID match,
            // but no status or search filter. As a result, delete and bulk actions can reach any
            // status of a comment the user may manage.
            List<SearchParam> scopeList = new List<SearchParam>();
            scopeList.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
            scopeList.Add(new SearchParam("ID", commentId, SearchType.Equal));

            if (!IsAdministrator && !IsAdmin)
            {
                string innerQueryTxt = string.Format("select ID from {0} where CreateUser = {1} and ModuleId ={2}",
                    Entity<NorteNor_xBlog_Articles>.Meta.TableName, UserId, ModuleId);
                scopeList.Add(new SearchParam("ArticleID", innerQueryTxt, SearchType.In));
            }

            QueryParam queryParam = new QueryParam();
            queryParam.OrderType = OrderType;
            queryParam.Orderfld = "ID";
            // One row is enough to answer the question, so a single-row page is requested.
            queryParam.PageSize = 1;
            queryParam.PageIndex = 1;
            queryParam.Where = scopeList;

            int totalItems = 0;
            List<NorteNor_xBlog_Comments> scopeItems = Entity<NorteNor_xBlog_Comments>.FindAll(queryParam, out totalItems);
            // Besides a non-null result, the returned row must carry the same ID. For example,
            // comment 42 is in scope only if row 42 comes back.
            return scopeItems != null && scopeItems.Exists(c => c.ID == commentId);
        }

        #endregion

        #region Page Events

        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // The grid is bound only on first load. On postbacks, the handlers that change
                // data call BindDataList themselves.
                if (!IsPostBack)
                {
                    BindDataList();
                    BindPageItem();
                    // 仅管理员可设置
                    hlLinkCommentSettings.Visible = IsAdministrator;
                }
            }
            catch (System.Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// Inserts an extra first cell in every row. The header gets a select-all checkbox that
        /// calls the client SelectAll function; every other row gets a checkbox named 'Checkbox'
        /// whose value is the comment ID.
        /// </summary>
        protected void gvCommentList_RowCreated(object sender, GridViewRowEventArgs e)
        {
            int ID = 0;
            if (e.Row.RowType == DataControlRowType.Header)
            {
                TableCell tc = new TableCell();
                tc.Width = Unit.Pixel(5);
                tc.Text = "<label> <input id='CheckboxAll' value='0' type='checkbox' class='input_text' onclick='SelectAll()'/></label>";
                e.Row.Cells.AddAt(0, tc);

                // sorting
                foreach (TableCell item in e.Row.Cells)
                {
                    if (item.Controls.Count > 0)
                    {
                        if (item.Controls[0] is LinkButton)
                        {
                            string elName = ((LinkButton)item.Controls[0]).CommandArgument;
                            // Adds an icon to the header of the current sort column. 'Title' uses
                            // alphabetic icons and other columns use amount icons; for example,
                            // Title ascending gives 'fa fa-sort-alpha-asc'.
                            if (elName == Orderfld)
                            {
                                LinkButton ctrl = ((LinkButton)item.Controls[0]);
                                ctrl.Text = ctrl.Text + string.Format("<i class=\"fa {0}{1}\"></i>",
                                    Orderfld == "Title" ? "fa-sort-alpha-" : "fa-sort-amount-", (OrderType == (int)EnumPostOrderType.ASC ? "asc" : "desc"));
                            }
                        }
                    }
                }
            }
            else
            {
                // DataItem is present only while data is being bound. When rows are recreated
                // without data, the checkbox value stays 0.
                if (e.Row.DataItem != null)
                {
                    ID = Convert.ToInt32(DataBinder.Eval(e.Row.DataItem, "ID"));
                }
                TableCell tc = new TableCell();
                tc.Width = Unit.Pixel(5);
                tc.Text = string.Format("<label> <input name='Checkbox' id='Checkbox' value='{0}' type='checkbox' type-item=\"true\" class=\"input_text\" /></label>", ID);
                e.Row.Cells.AddAt(0, tc);
            }
        }

        /// <summary>
        /// For each data row with a positive ID, wires the desktop and mobile edit and delete
        /// controls to that comment. It then fills the author, date, status, content and
        /// article-title cells.
        /// </summary>
        protected void gvCommentList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                NorteNor_xBlog_Comments oItem = e.Row.DataItem as NorteNor_xBlog_Comments;
                if (oItem != null && oItem.ID > 0)
                {
                    // 管理按钮
                    HyperLink hlEdit = e.Row.FindControl("hlEdit") as HyperLink;
                    HyperLink hlMobileEdit = e.Row.FindControl("hlMobileEdit") as HyperLink;
                    LinkButton btnRemove = e.Row.FindControl("btnRemove") as LinkButton;
                    LinkButton btnMobileRemove = e.Row.FindControl("btnMobileRemove") as LinkButton;

                    btnRemove.CommandArgument = btnMobileRemove.CommandArgument = oItem.ID.ToString();
                    // The localized confirm text is JavaScript-encoded so that quotes in it do not
                    // end the quoted string. When the user cancels the dialog, the handler returns
                    // false and no postback happens.
                    btnRemove.Attributes.Add("onClick", "javascript:return confirm('" + System.Web.HttpUtility.JavaScriptStringEncode(DotNetNuke.Services.Localization.Localization.GetString("DeleteItem")) + "');");
                    btnMobileRemove.Attributes.Add("onClick", "javascript:return confirm('" + System.Web.HttpUtility.JavaScriptStringEncode(DotNetNuke.Services.Localization.Localization.GetString("DeleteItem")) + "');");
                    //编辑
                    hlMobileEdit.NavigateUrl = hlEdit.NavigateUrl = this.xUrl("CommentID", oItem.ID.ToString(), EnumPageItem.Comment.ToString());

                    // Cell indexes count the checkbox cell that RowCreated inserted at position 0,
                    // so Cells[2] is the second column defined in the grid markup.
                    e.Row.Cells[2].Text = string.Format("{0}<br />{1}", oItem.UserName, oItem.Email);
                    e.Row.Cells[3].Text = oItem.CreateTime.ToShortDateString();
                    e.Row.Cells[4].Text = EnumHelper.GetEnumTextVal(oItem.Status, typeof(EnumCommentStatus));

                    // 评论
                    Label lblContent = e.Row.FindControl("lblContent") as Label;
                    lblContent.Text = oItem.ContentText;

                    // 文章标题
                    HyperLink hlArticleTitle = e.Row.FindControl("HLCommentTitle") as HyperLink;
                    // The title goes through Common.RestoreEscape first and is then HTML-encoded
                    // for display.
                    hlArticleTitle.Text = System.Web.HttpUtility.HtmlEncode(Common.RestoreEscape(oItem.Title));
                    hlArticleTitle.NavigateUrl = this.xUrl("ArticleID", oItem.ArticleID.ToString(), EnumPageItem.Article.ToString());
                }
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void gvCommentList_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Clicking the current sort column flips the direction; clicking another column keeps
            // the direction and changes only the field. For example, with sort_f=Title ascending,
            // clicking Title gives descending, and the redirect URL then omits sort_t.
            if (Orderfld == e.SortExpression)
            {
                if (OrderType == (int)EnumPostOrderType.ASC)
                {
                    OrderType = (int)EnumPostOrderType.DESC;
                }
                else
                {
                    OrderType = (int)EnumPostOrderType.ASC;
                }
            }
            Orderfld = e.SortExpression;
            // The new sort state travels in the redirect URL. Passing false lets the request
            // finish normally instead of ending at the redirect.
            Response.Redirect(CurrentUrl, false);
        }

        /// <summary>
        /// 删除评论
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                LinkButton btnDelete = (LinkButton)sender;
                int commentId = 0;
                // The ID must parse and pass IsCommentInScope before anything is loaded, so an
                // out-of-scope posted ID does nothing.
                if (btnDelete != null && !string.IsNullOrEmpty(btnDelete.CommandArgument)
                    && int.TryParse(btnDelete.CommandArgument, out commentId) && IsCommentInScope(commentId))
                {
                    mTips.IsPostBack = true;

                    NorteNor_xBlog_Comments eItem = Entity<NorteNor_xBlog_Comments>.FindByKeyForEdit(btnDelete.CommandArgument);
                    if (eItem != null && eItem.ID > 0)
                    {
                        // A positive count from Delete counts as success. Either way, the message
                        // carries the comment's Title.
                        if (eItem.Delete() > 0)
                        {
                            mTips.LoadMessage("DeleteCommentSuccess", EnumTips.Success, this, eItem.Title);
                        }
                        else
                        {
                            mTips.LoadMessage("DeleteCommentError", EnumTips.Error, this, eItem.Title);
                        }
                        // The grid is rebound only when the comment was found, so the removed row
                        // drops out of the list.
                        BindDataList();
                    }
                }
            }
            catch (System.Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// 搜索关键字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // The trimmed text reaches the list only through the redirect's query string,
                // where BindSearch reads it on the next request.
                Search_Title = txtSearch.Text.Trim();
                Response.Redirect(CurrentUrl, false);
            }
            catch (System.Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// 批量操作评论
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                // The action is read from the raw posted value of ddlStatus, using its UniqueID. A
                // missing value gives -1, and any negative value skips the whole batch.
                int Status = WebHelper.GetIntParam(Request, ddlStatus.UniqueID, -1);
                if (Status >= 0)
                {
                    string Checkbox = WebHelper.GetStringParam(Request, "Checkbox", "", true);
                    // All row checkboxes share the name 'Checkbox', so several checked boxes post
                    // as one comma-joined value, such as '12,15,20'. Entries that do not parse are
                    // skipped, including the single empty entry produced when nothing is checked.
                    string[] cids = Checkbox.Split(',');

                    // 批量操作
                    int id = 0;
                    for (int i = 0; i < cids.Length; i++)
                    {
                        // Each ID costs its own IsCommentInScope query plus a FindByKeyForEdit
                        // lookup, so the work grows with the number of checked rows.
                        if (int.TryParse(cids[i], out id) && IsCommentInScope(id))
                        {
                            NorteNor_xBlog_Comments eItem = Entity<NorteNor_xBlog_Comments>.FindByKeyForEdit(id);
                            if (eItem != null && eItem.ID > 0)
                            {
                                // The Deleted value removes the comment; any other non-negative
                                // value is stored as the new Status.
                                if ((int)EnumCommentStatus.Deleted == Status) // 删除评论
                                {
                                    if (eItem.Delete() > 0)
                                    {
                                    }
                                }
                                else // 更新状态
                                {
                                    eItem.Status = Status;
                                    if (eItem.Update() > 0)
                                    {
                                    }
                                }
                            }
                        }
                    }
                    // The grid is rebound and the success message shows the chosen status text,
                    // whatever the results for the individual comments were.
                    BindDataList();

                    mTips.IsPostBack = true;
                    mTips.LoadMessage("ApplyStatusSuccess", EnumTips.Success, this, EnumHelper.GetEnumTextVal(Status, typeof(EnumCommentStatus)));
                }
            }
            catch (System.Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion
    }
}
