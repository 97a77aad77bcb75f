/*
 * Manages the blog tags of one DotNetNuke module instance through a form for a single tag and a
 * paged, sortable, searchable grid of the instance's tags. Paging, sort, status and search values
 * are read from the query string when the control is built, and CurrentUrl writes them back into a
 * link. The sort and search handlers therefore redirect instead of rebinding. Page_Load fills the
 * form and the grid only on the first request. Save, cancel and form delete redirect to the Tags
 * view, while the row remove button and bulk apply delete and rebind in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    public class Manager_Tags : basePortalModule
    {
        protected TextBox txtName;
        protected TextBox txtContentText;
        protected Button cmdUpdate;
        protected Button cmdCancel;
        protected Button cmdDelete;
        protected TextBox txtSearch;
        protected LinkButton btnSearch;
        protected DropDownList ddlStatus;
        protected Button btnApply;
        protected Label lblRecordCount;
        protected GridView gvArticleList;

        /// <summary>
        /// Tag being edited, from the "ID" parameter; a positive value puts the form in edit mode,
        /// and 0 (absent or unparsable) means a new tag.
        /// </summary>
        private int TagID = WebHelper.GetIntParam(HttpContext.Current.Request, "ID", 0);

        /// <summary>
        /// Page requested from the data layer; 1 when absent, and CurrentUrl never carries it, so
        /// sort and search redirects start again at this default.
        /// </summary>
        public int PageIndex = WebHelper.GetIntParam(HttpContext.Current.Request, "PageIndex", 1);
        public int RecordPages { get; set; }

        /// <summary>
        /// -1 when absent; CurrentUrl passes it on only when it is 0 or more, and BindSearch does
        /// not use it.
        /// </summary>
        public int ArticleStatus = WebHelper.GetIntParam(HttpContext.Current.Request, "Status", -1);

        public string Search_Title = WebHelper.GetStringParam(HttpContext.Current.Request, "SearchText", "", true);

        /// <summary>
        /// Raw sort field from the URL; BindDataList passes it through GetSortField before
        /// querying, but the header icon compares the raw value.
        /// </summary>
        public string Orderfld = WebHelper.GetStringParam(HttpContext.Current.Request, "sort_f", "", false);

        /// <summary>
        /// 1 when absent; the header icon shows "asc" for 0 and "desc" for any other value.
        /// </summary>
        public int OrderType = WebHelper.GetIntParam(HttpContext.Current.Request, "sort_t", 1);

        MessageTips mTips = new MessageTips();

        /// <summary>
        /// Builds the Tags view link from the current filter and sort values, leaving out any that
        /// are at their defaults. For example, Status 2, sort_f "Title" and OrderType 0 give the
        /// parameters Status=2, sort_f=Title and sort_t=0.
        /// </summary>
        public string CurrentUrl
        {
            get
            {
                List<string> _result = new List<string>();
                if (ArticleStatus >= 0) { _result.Add(string.Format("Status={0}", ArticleStatus)); }
                if (!string.IsNullOrEmpty(Orderfld)) { _result.Add(string.Format("sort_f={0}", Orderfld)); }
                // sort_t is added only when it is 0, because 1 is what GetIntParam falls back to.
                if (OrderType == 0) { _result.Add(string.Format("sort_t={0}", OrderType)); }
                // Search_Title holds plain text and is URL-encoded here; reading the query string
                // decodes it.
                if (!string.IsNullOrEmpty(Search_Title)) { _result.Add(string.Format("SearchText={0}", HttpUtility.UrlEncode(Search_Title))); }

                return xUrl("", "", "Tags", _result.ToArray());
            }
        }

        /// <summary>
        /// Every query is limited to this module's tags, and a non-empty search text adds a LIKE
        /// condition on ContentText.
        /// </summary>
        private List<SearchParam> BindSearch()
        {
            List<SearchParam> _webParam = new List<SearchParam>();
            _webParam.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));

            if (!string.IsNullOrEmpty(Search_Title))
            {
                // Search_Title was decoded when the query string was read, so it is used as is
                // for the text box and for the LIKE filter.
                txtSearch.Text = Search_Title;
                _webParam.Add(new SearchParam("ContentText", Search_Title, SearchType.Like));
            }
            return _webParam;
        }

        /// <summary>
        /// Loads one page of 10 tags, fills the count label and binds the grid. FindAll returns the
        /// total match count through its out parameter, and that count is stored as RecordCount
        /// before Pages is read. With 25 records, a Pages value of 3 and the default texts, the
        /// label reads "25 Items / 3 Pages".
        /// </summary>
        private void BindDataList()
        {
            QueryParam _queryParam = new QueryParam();
            _queryParam.PageSize = 10;
            _queryParam.PageIndex = PageIndex;
            _queryParam.Orderfld = GetSortField(Orderfld);
            _queryParam.OrderType = (OrderType);
            int _records = 0;
            _queryParam.Where = BindSearch();
            List<NorteNor_xBlog_Tags> _lists = NorteNor_xBlog_Tags.FindAll(_queryParam, out _records);
            _queryParam.RecordCount = _records;

            RecordPages = _queryParam.Pages;
            lblRecordCount.Text = string.Format("{0} {2} / {1} {3}"
                , _records
                , RecordPages, ViewResourceText("Title_Items", "Items"), ViewResourceText("Title_Pages", "Pages"));

            gvArticleList.DataSource = _lists;
            gvArticleList.DataBind();
        }

        /// <summary>
        /// Accepts a sort field only if some grid column has exactly that SortExpression, compared
        /// ordinally, so "title" does not match "Title". An unknown field becomes an empty string,
        /// and an empty or null field is returned unchanged.
        /// </summary>
        private string GetSortField(string field)
        {
            if (string.IsNullOrEmpty(field)) { return field; }
            foreach (DataControlField _column in gvArticleList.Columns)
            {
                if (!string.IsNullOrEmpty(_column.SortExpression) && string.Equals(_column.SortExpression, field, StringComparison.Ordinal))
                {
                    return _column.SortExpression;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Sets the form up for the tag named by TagID. In edit mode it loads the tag's values and
        /// shows the delete button with a localized confirm prompt, encoded for a JavaScript
        /// string. Otherwise it clears the form and hides the button.
        /// </summary>
        private void BindDataItem()
        {
            if (TagID > 0)
            {
                cmdDelete.Visible = true;
                this.cmdDelete.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");

                NorteNor_xBlog_Tags _blogTags = NorteNor_xBlog_Tags.FindByKeyForEdit(TagID);
                txtName.Text = _blogTags.ContentText;
                txtContentText.Text = _blogTags.Description;
            }
            else
            {
                cmdDelete.Visible = false;

                txtName.Text = "";
                txtContentText.Text = "";
            }
        }
        protected void Page_PreRender(object sender, System.EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                }
            }
            catch (Exception exc)
            {
                // Module failed to load
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        /// <summary>
        /// Binding happens only on the first request; on postbacks the controls keep their state,
        /// and each handler that changes data rebinds or redirects itself.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    BindDataItem();
                    BindDataList();
                }
            }
            catch (Exception exc)
            {
                // Module failed to load
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        /// <summary>
        /// CommandArgument holds the tag ID set in gvArticleList_RowDataBound. After the delete the
        /// grid is rebound on the same request, so the removed row disappears without a redirect.
        /// </summary>
        protected void btnRemove_Click(object sender, System.EventArgs e)
        {
            try
            {
                LinkButton _sender = (LinkButton)sender;
                NorteNor_xBlog_Tags _blogTags = NorteNor_xBlog_Tags.FindByKeyForEdit(_sender.CommandArgument);
                mTips.IsPostBack = true;
                // A lookup on an unknown key yields a record with ID 0, which is treated as a
                // failure without calling Delete, as is a tag of another module instance.
                if (_blogTags.ID > 0 && _blogTags.ModuleId == ModuleId && _blogTags.Delete() > 0)
                {
                    mTips.LoadMessage("DeleteTagSuccess", EnumTips.Success, this, _blogTags.ContentText);
                }
                else
                {
                    mTips.LoadMessage("DeleteTagError", EnumTips.Error, this, _blogTags.ContentText);
                }
                BindDataList();
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }

        /// <summary>
        /// Deletes the tag open in the form under the same checks as btnRemove_Click: a found
        /// record owned by this module whose Delete returns a positive count. It then returns to
        /// the Tags list. Passing false to Redirect lets the response finish instead of ending the
        /// request at that call.
        /// </summary>
        protected void cmdDeleteCategory_Click(object sender, System.EventArgs e)
        {
            try
            {
                NorteNor_xBlog_Tags _blogTags = NorteNor_xBlog_Tags.FindByKeyForEdit(TagID);
                if (_blogTags.ID > 0 && _blogTags.ModuleId == ModuleId && _blogTags.Delete() > 0)
                {
                    mTips.LoadMessage("DeleteTagSuccess", EnumTips.Success, this, _blogTags.ContentText);
                }
                else
                {
                    mTips.LoadMessage("DeleteTagError", EnumTips.Error, this, _blogTags.ContentText);
                }

                Response.Redirect(xUrl("Tags"), false);
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }

        /// <summary>
        /// A TagID of 0 gives a record with ID 0, which is stamped with this module and portal and
        /// inserted. Otherwise the existing tag is updated with the two text boxes. A positive
        /// result from Insert or Update counts as success.
        /// </summary>
        protected void cmdUpdate_Click(object sender, System.EventArgs e)
        {
            try
            {
                NorteNor_xBlog_Tags _blogTags = NorteNor_xBlog_Tags.FindByKeyForEdit(TagID);
                _blogTags.Description = txtContentText.Text;
                _blogTags.ContentText = txtName.Text;
                if (_blogTags.ID > 0)
                {
                }
                else
                {
                    _blogTags.ModuleId = ModuleId;
                    _blogTags.PortalId = PortalId;
                }

                int dataResult = 0;
                if (_blogTags.ID > 0)
                { dataResult = _blogTags.Update(); }
                else
                { dataResult = _blogTags.Insert(); }

                if (dataResult > 0)
                {
                    mTips.LoadMessage("SaveTagSuccess", EnumTips.Success, this, _blogTags.ContentText);
                }
                else
                {
                    mTips.LoadMessage("SaveTagError", EnumTips.Error, this, _blogTags.ContentText);
                }

                Response.Redirect(xUrl("Tags"), false);
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }

        protected void cmdCancel_Click(object sender, System.EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("Tags"), false);
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }

        /// <summary>
        /// Adds a narrow checkbox cell at index 0 of each row, and runs again whenever rows are
        /// rebuilt. The header gets a select-all box that calls the page's SelectAll() script and a
        /// sort icon on the column link whose CommandArgument matches Orderfld. Title uses the
        /// alphabetic icon, and any other column uses the amount icon.
        /// </summary>
        protected void gvArticleList_RowCreated(object sender, GridViewRowEventArgs e)
        {
            int _value = 0;
            if (e.Row.RowType == DataControlRowType.Header)
            {
                TableCell _newCell = new TableCell();
                _newCell.Width = new Unit("5px");
                _newCell.Text = "<label> <input id='CheckboxAll' value='0' type='checkbox' class='input_text' onclick='SelectAll()'/></label>";
                e.Row.Cells.AddAt(0, _newCell);

                foreach (TableCell _cell in e.Row.Cells)
                {
                    if (_cell.Controls.Count > 0 && _cell.Controls[0] is LinkButton)
                    {
                        string _cellArgument = ((LinkButton)_cell.Controls[0]).CommandArgument;
                        if (_cellArgument == Orderfld)
                        {
                            LinkButton _cellControl = (LinkButton)_cell.Controls[0];
                            _cellControl.Text += string.Format("<i class=\"fa {0}{1}\"></i>", Orderfld == "Title" ? "fa-sort-alpha-" : "fa-sort-amount-", OrderType == 0 ? "asc" : "desc");
                        }
                    }
                }
            }
            else
            {
                // Each row checkbox carries its tag ID and shares the name "Checkbox", so the
                // checked IDs post back as one comma-separated value for btnApply_Click.
                _value = Convert.ToInt32(DataBinder.Eval(e.Row.DataItem, "ID"));
                TableCell _newCell = new TableCell();
                _newCell.Width = new Unit("5px");
                _newCell.Text = string.Format("<label> <input name='Checkbox' id='Checkbox' value='{0}' type='checkbox' type-item=\"true\" class=\"input_text\" /></label>", _value);
                e.Row.Cells.AddAt(0, _newCell);
            }
        }
        /// <summary>
        /// For each data row, points both edit links at the Tags view with the tag's ID and gives
        /// both remove buttons the ID and a confirm prompt. It also sets the name link to the tag's
        /// public URL from TemplateFormat.GoUrl.
        /// </summary>
        protected void gvArticleList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                NorteNor_xBlog_Tags _blog = e.Row.DataItem as NorteNor_xBlog_Tags;
                HyperLink _hlMobileEdit = (HyperLink)e.Row.FindControl("hlMobileEdit") as HyperLink;
                HyperLink _hlEdit = (HyperLink)e.Row.FindControl("hlEdit") as HyperLink;
                string _hlUrl = _hlEdit.NavigateUrl = _hlMobileEdit.NavigateUrl = xUrl("ID", _blog.ID.ToString(), "Tags");

                LinkButton _btnRemove = (LinkButton)e.Row.FindControl("btnRemove") as LinkButton;
                LinkButton _btnMobileRemove = (LinkButton)e.Row.FindControl("btnMobileRemove") as LinkButton;
                string _btnArg = _btnMobileRemove.CommandArgument = _btnRemove.CommandArgument = _blog.ID.ToString();

                _btnRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");
                _btnMobileRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");

                HyperLink _hlArticleTitle = (HyperLink)e.Row.FindControl("hlTagName") as HyperLink;
                _hlArticleTitle.Text = _blog.ContentText;
                _hlArticleTitle.NavigateUrl = new TemplateFormat(this).GoUrl(_blog);
            }
        }
        /// <summary>
        /// Clicking the column already sorted flips OrderType between 0 and 1, and a new column
        /// keeps the current OrderType. For example, with Title sorted at 1, clicking Title sets 0
        /// and the URL gains sort_t=0. The redirect drops the page index.
        /// </summary>
        protected void gvArticleList_Sorting(object sender, GridViewSortEventArgs e)
        {
            if (Orderfld == e.SortExpression)
            {
                if (OrderType == 0)
                {
                    OrderType = 1;
                }
                else
                {
                    OrderType = 0;
                }
            }
            Orderfld = e.SortExpression;
            Response.Redirect(CurrentUrl, false);
        }

        /// <summary>
        /// Reads the status drop-down straight from the posted form by its UniqueID. Any value of 0
        /// or more deletes every checked tag that exists and belongs to this module. An empty or
        /// non-numeric entry in the checkbox list fails TryParse and is skipped, so "12,,abc,15"
        /// deletes only 12 and 15.
        /// </summary>
        protected void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                int intStatus = WebHelper.GetIntParam(Request, ddlStatus.UniqueID, -1);
                if (intStatus >= 0)
                {
                    string strCheckList = WebHelper.GetStringParam(Request, "Checkbox", "", true);
                    string[] arr_CB = strCheckList.Split(',');
                    int intBlogId = 0;
                    for (int i = 0; i < arr_CB.Length; i++)
                    {
                        if (int.TryParse(arr_CB[i], out intBlogId))
                        {
                            NorteNor_xBlog_Tags _blogTags = NorteNor_xBlog_Tags.FindByKeyForEdit(intBlogId);
                            if (_blogTags != null && _blogTags.ID > 0 && _blogTags.ModuleId == ModuleId)
                            {
                                mTips.IsPostBack = true;
                                _blogTags.Delete();
                            }
                        }
                    }

                    BindDataList();
                }
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }

        /// <summary>
        /// Moves the search text into the query string by redirecting, so Page_Load rebinds with
        /// it, starting from the default page.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Stored as typed; CurrentUrl encodes it for the URL.
                Search_Title = txtSearch.Text.Trim();
                Response.Redirect(CurrentUrl, false);
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }
    }
}
