/*
 * Shows, in a popup, the users who hold EDIT access to the current module, whether granted
 * directly or through a role, ten per page, and lets the editor pick one. Every list setting
 * (page, status, sort field and direction, search type and text) is read from the query string
 * when the control is constructed, and CurrentUrl writes these settings back into an address. On
 * the first GET, Page_Load builds the user list from the module's permissions, slices out the
 * requested page and fills the grid. Sorting does not rebind in place: the handler sets the field
 * and direction, then redirects to CurrentUrl, and the next GET rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNetNuke.Entities.Modules;
using System.Web.UI.WebControls;
using DotNetNuke.Common.Utilities;
using System.Text;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security.Roles;

namespace NorteNor.Modules.xBlog
{
    public class Popup_Authors : basePortalModule
    {
        protected Label lblRecordCount;
        protected GridView gvArticleList;

        MessageTips mTips = new MessageTips();

        /// <summary>
        /// 页码
        /// </summary>
        public int PageIndex = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "PageIndex", 1);
        /// <summary>
        /// Set from qp.Pages in BindDataList once the record count is known, and stays 0 until
        /// then.
        /// </summary>
        public int RecordPages { get; set; }

        /// <summary>
        /// Defaults to -1 when Status is absent. Negative values mean no status filter and are left
        /// out of both CurrentUrl and BindSearch.
        /// </summary>
        public int ArticleStatus = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "Status", -1);
        public string Search_Title = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "SearchText", "", true);
        public int Search_UserType = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "UserType", (int)EnumSearchUserType.UserName);
        /// <summary>
        /// Empty when sort_f is absent, in which case the query falls back to ordering by ID and no
        /// sort_f parameter is written back.
        /// </summary>
        public string Orderfld = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "sort_f", "", true);
        public int OrderType = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "sort_t", (int)OrderTypeEnum.Descending);

        /// <summary>
        /// Rebuilds this popup's address from the current field values, so a redirect carries the
        /// list state forward. Each parameter is added only when set: Status and sort_t when
        /// &gt;= 0, sort_f when non-empty, UserType when &gt; 0, and SearchText when non-empty. For
        /// example, Orderfld "Title" with OrderType 1 adds &amp;sort_f=Title&amp;sort_t=1.
        /// PageIndex is never written, so every redirect lands on page 1.
        /// </summary>
        public string CurrentUrl
        {
            get
            {
                List<string> param = new List<string>();
                if (ArticleStatus >= 0) { param.Add(string.Format("Status={0}", ArticleStatus)); }
                if (!string.IsNullOrEmpty(Orderfld)) { param.Add(string.Format("sort_f={0}", System.Web.HttpUtility.UrlEncode(Orderfld))); }
                if (OrderType >= 0) { param.Add(string.Format("sort_t={0}", OrderType)); }
                if (Search_UserType > 0) { param.Add(string.Format("UserType={0}", Search_UserType)); }
                if (!string.IsNullOrEmpty(Search_Title)) { param.Add(string.Format("SearchText={0}", System.Web.HttpUtility.UrlEncode(Search_Title))); }

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("{0}?Master=Popup_Authors&PortalId={1}&TabId={2}&ModuleId={3}&language={4}", "Popup_Masters.aspx", PortalId, TabId, ModuleId, language);
                foreach (string p in param)
                {
                    sb.AppendFormat("&{0}", p);
                }
                return sb.ToString();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The list is bound only on the first request. Postbacks do not rebind here, and
                // sorting leaves through a redirect that arrives as a fresh GET.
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
            // The page size is fixed at 10. PageIndex comes straight from the query string, with a
            // default of 1, and is passed unchanged to Common.Split.
            qp.PageSize = 10;
            qp.PageIndex = this.PageIndex;
            qp.Where = BindSearch();

            List<UserInfo> Users = new List<UserInfo>();
            // Collects candidate authors from the module's permission entries. Only allowed EDIT
            // entries count: a user entry adds that user ID, and a role entry adds every member of
            // the role. Users.Exists keeps each user ID once, so a user granted directly and
            // through two roles appears a single time. Entries that deny access are skipped, not
            // subtracted.
            if (this.ModuleConfiguration.ModulePermissions != null && this.ModuleConfiguration.ModulePermissions.Count > 0)
            {
                foreach (PermissionInfoBase pi in this.ModuleConfiguration.ModulePermissions)
                {
                    if (pi.AllowAccess && pi.PermissionKey == "EDIT")
                    {
                        // A UserID above -1 marks a grant to one user. Only a placeholder holding
                        // the ID is stored, and it is filled in before sorting or after paging.
                        if (pi.UserID > -1)
                        {
                            if (!Users.Exists(r => r.UserID == pi.UserID))
                            {
                                Users.Add(new UserInfo { UserID = pi.UserID });
                            }
                        }
                        else if (pi.RoleID >= 0)
                        {
                            // Role grants are expanded by role name within the current portal.
                            var RoleUsers = RoleController.Instance.GetUsersByRole(PortalId, pi.RoleName);
                            if (RoleUsers != null && RoleUsers.Count > 0)
                            {
                                foreach (UserInfo RoleUser in RoleUsers)
                                {
                                    if (!Users.Exists(r => r.UserID == RoleUser.UserID))
                                    {
                                        // Role members arrive as full UserInfo objects, so they
                                        // are stored as returned.
                                        Users.Add(RoleUser);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A sort field that names a user property orders the whole list before it is paged,
            // with the placeholders loaded first; the default "ID" names none and keeps the
            // permission order.
            System.Reflection.PropertyInfo sortField = typeof(UserInfo).GetProperty(qp.Orderfld);
            if (sortField != null)
            {
                Users = Users.Select(u => u.UserID > 0 && string.IsNullOrWhiteSpace(u.Username) ? UserController.GetUserById(PortalId, u.UserID) : u).ToList();
                Func<UserInfo, object> sortValue = u => u == null ? null : sortField.GetValue(u, null);
                Users = (qp.OrderType == (int)OrderTypeEnum.Ascending ? Users.OrderBy(sortValue) : Users.OrderByDescending(sortValue)).ToList();
            }
            // The count is taken before slicing, so it is the total across all pages, and qp.Pages
            // is read from it later.
            qp.RecordCount = Users.Count;
            total = qp.RecordCount;
            Users = Common.Split(Users, qp.PageIndex, qp.PageSize);
            if (Users != null && Users.Count > 0)
            {
                for (int i = 0; i < Users.Count; i++)
                {
                    // Only placeholders from direct grants lack a Username. Unsorted, loading them
                    // after Common.Split means at most ten lookups per request. An ID of 0 or below
                    // is not loaded, and RowDataBound skips such rows.
                    if (Users[i].UserID > 0 && string.IsNullOrWhiteSpace(Users[i].Username))
                    {
                        Users[i] = UserController.GetUserById(PortalId, Users[i].UserID);
                    }
                }
            }

            RecordPages = qp.Pages;
            // Puts the total and the page count around the Title_Items and Title_Pages resource
            // texts, e.g. "23 Items / 3 Pages".
            lblRecordCount.Text = string.Format("{0} {2} / {1} {3}", total, RecordPages, ViewResourceText("Title_Items", "Items"), ViewResourceText("Title_Pages", "Pages"));

            gvArticleList.DataSource = Users;
            gvArticleList.DataBind();

            BindGridViewEmpty(gvArticleList, new UserInfo());
        }

        private void BindPageItem()
        {
        }

        /// <summary>
        /// Builds a filter list that always holds the portal and an image-extension list, plus
        /// Status when ArticleStatus &gt;= 0. BindDataList stores the result in qp.Where.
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
            return lsp;
        }

        /// <summary>
        /// Adds a Font Awesome icon to the header whose sort expression equals Orderfld. Title gets
        /// the alpha icons and any other column gets the amount icons, with an asc or desc suffix
        /// taken from OrderType. For example, Title in ascending order appends fa-sort-alpha-asc.
        /// </summary>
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
        /// <summary>
        /// For each user row, sets the avatar image, writes the membership creation date, and
        /// attaches a ReturnUser(displayName, userId, avatarUrl) script to the hlAdd link.
        /// </summary>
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

                    // Cell index 4 is fixed, so the markup must keep the date column fifth.
                    e.Row.Cells[4].Text = entity.Membership.CreatedDate.ToShortDateString();

                    // The display name and the avatar URL are JavaScript-string encoded because
                    // they sit inside single quotes in the onclick script, where a quote in a name
                    // would otherwise end the string. The user ID is inserted unquoted as a
                    // number.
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
        /// Clicking the column that is already sorted flips the direction, for example Title
        /// descending becomes Title ascending. Clicking another column keeps the current direction
        /// and only changes the field. The redirect then drops PageIndex, which returns the list to
        /// page 1.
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
    }
}
