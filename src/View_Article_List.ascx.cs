/*
 * Renders a paged, filtered list of blog articles for one module instance into liContent. Filter
 * values come from query-string parameters, and most of their names are read from SEO settings.
 * DataListBind builds a QueryParam with ordering and paging. BindSearch then adds the filters and
 * fills the shared Navigation object, the page title and the canonical hint. The page of results,
 * the navigation and the pager HTML go into a Hashtable that the view_article_list.html skin
 * template renders. Page_Init sets per-request context flags, Page_Load binds only on the first
 * request, and Page_PreRender adds category meta tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Caching;
using System.Web.Configuration;

using DotNetNuke;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Services.Localization;
using DotNetNuke.Security;
using DotNetNuke.Security.Roles;


namespace NorteNor.Modules.xBlog
{
    public partial class View_Article_List : basePortalModule
    {
        protected Literal liContent;

        #region "Query String"
        private int _pageIndex
        {
            // The parameter name is PageIndex followed by the module id, for example PageIndex412
            // for module 412, so several list modules on one page page separately; 1 is the
            // default.
            get { return WebHelper.GetIntParam(HttpContext.Current.Request, String.Format("PageIndex{0}", ModuleId), 1); }
        }
        public int PageIndex
        {
            get { return _pageIndex; }
        }
        private int _pageSize
        {
            get
            {
                // The xBlog_PageSize module setting is used when it is present and non-empty,
                // otherwise 10 per page; a non-numeric setting makes Convert.ToInt32 throw.
                if (Settings["xBlog_PageSize"] != null && !String.IsNullOrEmpty(Settings["xBlog_PageSize"].ToString()))
                {
                    return Convert.ToInt32(Settings["xBlog_PageSize"]);
                }
                return 10;
            }
        }
        public int PageSize
        {
            get { return _pageSize; }
        }
        private int _search_Category
        {
            // The query-string key is configurable through SEOSettings.CategoryUrl, with
            // CategoryID as the default; 0 means no category filter, since BindSearch only acts on
            // values above 0.
            get { return WebHelper.GetIntParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID"), 0); }
        }
        public int Search_Category
        {
            get { return _search_Category; }
        }
        private DateTime _search_Calendar
        {
            get
            {
                DateTime result = DateTime.MinValue;
                // An empty or missing value leaves DateTime.MinValue, which BindSearch and
                // Page_Init treat as no calendar filter.
                String calendar = WebHelper.GetStringParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.CalendarUrl", "Calendar"), "");
                if (!string.IsNullOrEmpty(calendar))
                {
                    // ParseExact requires month-day-year with dashes, the same format passed to
                    // GoCalendarUrl in BindSearch; any other shape throws FormatException, which
                    // is caught by the calling page event handler.
                    result = DateTime.ParseExact(calendar, "MM-dd-yyyy", new System.Globalization.CultureInfo("en-US", true), System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                }
                return result;
            }
        }
        public DateTime Search_Calendar
        {
            get { return _search_Calendar; }
        }
        /// <summary>
        /// Unlike the neighbouring properties, this is a field initializer, so SearchDate is read
        /// once, from the request current when the control is constructed.
        /// </summary>
        private string _search_Date = WebHelper.GetStringParam(HttpContext.Current.Request, "SearchDate", "");
        public string Search_Date
        {
            get { return _search_Date; }
        }
        private string _search_Archive
        {
            // The value is expected in year-month form, because BindSearch appends -01 to turn it
            // into the first day of that month.
            get { return WebHelper.GetStringParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.ArchiveUrl", "Archive"), ""); }
        }
        public string Search_Archive
        {
            get { return _search_Archive; }
        }
        private int _search_ArchiveYear
        {
            // 0 means no year filter; BindSearch uses the year only when no month archive is
            // given.
            get { return WebHelper.GetIntParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.ArchiveYearUrl", "ArchiveYear"), 0); }
        }
        public int Search_ArchiveYear
        {
            get { return _search_ArchiveYear; }
        }
        private string _search_Tag
        {
            // The tag value is matched with LIKE against the Tags column in BindSearch.
            get { return WebHelper.GetStringParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.TagUrl", "SearchTag"), ""); }
        }
        public string Search_Tag
        {
            get { return _search_Tag; }
        }
        private string _search_Text
        {
            // Free-text search value; a non-empty value adds an OR group over several columns in
            // BindSearch.
            get { return WebHelper.GetStringParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.SearchUrl", "Search"), ""); }
        }
        public string Search_Text
        {
            get { return _search_Text; }
        }
        private int _search_Author
        {
            // Author user id matched against CreateUser; 0 means no author filter.
            get { return WebHelper.GetIntParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.AuthorUrl", "Author"), 0); }
        }
        public int Search_Author
        {
            get { return _search_Author; }
        }
        private int _listSort
        {
            // The default sort mode 1 comes from the xBlog_ListSort setting; DataListBind maps 0
            // to 3 onto ordering columns.
            get { return ViewSettingT<int>("xBlog_ListSort", 1); }
        }
        public int ListSort
        {
            get { return _listSort; }
        }
        /// <summary>
        /// Order and OrderType are read from the query string at construction; Order_Field reaches
        /// the query only after IsOrderField accepts it.
        /// </summary>
        public String Order_Field = WebHelper.GetStringParam(HttpContext.Current.Request, "Order", "");
        private int _order_Type = WebHelper.GetIntParam(HttpContext.Current.Request, "OrderType", 1);
        public int Order_Type
        {
            get { return _order_Type; }
        }
        #endregion
        #region "Show Data"
        /// <summary>
        /// Builds and renders one page of the list. It sets ordering first, then paging, then the
        /// filters from BindSearch, then fetches the data, and finally passes everything to the
        /// template under the Hashtable keys it uses.
        /// </summary>
        private void DataListBind(XmlDBEntity XmlDB)
        {
            TemplateFormat tf = new TemplateFormat(this);
            tf.TemplateName = Settings_SkinName;
            Hashtable ht = new Hashtable();
            //Canonical
            Context.Items.Set("xBlog.SeoCanonical", tf.GoUrl());
            // The canonical hint set just above is the plain list URL; BindSearch may replace it
            // with a filter URL, and an empty result removes it.
            QueryParam qp = new QueryParam();
            // A caller-supplied Order value is used only if each comma-separated part is a plain
            // column name with an optional ASC or DESC; otherwise the ListSort setting decides.
            if (!string.IsNullOrEmpty(Order_Field) && IsOrderField(Order_Field))
            {
                qp.Orderfld = Order_Field;
                qp.OrderType = Order_Type;
            }
            else
            {
                // ListSort picks the secondary column and OrderType: 2 gives Title with 0, 3 gives
                // Title with 1, 0 gives PublishTime with 0, and any other value, including the
                // default 1, gives PublishTime with 1. TopStatus DESC leads in all four cases.
                if (ListSort == 2)
                {
                    qp.Orderfld = string.Format(" {0} DESC,{1} ", "TopStatus", "Title");
                    qp.OrderType = 0;
                }
                else if (ListSort == 3)
                {
                    qp.Orderfld = string.Format(" {0} DESC,{1} ", "TopStatus", "Title");
                    qp.OrderType = 1;
                }
                else if (ListSort == 0)
                {
                    qp.Orderfld = string.Format(" {0} DESC,{1} ", "TopStatus", "PublishTime");
                    qp.OrderType = 0;
                }
                else
                {
                    qp.Orderfld = string.Format(" {0} DESC,{1} ", "TopStatus", "PublishTime");
                    qp.OrderType = 1;
                }
            }
            // Paging is set before BindSearch, which adds filters and leaves PageIndex and
            // PageSize as they are.
            qp.PageIndex = PageIndex;
            qp.PageSize = PageSize;
            //BindSearch
            qp = BindSearch(qp);
            // FindAll returns one page of articles and reports the full match count through
            // TotalRecords, which the pager needs.
            int TotalRecords = 0;
            var DataList = NorteNor_xBlog_Articles.FindAll(qp, out TotalRecords);

            ht.Add("OrderType", qp.OrderType);
            ht.Add("Orderfld", qp.Orderfld);
            ht.Add("PageSize", PageSize);
            ht.Add("PageIndex", PageIndex);
            ht.Add("DataList", DataList);
            ht.Add("Navigation", Navigation);
            // The pager is built only when there are more matches than fit on one page: PageSize
            // 10 with 10 matches gives an empty string, while 11 matches gives pager HTML.
            ht.Add("Pager", PageSize < TotalRecords ? new Pager(this).CreateHtml(PageIndex, PageSize, TotalRecords) : "");
            ht.Add("Search_Category", Search_Category);
            ht.Add("Search_Date", Search_Date);
            // With SEOSettings.PagingLink on, header paging links are built from the same index,
            // size and count.
            if (ViewSettingT<bool>("SEOSettings.PagingLink", false))
            {
                new Pager(this).HeaderLinkHTML(PageIndex, PageSize, TotalRecords);
            }
            //SEO
            if (DataList == null || !(DataList.Count > 0))
            {
                // An empty page gets noindex, and its canonical hint is dropped, overriding
                // whatever BindSearch set; this also happens when PageIndex is past the last page.
                Context.Items.Set("xBlog.SeoNoIndex", true);
                Context.Items.Remove("xBlog.SeoCanonical");
            }
            // The rendered template replaces the literal's whole content.
            liContent.Text = ViewTemplate(XmlDB, "view_article_list.html", ht, tf);
        }
        /// <summary>
        /// Accepts a sort expression only when each comma-separated part is one identifier (letter
        /// or underscore first, then letters, digits or underscores), optionally followed by ASC or
        /// DESC in any case, with spaces around it allowed. For example, "Title desc, PublishTime"
        /// passes, while "Title-1" fails, and so does "Title," because its second part is empty.
        /// </summary>
        private static bool IsOrderField(string value)
        {
            foreach (var part in value.Split(','))
            {
                if (!Regex.IsMatch(part, @"^\s*[A-Za-z_][A-Za-z0-9_]*(\s+(ASC|DESC))?\s*$", RegexOptions.IgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Adds every filter to qp and records the active filter in Navigation, the page title and
        /// the canonical hint. All filters apply together, so several query-string filters narrow
        /// the result jointly. For Navigation and the canonical URL the last matching block wins,
        /// so a tag plus an author shows author navigation.
        /// </summary>
        private QueryParam BindSearch(QueryParam qp)
        {
            // Filters are collected in spList and written back to qp.Where before the role step at
            // the end.
            List<SearchParam> spList = qp.Where;
            // Fixed filters keep the list to this module's articles with Status 1 and
            // AttributionStatus 1.
            spList.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
            spList.Add(new SearchParam("Status", 1, SearchType.Equal));
            //status
            spList.Add(new SearchParam("AttributionStatus", 1, SearchType.Equal));
            // With Settings_EnablePublishTime on, articles whose PublishTime is later than the
            // current UTC time from xUserTime stay hidden.
            if (Settings_EnablePublishTime)
            {
                spList.Add(new SearchParam("PublishTime", xUserTime.UtcTime(), SearchType.LtEqual));
            }
            TemplateFormat tf = new TemplateFormat(this);
            // Text search goes into WhereSql rather than Where because its column tests must be
            // joined by OR inside one parenthesised group. Title is always searched, and Summary,
            // ContentText and Tags only when their settings are on. AND is prepended only when
            // WhereSql already holds text, so the group never starts with a stray AND.
            if (!string.IsNullOrEmpty(Search_Text))
            {
                if (!String.IsNullOrEmpty(qp.WhereSql.ToString()))
                {
                    qp.WhereSql.Append(" AND ");
                }
                qp.WhereSql.Append(" ( ");
                qp.WhereSql.Append(new SearchParam("Title", Search_Text, SearchType.Like).ToSql());
                if (ViewSettingT<bool>("xBlog_SearchSummary", false))
                {
                    qp.WhereSql.Append(" OR ");
                    qp.WhereSql.Append(new SearchParam("Summary", Search_Text, SearchType.Like).ToSql());
                }
                if (ViewSettingT<bool>("xBlog_SearchContentText", false))
                {
                    qp.WhereSql.Append(" OR ");
                    qp.WhereSql.Append(new SearchParam("ContentText", Search_Text, SearchType.Like).ToSql());
                }
                if (ViewSettingT<bool>("xBlog_SearchTags", false))
                {
                    qp.WhereSql.Append(" OR ");
                    qp.WhereSql.Append(new SearchParam("Tags", Search_Text, SearchType.Like).ToSql());
                }
                qp.WhereSql.Append(" ) ");
                Navigation.IsView = true;
                Navigation.Content = Search_Text;
                Navigation.Mode = "Text";
                Navigation.Title = Localization.GetString("Search.Navigation", this.LocalResourceFile);
                // The page title gets the search term as a prefix, for example "term - Blog".
                Page.Title = string.Format("{0} - {1}", Search_Text, Page.Title);
                Context.Items.Set("xBlog.SeoCanonical", tf.GoSearchUrl(Search_Text));
            }
            if (!string.IsNullOrEmpty(Search_Tag))
            {
                // The tag filter is a LIKE on the Tags column, added to the same Where list as the
                // fixed filters.
                spList.Add(new SearchParam("Tags", Search_Tag, SearchType.Like));
                Navigation.IsView = true;
                Navigation.Content = Search_Tag;
                Navigation.Mode = "Tag";
                Navigation.Title = Localization.GetString("Tag.Navigation", this.LocalResourceFile);
                Page.Title = string.Format("{0} - {1}", Search_Tag, Page.Title);
                Context.Items.Set("xBlog.SeoCanonical", tf.GoTagUrl(Search_Tag));
            }
            // The category filter becomes an IN list of article ids taken from the category
            // relationships, and it applies only when the category exists; an unknown id adds no
            // filter and leaves navigation unchanged.
            if (Search_Category > 0)
            {
                NorteNor_xBlog_Categorys ci = NorteNor_xBlog_Categorys.FindByID(Search_Category);
                if (ci != null && ci.ID > 0)
                {
                    spList.Add(new SearchParam("ID", NorteNor_xBlog_Category_Relationships.BuilderArticleIDs(ci.ID), SearchType.In));
                    Navigation.IsView = true;
                    Navigation.Content = ci.Name;
                    Navigation.Mode = "Category";
                    Navigation.Title = Localization.GetString("Category.Navigation", this.LocalResourceFile);
                    Page.Title = string.Format("{0} - {1}", ci.Name, Page.Title);
                    //SeoCategory
                    if (ViewSettingT<bool>("SEOSettings.NoindexToCategory", false))
                    {
                        // With SEOSettings.NoindexToCategory on, category pages get noindex and no
                        // canonical hint; otherwise the canonical hint points to the category URL.
                        Context.Items.Set("xBlog.SeoNoIndex", true);
                        Context.Items.Remove("xBlog.SeoCanonical");
                    }
                    else
                    {
                        Context.Items.Set("xBlog.SeoCanonical", tf.GoUrl(ci));
                    }
                }
            }
            // SearchDate is used only when it is two non-empty parts joined by " ~ "; the literal
            // undefined is skipped, and any other shape adds no filter.
            if (!StringExtensions.IsNullOrWhiteSpace(Search_Date) && Search_Date != "undefined")
            {
                if (Search_Date.Contains(" ~ "))
                {
                    String[] arrDates = StringExtensions.SplitBySignWithoutEmpty(Search_Date, " ~ ");
                    if (arrDates != null)
                    {
                        if (arrDates.Length == 2)
                        {
                            // The range covers whole days. Begin is the start of the first date,
                            // and end is the second date plus one day minus one second, which is
                            // 23:59:59 of that day; both are converted to UTC before filtering.
                            var begin = StringExtensions.ConvertToDatetime(arrDates[0]).ToUtc();
                            var end = StringExtensions.ConvertToDatetime(arrDates[1]);
                            end = end.AddDays(1);
                            var endToUtc = end.AddSeconds(-1).ToUtc();
                            spList.Add(new SearchParam("PublishTime", begin, SearchType.GtEqual));
                            spList.Add(new SearchParam("PublishTime", endToUtc, SearchType.LtEqual));
                            Navigation.IsView = true;
                            Navigation.Content = Search_Date;
                            Navigation.Mode = "SearchDate";
                            Navigation.Title = Localization.GetString("SearchDate.Navigation", this.LocalResourceFile);
                        }
                    }
                }
            }
            // The calendar filter selects one day, from the converted start of that day up to and
            // including the start of the next day.
            if (Search_Calendar != DateTime.MinValue)
            {
                var currentDate = xUserTime.UtcTime(Search_Calendar);
                spList.Add(new SearchParam("PublishTime", currentDate, SearchType.GtEqual));
                spList.Add(new SearchParam("PublishTime", currentDate.AddDays(1), SearchType.LtEqual));
                Navigation.IsView = true;
                Navigation.Content = Search_Calendar.ToShortDateString();
                Navigation.Mode = "Calendar";
                Navigation.Title = Localization.GetString("Calendar.Navigation", this.LocalResourceFile);
                // The canonical calendar URL uses the same MM-dd-yyyy format that _search_Calendar
                // parses.
                Context.Items.Set("xBlog.SeoCanonical", tf.GoCalendarUrl(Search_Calendar.ToString("MM-dd-yyyy")));
            }
            //Archive 优先级大于 年
            if (!string.IsNullOrEmpty(Search_Archive))
            {
                // Appending -01 makes the year-month value parse as the first of the month, and
                // the range then runs one month, so a May archive covers May 1 through June 1
                // inclusive; Convert.ToDateTime throws on a value that does not parse.
                var currentBegin = xUserTime.UtcTime(Convert.ToDateTime(string.Format("{0}-01", Search_Archive)));
                var currentEnd = currentBegin.AddMonths(1);
                spList.Add(new SearchParam("PublishTime", currentBegin, SearchType.GtEqual));
                spList.Add(new SearchParam("PublishTime", currentEnd, SearchType.LtEqual));
                Navigation.IsView = true;
                Navigation.Content = Search_Archive;
                Navigation.Mode = "Archive";
                Navigation.Title = Localization.GetString("Archive.Navigation", this.LocalResourceFile);
                //Canonical
                Context.Items.Set("xBlog.SeoCanonical", tf.GoUrl(new NorteNor_xBlog_Archive() { Year = currentBegin.Year, Month = currentBegin.Month }));
            }
            else if (Search_ArchiveYear > 0)
            {
                // The year range runs from January 1 to January 1 of the next year, inclusive at
                // both ends.
                var currentBegin = xUserTime.UtcTime(new DateTime(Search_ArchiveYear, 1, 1));
                var currentEnd = currentBegin.AddMonths(12);
                spList.Add(new SearchParam("PublishTime", currentBegin, SearchType.GtEqual));
                spList.Add(new SearchParam("PublishTime", currentEnd, SearchType.LtEqual));
                Navigation.IsView = true;
                Navigation.Content = Search_ArchiveYear.ToString();
                Navigation.Mode = "ArchiveYear";
                Navigation.Title = Localization.GetString("ArchiveYear.Navigation", this.LocalResourceFile);
                //Canonical
                Context.Items.Set("xBlog.SeoCanonical", tf.GoYearUrl(Search_ArchiveYear.ToString()));
            }
            else
            {
                // Only views without a month or year archive require EndTime to be now or later,
                // so archive views also list articles whose EndTime has passed.
                spList.Add(new SearchParam("EndTime", xUserTime.UtcTime(), SearchType.GtEqual));
            }
            if (Search_Author > 0)
            {
                // The author name is shown only when the user is found in this portal; otherwise
                // Navigation.Content keeps whatever an earlier filter set.
                spList.Add(new SearchParam("CreateUser", Search_Author, SearchType.Equal));
                Navigation.AuthorID = Search_Author;
                Navigation.IsView = true;
                Navigation.Title = Localization.GetString("Author.Navigation", this.LocalResourceFile);
                Navigation.Mode = "Author";
                DotNetNuke.Entities.Users.UserController objUserController = new DotNetNuke.Entities.Users.UserController();
                DotNetNuke.Entities.Users.UserInfo objUserInfo = objUserController.GetUser(PortalId, Search_Author);
                if (objUserInfo != null && objUserInfo.UserID > 0)
                {
                    Navigation.Content = objUserInfo.DisplayName;
                }
                Context.Items.Set("xBlog.SeoCanonical", tf.GoAuthorUrl(Search_Author));
            }
            qp.Where = spList;
            // The role step runs last so that it sees every filter, and its returned QueryParam
            // replaces qp.
            qp = CreateQueryByRoles(qp);
            return qp;
        }
        /// <summary>
        /// BindSearch fills this instance and DataListBind hands it to the template; each control
        /// has its own.
        /// </summary>
        private NavigationEntity Navigation = new NavigationEntity();
        #endregion
        #region "Page SEO"
        /// <summary>
        /// Prefixes the page title with the category's SEO title, or its name if that is empty, and
        /// sets the description meta tag from the SEO description or the category's ContentText.
        /// The keywords tag changes only when an SEO keyword value exists. Meta controls are looked
        /// up by id and skipped if they are missing, and a null category or one with id 0 or less
        /// changes nothing.
        /// </summary>
        public void BindPageMetaByCategory(NorteNor_xBlog_Categorys DataItem)
        {
            if (DataItem != null && DataItem.ID > 0)
            {
                TemplateFormat tf = new TemplateFormat(this);
                var seoTitle = tf.ViewCategorySettingT<string>(DataItem, "SEOTitle", "");
                Page.Title = string.Format("{0} - {1}", string.IsNullOrEmpty(seoTitle) ? DataItem.Name : seoTitle, Page.Title);
                if (Page.FindControl("MetaDescription") is HtmlMeta metaDescription)
                {
                    var desc = tf.ViewCategorySettingT<string>(DataItem, "SEODescription", "");
                    metaDescription.Content = string.IsNullOrEmpty(desc) ? DataItem.ContentText : desc;
                    metaDescription.Visible = true;
                }

                if (Page.FindControl("MetaKeywords") is HtmlMeta metaKeywords)
                {
                    var seoKeywords = tf.ViewCategorySettingT<string>(DataItem, "SEOKeywords", "");
                    if (!string.IsNullOrEmpty(seoKeywords))
                    {
                        metaKeywords.Content = seoKeywords;
                    }
                }
            }
        }
        #endregion
        #region "Events"
        protected void Page_Init(object sender, EventArgs e)
        {
            try
            {
                // Context.Items lasts for one request, so only the first list control to
                // initialise sets the flags; later ones find IsBlogList and skip, which also keeps
                // Add from throwing on a duplicate key.
                if (!Context.Items.Contains("IsBlogList"))
                {
                    // IsBlogFirst marks the unfiltered first page: page 1 with no archive,
                    // archive-year, author, category, calendar or text filter.
                    if (PageIndex == 1 && Search_ArchiveYear == 0 && Search_Author == 0 && Search_Category == 0 && Search_Calendar == DateTime.MinValue && string.IsNullOrWhiteSpace(Search_Text)
                        && string.IsNullOrWhiteSpace(Search_Archive))
                    {
                        Context.Items.Add("IsBlogFirst", true);
                    }
                    Context.Items.Add("IsBlogList", true);
                }
            }
            catch (Exception exc)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Without a chosen skin, a placeholder message replaces the list.
                if (!String.IsNullOrEmpty(Settings_SkinName))
                {
                    XmlDBEntity XmlDB = Setting_SkinDB;
                    // The list is bound only on the initial request, while style and skin
                    // registration run on every request, postbacks included.
                    if (!IsPostBack)
                    {
                        DataListBind(XmlDB);
                    }
                    string cssControlKey = string.Format("{0}_Theme", Settings_SkinName);
                    // With skin Blue, for example, the key is Blue_Theme and the path is
                    // ModulePath plus Skins/Blue/Theme/Style.css.
                    string cssControlPath = string.Format("{0}Skins/{1}/Theme/Style.css", ModulePath, Settings_SkinName);
                    BindStyleFile(cssControlKey, cssControlPath);
                    BindXmlDBToPage(XmlDB, "Skin");
                }
                else
                {
                    liContent.Text = ViewNoTemplate();
                }
            }
            catch (Exception exc)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // Category meta tags are set here, after Load, so the category's SEO values
                    // decide the final description and keywords.
                    if (Search_Category > 0)
                    {
                        NorteNor_xBlog_Categorys ci = NorteNor_xBlog_Categorys.FindByID(Search_Category);
                        BindPageMetaByCategory(ci);
                    }
                }
            }
            catch (Exception exc)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion
    }
}
