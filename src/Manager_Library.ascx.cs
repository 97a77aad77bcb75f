/*
 * Lists the portal's media library records in a paged, sortable grid, with filters by file type
 * and name, and deletes single or checked items. Page, type, search text, sort field and direction
 * come from the query string when the control is created. Sorting and searching change those
 * fields and redirect through CurrentUrl instead of rebinding in place. BindDataList builds its
 * query from BindSearch, fills the grid and the per-type counters, and runs again after deletions.
 * Row events add a checkbox column and per-row links, and both delete paths check CanManageItem
 * before removing the record, its article links and the file on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Users;
using DotNetNuke.Framework;
using DotNetNuke.Common;
using DotNetNuke.Services.FileSystem;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Library : basePortalModule
    {
        private MessageTips mTips = new MessageTips();
        /// <summary>
        /// Field initializers read the current request when the control is constructed, so each
        /// request's query string decides the page; a missing or unreadable PageIndex gives page 1.
        /// </summary>
        public int PageIndex = WebHelper.GetIntParam(HttpContext.Current.Request, "PageIndex", 1);
        /// <summary>
        /// A negative value, -1 by default, means no type filter: BindSearch skips the type
        /// condition and BindPageItem highlights the All link.
        /// </summary>
        public int FileType = WebHelper.GetIntParam(HttpContext.Current.Request, "type", -1);
        public string Search_Title = WebHelper.GetStringParam(HttpContext.Current.Request, "SearchText", "", true);
        /// <summary>
        /// An empty sort field makes BindDataList fall back to ID.
        /// </summary>
        public string Orderfld = WebHelper.GetStringParam(HttpContext.Current.Request, "sort_f", "", true);
        /// <summary>
        /// Defaults to 1, which the header icon shows as descending; 0 shows as ascending.
        /// </summary>
        public int OrderType = WebHelper.GetIntParam(HttpContext.Current.Request, "sort_t", 1);
        public int RecordPages
        {
            get;
            set;
        }
        /// <summary>
        /// Rebuilds the list URL from the current filter and sort state and adds only values that
        /// differ from their defaults. PageIndex is never added, so a redirect to this URL opens
        /// page 1. Example: FileType 2, Orderfld "Title" and OrderType 0 give type=2, sort_f=Title
        /// and sort_t=0 to xUrl.
        /// </summary>
        public string CurrentUrl
        {
            get
            {
                List<string> paramList = new List<string>();
                if (FileType >= 0)
                {
                    paramList.Add(string.Format("type={0}", FileType));
                }
                if (!string.IsNullOrEmpty(Orderfld))
                {
                    paramList.Add(string.Format("sort_f={0}", Orderfld));
                }
                // OrderType 1 is the request default, so only 0 needs to be carried in the URL.
                if (OrderType == 0)
                {
                    paramList.Add(string.Format("sort_t={0}", OrderType));
                }
                if (!string.IsNullOrEmpty(Search_Title))
                {
                    // Search_Title holds plain text and is URL-encoded here; reading the query
                    // string decodes it.
                    paramList.Add(string.Format("SearchText={0}", HttpUtility.UrlEncode(Search_Title)));
                }
                return xUrl("", "", "Library", paramList.ToArray());
            }
        }
        /// <summary>
        /// Runs one paged query with the current filters and sort, then fills the grid, the record
        /// count label and the type buttons' counts.
        /// </summary>
        private void BindDataList()
        {
            QueryParam q = new QueryParam();
            q.OrderType = this.OrderType;
            if (!string.IsNullOrEmpty(this.Orderfld))
            {
                q.Orderfld = this.Orderfld;
            }
            else
            {
                q.Orderfld = "ID";
            }
            int totalRecords = 0;
            // The page size is fixed at 10 rows.
            int PageSize = q.PageSize = 10;
            q.PageIndex = this.PageIndex;
            q.Where = this.BindSearch();
            List<NorteNor_xBlog_Multimedia> li = Entity<NorteNor_xBlog_Multimedia>.FindAll(q, out totalRecords);
            // RecordCount is set from FindAll's total before q.Pages is read, so RecordPages
            // reflects the filtered total.
            q.RecordCount = totalRecords;
            RecordPages = q.Pages;
            // The argument order puts the total and the items text first, then the page count and
            // the pages text.
            lblRecordCount.Text = string.Format("{0} {2} / {1} {3}", totalRecords, RecordPages, ViewResourceText("Title_Items", "Items"), ViewResourceText("Title_Pages", "Pages"));

            // The counts are requested by portal and type only (-1 for all types), so they do not
            // depend on the search text or the current sort.
            hlFileMateAll.Text = string.Format("{1} ({0})", NorteNor_xBlog_Multimedia.FindCountByType(PortalId, -1), ViewResourceText("hlFileMateAll", "All"));
            hlFileMateImage.Text = string.Format("{1} ({0})", NorteNor_xBlog_Multimedia.FindCountByType(PortalId, (int)EnumFileType.Image), ViewResourceText("hlFileMateImage", "Image"));
            hlFileMateZip.Text = string.Format("{1} ({0})", NorteNor_xBlog_Multimedia.FindCountByType(PortalId, (int)EnumFileType.Zip), ViewResourceText("hlFileMateZip", "Zip"));
            hlFileMateVideo.Text = string.Format("{1} ({0})", NorteNor_xBlog_Multimedia.FindCountByType(PortalId, (int)EnumFileType.Video), ViewResourceText("hlFileMateVideo", "Video"));
            hlFileMateDoc.Text = string.Format("{1} ({0})", NorteNor_xBlog_Multimedia.FindCountByType(PortalId, (int)EnumFileType.Doc), ViewResourceText("hlFileMateDoc", "Doc"));

            gvCommentList.DataSource = li;
            gvCommentList.DataBind();
            BindGridViewEmpty(gvCommentList, new NorteNor_xBlog_Multimedia());
        }
        private void BindPageItem()
        {
            hlFileMateAll.NavigateUrl = xUrl("Library");
            hlFileMateImage.NavigateUrl = xUrl("type", ((int)EnumFileType.Image).ToString(), "Library");
            hlFileMateZip.NavigateUrl = xUrl("type", ((int)EnumFileType.Zip).ToString(), "Library");
            hlFileMateVideo.NavigateUrl = xUrl("type", ((int)EnumFileType.Video).ToString(), "Library");
            hlFileMateDoc.NavigateUrl = xUrl("type", ((int)EnumFileType.Doc).ToString(), "Library");
            // Marks the button for the current type filter as active. Any value not in the switch,
            // such as an unknown type number, falls back to highlighting All.
            switch (FileType)
            {
                case -1:
                    hlFileMateAll.CssClass = "btn btn-default active";
                    break;
                case (int)EnumFileType.Image:
                    hlFileMateImage.CssClass = "btn btn-default active";
                    break;
                case (int)EnumFileType.Zip:
                    hlFileMateZip.CssClass = "btn btn-default active";
                    break;
                case (int)EnumFileType.Video:
                    hlFileMateVideo.CssClass = "btn btn-default active";
                    break;
                case (int)EnumFileType.Doc:
                    hlFileMateDoc.CssClass = "btn btn-default active";
                    break;
                default:
                    hlFileMateAll.CssClass = "btn btn-default active";
                    break;

            }
            // The upload page address goes into a data-href attribute rather than NavigateUrl. It
            // carries the module, portal and tab IDs in its query string.
            hlAddNewLink.Attributes.Add("data-href", string.Format("{0}Resource_jQueryFileUpload.aspx?ModuleId={1}&PortalId={2}&TabId={3}", ModulePath, ModuleId, PortalId, TabId));
            hlSynchronizeFiles.NavigateUrl = xUrl("Synchronize");

        }
        /// <summary>
        /// Builds the search conditions. The portal is always matched, and the type and name
        /// conditions are added only when those filters are set.
        /// </summary>
        private List<SearchParam> BindSearch()
        {
            List<SearchParam> where = new List<SearchParam>();
            where.Add(new SearchParam("PortalId", PortalId, SearchType.Equal));
            // Users who are not administrators see only records whose LastUser is their own ID;
            // CanManageItem applies the same rule to deletions.
            if (!this.IsAdministrator && !this.IsAdmin)
            {
                where.Add(new SearchParam("LastUser", UserId, SearchType.Equal));
            }
            // ByType returns the list that is used from here on, so its result replaces where
            // instead of being added to it.
            if (FileType >= 0)
            {
                where = NorteNor_xBlog_Multimedia.ByType(where, FileType);
            }
            if (!string.IsNullOrEmpty(Search_Title))
            {
                // The value read from the query string is already decoded and is used as is for the
                // search box and for the Like match, so the box shows what the user typed.
                txtSearch.Text = Search_Title;
                where.Add(new SearchParam("Name", Search_Title, SearchType.Like));
            }

            return where;
        }
        /// <summary>
        /// Item IDs arrive from posted data, so each item is checked again: it must belong to this
        /// portal, and the user must be an administrator or the item's LastUser.
        /// </summary>
        private bool CanManageItem(NorteNor_xBlog_Multimedia item)
        {
            return item.PortalId == PortalId && (this.IsAdministrator || this.IsAdmin || item.LastUser == UserId);
        }

        #region 事件
        /// <summary>
        /// Page_Load
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Binds only on the first request. Postbacks keep the grid from view state unless
                // a handler rebinds it, and sorting and searching redirect to a fresh GET instead.
                if (!this.IsPostBack)
                {
                    this.BindDataList();
                    this.BindPageItem();
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        /// <summary>
        /// gvCommentList_RowCreated
        /// </summary>
        protected void gvCommentList_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // The id stays 0 for rows without a data item, such as the footer, so their checkbox
            // posts 0.
            int id = 0;
            //Headers 
            if (e.Row.RowType == DataControlRowType.Header)
            {
                TableCell tcBox = new TableCell();
                tcBox.Width = Unit.Pixel(5);
                // The select-all checkbox is inserted at index 0. This shifts every later cell by
                // one for all row types, and RowDataBound's cell indexes count this extra cell.
                tcBox.Text = @"<label> <input id='CheckboxAll' value='0' type='checkbox' class='input_text' onclick='SelectAll()'/></label>";
                e.Row.Cells.AddAt(0, tcBox);

                foreach (TableCell tc in e.Row.Cells)
                {
                    if (tc.Controls.Count > 0 && tc.Controls[0] is LinkButton)
                    {
                        string cmdargs = ((LinkButton)tc.Controls[0]).CommandArgument;
                        if (cmdargs == Orderfld)
                        {
                            LinkButton lb = (LinkButton)tc.Controls[0];
                            // Example: Orderfld "Title" with OrderType 0 appends the class "fa
                            // fa-sort-alpha-asc", and any other sorted field with OrderType 1
                            // appends "fa fa-sort-amount-desc".
                            lb.Text += string.Format(@"<i class=""fa {0}{1}""></i>", Orderfld == "Title" ? "fa-sort-alpha-" : "fa-sort-amount-", (OrderType == 0) ? "asc" : "desc");
                        }
                    }
                }
            }
            else
            {
                // Non-header rows include the footer and empty rows; ID is read only when a data
                // item is present there.
                if (e.Row.DataItem != null)
                    id = Convert.ToInt32(DataBinder.Eval(e.Row.DataItem, "ID"));
                TableCell tcBox = new TableCell();
                tcBox.Width = Unit.Pixel(5);
                // Every row checkbox shares the name Checkbox and holds the item ID, so
                // btnApply_Click receives the checked IDs together under that one form name.
                tcBox.Text = string.Format(@"<label> <input name='Checkbox' id='Checkbox' value='{0}' type='checkbox' type-item=""true"" class=""input_text"" /></label>", id);
                e.Row.Cells.AddAt(0, tcBox);
            }
        }
        /// <summary>
        /// gvCommentList_RowDataBound
        /// </summary>
        protected void gvCommentList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                NorteNor_xBlog_Multimedia item = e.Row.DataItem as NorteNor_xBlog_Multimedia;
                if (item != null && item.ID > 0)
                {
                    HyperLink hlEdit = e.Row.FindControl("hlEdit") as HyperLink;
                    HyperLink hlMobileEdit = e.Row.FindControl("hlMobileEdit") as HyperLink;
                    LinkButton btnRemove = e.Row.FindControl("btnRemove") as LinkButton;
                    LinkButton btnMobileRemove = e.Row.FindControl("btnMobileRemove") as LinkButton;
                    // The item ID travels in CommandArgument to btnRemove_Click, which loads the
                    // record again by that key.
                    btnRemove.CommandArgument = btnMobileRemove.CommandArgument = item.ID.ToString();
                    // The localized prompt is JavaScript-encoded so that quotes in the translated
                    // text do not break the inline confirm script.
                    btnRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");
                    btnMobileRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");

                    hlMobileEdit.NavigateUrl = hlEdit.NavigateUrl = xUrl("ID", item.ID.ToString(), "AddMedia");
                    // Cells[3] is the fourth cell once the checkbox cell is counted. It shows "--"
                    // unless the LastUser maps to an existing user, whose username and display
                    // name are then HTML-encoded.
                    e.Row.Cells[3].Text = "--";
                    if (item.LastUser > 0)
                    {
                        UserInfo ui = UserController.GetUserById(PortalId, item.LastUser);
                        if (ui != null && ui.UserID > 0)
                            e.Row.Cells[3].Text = string.Format("{0}<br />{1}", HttpUtility.HtmlEncode(ui.Username), HttpUtility.HtmlEncode(ui.DisplayName));
                    }
                    e.Row.Cells[4].Text = item.LastTime.ToShortDateString();
                    e.Row.Cells[5].Text = EnumHelper.GetEnumTextVal(item.Status, typeof(EnumFileStatus));

                    Label lblFileExtension = e.Row.FindControl("lblFileExtension") as Label;
                    lblFileExtension.Text = item.FileExtension;
                    Image imgFileName = e.Row.FindControl("imgFileName") as Image;
                    HyperLink hlFileName = e.Row.FindControl("hlFileName") as HyperLink;
                    // Removes "." plus the extension from the name wherever it occurs. Example:
                    // FileName "report.pdf" with FileExtension "pdf" shows "report".
                    hlFileName.Text = item.FileName.Replace("." + item.FileExtension, "");
                    imgFileName.ImageUrl = GetPhotoExtension(item.FileExtension, item.FilePath);
                    hlFileName.NavigateUrl = GetPhotoPath(item.FilePath);
                    Label lblSize = e.Row.FindControl("lblSize") as Label;
                    // FileSize is shown as KB. Above 1024 it is divided by 1024 and labelled MB,
                    // so 2048 shows as "2 MB" and 800 as "800 KB".
                    if (item.FileSize > 1024)
                    {
                        lblSize.Text = string.Format("{0} MB", item.FileSize / 1024);
                    }
                    else
                    {
                        lblSize.Text = string.Format("{0} KB", item.FileSize);
                    }
                }
            }
        }

        /// <summary>
        /// gvCommentList_Sorting
        /// </summary>
        protected void gvCommentList_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Clicking the column that is already sorted flips the direction, while a new column
            // keeps the current direction. Example: sort_f=Title with sort_t=1, then clicking
            // Title gives sort_t=0.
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
            // Passing false lets the current request finish instead of ending it, and the
            // redirected request rebinds from the new query string.
            Response.Redirect(CurrentUrl, false);
        }

        /// <summary>
        /// btnRemove_Click
        /// </summary>
        protected void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                LinkButton button = (LinkButton)sender;
                if (button != null && !string.IsNullOrEmpty(button.CommandArgument))
                {
                    mTips.IsPostBack = true;
                    NorteNor_xBlog_Multimedia item = Entity<NorteNor_xBlog_Multimedia>.FindByKeyForEdit(button.CommandArgument);
                    if (item != null && item.ID > 0 && CanManageItem(item))
                    {
                        // The physical path is worked out from FilePath so that the file can be
                        // removed once the record delete succeeds.
                        string FullFileNamePath = Server.MapPath(GetPhotoPath(item.FilePath));
                        // The related links are removed and the disk file is deleted only when
                        // Delete reports at least one affected row; otherwise only an error
                        // message is shown.
                        if (item.Delete() > 0)
                        {
                            NorteNor_xBlog_Articles_Files.DeleteByMultimedia(item.ID);
                            NorteNor_xBlog_Articles.DeleteByMultimedia(item.ID);
                            //delete file
                            if (File.Exists(FullFileNamePath))
                            {
                                File.Delete(FullFileNamePath);
                            }
                            this.mTips.LoadMessage("DeleteMediaLibrarySuccess", EnumTips.Success, this, item.FileName);
                        }
                        else
                        {
                            this.mTips.LoadMessage("DeleteMediaLibraryError", EnumTips.Error, this, item.FileName);
                        }

                        // Rebinds because Page_Load binds only on non-postback requests.
                        this.BindDataList();
                    }
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// btnSearch_Click
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Stored as typed; CurrentUrl encodes it for the query string.
                Search_Title = txtSearch.Text.Trim();
                Response.Redirect(CurrentUrl, false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// btnApply_Click
        /// </summary>
        protected void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                // The drop-down value is read from the raw form by its UniqueID, with -1 when it
                // is absent. Any value of 0 or more runs the deletion of every checked item.
                var status = WebHelper.GetIntParam(Request, ddlStatus.UniqueID, -1);
                if (status >= 0)
                {
                    string CheckUrchin = WebHelper.GetStringParam(Request, "Checkbox", "", true);
                    // Example: "5,9,x" yields IDs 5 and 9. Pieces that are not numbers fail
                    // TryParse and are skipped.
                    string[] CheckIds = CheckUrchin.Split(',');
                    int id;
                    mTips.IsPostBack = true;
                    for (int i = 0; i < CheckIds.Length; i++)
                    {
                        if (int.TryParse(CheckIds[i], out id))
                        {
                            NorteNor_xBlog_Multimedia item = Entity<NorteNor_xBlog_Multimedia>.FindByKeyForEdit(id);
                            // Each ID passes the same ownership check as a single delete, so
                            // records the user may not manage are skipped without a message.
                            if (item != null && item.ID > 0 && CanManageItem(item))
                            {
                                string FullFileNamePath = Server.MapPath(GetPhotoPath(item.FilePath));
                                if (item.Delete() > 0)
                                {
                                    NorteNor_xBlog_Articles_Files.DeleteByMultimedia(item.ID);
                                    NorteNor_xBlog_Articles.DeleteByMultimedia(item.ID);
                                    //delete file
                                    if (File.Exists(FullFileNamePath))
                                    {
                                        File.Delete(FullFileNamePath);
                                    }
                                    this.mTips.LoadMessage("DeleteMediaLibrarySuccess", EnumTips.Success, this, item.FileName);
                                }
                                else
                                {
                                    this.mTips.LoadMessage("DeleteMediaLibraryError", EnumTips.Error, this, item.FileName);
                                }
                            }
                        }
                    }

                    // Rebinds once after the whole batch so that the grid and counts reflect every
                    // delete.
                    this.BindDataList();
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        #endregion
    }
}
