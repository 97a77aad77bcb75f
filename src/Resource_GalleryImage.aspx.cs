/*
 * Shows a portal's uploaded media in a paged, sortable, searchable GridView, and lets the user
 * pick files with checkboxes. Paging, status, sort and search values come from the query string
 * and are read into fields when the page object is built. BindSearch turns these values into
 * filters, and BindDataList loads ten records per page. RowCreated adds a checkbox cell at
 * position 0 whose data-json attribute carries the file's details for client script, and
 * RowDataBound fills the visible columns. Sorting and searching do not rebind in place: they
 * change the fields and redirect to CurrentUrl, so the next GET rebinds from the new query string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;
using DotNetNuke.Security;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Entities.Controllers;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Common;
using DotNetNuke.Data;

namespace NorteNor.Modules.xBlog
{
    public partial class Resource_GalleryImage : basePortalModule
    {
        #region Open Properties
        readonly MessageTips mTips = new MessageTips();
        /// <summary>
        /// Field initialisers run when the page object is built and read the current request;
        /// missing values fall back to the given defaults, so a bare URL shows page 1, Status 1 and
        /// sort type 1.
        /// </summary>
        public int PageIndex = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "PageIndex", 1);
        /// <summary>
        /// A Status below 0 turns off the status filter in BindSearch and is left out of
        /// CurrentUrl, so Status=-1 lists records of every status.
        /// </summary>
        public int ArticleStatus = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "Status", 1);
        public string Search_Title = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "SearchText", "", true);
        public string Orderfld = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "sort_f", "", true);//排序英文名
        /// <summary>
        /// The header icons in RowCreated show 0 as ascending and any other value as descending.
        /// </summary>
        public int OrderType = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "sort_t", 1);
        public int RecordPages { get; set; }
        /// <summary>
        /// 后台分页用URL
        /// </summary>
        public string CurrentUrl
        {
            // Rebuilds this page's URL from the current fields but leaves out PageIndex, so a sort
            // or search redirect lands on the default first page; for example Status 1, sort_f
            // Title and sort_t 0 give
            // ...?PortalId=..&TabId=..&ModuleId=..&language=..&Status=1&sort_f=Title&sort_t=0.
            get
            {
                List<string> marrurl = new List<string>();
                if (ArticleStatus >= 0) marrurl.Add(string.Format("Status={0}", ArticleStatus));
                if (!string.IsNullOrEmpty(Orderfld)) marrurl.Add(string.Format("sort_f={0}", Orderfld));
                if (OrderType >= 0) marrurl.Add(string.Format("sort_t={0}", OrderType));
                // The search text is URL-encoded so that spaces or an ampersand in it survive the
                // round trip through the query string.
                if (!string.IsNullOrEmpty(Search_Title)) marrurl.Add(string.Format("SearchText={0}", HttpUtility.UrlEncode(Search_Title)));
                // The picker is hosted by the featured image, gallery and attachments pages: back to the one in use.
                if (!string.IsNullOrEmpty(Request.QueryString["Insert"])) marrurl.Add(string.Format("Insert={0}", HttpUtility.UrlEncode(Request.QueryString["Insert"])));
                StringBuilder sb = new StringBuilder();
                // Path.GetFileName keeps the name of the .aspx that served the request, so the
                // redirect goes back to whichever page hosts this code.
                sb.AppendFormat("{0}?PortalId={1}&TabId={2}&ModuleId={3}&language={4}", System.IO.Path.GetFileName(Request.FilePath), PortalId, TabId, ModuleId, language);
                foreach (string param in marrurl) sb.AppendFormat("&{0}", param);
                return sb.ToString();
            }
        }

        #endregion

        #region Private Method
        /// <summary>
        /// Bind GridView
        /// </summary>
        private void BindDataList()
        {
            // Builds the query from the fields and from BindSearch, loads one page of ten records
            // and writes the totals label; with no sort field given, it orders by ID.
            QueryParam qp = new QueryParam();
            qp.OrderType = OrderType;
            if (!String.IsNullOrEmpty(Orderfld)) qp.Orderfld = Orderfld; else qp.Orderfld = "ID";
            int PageCount = 0;
            qp.PageSize = 10;
            qp.PageIndex = PageIndex;
            qp.Where = BindSearch();
            // FindAll returns the rows of this page, and its out parameter returns the total
            // record count, which is why PageCount is stored as qp.RecordCount.
            List<NorteNor_xBlog_Multimedia> list = NorteNor_xBlog_Multimedia.FindAll(qp, out PageCount);
            qp.RecordCount = PageCount;
            // qp.Pages is read only after RecordCount is set, so it reflects the total of this
            // query.
            RecordPages = qp.Pages;
            // The format order is count, items caption, pages, pages caption, so 23 records over 3
            // pages display as "23 Items / 3 Pages" with the default captions.
            lblRecordCount.Text = string.Format("{0} {2} / {1} {3}", PageCount, RecordPages, ViewResourceText("Title_Items", "Items"), ViewResourceText("Title_Pages", "Pages"));
            gvArticleList.DataSource = list;
            gvArticleList.DataBind();
            // Passes a blank entity to the base helper for the case where the list comes back
            // empty.
            this.BindGridViewEmpty(gvArticleList, new NorteNor_xBlog_Multimedia());
        }

        private void BindPageItem()
        {

        }

        /// <summary>
        /// 封装查询参数
        /// </summary>
        /// <returns></returns>
        private List<SearchParam> BindSearch()
        {
            // PortalId is always the first filter, so only media of the current portal are listed.
            List<SearchParam> llSearch = new List<SearchParam>();
            llSearch.Add(new SearchParam("PortalId", PortalId, SearchType.Equal));
            // Hosted by Resource_Attachments.aspx the picker lists every file; the image pickers only pictures.
            if (!Request.FilePath.EndsWith("Resource_Attachments.aspx", StringComparison.OrdinalIgnoreCase))
                llSearch.Add(new SearchParam("FileExtension", "'jpg','jpeg','gif','png','bmp','webp','svg'", SearchType.In));
            if (ArticleStatus >= 0) llSearch.Add(new SearchParam("Status", ArticleStatus, SearchType.Equal));
            // Writing the term back into txtSearch keeps the box filled after the search redirect;
            // the Like filter matches on the Name field.
            if (!String.IsNullOrEmpty(Search_Title)) { txtSearch.Text = Search_Title; llSearch.Add(new SearchParam("Name", Search_Title, SearchType.Like)); }
            return llSearch;
        }
        #endregion

        #region Event
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Binds only on the first request; the sorting and search postbacks redirect
                // instead of rebinding.
                if (!IsPostBack)
                {
                    BindDataList();
                    BindPageItem();
                }
            }
            catch (Exception ex)
            {
                // Errors go to DNN's module load exception handling rather than breaking the whole
                // page.
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, ex);
            }
        }

        /// <summary>
        /// GridView list row created event.
        /// </summary>
        /// <param name="sender">gridView</param>
        /// <param name="e">e</param>
        protected void gvArticleList_RowCreated(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            int id = 0;
            // RowCreated fires before RowDataBound, so the cell inserted at index 0 here shifts
            // every column by one for the later handler.
            if (e.Row.RowType == DataControlRowType.Header)
            {
                TableCell chk = new TableCell();
                chk.Width = Unit.Pixel(5);
                // The select-all box calls a client-side SelectAll function.
                chk.Text = " <input id='CheckboxAll' value='0' type='checkbox' onclick='SelectAll()'/>";
                e.Row.Cells.AddAt(0, chk);
                foreach (TableCell cell in e.Row.Cells)
                {
                    if (cell.Controls.Count > 0 && cell.Controls[0] is LinkButton)
                    {
                        string orderfield = ((LinkButton)cell.Controls[0]).CommandArgument;
                        // Only the header whose LinkButton CommandArgument equals the current sort
                        // field gets an icon.
                        if (orderfield == Orderfld)
                        {
                            LinkButton link = (LinkButton)cell.Controls[0];
                            // Title gets the alphabetic icon and other fields the numeric one;
                            // OrderType 0 gives asc and anything else desc, so Title with 1 yields
                            // fa-sort-alpha-desc.
                            link.Text += string.Format("<i class=\"fa {0}{1}\"></i>", Orderfld == "Title" ? "fa-sort-alpha-" : "fa-sort-amount-", OrderType == 0 ? "asc" : "desc");
                        }
                    }
                }
            }
            else if (e.Row.RowType == DataControlRowType.DataRow && e.Row.DataItem != null)
            {
                // DataItem is null when rows are rebuilt from view state, so the checkbox cell is
                // built only while binding.
                id = Convert.ToInt32(DataBinder.Eval(e.Row.DataItem, "ID"));
                string FilePath = Convert.ToString(DataBinder.Eval(e.Row.DataItem, "FilePath"));
                string FileExtension = Convert.ToString(DataBinder.Eval(e.Row.DataItem, "FileExtension"));
                string Name = Convert.ToString(DataBinder.Eval(e.Row.DataItem, "Name"));
                string FileName = Convert.ToString(DataBinder.Eval(e.Row.DataItem, "FileName"));
                // Convert.ToString turns a null width or height into an empty string.
                string ImageWidth = Convert.ToString(DataBinder.Eval(e.Row.DataItem, "ImageWidth"));
                string ImageHeight = Convert.ToString(DataBinder.Eval(e.Row.DataItem, "ImageHeight"));
                //JSON Object
                Dictionary<string, string> dicMedia = new Dictionary<string, string>();
                dicMedia.Add("ID", id.ToString());
                dicMedia.Add("Name", Name);
                // Name fills both the Name and the Title key of the JSON.
                dicMedia.Add("Title", Name);
                dicMedia.Add("Extension", FileExtension);
                dicMedia.Add("ThumbnailUrl", GetPhotoExtension(FileExtension, FilePath));
                dicMedia.Add("FileUrl", GetPhotoPath(FilePath));
                dicMedia.Add("type", "gallery");
                dicMedia.Add("Sort", "0");
                // Dimensions get a px suffix, so 800 becomes "800px" and a missing value becomes
                // just "px".
                dicMedia.Add("ImageWidth", ImageWidth + "px");
                dicMedia.Add("ImageHeight", ImageHeight + "px");
                System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                TableCell chk = new TableCell();
                chk.Width = Unit.Pixel(5);
                // The JSON is attribute-encoded so its double quotes become entities and the whole
                // object stays inside the data-json attribute; value carries the record ID, and
                // title carries the thumbnail URL.
                chk.Text = string.Format(" <input name='Checkbox' id='Checkbox' value='{0}' title='{1}' file='{2}' type='checkbox' data-json='{3}'  />", id,
                       HttpUtility.HtmlAttributeEncode(GetPhotoExtension(FileExtension, FilePath)), HttpUtility.HtmlAttributeEncode(FileName), HttpUtility.HtmlAttributeEncode(js.Serialize(dicMedia)));
                e.Row.Cells.AddAt(0, chk);
            }
        }
        /// <summary>
        /// GridView list row data bound event.
        /// </summary>
        /// <param name="sender">gridView</param>
        /// <param name="e">e</param>
        protected void gvArticleList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                NorteNor_xBlog_Multimedia f = e.Row.DataItem as NorteNor_xBlog_Multimedia;
                if (f != null && f.ID > 0)
                {
                    Label lblFileExtension = e.Row.FindControl("lblFileExtension") as Label;
                    lblFileExtension.Text = f.FileExtension;

                    Image imgFileName = e.Row.FindControl("imgFileName") as Image;
                    HyperLink hlFileName = e.Row.FindControl("hlFileName") as HyperLink;
                    // Removes every ".ext" occurrence from the stored name, so "photo_1.jpg" with
                    // extension "jpg" shows "photo_1".
                    hlFileName.Text = f.FileName.Replace("." + f.FileExtension, "");
                    imgFileName.ImageUrl = GetPhotoExtension(f.FileExtension, f.FilePath);
                    hlFileName.NavigateUrl = GetPhotoPath(f.FilePath);
                    // Index 2 counts the checkbox cell that RowCreated already inserted at 0; it
                    // shows "--" unless LastUser resolves to a user with an ID above 0.
                    e.Row.Cells[2].Text = "--";
                    if (f.LastUser > 0)
                    {
                        UserInfo user = UserController.GetUserById(PortalId, f.LastUser);
                        if (user != null && user.UserID > 0) e.Row.Cells[2].Text = string.Format("{0}<br />{1}", user.Username, user.DisplayName);
                    }
                    e.Row.Cells[3].Text = f.LastTime.ToShortDateString();
                    // Status is shown as the text of its EnumFileStatus value.
                    e.Row.Cells[4].Text = EnumHelper.GetEnumTextVal(f.Status, typeof(EnumFileStatus));
                }
            }
        }

        protected void gvArticleList_Sorting(object sender, System.Web.UI.WebControls.GridViewSortEventArgs e)
        {
            // Clicking the column that is already sorted flips OrderType between 0 and 1, while a
            // new column keeps the current direction; for example, Title desc clicked on Title
            // becomes Title asc, and a later click on ID stays asc.
            if (Orderfld == e.SortExpression)
            {
                if (OrderType == 0) OrderType = 1; else OrderType = 0;
            }
            Orderfld = e.SortExpression;
            // Redirecting puts the new sort into the query string so that Page_Load rebinds on the
            // next GET.
            Response.Redirect(CurrentUrl);
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // The trimmed term is carried URL-encoded into CurrentUrl for the redirect.
                Search_Title = txtSearch.Text.Trim();
                Response.Redirect(CurrentUrl);
            }
            catch (Exception ex)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, ex);
            }
        }
        #endregion
    }
}
