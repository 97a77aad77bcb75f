/*
 * Lists all users of the portal ten per page, with an optional search by user name or display
 * name, and lets the editor pick one. The list state comes from the query string when the control
 * is constructed and is written back by CurrentUrl. Searching and sorting both redirect to that
 * address instead of rebinding, so every visible list is produced by a first-load GET. Paging is
 * done by the user queries themselves, which take a zero-based page index and return the total
 * match count through a ref parameter. Row rendering and the pick script work as in the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DotNetNuke.Entities.Modules;
using System.Web.UI.WebControls;
using DotNetNuke.Common.Utilities;
using System.Text;
using DotNetNuke.Entities.Users;

namespace NorteNor.Modules.xBlog
{
    public class Resource_ArticleAuthors1 : basePortalModule
    {
        protected TextBox txtSearch;
        protected DropDownList ddlUserType;
        protected Button btnSearch;
        protected Label lblRecordCount;
        protected GridView gvArticleList;

        MessageTips mTips = new MessageTips();

        /// <summary>
        /// 页码
        /// </summary>
        public int PageIndex = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "PageIndex", 1);
        public int RecordPages { get; set; }

        public int ArticleStatus = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "Status", -1);
        public string Search_Title = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "SearchText", "", true);
        public int Search_UserType = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "UserType", (int)EnumSearchUserType.UserName);
        public string Orderfld = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "sort_f", "", true);
        public int OrderType = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "sort_t", (int)OrderTypeEnum.Descending);

        /// <summary>
        /// Follows the same parameter rules as the popup's address but targets
        /// Resource_ArticleAuthors.aspx. SearchText is appended exactly as held. Because
        /// btnSearch_Click stores the text already URL-encoded, the redirect carries it encoded
        /// once.
        /// </summary>
        public string CurrentUrl
        {
            get
            {
                List<string> param = new List<string>();
                if (ArticleStatus >= 0) { param.Add(string.Format("Status={0}", ArticleStatus)); }
                if (!string.IsNullOrEmpty(Orderfld)) { param.Add(string.Format("sort_f={0}", Orderfld)); }
                if (OrderType >= 0) { param.Add(string.Format("sort_t={0}", OrderType)); }
                if (Search_UserType > 0) { param.Add(string.Format("UserType={0}", Search_UserType)); }
                if (!string.IsNullOrEmpty(Search_Title)) { param.Add(string.Format("SearchText={0}", System.Web.HttpUtility.UrlEncode(Search_Title))); }

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("{0}?PortalId={1}&TabId={2}&ModuleId={3}&language={4}", "Resource_ArticleAuthors.aspx", PortalId, TabId, ModuleId, language);
                foreach (string p in param)
                {
                    sb.AppendFormat("&{0}", p);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 读取数据并绑定列表
        /// </summary>
        private void BindDataList()
        {
            QueryParam qp = new QueryParam();
            qp.OrderType = OrderType;
            if (!string.IsNullOrEmpty(Orderfld))
            {
                qp.Orderfld = Orderfld;
            }
            else
            {
                qp.Orderfld = "ID";
            }

            int total = 0;
            qp.PageSize = 10;
            qp.PageIndex = this.PageIndex;
            qp.Where = BindSearch();

            ArrayList Users = new ArrayList();
            // A search text is turned into a LIKE pattern by wrapping it in %, so "ann" becomes
            // "%ann%" and matches any name that contains ann. Display-name searches go through
            // DNNController, and every other type searches by user name.
            if (!string.IsNullOrEmpty(Search_Title))
            {
                txtSearch.Text = Search_Title;

                if (Search_UserType == (int)EnumSearchUserType.DisplayName)
                {
                    // The page index is converted from the query's 1-based value to zero-based, so
                    // page 1 becomes 0. total receives the count of all matches, not only this
                    // page.
                    Users = DNNController.GetUsersByDisplayName(PortalId, string.Format("%{0}%", Search_Title), qp.PageIndex - 1, qp.PageSize, ref total, "UserID", true);
                }
                else
                {
                    Users = UserController.GetUsersByUserName(PortalId, string.Format("%{0}%", Search_Title), qp.PageIndex - 1, qp.PageSize, ref total);
                }
            }
            else
            {
                // With no search text, every user in the portal is listed.
                Users = UserController.GetUsers(PortalId, qp.PageIndex - 1, qp.PageSize, ref total);
            }
            // Setting RecordCount makes qp.Pages available for the label and RecordPages.
            qp.RecordCount = total;

            RecordPages = qp.Pages;
            lblRecordCount.Text = string.Format("{0} {2} / {1} {3}", total, RecordPages, ViewResourceText("Title_Items", "Items"), ViewResourceText("Title_Pages", "Pages"));

            gvArticleList.DataSource = Users;
            gvArticleList.DataBind();

            BindGridViewEmpty(gvArticleList, new UserInfo());
        }

        /// <summary>
        /// Fills the user-type drop-down from EnumSearchUserType and selects the current type, so
        /// the choice survives the redirect after a search.
        /// </summary>
        private void BindPageItem()
        {
            WebHelper.BindList(ddlUserType, typeof(EnumSearchUserType));
            WebHelper.SelectedListByValue(ddlUserType, Search_UserType);
        }

        /// <summary>
        /// Besides the portal, extension and status filters, puts the URL-decoded search text into
        /// txtSearch and adds a LIKE filter on Name. The list goes to qp.Where, while the user
        /// queries build their own pattern.
        /// </summary>
        private List<SearchParam> BindSearch()
        {
            List<SearchParam> lsp = new List<SearchParam>();
            lsp.Add(new SearchParam("PortalId", PortalId, SearchType.Equal));
            lsp.Add(new SearchParam("FileExtension", "'jpg','jpeg','gif','png','bmp','webp','svg'", SearchType.In));
            if (ArticleStatus >= 0)
            {
                lsp.Add(new SearchParam("Status", ArticleStatus, SearchType.Equal));
            }
            if (!string.IsNullOrEmpty(Search_Title))
            {
                txtSearch.Text = Search_Title;
                lsp.Add(new SearchParam("Name", Search_Title, SearchType.Like));
            }
            return lsp;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // BindPageItem and BindDataList run only on the first GET. Searching and sorting
                // come back through redirects rather than postback rebinds.
                if (!IsPostBack)
                {
                    BindPageItem();
                    BindDataList();
                }
            }
            catch (Exception ex)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, ex);
            }
        }
        protected void gvArticleList_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                foreach (TableCell item in e.Row.Cells)
                {
                    if (item.Controls.Count > 0 && item.Controls[0] is LinkButton)
                    {
                        string sortExp = ((LinkButton)item.Controls[0]).CommandArgument;
                        if (sortExp == Orderfld)
                        {
                            LinkButton link = (LinkButton)item.Controls[0];
                            link.Text += string.Format("<i class=\"fa {0}{1}\"></i>", (Orderfld == "Title") ? "fa-sort-alpha-" : "fa-sort-amount-", (OrderType == (int)OrderTypeEnum.Ascending) ? "asc" : "desc");
                        }
                    }
                }
            }
        }
        protected void gvArticleList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                UserInfo entity = e.Row.DataItem as UserInfo;
                if (entity != null && entity.UserID > 0)
                {
                    string fullUrl = ViewUserPic(entity);
                    Image img = e.Row.FindControl("imgUserAvatar") as Image;
                    img.ImageUrl = fullUrl;

                    e.Row.Cells[4].Text = entity.Membership.CreatedDate.ToShortDateString();

                    string displayName = entity.DisplayName;
                    if (!string.IsNullOrEmpty(displayName))
                    {
                        displayName = System.Web.HttpUtility.JavaScriptStringEncode(displayName);
                    }

                    HyperLink hlAdd = e.Row.FindControl("hlAdd") as HyperLink;
                    hlAdd.Attributes.Add("onclick", string.Format("ReturnUser('{0}',{1},'{2}');", displayName, entity.UserID, System.Web.HttpUtility.JavaScriptStringEncode(fullUrl)));
                }
            }
        }
        /// <summary>
        /// Repeating the current column flips the direction, and a new column keeps the direction.
        /// The redirect drops PageIndex, which returns the list to page 1.
        /// </summary>
        protected void gvArticleList_Sorting(object sender, GridViewSortEventArgs e)
        {
            if (this.Orderfld == e.SortExpression)
            {
                if (this.OrderType == (int)OrderTypeEnum.Ascending)
                {
                    this.OrderType = (int)OrderTypeEnum.Descending;
                }
                else
                {
                    this.OrderType = (int)OrderTypeEnum.Ascending;
                }
            }
            this.Orderfld = e.SortExpression;
            Response.Redirect(CurrentUrl);
        }
        /// <summary>
        /// Stores the trimmed, URL-encoded search text and the posted drop-down value, then
        /// redirects, so a new search starts at page 1. The drop-down value is read from the form
        /// by the control's UniqueID and falls back to user name when it is missing.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                Search_Title = txtSearch.Text.Trim();
                Search_UserType = WebHelper.GetIntParam(Request, ddlUserType.UniqueID, (int)EnumSearchUserType.UserName);
                Response.Redirect(CurrentUrl);
            }
            catch (Exception ex)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, ex);
            }
        }
    }
}
