/*
 * Renders one list for a blog module whose data comes from another module named in
 * Settings_ModuleID. Page_Init checks the settings, then on the first request picks a Bind method
 * from the effect's DataListOption. Each Bind method fills a Hashtable of named values, builds a
 * TemplateFormat for the current effect, and writes the rendered Effect.html into liContent.
 * Article queries build up in one QueryParam: simple filters go into Where, and the CreateQueryBy
 * helpers can also append raw SQL to WhereSql, joined with AND when it already holds text. The
 * properties read the request and module Settings again on every access.
 */
namespace NorteNor.Modules.xBlog
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    using DotNetNuke;
    using DotNetNuke.Services.Exceptions;
    using DotNetNuke.Entities.Modules;
    using DotNetNuke.Entities.Portals;
    using DotNetNuke.Services.Social.Messaging;

    public partial class View_DashBoardInfo : basePortalModule
    {

        #region " 属性方法 "

        /// <summary>
        /// The parameter name carries the module id, so module 42 reads "PageIndex42" and each
        /// module instance reads its own page number; 1 is the fallback passed in.
        /// </summary>
        public int PageIndex
        {
            get { return WebHelper.GetIntParam(HttpContext.Current.Request, string.Format("PageIndex{0}", ModuleId), 1); }
        }

        public int DisplaySize
        {
            // Falls back to 10 when the setting is missing or empty. Later code treats
            // int.MaxValue as a special value and swaps in 99 or 10 wherever it builds a TOP
            // clause or page size.
            get { return Settings["xBlog_DashBoard_DisplaySize"] != null && !string.IsNullOrEmpty(Settings["xBlog_DashBoard_DisplaySize"].ToString()) ? Convert.ToInt32(Settings["xBlog_DashBoard_DisplaySize"]) : 10; }
        }

        /// <summary>
        /// Unlike the properties, this field is read once when the control is created. A value of 0
        /// means no category is being filtered.
        /// </summary>
        public int Search_CategoryID = WebHelper.GetIntParam(HttpContext.Current.Request, "CategoryID", 0);
        public string Search_Date
        {
            // BindEffectDataList reads this as a range in the form "start ~ end".
            get { return WebHelper.GetStringParam(HttpContext.Current.Request, "SearchDate", "", true); }
        }

        public int ArticleOrderBy
        {
            // 2 sorts by comment count, 3 by view count and 4 by title. Any other value, including
            // the default 0, sorts by TopStatus descending and then PublishTime.
            get { return Settings["xBlog_DashBoard_ArticleSequence"] != null ? Convert.ToInt32(Settings["xBlog_DashBoard_ArticleSequence"]) : 0; }
        }

        public int ArticleOrder
        {
            // Passed straight through as QueryParam.OrderType, with 1 as the default.
            get { return Settings["xBlog_DashBoard_Order"] != null ? Convert.ToInt32(Settings["xBlog_DashBoard_Order"]) : 1; }
        }

        public int ArticleFeature
        {
            // Only the value 1 adds a Feature filter in BindEffectDataList; other values are just
            // handed to the template.
            get { return Settings["xBlog_DashBoard_Feature"] != null ? Convert.ToInt32(Settings["xBlog_DashBoard_Feature"]) : 0; }
        }

        public string ChooseCategories
        {
            // A comma-separated list of category IDs; an empty string means no category
            // restriction.
            get { return Settings["xBlog_DashBoard_ChooseCategories"] != null ? Convert.ToString(Settings["xBlog_DashBoard_ChooseCategories"]) : ""; }
        }

        public string ChooseTags
        {
            // A tag list read by WebHelper.GetList; an empty string adds no tag filter.
            get { return Settings["xBlog_DashBoard_ChooseTags"] != null ? Convert.ToString(Settings["xBlog_DashBoard_ChooseTags"]) : ""; }
        }

        public DateTime Search_Calendar
        {
            get
            {
                // Without a Calendar parameter this is the current time from xUserTime.UtcTime.
                DateTime datetime = xUserTime.UtcTime();
                string param = WebHelper.GetStringParam(HttpContext.Current.Request, "Calendar", "", true);
                if (!string.IsNullOrEmpty(param))
                {
                    // The format must match exactly, month-day-year with dashes. Any other format
                    // throws FormatException, which ends up in Page_Init's catch block when
                    // BindCalendarDataList calls this.
                    datetime = DateTime.ParseExact(param, "MM-dd-yyyy", new System.Globalization.CultureInfo("en-US", true), System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                }
                return datetime;
            }
        }

        public string Search_Archive
        {
            get
            {
                // The parameter name comes from the SEOSettings.ArchiveUrl view setting,
                // defaulting to "Archive". BindCalendarDataList appends "-03" to the value, so it
                // should be a year-month text.
                return WebHelper.GetStringParam(HttpContext.Current.Request, this.ViewSettingT<string>("SEOSettings.ArchiveUrl", "Archive"), "", true);
            }
        }

        public int Search_ArchiveYear
        {
            get
            {
                // The parameter name comes from SEOSettings.ArchiveYearUrl; 0 means no year was
                // asked for.
                return WebHelper.GetIntParam(HttpContext.Current.Request, this.ViewSettingT<string>("SEOSettings.ArchiveYearUrl", "ArchiveYear"), 0);
            }
        }
        #endregion

        #region " 绑定方法 "

        /// <summary>
        /// 文章列表
        /// </summary>
        /// <param name="XmlDB"></param>
        public void BindEffectDataList(XmlDBEntity XmlDB)
        {

            // Holds every value the template can read by name; each key is added once, because
            // Hashtable.Add throws on a duplicate key.
            Hashtable userField = new Hashtable();

            TemplateFormat XmlT = new TemplateFormat(this);
            XmlT.TemplateName = this.Settings_EffectName;

            int recordCount = 0;

            // The page size and page index go into the query itself, so FindAll returns one page
            // plus the total count.
            QueryParam qp = new QueryParam();
            qp.OrderType = ArticleOrder;
            qp.PageSize = DisplaySize;
            qp.PageIndex = PageIndex;//用于分页

            // The base filter is published articles (Status 1) of the source module.
            qp.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));
            qp.Where.Add(new SearchParam("Status", 1, SearchType.Equal));

            // The letter filter runs first, so its SQL opens WhereSql; the tag and role helpers
            // add theirs later with AND.
            qp = CreateQueryByLetter(qp);

            //隐藏过期的文章
            int HideOldValue = Settings["xBlog_DashBoard_HideOldArticles"] != null ? Convert.ToInt32(Settings["xBlog_DashBoard_HideOldArticles"]) : 0;
            // Value 1 keeps only articles whose PublishTime is at or after now. Value 2 keeps
            // those from the start of today onward. Either of these replaces the usual "already
            // published" check in the else branch.
            if (HideOldValue == 1) qp.Where.Add(new SearchParam("PublishTime", xUserTime.UtcTime(), SearchType.GtEqual));
            else if (HideOldValue == 2)
            {
                DateTime utcNow = xUserTime.UtcTime();
                // Drops the time of day, so 15:30 becomes 00:00 of the same UTC day.
                DateTime old = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day);
                qp.Where.Add(new SearchParam("PublishTime", old, SearchType.GtEqual));
            }
            else
            {
                // With publish time enforcement on, articles scheduled for later are hidden.
                if (Settings_EnablePublishTime) qp.Where.Add(new SearchParam("PublishTime", xUserTime.UtcTime(), SearchType.LtEqual));
            }

            //只使用过期的文章
            bool OnlyDisplayExpiredArticles = Settings["xBlog_DashBoard_OnlyDisplayExpiredArticles"] != null ? Convert.ToBoolean(Settings["xBlog_DashBoard_OnlyDisplayExpiredArticles"]) : false;
            // Exactly one EndTime condition is always added: either already ended (at or before
            // now) or still running (at or after now).
            if (OnlyDisplayExpiredArticles)
            {
                qp.Where.Add(new SearchParam("EndTime", xUserTime.UtcTime(), SearchType.LtEqual));
            }
            else
            {
                qp.Where.Add(new SearchParam("EndTime", xUserTime.UtcTime(), SearchType.GtEqual));
            }


            //表示分类被选中
            if (this.Search_CategoryID > 0)
            {

                // The category must exist; an unknown ID adds no filter, yet the ID is still
                // passed to the template below.
                NorteNor_xBlog_Categorys ci = NorteNor_xBlog_Categorys.FindByID(this.Search_CategoryID);
                if (ci != null && ci.ID > 0)
                {
                    qp.Where.Add(new SearchParam("ID", NorteNor_xBlog_Category_Relationships.BuilderArticleIDs(this.Search_CategoryID), SearchType.In));
                }
            }
            userField.Add("Search_Category", this.Search_CategoryID);
            userField.Add("CategoryID", this.Search_CategoryID);


            //时间选择
            if (!StringExtensions.IsNullOrWhiteSpace(this.Search_Date) && this.Search_Date != "undefined")
            {

                if (this.Search_Date.Contains(" ~ "))
                {

                    // Only a value that splits into exactly two parts adds a date filter; anything
                    // else is ignored.
                    string[] dates = StringExtensions.SplitBySignWithoutEmpty(this.Search_Date, " ~ ");

                    if (dates != null && dates.Length == 2)
                    {

                        DateTime startTime = StringExtensions.ConvertToDatetime(dates[0]).ToUtc();
                        // Moves the end to the last second of its day, so with 1 day added and 1
                        // second taken away the end date is 23:59:59 and the whole day is
                        // included. Both bounds are converted to UTC to match PublishTime.
                        DateTime endTime = StringExtensions.ConvertToDatetime(dates[1]).AddDays(1).AddSeconds(-1).ToUtc();

                        qp.Where.Add(new SearchParam("PublishTime", startTime, SearchType.GtEqual));
                        qp.Where.Add(new SearchParam("PublishTime", endTime, SearchType.LtEqual));
                    }
                }
            }
            userField.Add("Search_Date", this.Search_Date);


            // Mirrors the ArticleOrderBy codes; the default keeps pinned (TopStatus) articles
            // first.
            if (ArticleOrderBy == 2) qp.Orderfld = "CommentCount";
            else if (ArticleOrderBy == 3) qp.Orderfld = "ViewCount";
            else if (ArticleOrderBy == 4) qp.Orderfld = "Title";
            else qp.Orderfld = string.Format("{0} desc,{1}", NorteNor_xBlog_Articles._.TopStatus, NorteNor_xBlog_Articles._.PublishTime);

            //文章分类
            if (ArticleFeature == 1)
            {
                qp.Where.Add(new SearchParam("Feature", ArticleFeature, SearchType.Equal));
            }

            // Categories, then tags, then roles. The role filter goes last so it wraps every
            // earlier query in the same AND chain.
            qp = CreateQueryByCategories(qp, ChooseCategories);
            qp = CreateQueryByTags(qp, ChooseTags);
            qp = CreateQueryByRoles(qp);

            userField.Add("ArticleSequence", ArticleOrderBy);
            userField.Add("OrderBy", ArticleOrderBy);
            userField.Add("Order", ArticleOrder);
            userField.Add("CategoryList", FindCategorys(ChooseCategories));
            userField.Add("ChooseCategories", ChooseCategories);
            userField.Add("ChooseTags", ChooseTags);

            // FindAll runs here and fills recordCount, which the pager check below depends on, so
            // this line must stay before it.
            userField.Add("DataList", NorteNor_xBlog_Articles.FindAll(qp, out recordCount));
            userField.Add("PageSize", DisplaySize);
            userField.Add("PageIndex", PageIndex);
            userField.Add("RecordCount", recordCount);
            userField.Add("ArticleFeature", ArticleFeature);

            // The pager appears only when there is more than one page. With 25 records and page
            // size 10 it is built; with 10 records "Pager" is an empty string.
            if (recordCount > qp.PageSize)
            {
                userField.Add("Pager", new Pager(this).CreateHtml(qp.PageIndex, qp.PageSize, recordCount));
            }
            else
            {
                userField.Add("Pager", "");
            }


            // All Bind methods write their output into the same literal, so only one list is shown
            // per request.
            this.liContent.Text = ViewTemplate(XmlDB, "Effect.html", userField, XmlT);
        }

        /// <summary>
        /// 分类列表
        /// </summary>
        /// <param name="XmlDB"></param>
        public void BindCategoryDataList(XmlDBEntity XmlDB)
        {


            Hashtable userField = new Hashtable();

            TemplateFormat XmlT = new TemplateFormat(this);
            XmlT.TemplateName = this.Settings_EffectName;

            int recordCount = 0;

            QueryParam qp = new QueryParam();
            // Sorted by the Sort column; no page size is set on this query.
            qp.Orderfld = NorteNor_xBlog_Categorys._.Sort;
            qp.OrderType = 0;

            qp.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));

            // Trims outer commas first, so ",3,5," becomes "3,5". A value made only of commas adds
            // no ID filter.
            if (!string.IsNullOrEmpty(this.ChooseCategories.Trim(','))) qp.Where.Add(new SearchParam("ID", this.ChooseCategories.Trim(','), SearchType.In));

            userField.Add("ChooseCategories", this.ChooseCategories);
            userField.Add("Search_Category", this.Search_CategoryID);
            userField.Add("CategoryID", this.Search_CategoryID);

            userField.Add("Search_Date", this.Search_Date);


            // Loaded flat here, then reordered into tree order starting from the root level,
            // ParentID 0.
            List<NorteNor_xBlog_Categorys> CategoryList = NorteNor_xBlog_Categorys.FindAll(qp, out recordCount);
            //递归取值过程
            userField.Add("DataList", TreeCategoryList(ref CategoryList, 0));

            this.liContent.Text = ViewTemplate(XmlDB, "Effect.html", userField, XmlT);

        }

        /// <summary>
        /// Builds a depth-first, parent-before-child order. With A and C at the root and B under A,
        /// the result is A, B, C. A category whose parent is not in the list, for example because
        /// ChooseCategories filtered the parent out, never appears. The input list is not changed.
        /// </summary>
        public List<NorteNor_xBlog_Categorys> TreeCategoryList(ref List<NorteNor_xBlog_Categorys> CategoryList, int ParentID)
        {
            List<NorteNor_xBlog_Categorys> ClassList = new List<NorteNor_xBlog_Categorys>();
            foreach (NorteNor_xBlog_Categorys entity in CategoryList)
            {
                if (entity.ParentID == ParentID)
                {
                    ClassList.Add(entity);
                    ClassList.AddRange(TreeCategoryList(ref CategoryList, entity.ID));
                }
            }
            return ClassList;
        }

        /// <summary>
        /// 日历列表
        /// </summary>
        /// <param name="XmlDB"></param>
        public void BindCalendarDataList(XmlDBEntity XmlDB)
        {
            Hashtable userField = new Hashtable();

            TemplateFormat XmlT = new TemplateFormat(this);
            XmlT.TemplateName = this.Settings_EffectName;

            // The archive month wins over the archive year, which wins over the Calendar parameter
            // or today.
            DateTime currentDate = this.Search_Calendar;
            if (!string.IsNullOrEmpty(Search_Archive))
            {
                // The day is fixed at 3, so the date stays inside the archived month even if the
                // time conversion moves it by a day.
                currentDate = xUserTime.UtcTime(Convert.ToDateTime(string.Format("{0}-03", Search_Archive)));
            }
            else if (Search_ArchiveYear > 0)
            {
                // January 3 of that year; unlike the month branch, this value is not passed
                // through xUserTime.
                currentDate = new DateTime(Search_ArchiveYear, 1, 3);
            }

            userField.Add("start_year", currentDate.Year);
            userField.Add("start_month", currentDate.Month);
            userField.Add("start_day", currentDate.Day);

            // FindCalendars and FindCalendarsByYearMonth both get the source module id; the
            // template decides how to use them.
            List<string> list = NorteNor_xBlog_Articles.FindCalendars(Settings_ModuleID);
            userField.Add("Calendars", list);

            List<NorteNor_xBlog_Archive> list2 = NorteNor_xBlog_Articles.FindCalendarsByYearMonth(Settings_ModuleID);
            userField.Add("YearMonths", list2);

            // The arrow links are built only when the effect turns MonthArrowLink on. AddMonths
            // from day 3 always gives a valid date.
            if (XmlT.ViewEffectSettingT<bool>("MonthArrowLink", false))
            {
                DateTime previousMonth = currentDate.AddMonths(-1);
                DateTime nextMonth = currentDate.AddMonths(1);
                userField.Add("PreviousMonthUrl", XmlT.GoUrl(new NorteNor_xBlog_Archive() { Year = previousMonth.Year, Month = previousMonth.Month }));
                userField.Add("NextMonthUrl", XmlT.GoUrl(new NorteNor_xBlog_Archive() { Year = nextMonth.Year, Month = nextMonth.Month }));
            }           

            this.liContent.Text = ViewTemplate(XmlDB, "Effect.html", userField, XmlT);
        }

        /// <summary>
        /// 年份列表
        /// </summary>
        /// <param name="XmlDB"></param>
        public void BindArchiveYearsDataList(XmlDBEntity XmlDB)
        {
            Hashtable userField = new Hashtable();

            TemplateFormat XmlT = new TemplateFormat(this);
            XmlT.TemplateName = this.Settings_EffectName;

            // Only a list of years is passed to the template.
            List<string> list = NorteNor_xBlog_Articles.FindCalendarsByYears(Settings_ModuleID);
            userField.Add("DataList", list);

            this.liContent.Text = ViewTemplate(XmlDB, "Effect.html", userField, XmlT);
        }

        /// <summary>
        /// 存档
        /// </summary>
        /// <param name="XmlDB"></param>
        public void BindArchiveDataList(XmlDBEntity XmlDB)
        {
            Hashtable userField = new Hashtable();

            TemplateFormat XmlT = new TemplateFormat(this);
            XmlT.TemplateName = this.Settings_EffectName;

            List<NorteNor_xBlog_Archive> list = new List<NorteNor_xBlog_Archive>();
            // Walks back month by month from the current month, at most 240 months and never more
            // than DisplaySize. Months with no articles still use up an iteration: with
            // DisplaySize 10 and three empty months, 7 entries come back.
            for (int i = 0; i < 240 && i < DisplaySize; i++)
            {
                NorteNor_xBlog_Archive entity = new NorteNor_xBlog_Archive();

                // The query bounds use UTC months, but the label below uses local year and month,
                // so near a month change the two can refer to different months.
                DateTime currentDate = xUserTime.UtcTime().AddMonths(-1 * i);

                DateTime xLocalTime = xUserTime.LocalTime().AddMonths(-1 * i);
                entity.Year = xLocalTime.Year;
                entity.Month = xLocalTime.Month;


                var qp = new QueryParam();

                // Counts articles published from the first of this UTC month up to the first of
                // the next, inclusive at both ends.
                qp.Where.Add(new SearchParam("PublishTime", new DateTime(currentDate.Year, currentDate.Month, 1), SearchType.GtEqual));
                qp.Where.Add(new SearchParam("PublishTime", new DateTime(currentDate.AddMonths(1).Year, currentDate.AddMonths(1).Month, 1), SearchType.LtEqual));

                qp.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));
                qp.Where.Add(new SearchParam("Status", 1, SearchType.Equal));

                // Applies the same visibility rules as the article list, so the counts match what
                // readers can open.
                if (Settings_EnablePublishTime) qp.Where.Add(new SearchParam("PublishTime", xUserTime.UtcTime(), SearchType.LtEqual));
                qp.Where.Add(new SearchParam("EndTime", xUserTime.UtcTime(), SearchType.GtEqual));

                qp = CreateQueryByRoles(qp);

                entity.QuoteCount = NorteNor_xBlog_Articles.FindCount(qp);

                // Only months with at least one article are listed.
                if (entity.QuoteCount > 0)
                {
                    list.Add(entity);
                    if (list.Count >= DisplaySize) break;
                }
            }
            userField.Add("DataList", list);

            this.liContent.Text = ViewTemplate(XmlDB, "Effect.html", userField, XmlT);
        }

        /// <summary>
        /// 绑定标签列表
        /// </summary>
        /// <param name="XmlDB"></param>
        public void BindTagsDataList(XmlDBEntity XmlDB)
        {

            Hashtable userField = new Hashtable();

            TemplateFormat XmlT = new TemplateFormat(this);
            XmlT.TemplateName = this.Settings_EffectName;

            // 0 gives a random selection, and any other value sorts by tag text: 1 ascending and
            // the rest descending.
            int TagSort = Settings["xBlog_DashBoard_TagSort"] != null ? Convert.ToInt32(Settings["xBlog_DashBoard_TagSort"]) : 0;
            if (TagSort == 0)
            {

                System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

                var dal = DAL.Create(NorteNor_xBlog_Tags.Meta.ConnName);

                // A raw SQL Server query; ORDER BY newid() shuffles the rows, and TOP is capped at
                // 99 when DisplaySize is int.MaxValue.
                strBuilder.AppendFormat("Select top {0} * From {1} Where ModuleId = {2} Order By newid() desc", DisplaySize == int.MaxValue ? 99 : DisplaySize, NorteNor_xBlog_Tags.Meta.TableName, Settings_ModuleID);

                //只有 NorteNor_xBlog_Tags 采用了全局缓存
                bool cache = dal.EnableCache;
                // Caching is switched off for this query so each request draws a new random set,
                // then the earlier setting is put back.
                dal.EnableCache = false;
                userField.Add("DataList", NorteNor_xBlog_Tags.LoadData(dal.Select(strBuilder.ToString(), NorteNor_xBlog_Tags.Meta.TableName)));
                dal.EnableCache = cache;



            }
            else
            {
                int recordCount = 0;

                QueryParam qp = new QueryParam();
                qp.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));
                qp.OrderType = TagSort == 1 ? 0 : 1; //升序排序
                qp.Orderfld = NorteNor_xBlog_Tags._.ContentText;
                // The page size is capped the same way as the random branch; no page index is set.
                qp.PageSize = DisplaySize == int.MaxValue ? 99 : DisplaySize;

                userField.Add("DataList", NorteNor_xBlog_Tags.FindAll(qp, out recordCount));

            }
            this.liContent.Text = ViewTemplate(XmlDB, "Effect.html", userField, XmlT);
        }

        /// <summary>
        /// 绑定作者统计列表
        /// </summary>
        /// <param name="XmlDB"></param>
        public void BindAuthorDataList(XmlDBEntity XmlDB)
        {

            Hashtable userField = new Hashtable();

            TemplateFormat XmlT = new TemplateFormat(this);
            XmlT.TemplateName = this.Settings_EffectName;

            //获得用户前若干名
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            // Groups the published articles of the source module by CreateUser. A correlated
            // subquery counts each author's articles, and the top N authors are kept by that
            // count, 10 when DisplaySize is int.MaxValue.
            strBuilder.AppendFormat("select top {0} xx.CreateUser, ", DisplaySize == int.MaxValue ? 10 : DisplaySize);
            strBuilder.AppendFormat("(select Count(1) from  {0}  ", NorteNor_xBlog_Articles.Meta.TableName);
            strBuilder.AppendFormat("where ModuleId = {0}  ", Settings_ModuleID);
            strBuilder.AppendFormat("and [Status] = {0}  ", 1);
            strBuilder.AppendFormat("and CreateUser = xx.CreateUser ) as xCount  from   {0} as xx ", NorteNor_xBlog_Articles.Meta.TableName);
            strBuilder.AppendFormat("where ModuleId = {0} ", Settings_ModuleID);
            strBuilder.AppendFormat("and [Status] = {0} ", 1);
            strBuilder.AppendFormat("group by CreateUser order by xCount desc ");

            var dal = DAL.Create(NorteNor_xBlog_Articles.Meta.ConnName);
            // Caching is turned off here and not restored afterwards.
            dal.EnableCache = false;
            DataSet ds = dal.Select(strBuilder.ToString(), "xx");

            List<AuthorEntity> dataList = new List<AuthorEntity>();
            // No rows, or no result set, gives an empty list instead of an error.
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dataRow in ds.Tables[0].Rows)
                {
                    AuthorEntity item = new AuthorEntity();
                    item.ModuleId = Settings_ModuleID;
                    item.PortalId = PortalId;
                    // CreateUser must convert to an int; a non-numeric value throws and is handled
                    // by Page_Init's catch.
                    item.CreateUser = Convert.ToInt32(dataRow["CreateUser"]);
                    item.Count = Convert.ToInt32(dataRow["xCount"]);
                    dataList.Add(item);
                }
            }
            userField.Add("DataList", dataList);

            this.liContent.Text = ViewTemplate(XmlDB, "Effect.html", userField, XmlT);
        }

        /// <summary>
        /// 专栏列表
        /// </summary>
        /// <param name="XmlDB"></param>
        public void BindEffectCategoryDataList(XmlDBEntity XmlDB)
        {


            Hashtable userField = new Hashtable();

            TemplateFormat XmlT = new TemplateFormat(this);
            XmlT.TemplateName = this.Settings_EffectName;

            // Only the ordering, size and feature settings are passed; no article query runs here.
            userField.Add("DataSort", ArticleOrderBy);
            userField.Add("ArticleOrder", ArticleOrder);
            userField.Add("ArticleOrderBy", ArticleOrderBy);
            userField.Add("DisplaySize", DisplaySize);
            userField.Add("ArticleFeature", ArticleFeature);

            userField.Add("ArticleSequence", ArticleOrderBy);

            int recordCount = 0;

            QueryParam qp = new QueryParam();
            qp.Orderfld = NorteNor_xBlog_Categorys._.Sort;
            // At most 10 categories are returned.
            qp.PageSize = 10;
            qp.OrderType = 0;

            qp.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));

            // Unlike BindCategoryDataList, the ID list is used untrimmed.
            if (!string.IsNullOrEmpty(this.ChooseCategories))
            {
                qp.Where.Add(new SearchParam("ID", this.ChooseCategories, SearchType.In));
            }

            var CategoryList = NorteNor_xBlog_Categorys.FindAll(qp, out recordCount);

            userField.Add("CategoryList", CategoryList);

            this.liContent.Text = ViewTemplate(XmlDB, "Effect.html", userField, XmlT);
        }

        public void BindRelatedDataList(XmlDBEntity XmlDB)
        {
            List<NorteNor_xBlog_Articles> list = new List<NorteNor_xBlog_Articles>();

            Hashtable userField = new Hashtable();

            TemplateFormat XmlT = new TemplateFormat(this);
            XmlT.TemplateName = this.Settings_EffectName;

            // Related articles are looked up only for a loaded, published (Status 1) article;
            // otherwise the template gets an empty list.
            NorteNor_xBlog_Articles article = this.ArticleItem;

            if (article != null && article.ID > 0 && article.Status == 1)
            {

                // 显示条数
                int relatedNum = XmlT.ViewEffectSettingT<int>("RelatedList_Number", 6);
                //日期范围
                int selDateRange = Utilities.NullToInteger(XmlT.ViewSkinSettingT<int>("RelatedListDateRange", 0));

                //启用基于Tags、类别和发布日期的相关文章提取方法
                if (XmlT.ViewEffectSettingT<bool>("EnableRelatedLike", false))
                {
                    // Each strategy gets a fresh QueryParam holding only the role filter.
                    QueryParam qp = CreateQueryByRoles(new QueryParam());
                    list = NorteNor_xBlog_Articles.FindAllByLike(qp,
                        article, Settings_ModuleID, relatedNum, selDateRange, Settings_EnablePublishTime);

                }

                //启用基于随机的相关文章提取方法
                if ((list == null || list.Count <= 0) && XmlT.ViewEffectSettingT<bool>("EnableRelatedRandom", true))
                {
                    QueryParam qp = CreateQueryByRoles(new QueryParam());
                    list = NorteNor_xBlog_Articles.FindAllByRandom(qp,
                        article, Settings_ModuleID, relatedNum, selDateRange, Settings_EnablePublishTime);
                }
            }

            userField.Add("RelationList", list);

            this.liContent.Text = ViewTemplate(XmlDB, "Effect.html", userField, XmlT);
        }

        /// <summary>
        /// 绑定空列表，可以使用在自定义列表中，用于仅显示顶部或底部
        /// </summary>
        /// <param name="XmlDB"></param>
        public void BindEmptyDataList(XmlDBEntity XmlDB)
        {
            // No data values are added; only the template itself is rendered.
            Hashtable userField = new Hashtable();

            TemplateFormat XmlT = new TemplateFormat(this);
            XmlT.TemplateName = this.Settings_EffectName;

            this.liContent.Text = ViewTemplate(XmlDB, "Effect.html", userField, XmlT);
        }

        #endregion

        #region " 导航与搜索相关 "

        /// <summary>
        /// 辅助导航,按字母搜索
        /// </summary>
        /// <param name="qp"></param>
        /// <returns></returns>
        public QueryParam CreateQueryByLetter(QueryParam qp)
        {
            // Runs only when a Letter parameter is present and the effect enables EnableLetter;
            // otherwise qp comes back unchanged.
            string letter = WebHelper.GetStringParam(Request, "Letter", "", true);
            TemplateFormat XmlT = new TemplateFormat(this);
            if (!string.IsNullOrEmpty(letter) && XmlT.ViewEffectSettingT<bool>("EnableLetter", false))
            {
                if (!string.IsNullOrEmpty(qp.WhereSql.ToString()))
                    qp.WhereSql.Append(" AND ");
                qp.WhereSql.Append(" ( ");
                // An article matches if its Tags field starts with the letter, contains a comma
                // followed by the letter (a later tag starting with it), or its ID is in the
                // category-relationship list for that letter.
                qp.WhereSql.Append(new SearchParam(NorteNor_xBlog_Articles._.Tags, letter, SearchType.LikeStart).ToSql());
                qp.WhereSql.Append(" OR ");
                qp.WhereSql.Append(new SearchParam(NorteNor_xBlog_Articles._.Tags, "," + letter, SearchType.Like).ToSql());
                qp.WhereSql.Append(" OR ");
                qp.WhereSql.Append(new SearchParam(NorteNor_xBlog_Articles._.ID, NorteNor_xBlog_Category_Relationships.BuilderArticleIDsByLetter(letter, Settings_ModuleID), SearchType.In).ToSql());
                qp.WhereSql.Append(" ) ");
            }
            return qp;
        }

        /// <summary>
        /// 支持分类的多选,及通过传递的参数实现的分类服务
        /// </summary>
        /// <param name="qp"></param>
        /// <param name="ChooseCategories"></param>
        /// <returns></returns>
        public QueryParam CreateQueryByCategories(QueryParam qp, string ChooseCategories)
        {

            //列出包住所有选择分类
            if (!string.IsNullOrEmpty(ChooseCategories))
            {
                // Finds the articles linked to any of the chosen categories.
                string artilceIDs = NorteNor_xBlog_Category_Relationships.FindArticleIDsByCategoryIDs(ChooseCategories);

                if (!string.IsNullOrEmpty(artilceIDs))
                {
                    qp.Where.Add(new SearchParam("ID", artilceIDs, SearchType.In));
                }
                else
                {
                    // When the chosen categories have no articles, ID = 0 keeps the filter in
                    // place, so the list comes out empty instead of unfiltered.
                    qp.Where.Add(new SearchParam("ID", 0, SearchType.Equal));
                }
            }
            return qp;
        }

        /// <summary>
        /// 文章列表和搜索标签过程
        /// </summary>
        /// <param name="qp"></param>
        /// <param name="ChooseTags"></param>
        /// <returns></returns>
        public QueryParam CreateQueryByTags(QueryParam qp, string ChooseTags)
        {

            if (!string.IsNullOrEmpty(ChooseTags))
            {
                // Each tag adds a Like clause on Tags. The clauses are ORed inside one pair of
                // parentheses, and that group is ANDed with earlier WhereSql.
                List<string> TagList = WebHelper.GetList(ChooseTags);
                if (TagList != null && TagList.Count > 0)
                {

                    if (!string.IsNullOrEmpty(qp.WhereSql.ToString()))
                        qp.WhereSql.Append(" AND ");
                    qp.WhereSql.Append(" ( ");

                    int i = 0;
                    foreach (string item in TagList)
                    {
                        if (i > 0) qp.WhereSql.Append("OR");
                        qp.WhereSql.Append(new SearchParam(NorteNor_xBlog_Articles._.Tags, item, SearchType.Like).ToSql());
                        i++;
                    }

                    qp.WhereSql.Append(" ) ");

                }
            }
            return qp;
        }

        /// <summary>
        /// 根据所在的组和角色来调查是否可以查看
        /// </summary>
        /// <param name="qp"></param>
        /// <returns></returns>
        public QueryParam CreateQueryByRoles(QueryParam qp)
        {

            // Visitors who are not logged in see only articles with Per_AllUsers = 0. Superusers
            // get no filter at all. Other users see those articles plus any whose Per_Roles lists
            // one of their roles.
            if (UserId > 0)
            {
                if (!UserInfo.IsSuperUser)
                {
                    if (!string.IsNullOrEmpty(qp.WhereSql.ToString())) qp.WhereSql.Append(" AND ");
                    qp.WhereSql.Append(" ( ");
                    qp.WhereSql.Append(new SearchParam(NorteNor_xBlog_Articles._.Per_AllUsers, 0, SearchType.Equal).ToSql());
                    // With no roles, only the Per_AllUsers = 0 test goes inside the parentheses.
                    if (UserInfo.Roles != null && UserInfo.Roles.Length > 0)
                    {
                        qp.WhereSql.Append(" OR ");
                        qp.WhereSql.Append(" ( ");
                        int i = 0;
                        foreach (string role in UserInfo.Roles)
                        {
                            if (i > 0) qp.WhereSql.Append(" OR ");
                            // Two tests per role. The second wraps the stored list in commas, so a
                            // role at the start or end also matches: "Editors,Members" becomes
                            // ",Editors,Members," and matches ",Members,". Quotes in the role name
                            // are doubled for the raw SQL.
                            qp.WhereSql.Append(new SearchParam(NorteNor_xBlog_Articles._.Per_Roles, string.Format(",{0},", role), SearchType.Like).ToSql());
                            qp.WhereSql.Append(" OR ");
                            qp.WhereSql.Append(string.Format(" (',' + {0} + ',') LIKE '%,{1},%' ", NorteNor_xBlog_Articles._.Per_Roles, role.Replace("'", "''")));
                            i++;
                        }
                        qp.WhereSql.Append(" ) ");
                    }
                    qp.WhereSql.Append(" ) ");
                }
            }
            else
            {
                qp.Where.Add(new SearchParam(NorteNor_xBlog_Articles._.Per_AllUsers, 0, SearchType.Equal));
            }
            return qp;
        }

        /// <summary>
        /// 由选定的分类转换为一组分类实体,如果用在单独的分类列表需要设置为0
        /// </summary>
        /// <param name="Categories"></param>
        /// <returns></returns>
        public List<NorteNor_xBlog_Categorys> FindCategorys(string Categories)
        {
            // An empty input returns an empty list without a query. "0" returns the top-level
            // categories (ParentID 0). Any other value is treated as a comma-separated ID list
            // with outer commas trimmed.
            List<NorteNor_xBlog_Categorys> CategoryList = new List<NorteNor_xBlog_Categorys>();
            if (!string.IsNullOrEmpty(Categories))
            {
                var qp = new QueryParam();
                qp.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));
                qp.Orderfld = NorteNor_xBlog_Categorys._.Sort;
                qp.OrderType = 0;
                int recordCount = 0;
                if (Categories == "0")
                {
                    qp.Where.Add(new SearchParam("ParentID", 0, SearchType.Equal));
                }
                else
                {
                    qp.Where.Add(new SearchParam(NorteNor_xBlog_Categorys._.ID, Categories.Trim(','), SearchType.In));
                }
                CategoryList = NorteNor_xBlog_Categorys.FindAll(qp, out recordCount);
            }
            return CategoryList;

        }

        #endregion

        protected void Page_Init(object sender, EventArgs e)
        {

            try
            {
                // Renders only when the settings point at a module other than this one. An unset
                // (0) or self-referencing source falls through to the default setting view.
                if (ModuleId != Settings_ModuleID && Settings_ModuleID != 0)
                {

                    //变更为数据库设置
                    if (!string.IsNullOrEmpty(Settings_EffectName))
                    {
                        if (!string.IsNullOrEmpty(Settings_EffectThemeName))
                        {

                            XmlDBEntity dbEntity = Setting_EffectDB;

                            if (dbEntity != null && !string.IsNullOrEmpty(dbEntity.Name))
                            {
                                // Data is bound only on the first request; the stylesheet and
                                // XmlDB binding below also run on postbacks.
                                if (!IsPostBack)
                                {

                                    if (!string.IsNullOrEmpty(dbEntity.DataListOption))
                                    {
                                        // Matches DataListOption against the enum names, ignoring
                                        // case. RankingList reuses the article list, and an
                                        // unknown or empty option renders the empty list.
                                        if (dbEntity.DataListOption.ToLower() == EnumDataListFunction.Effect.ToString().ToLower())
                                        {
                                            BindEffectDataList(dbEntity);
                                        }
                                        else if (dbEntity.DataListOption.ToLower() == EnumDataListFunction.EffectCategory.ToString().ToLower())
                                        {
                                            BindEffectCategoryDataList(dbEntity);
                                        }
                                        else if (dbEntity.DataListOption.ToLower() == EnumDataListFunction.Category.ToString().ToLower())
                                        {
                                            BindCategoryDataList(dbEntity);
                                        }
                                        else if (dbEntity.DataListOption.ToLower() == EnumDataListFunction.Archive.ToString().ToLower())
                                        {
                                            BindArchiveDataList(dbEntity);
                                        }
                                        else if (dbEntity.DataListOption.ToLower() == EnumDataListFunction.ArchiveYears.ToString().ToLower())
                                        {
                                            BindArchiveYearsDataList(dbEntity);
                                        }
                                        else if (dbEntity.DataListOption.ToLower() == EnumDataListFunction.Calendar.ToString().ToLower())
                                        {
                                            BindCalendarDataList(dbEntity);
                                        }
                                        else if (dbEntity.DataListOption.ToLower() == EnumDataListFunction.Tags.ToString().ToLower())
                                        {
                                            BindTagsDataList(dbEntity);
                                        }
                                        else if (dbEntity.DataListOption.ToLower() == EnumDataListFunction.RankingList.ToString().ToLower())
                                        {
                                            BindEffectDataList(dbEntity);
                                        }
                                        else if (dbEntity.DataListOption.ToLower() == EnumDataListFunction.Author.ToString().ToLower())
                                        {
                                            BindAuthorDataList(dbEntity);
                                        }
                                        else if (dbEntity.DataListOption.ToLower() == EnumDataListFunction.RelatedArticles.ToString().ToLower())
                                        {
                                            BindRelatedDataList(dbEntity);
                                        }
                                        else
                                        {
                                            BindEmptyDataList(dbEntity);
                                        }
                                    }
                                    else
                                    {
                                        BindEmptyDataList(dbEntity);
                                    }
                                }

                                var Effect_Name = string.Format("{0}_{1}", Settings_EffectName, Settings_EffectThemeName);
                                // Builds ModulePath + "Effects/{effect}/Themes/{theme}/Style.css"
                                // for the chosen effect and theme.
                                var Effect_Css = string.Format("{0}Effects/{1}/Themes/{2}/Style.css", ModulePath, Settings_EffectName, Settings_EffectThemeName);
                                BindStyleFile(Effect_Name, Effect_Css);

                                BindXmlDBToPage(dbEntity, "Effect");
                            }
                            else
                            {
                                liContent.Text = ViewNoTemplate();
                            }
                        }
                        else
                        {
                            liContent.Text = ViewNoTemplate();
                        }
                    }
                    else
                    {
                        liContent.Text = ViewNoTemplate();
                    }
                }
                else
                {
                    //未选择模块时的默认编辑模式
                    liContent.Text = ViewNoSettingBind("");
                }

                // Runs on every branch above, but an exception thrown earlier skips it, because
                // control jumps to the catch block.
                LoadSystemJQueryScript();

            }
            catch (Exception exc)
            {
                //Module failed to load
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
    }
}
