/*
 * Renders the module's article management list and handles its actions: filter by status, search
 * by title, sort, remove one article and change status in bulk. Paging, status, search and sort
 * settings come from the query string when the control is constructed. Page_Load binds the grid
 * and status links only on the first request. Sorting and searching redirect to a URL rebuilt by
 * CurrentUrl, so the new settings arrive as query parameters on the next GET. Removal and bulk
 * status changes run on postback, check each article with CanManageArticle, then call BindDataList
 * again so the grid and counts reflect the change.
 */
using System;
using DotNetNuke.Entities.Users;
using DotNetNuke.Services.Localization;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_ArticleList : basePortalModule
    {
        /// <summary>
        /// Holds the result message for remove and apply actions; each handler sets IsPostBack on
        /// it before loading a message.
        /// </summary>
        private MessageTips mTips = new MessageTips();

        /// <summary>
        /// 总页数
        /// </summary>
        public int RecordPages { get; set; }

        /// <summary>
        /// These fields read the request when the control instance is constructed, so their values
        /// come from the query string or form of the current request; handlers may overwrite them
        /// before CurrentUrl builds a redirect.
        /// </summary>
        public int PageIndex = WebHelper.GetIntParam(HttpContext.Current.Request, "PageIndex", 1);
        /// <summary>
        /// 状态
        /// </summary>
        public int ArticleStatus = WebHelper.GetIntParam(HttpContext.Current.Request, "Status", (int)EnumArticleStatus.Published);
        /// <summary>
        /// 标题，用来搜索使用
        /// </summary>
        public string Search_Title = WebHelper.GetStringParam(HttpContext.Current.Request, "SearchText", "", true);
        /// <summary>
        /// 需要排序的字段
        /// </summary>
        public string Orderfld = WebHelper.GetStringParam(HttpContext.Current.Request, "sort_f", "", true);
        /// <summary>
        /// 需要排序的asc desc
        /// </summary>
        public int OrderType = WebHelper.GetIntParam(HttpContext.Current.Request, "sort_t", 1);

        /// <summary>
        /// Article List URL
        /// </summary>
        public string CurrentUrl
        {
            // Builds the list URL from the current filter and sort state; PageIndex is not added,
            // so a redirect here reopens at the default page 1.
            get
            {
                List<string> _param = new List<string>();
                // Status is always included, so a status of -1 ("all") is carried through sorts
                // and searches.
                _param.Add(string.Format("Status={0}", ArticleStatus));
                if (!string.IsNullOrEmpty(Orderfld))
                {
                    _param.Add(string.Format("sort_f={0}", Orderfld));
                }
                // Only the value 0 is written; any other OrderType is left out and reads back as
                // the default 1, which the header icon shows as descending.
                if (OrderType == 0)
                {
                    _param.Add(string.Format("sort_t={0}", OrderType));
                }
                if (!string.IsNullOrEmpty(Search_Title))
                {
                    // Example: ArticleStatus -1, Orderfld "Title", OrderType 0, search "a b" gives
                    // Status=-1, sort_f=Title, sort_t=0, SearchText=a+b, because UrlEncode turns
                    // the space into a plus.
                    _param.Add(string.Format("SearchText={0}", HttpUtility.UrlEncode(Search_Title)));
                }
                return xUrl("", "", "ArticleList", _param.ToArray());
            }
        }

        #region "Private Methods"

        /// <summary>
        /// 绑定数据列表
        /// </summary>
        private void BindDataList()
        {
            QueryParam _query = new QueryParam();
            //排序
            _query.OrderType = OrderType;
            // The sort field comes from the query string and is used only if it has letters,
            // digits and underscores alone; anything else, including an empty value, falls back to
            // the default order.
            if (!string.IsNullOrEmpty(Orderfld) && Regex.IsMatch(Orderfld, "^[A-Za-z0-9_]+$"))
            {
                _query.Orderfld = Orderfld;
            }
            else
            {
                // Default order puts top articles first, then sorts by publish time.
                _query.Orderfld = string.Format("{0} desc,{1} ", NorteNor_xBlog_Articles.Columns.TopStatus, NorteNor_xBlog_Articles.Columns.PublishTime);
            }

            int _count = 0;
            //每页显示
            _query.PageSize = 10;
            _query.PageIndex = PageIndex;
            _query.Where = BindSearch();
            List<NorteNor_xBlog_Articles> _articleInfo = NorteNor_xBlog_Articles.FindAll(_query, out _count);
            // FindAll returns the total match count through its out parameter, and RecordCount is
            // set from it before Pages is read for the page total.
            _query.RecordCount = _count;
            RecordPages = _query.Pages;
            // The label shows the match count, then the page count, for example "23 Items / 3
            // Pages" with these resource texts.
            lblRecordCount.Text = string.Format("{0} {2} / {1} {3}", _count, RecordPages, ViewResourceText("Title_Items", "Items"), ViewResourceText("Title_Pages", "Pages"));

            // Users who are neither administrator nor admin get counts limited to their own
            // articles, matching the CreateUser filter in BindSearch.
            bool _finduser = IsAdministrator == false && IsAdmin == false;
            // Status -1 asks for the count across all statuses; each status link below shows its
            // own count in parentheses after its label.
            hlAllArticle.Text = string.Format("{1} ({0})", NorteNor_xBlog_Articles.FindCountByStatus(ModuleId, -1, _finduser, UserId), ViewResourceText("hlAllArticle", "All"));
            hlPublishedArticle.Text = string.Format("{1} ({0})", NorteNor_xBlog_Articles.FindCountByStatus(ModuleId, (int)EnumArticleStatus.Published, _finduser, UserId), ViewResourceText("hlPublishedArticle", "Published"));
            hlPendingArticle.Text = string.Format("{1} ({0})", NorteNor_xBlog_Articles.FindCountByStatus(ModuleId, (int)EnumArticleStatus.Pending, _finduser, UserId), ViewResourceText("hlPendingArticle", "Pending"));
            hlDraftsArticle.Text = string.Format("{1} ({0})", NorteNor_xBlog_Articles.FindCountByStatus(ModuleId, (int)EnumArticleStatus.Drafts, _finduser, UserId), ViewResourceText("hlDraftsArticle", "Drafts"));
            hlRecycleBinArticle.Text = string.Format("{1} ({0})", NorteNor_xBlog_Articles.FindCountByStatus(ModuleId, (int)EnumArticleStatus.Deleted, _finduser, UserId), ViewResourceText("hlRecycleBinArticle", "Recycle Bin"));

            // Binding raises RowCreated and then RowDataBound for each row, which add the checkbox
            // column and fill the computed cells.
            gvArticleList.DataSource = _articleInfo;
            gvArticleList.DataBind();
            //For Null
            BindGridViewEmpty(gvArticleList, new NorteNor_xBlog_Articles());
        }

        /// <summary>
        /// 绑定页面项
        /// </summary>
        private void BindPageItem()
        {
            // Each status link reloads the list with only Status set, so search text and sort
            // order are dropped when switching status.
            hlAllArticle.NavigateUrl = xUrl("Status", "-1", "ArticleList");
            hlPublishedArticle.NavigateUrl = xUrl("Status", ((int)EnumArticleStatus.Published).ToString(), "ArticleList");
            hlPendingArticle.NavigateUrl = xUrl("Status", ((int)EnumArticleStatus.Pending).ToString(), "ArticleList");
            hlDraftsArticle.NavigateUrl = xUrl("Status", ((int)EnumArticleStatus.Drafts).ToString(), "ArticleList");
            hlRecycleBinArticle.NavigateUrl = xUrl("Status", ((int)EnumArticleStatus.Deleted).ToString(), "ArticleList");
            // Marks the button for the current status as active; an ArticleStatus outside the
            // known values highlights Published, the same default used when no Status parameter is
            // given.
            switch (ArticleStatus)
            {
                case -1:
                    hlAllArticle.CssClass = "btn btn-default active";
                    break;
                case (int)EnumArticleStatus.Published:
                    hlPublishedArticle.CssClass = "btn btn-default active";
                    break;
                case (int)EnumArticleStatus.Pending:
                    hlPendingArticle.CssClass = "btn btn-default active";
                    break;
                case (int)EnumArticleStatus.Drafts:
                    hlDraftsArticle.CssClass = "btn btn-default active";
                    break;
                case (int)EnumArticleStatus.Deleted:
                    hlRecycleBinArticle.CssClass = "btn btn-default active";
                    break;
                default:
                    hlPublishedArticle.CssClass = "btn btn-default active";
                    break;
            }
            // Sets data-href with the portal, tab, module and language, plus Type=all for the
            // whole module, unlike the per-article link set in RowDataBound.
            hlAllNewsletter.Attributes.Add("data-href", string.Format("{0}Resource_Newsletter.aspx?PortalId={1}&TabId={2}&ModuleId={3}&language={4}&Type=all", ModulePath, PortalId, TabId, ModuleId, language));
            //Add New
            hlAddNewLink.NavigateUrl = xUrl("Article");

            // 启用审核功能
            if (!IsAdministrator && !IsAdmin)
            {
                //不是超级管理员，则去掉”待审核“
                ddlStatus.Items.RemoveAt(1);
            }
        }

        /// <summary>
        /// 绑定查询方式
        /// </summary>
        /// <returns></returns>
        private List<SearchParam> BindSearch()
        {
            //查询数组
            List<SearchParam> _searchList = new List<SearchParam>();

            // The module filter is always added, so the list never shows articles from other
            // module instances.
            _searchList.Add(new SearchParam(NorteNor_xBlog_Articles.Columns.ModuleId, ModuleId, SearchType.Equal));
            if (IsAdministrator == false && IsAdmin == false)
            {
                // Users who are neither administrator nor admin only see articles they created.
                _searchList.Add(new SearchParam(NorteNor_xBlog_Articles.Columns.CreateUser, UserId, SearchType.Equal));
            }
            // A negative status such as -1 adds no status filter, so every status is listed.
            if (ArticleStatus >= 0)
            {
                _searchList.Add(new SearchParam(NorteNor_xBlog_Articles.Columns.Status, ArticleStatus, SearchType.Equal));
            }
            // Search_Title is already decoded by the request, so it is used as is both for the
            // text box and for the Like filter.
            if (!string.IsNullOrEmpty(Search_Title))
            {
                // Also copies the search text back into the box, since Page_Load binds only on the
                // first request after each redirect.
                txtSearch.Text = Search_Title;
                _searchList.Add(new SearchParam(NorteNor_xBlog_Articles.Columns.Title, Search_Title, SearchType.Like));
            }
            return _searchList;
        }

        /// <summary>
        /// 文章是否属于本模块且当前用户可管理
        /// </summary>
        private bool CanManageArticle(NorteNor_xBlog_Articles article)
        {
            // The article must belong to this module; administrators and admins may manage any
            // article in it, and others only articles they created.
            return article.ModuleId == ModuleId && (IsAdministrator || IsAdmin || article.CreateUser == UserId);
        }
        #endregion

        #region "Event Handlers"

        /// <summary>
        /// Postbacks skip binding here; action handlers call BindDataList themselves after changing
        /// data.
        /// </summary>
        protected void Page_Load(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (Page.IsPostBack == false)
                {
                    //绑定数据
                    BindDataList();
                    // Runs after BindDataList: that method sets the link texts with counts, and
                    // this one sets their URLs and active styles.
                    BindPageItem();
                }

            }
            catch (Exception exc)
            {
                //Module failed to load
                ProcessModuleLoadException(exc);
            }
        }
        /// <summary>
        /// Adds a checkbox cell at index 0 of every row, so the cell indexes used in RowDataBound
        /// count this added column.
        /// </summary>
        protected void gvArticleList_RowCreated(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            int _id = default(int);
            //排序的格子
            if (e.Row.RowType == DataControlRowType.Header)
            {
                TableCell newCell = new TableCell();
                newCell.Width = Unit.Pixel(5);
                // The header checkbox calls the page script SelectAll.
                newCell.Text = "<label> <input id='CheckboxAll' value='0' type='checkbox' class='input_text' onclick='SelectAll()'/></label>";
                e.Row.Cells.AddAt(0, newCell);

                foreach (TableCell source in e.Row.Cells)
                {
                    // Sortable header cells hold a LinkButton whose CommandArgument is the sort
                    // field; only the one matching Orderfld gets an icon.
                    if (source.Controls.Count > 0 && source.Controls[0] is LinkButton)
                    {
                        var _field = ((LinkButton)source.Controls[0]).CommandArgument;
                        if (_field == Orderfld)
                        {
                            var Button = (LinkButton)source.Controls[0];
                            // Example: Orderfld "Title" with OrderType 0 appends an icon with
                            // classes fa-sort-alpha-asc; any other field with OrderType 1 gets
                            // fa-sort-amount-desc.
                            Button.Text += string.Format("<i class=\"fa {0}{1}\"></i>", Orderfld == "Title" ? "fa-sort-alpha-" : "fa-sort-amount-", OrderType == 0 ? "asc" : "desc");
                        }
                    }
                }
            }
            else
            {
                // Other rows get a checkbox named Checkbox whose value is the article ID;
                // btnApply_Click reads these values from the posted form.
                _id = Convert.ToInt32(System.Web.UI.DataBinder.Eval(e.Row.DataItem, "ID"));
                TableCell newCell = new TableCell();
                newCell.Width = Unit.Pixel(5);
                newCell.Text = string.Format("<label> <input name='Checkbox' id='Checkbox' value='{0}' type='checkbox' type-item=\"true\" class=\"input_text\" /></label>", _id);
                e.Row.Cells.AddAt(0, newCell);
            }
        }
        protected void gvArticleList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                NorteNor_xBlog_Articles _item = e.Row.DataItem as NorteNor_xBlog_Articles;
                // Rows whose item is null or has no positive ID are left as they are.
                if (_item != null && _item.ID > 0)
                {
                    var _hlEdit = e.Row.FindControl("hlEdit") as HyperLink;
                    var _hlMobileEdit = e.Row.FindControl("hlMobileEdit") as HyperLink;
                    var _btnRemove = e.Row.FindControl("btnRemove") as LinkButton;
                    var _btnMobileRemove = e.Row.FindControl("btnMobileRemove") as LinkButton;
                    var _hlNewsletter = e.Row.FindControl("hlNewsletter") as HyperLink;
                    var _liNewsletterClientID = e.Row.FindControl("liNewsletterClientID") as Literal;
                    var _HLArticleTitle = e.Row.FindControl("HLArticleTitle") as HyperLink;
                    //是垃圾箱的则彻底删除文章
                    _btnRemove.CommandArgument = _btnMobileRemove.CommandArgument = _item.ID.ToString();
                    // The confirm text depends on status: articles already in the recycle bin are
                    // deleted permanently on click, others are only moved there.
                    if (_item.Status == (int)EnumArticleStatus.Deleted)
                    {
                        // JavaScriptStringEncode keeps quotes in the localized text from breaking
                        // the inline confirm string.
                        _btnRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");
                        _btnMobileRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");
                    }
                    else
                    {
                        _btnRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(ViewResourceText("DeleteRecycleItem", "Are you sure to move it to recycle bin?")) + "');");
                        _btnMobileRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(ViewResourceText("DeleteRecycleItem", "Are you sure to move it to recycle bin?")) + "');");
                    }
                    _hlEdit.NavigateUrl = _hlMobileEdit.NavigateUrl = xUrl("ArticleID", _item.ID.ToString(),"Article");
                    _hlNewsletter.Attributes.Add("data-href", string.Format("{0}Resource_Newsletter.aspx?PortalId={1}&TabId={2}&ModuleId={3}&language={4}&ArticleID={5}", ModulePath, PortalId, TabId, ModuleId, language, _item.ID));
                    _liNewsletterClientID.Text = _hlNewsletter.ClientID;
                    // The stored title first goes through Common.RestoreEscape and is then
                    // HTML-encoded for display.
                    _HLArticleTitle.Text = HttpUtility.HtmlEncode(Common.RestoreEscape(_item.Title));
                    _HLArticleTitle.NavigateUrl = CommonFriendlyUrls.ArticleFriendlyUrl(_item, this);
                    //作者
                    var _user = new UserController().GetUser(PortalId, _item.CreateUser);
                    // Cell indexes include the checkbox column added at index 0 in RowCreated; the
                    // author cell stays empty when no user is found for the creator ID.
                    e.Row.Cells[4].Text = _user != null && _user.UserID > 0 ? _user.Username : "";
                    //文章状态
                    e.Row.Cells[8].Text = EnumHelper.GetEnumTextVal(_item.Status, typeof(EnumArticleStatus));
                    //发布时间
                    e.Row.Cells[5].Text = _item.PublishTime.ToShortDateString();
                    e.Row.Cells[6].Text = _item.EndTime.ToShortDateString();
                    e.Row.Cells[7].Text = _item.CreateTime.ToShortDateString();
                    if (_item.TopStatus == (int)EnumArticleTopStatus.Yes)
                    {
                        // Top articles get the tr-top row class.
                        e.Row.CssClass = "tr-top";
                    }
                }
            }
        }
        /// <summary>
        /// Clicking the current sort column flips the direction between 0 and 1, for example 1 to
        /// 0; a new column keeps the current direction.
        /// </summary>
        protected void gvArticleList_Sorting(object sender, GridViewSortEventArgs e)
        {
            if (Orderfld == e.SortExpression)
            {
                if (OrderType == 0)
                    OrderType = 1;
                else
                    OrderType = 0;
            }
            Orderfld = e.SortExpression;
            // Redirects so the new sort is applied from the query string on a fresh GET.
            Response.Redirect(CurrentUrl);
        }

        protected void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                LinkButton _btn = (LinkButton)sender;
                // CommandArgument holds the article ID set in RowDataBound; an empty value does
                // nothing.
                if (_btn != null && !string.IsNullOrEmpty(_btn.CommandArgument))
                {
                    mTips.IsPostBack = true;
                    NorteNor_xBlog_Articles _article = NorteNor_xBlog_Articles.FindByKeyForEdit(_btn.CommandArgument);
                    // The article is reloaded and checked again on the server, so only the module
                    // and ownership rules decide whether the action runs.
                    if (_article != null && _article.ID > 0 && CanManageArticle(_article))
                    {
                        // Removal has two stages: the first click moves the article to the recycle
                        // bin, and a click on an article already there deletes it.
                        if (_article.Status == (int)EnumArticleStatus.Deleted)
                        {
                            //如果己经是垃圾箱的情况,那么删除
                            if (_article.Delete() > 0)
                            {
                                // Category links and comments are deleted only when the article
                                // delete reports a removed row.
                                NorteNor_xBlog_Category_Relationships.DeleteByArticleID(_article.ID);
                                //删除文章评论
                                NorteNor_xBlog_Comments.DeleteByArticleID(_article.ID);
                                mTips.LoadMessage("DeleteArticleSuccess", EnumTips.Success, this, _article.Title);
                            }
                            else
                            {
                                mTips.LoadMessage("DeleteArticleError", EnumTips.Error, this, _article.Title);
                            }
                        }
                        else
                        {
                            //移到垃圾箱
                            _article.Status = (int)EnumArticleStatus.Deleted;
                            if (_article.Update() > 0)
                            {
                                mTips.LoadMessage("DeleteArticleSuccess", EnumTips.Success, this, _article.Title);
                            }
                            else
                            {
                                mTips.LoadMessage("DeleteArticleError", EnumTips.Error, this, _article.Title);
                            }
                        }
                        // Rebinds so the removed row and the status counts update on this
                        // postback.
                        BindDataList();
                    }
                }
            }
            catch (Exception exc)
            {
                //Module failed to load
                ProcessModuleLoadException(exc);
            }
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // The text is stored as typed, because CurrentUrl URL-encodes SearchText when it
                // builds the URL.
                Search_Title = txtSearch.Text.Trim();
                // Passing false lets the request continue after the redirect is set rather than
                // ending it at once.
                Response.Redirect(CurrentUrl, false);
            }
            catch (Exception exc)
            {
                //Module failed to load
                ProcessModuleLoadException(exc);
            }
        }

        protected void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                // The dropdown value is read from the posted form by its UniqueID; -1 or a missing
                // value means nothing is applied.
                int _applytype = WebHelper.GetIntParam(Request, ddlStatus.UniqueID, -1);
                //获取选择中的ID列表
                if (_applytype >= 0)
                {
                    // Checkboxes with the same name post as one comma-joined value, for example
                    // "5,9,12".
                    var _CheckID = WebHelper.GetStringParam(Request, "Checkbox", "", true);
                    string[] arrCheckID = _CheckID.Split(',');
                    int _id = default(int);
                    for (int i = 0; i < arrCheckID.Length; i++)
                    {
                        // Entries that do not parse as an integer are skipped.
                        if (int.TryParse(arrCheckID[i], out _id))
                        {
                            NorteNor_xBlog_Articles _articles = NorteNor_xBlog_Articles.FindByKeyForEdit(_id);
                            if (_articles != null && _articles.ID > 0 && CanManageArticle(_articles))
                            {
                                // Only articles already in the recycle bin with Deleted chosen are
                                // deleted permanently, together with their category links and
                                // comments; in every other case the status is set to the chosen
                                // value.
                                if (_articles.Status == (int)EnumArticleStatus.Deleted && _applytype == (int)EnumArticleStatus.Deleted)
                                {
                                    //判断如果是垃圾箱的，则彻底删除
                                    if (_articles.Delete() > 0)
                                    {
                                        NorteNor_xBlog_Category_Relationships.DeleteByArticleID(_articles.ID);
                                        //删除文章评论
                                        NorteNor_xBlog_Comments.DeleteByArticleID(_articles.ID);
                                    }
                                }
                                else
                                {
                                    _articles.Status = _applytype;
                                    if (_articles.Update() > 0)
                                    {
                                    }
                                }
                            }
                        }
                    }
                    // The success message names the chosen status and is shown whatever the
                    // per-article results were, including when no checkbox was selected.
                    BindDataList();
                    mTips.IsPostBack = true;
                    mTips.LoadMessage("ApplyStatusSuccess", EnumTips.Success, this, EnumHelper.GetEnumTextVal(_applytype, typeof(EnumArticleStatus)));
                }
            }
            catch (Exception exc)
            {
                //Module failed to load
                ProcessModuleLoadException(exc);
            }
        }
        #endregion

    }

}
