/*
 * Answers AJAX-style requests for a blog module by writing raw output and ending the response. The
 * job is picked from the ajaxType request value: an RSS feed of articles, a JSON list of matching
 * tags, a thumbnail or stored image file, or an XML sitemap. The feed and the sitemap share
 * BindSearch, which adds module, status, publish-time, request-driven and permission filters to a
 * QueryParam. Module settings with fallbacks control feed size, excerpt style, sitemap size,
 * priority and change frequency. Each working path sets its own output and calls Response.End, so
 * no page markup follows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Xml;

namespace NorteNor.Modules.xBlog
{
    public class Resource_Ajax : BasePage
    {
        /// <summary>
        /// Read once when the page object is built, so it needs HttpContext.Current; 1 is the
        /// fallback passed to GetIntParam. The cast does no range check, and a value that matches
        /// no branch in Page_Load gets no output from this class.
        /// </summary>
        private EnumAjax ajaxType = (EnumAjax)WebHelper.GetIntParam(HttpContext.Current.Request, "ajaxType", 1);
        /// <summary>
        /// The number of articles to show in RSS feed
        /// </summary>
        public int FeedSize
        {
            get
            {
                // Falls back to 50 when the setting is absent; a stored value that is not numeric
                // makes Convert.ToInt32 throw.
                return xBlog_Settings["xBlog_FeedSize"] != null ? Convert.ToInt32(xBlog_Settings["xBlog_FeedSize"]) : 50;
            }
        }

        /// <summary>
        /// Allow to show the brief or full content on RSS feed
        /// 0:Allow to show the summary or body content
        /// 1:Allow to show body content
        /// 2:Allow to show the summary content
        /// </summary>
        public int FeedExcerpt
        {
            get
            {
                // Falls back to 0. CreateRssFeeds treats 0 as summary-or-body and 1 as full body;
                // any other value leaves the plain summary paragraph.
                return xBlog_Settings["xBlog_FeedExcerpt"] != null ? Convert.ToInt32(xBlog_Settings["xBlog_FeedExcerpt"]) : 0;
            }
        }

        /// <summary>
        /// The number of articles to show in Sitemap(Search Engine Optimization)
        /// </summary>
        public int SitemapSize
        {
            get
            {
                // Falls back to 300; BuildSiteMap uses it both as the query page size and as the
                // cap on article URLs.
                return xBlog_Settings["xBlog_SitemapSize"] != null ? Convert.ToInt32(xBlog_Settings["xBlog_SitemapSize"]) : 300;
            }
        }
        /// <summary>
        /// Priority of URL in Sitemap(Search Engine Optimization)
        /// </summary>
        public string SitemapPriority
        {
            get
            {
                // Kept as a string and written verbatim into each category URL's priority element;
                // articles use it as their default.
                return xBlog_Settings["xBlog_SitemapPriority"] != null ? Convert.ToString(xBlog_Settings["xBlog_SitemapPriority"]) : "0.5";
            }
        }

        /// <summary>
        /// Describing how frequently the page is likely to change.
        /// always,hourly,daily,weekly,monthly,yearly,never
        /// </summary>
        public string SitemapChangefreq
        {
            get
            {
                // Falls back to "daily" in the same way as the other settings.
                return xBlog_Settings["xBlog_SitemapChangefreq"] != null ? Convert.ToString(xBlog_Settings["xBlog_SitemapChangefreq"]) : "daily"; ;
            }
        }

        /// <summary>
        /// Whether include category url in Sitemap
        /// </summary>
        public bool SitemapIncludeCategoryURLs
        {
            get
            {
                // Category URLs are included when the setting is absent; Convert.ToBoolean throws
                // on text other than true or false.
                return xBlog_Settings["xBlog_SitemapIncludeCategoryURLs"] != null ? Convert.ToBoolean(xBlog_Settings["xBlog_SitemapIncludeCategoryURLs"]) : true;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only first requests are answered here; a postback falls through to normal page
            // handling.
            if (!IsPostBack)
            {
                String strRes = string.Empty;
                if (ajaxType == EnumAjax.CategroyJson)
                {
                }
                else if (ajaxType == EnumAjax.RssFeeds)
                {
                    // CreateRssFeeds returns an empty string after handing the feed to FlushRSS,
                    // so this Write adds nothing. Response.End stops the request by raising
                    // ThreadAbortException, as ASP.NET does, so later page stages never run.
                    strRes = CreateRssFeeds();
                    Response.Write(strRes);
                    Response.End();
                }
                else if (ajaxType == EnumAjax.AutocompletionTag)
                {
                    strRes = CreateAutocompletionTag();
                    Response.Write(strRes);
                    Response.End();
                }
                else if (ajaxType == EnumAjax.Thumbnail)
                {
                    // PushThumbnail and PushSiteMap set their own headers and end the response
                    // themselves.
                    PushThumbnail();
                }
                else if (ajaxType == EnumAjax.Sitemap)
                {
                    PushSiteMap();
                }
            }
        }


        /// <summary>
        /// Overrides the base Page_Init with an empty body, so the base class's init work does not
        /// run for this page; Resource_Newsletter.aspx.cs, by contrast, calls base.Page_Init.
        /// </summary>
        protected override void Page_Init(object sender, EventArgs e)
        {

        }
        #region Rss Feeds
        /// <summary>
        /// Create the data for rss feed
        /// </summary>
        /// <returns></returns>
        private String CreateRssFeeds()
        {
            // Builds the feed in memory: the channel title and link, then one item per article
            // that passes BindSearch's filters, ordered by TopStatus descending then ID, with at
            // most FeedSize rows.
            Feed rssfeeds = new Feed();

            Channel channel = new Channel();

            //Module title
            var objModule = this.ModuleConfiguration;
            // A ModuleID of -1 or less leaves the channel title unset.
            if (objModule != null && objModule.ModuleID > -1)
            {
                rssfeeds.Channel.title = objModule.ModuleTitle;
            }
            rssfeeds.Channel.link = string.Format("{1}://{0}", WebHelper.GetHomeUrl(), IsSSL ? "https" : "http");

            rssfeeds.Channel.link = DotNetNuke.Common.Globals.NavigateURL(TabId);
            if (rssfeeds.Channel.link.ToLower().IndexOf("http://") < 0 && rssfeeds.Channel.link.ToLower().IndexOf("https://") < 0)
            {
                rssfeeds.Channel.link = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(), rssfeeds.Channel.link, IsSSL ? "https" : "http");
            }
            QueryParam qp = new QueryParam();
            qp.Orderfld = string.Format("{0} desc,{1}", "TopStatus", "ID");
            qp.OrderType = 1;
            qp.PageSize = FeedSize;
            // BindSearch appends the same module, status, time, request and permission filters
            // that the sitemap uses.
            qp = BindSearch(qp);

            int totalRows = 0;
            List<NorteNor_xBlog_Articles> articles = Entity<NorteNor_xBlog_Articles>.FindAll(qp, out totalRows);
            if (articles.Count > 0)
            {
                TemplateFormat format = new TemplateFormat(this);
                foreach (NorteNor_xBlog_Articles articleItem in articles)
                {
                    Item itemChannel = new Item();
                    itemChannel.title = articleItem.Title;
                    // pubDate is the UtcTime conversion of PublishTime in RFC 1123 form ("r",
                    // invariant culture), as RSS expects.
                    itemChannel.pubDate = xUserTime.UtcTime(articleItem.PublishTime).ToString("r", System.Globalization.CultureInfo.InvariantCulture);
                    itemChannel.link = format.GoUrl(articleItem);

                    // This default description is the raw Summary in a paragraph, with no decoding
                    // and no read-more link. It is kept when FeedExcerpt is neither 0 nor 1, or
                    // when it is 1 and the body text is empty.
                    itemChannel.description = string.Format("<p>{0}</p>", articleItem.Summary);

                    // A read-more anchor to the item link is appended unless xBlog_FeedReadMore is
                    // stored as false.
                    string readMore = (Settings["xBlog_FeedReadMore"] != null ? Convert.ToBoolean(Settings["xBlog_FeedReadMore"]) : true) ? String.Format(" <a href=\"{0}\"  target=\"_blank\" title=\"Read more\">Read more</a>", itemChannel.link) : "";

                    // Mode 0 prefers the HTML-decoded summary. With no summary, and
                    // xBlog_FeedFillExcerpt not false, the decoded body has its tags removed by
                    // LostHTML and goes to leftx with a length of 500 and the read-more link.
                    if (FeedExcerpt == 0)
                    {
                        var isFill = Settings["xBlog_FeedFillExcerpt"] != null ? Convert.ToBoolean(Settings["xBlog_FeedFillExcerpt"]) : true;
                        if (!string.IsNullOrEmpty(articleItem.Summary))
                        {
                            itemChannel.description = string.Format("<p>{0} {1}</p>", System.Web.HttpUtility.HtmlDecode(articleItem.Summary), readMore);
                        }
                        else if (isFill)
                        {
                            itemChannel.description = WebHelper.leftx(Common.LostHTML(System.Web.HttpUtility.HtmlDecode(articleItem.ContentText)), 500, readMore);
                        }
                    }
                    else if (!string.IsNullOrEmpty(articleItem.ContentText) && FeedExcerpt == 1)
                    {
                        itemChannel.description = string.Format("<p>{0} {1}</p>", System.Web.HttpUtility.HtmlDecode(articleItem.ContentText), readMore);
                    }

                    List<NorteNor_xBlog_Categorys> categorys = NorteNor_xBlog_Categorys.FindAllByArticle(articleItem);
                    foreach (NorteNor_xBlog_Categorys cItem in categorys)
                    {
                        // Category names are joined with commas, with no separator before the
                        // first; for example, "News" then "Tech" give "News,Tech".
                        itemChannel.category += string.Format("{0}{1}", string.IsNullOrEmpty(itemChannel.category) ? "" : ",", cItem.Name);
                    }
                    //picture
                    if ((Settings["xBlog_FeedPicture"] != null ? Convert.ToBoolean(Settings["xBlog_FeedPicture"]) : true) && articleItem.AdditionalPicture > 0)
                    {
                        var mlyItem = NorteNor_xBlog_Multimedia.FindByID(articleItem.AdditionalPicture);
                        if (mlyItem != null && mlyItem.ID > 0)
                        {
                            string ImageUrl = string.Format("{0}{1}", FullPortalUrl(PortalSettings.HomeDirectory), mlyItem.FilePath);
                            // xBlog_FeedPictureLink chooses how the image is put before the
                            // description: 2 wraps it in a link to the article, 1 (the default)
                            // links the image to its own URL, and any other value shows it
                            // unlinked.
                            int NPicutreLink = Settings["xBlog_FeedPictureLink"] != null ? Convert.ToInt32(Settings["xBlog_FeedPictureLink"]) : 1;
                            if (NPicutreLink == 2)
                            {
                                itemChannel.description = string.Format("<a href=\"{1}\" target=\"_blank\"><img src=\"{0}\" style=\"border-style:none\" /></a> <br /> {2}", ImageUrl, itemChannel.link, itemChannel.description);
                            }
                            else if (NPicutreLink == 1)
                            {
                                itemChannel.description = string.Format("<a href=\"{0}\" target=\"_blank\"><img src=\"{0}\" style=\"border-style:none\" /></a> <br /> {1}", ImageUrl, itemChannel.description);
                            }
                            else
                            {
                                itemChannel.description = string.Format("<img src=\"{0}\" style=\"border-style:none\" /> <br /> {1}", ImageUrl, itemChannel.description);
                            }
                        }
                    }
                    rssfeeds.Channel.Items.Add(itemChannel);
                }
            }

            // The stylesheet settings default to empty strings and are turned into full portal
            // URLs before FlushRSS receives them.
            string stylesheet = Settings["xBlog_Stylesheet"] != null ? Convert.ToString(Settings["xBlog_Stylesheet"]) : "";
            string stylexsl = Settings["xBlog_Stylexsl"] != null ? Convert.ToString(Settings["xBlog_Stylexsl"]) : "";
            rssfeeds.FlushRSS(FullPortalUrl(stylesheet), FullPortalUrl(stylexsl));
            // The feed is emitted by FlushRSS, so callers get an empty string.
            return "";
        }
        #endregion 

        /// <summary>
        /// Adds the shared article filters to qp and returns the same object. Three filters are
        /// always added: this module's ID, Status 1, and a PublishTime not later than UtcTime().
        /// The Search and Tag request values add LIKE filters on Title and Tags, and Category adds
        /// an ID IN list built from that category's relationships. Calendar and Archive add date
        /// windows. Permission rules go into WhereSql for signed-in users and into Where for
        /// anonymous ones.
        /// </summary>
        private QueryParam BindSearch(QueryParam qp)
        {
            List<SearchParam> search = qp.Where;
            search.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));
            search.Add(new SearchParam("Status", 1, SearchType.Equal));
            search.Add(new SearchParam("PublishTime", xUserTime.UtcTime(), SearchType.LtEqual));

            string strSearch = WebHelper.GetStringParam(Request, "Search", "", true);
            if (!String.IsNullOrEmpty(strSearch))
            {
                search.Add(new SearchParam("Title", strSearch, SearchType.Like));
            }

            string strTag = WebHelper.GetStringParam(Request, "Tag", "", true);
            if (!String.IsNullOrEmpty(strTag))
            {
                search.Add(new SearchParam("Tags", strTag, SearchType.Like));
            }

            int nCategory = WebHelper.GetIntParam(Request, "Category", 0);
            if (nCategory > 0)
            {
                search.Add(new SearchParam("ID", NorteNor_xBlog_Category_Relationships.BuilderArticleIDs(nCategory), SearchType.In));
            }

            // A Calendar date keeps articles published from that date up to and including the same
            // time one day later, since both bounds are inclusive.
            DateTime CalendarDate = WebHelper.GetDateTimeParam(Request, "Calendar", DateTime.MinValue);
            if (CalendarDate != DateTime.MinValue)
            {
                search.Add(new SearchParam("PublishTime", CalendarDate, SearchType.GtEqual));
                search.Add(new SearchParam("PublishTime", CalendarDate.AddDays(1), SearchType.LtEqual));
            }

            string strArchive = WebHelper.GetStringParam(Request, "Archive", "", true);
            if (!String.IsNullOrEmpty(strArchive))
            {
                // Archive is expected in year-month form, and "-01" is appended to make the first
                // day. The window runs to the first day of the next month, inclusive. A value that
                // Convert.ToDateTime cannot parse throws out of BindSearch.
                DateTime dt_begin = Convert.ToDateTime(string.Format("{0}-01", strArchive));
                DateTime dt_end = dt_begin.AddMonths(1);
                search.Add(new SearchParam("PublishTime", dt_begin, SearchType.GtEqual));
                search.Add(new SearchParam("PublishTime", dt_end, SearchType.LtEqual));
            }
            else
            {
                // EndTime must be at or after now only when there is no Archive value, so archive
                // listings also return articles whose end time has passed.
                search.Add(new SearchParam("EndTime", xUserTime.UtcTime(), SearchType.GtEqual));
            }

            int nAuthor = WebHelper.GetIntParam(HttpContext.Current.Request, "Author", 0);
            if (nAuthor > 0)
            {
                search.Add(new SearchParam("CreateUser", nAuthor, SearchType.Equal));
            }

            qp.Where = search;

            // For a signed-in user the clause is ( Per_AllUsers = 0 OR ( Per_Roles LIKE ,RoleA, OR
            // Per_Roles LIKE ,RoleB, ) ), joined to any existing WhereSql text with AND. The exact
            // SQL text comes from SearchParam.ToSql. The commas around each role name make it
            // match a whole entry in a comma-wrapped list.
            if (UserId > 0)
            {
                if (!string.IsNullOrEmpty(qp.WhereSql.ToString()))
                {
                    qp.WhereSql.Append(" AND ");
                }

                qp.WhereSql.Append(" ( ");
                qp.WhereSql.Append(new SearchParam("Per_AllUsers", 0, SearchType.Equal).ToSql());
                // With no roles, the inner OR group is left out and only the Per_AllUsers test
                // remains.
                if (UserInfo.Roles != null && UserInfo.Roles.Length > 0)
                {
                    qp.WhereSql.Append(" OR ");
                    qp.WhereSql.Append(" ( ");
                    int OrRoles = 0;
                    foreach (string item in UserInfo.Roles)
                    {
                        if (OrRoles > 0)
                        {
                            qp.WhereSql.Append("OR");
                        }
                        qp.WhereSql.Append(new SearchParam("Per_Roles", string.Format(",{0},", item), SearchType.Like).ToSql());
                        OrRoles++;
                    }
                    qp.WhereSql.Append(" ) ");
                }
                qp.WhereSql.Append(" ) ");
            }
            else
            {
                // Anonymous users get only articles whose Per_AllUsers is 0, added as a normal
                // Where filter.
                qp.Where.Add(new SearchParam("Per_AllUsers", 0, SearchType.Equal));
            }
            return qp;
        }

        /// <summary>
        /// Returns a JSON array for an autocomplete widget, built from up to 15 tags whose
        /// ContentText is LIKE the term request value. An empty term returns an empty string, not
        /// "[]".
        /// </summary>
        public String CreateAutocompletionTag()
        {
            string tagName = WebHelper.GetStringParam(Request, "term", "", true);
            StringBuilder strRes = new StringBuilder();

            if (!String.IsNullOrEmpty(tagName))
            {


                QueryParam qp = new QueryParam();
                qp.Where.Add(new SearchParam("ContentText", tagName, SearchType.Like));
                qp.PageSize = 15;
                int totalRows = 0;
                List<string> list = new List<string>();
                List<NorteNor_xBlog_Tags> Tags = Entity<NorteNor_xBlog_Tags>.FindAll(qp, out totalRows);

                strRes.Append("[");
                for (int i = 0; i < Tags.Count; i++)
                {
                    // A tag is skipped when a text already kept contains it, and at most 9 entries
                    // are kept; for example, once "javascript" is kept, "java" is skipped. The
                    // first tag is always kept, so the i != 0 test places commas only between
                    // entries.
                    if (!list.Exists(r1 => r1.IndexOf(Tags[i].ContentText) > -1)
                        && list.Count < 9)
                    {
                        if (i != 0)
                        {
                            strRes.Append(",");
                        }
                        // Tag text is JSON-escaped before it goes into the string values.
                        strRes.AppendFormat("{{ \"id\": \"{0}\", \"label\": \"{1}\", \"value\": \"{1}\" }}", Tags[i].ID, HttpUtility.JavaScriptStringEncode(Tags[i].ContentText));
                        list.Add(Tags[i].ContentText);
                    }
                }
                strRes.Append("]");
            }
            return strRes.ToString();
        }

        #region Thumbnail
        /// <summary>
        /// Serves an image for the Multimedia record named by ID, sized by width and height (200
        /// each by default) and mode ("AUTO" by default). Image files are mapped to a cached
        /// thumbnail path. An existing cache file is sent as an attachment; otherwise
        /// GenerateThumbnail.PushThumbnail gets the source, target, size and mode. With no ID or no
        /// record, the module's no_image.png is sent.
        /// </summary>
        private void PushThumbnail()
        {
            int nID = WebHelper.GetIntParam(Request, "ID", 0);
            int nWidth = WebHelper.GetIntParam(Request, "width", 200);
            int nHeight = WebHelper.GetIntParam(Request, "height", 200);
            string mode = WebHelper.GetStringParam(Request, "mode", "AUTO", true);

            string strDefaultFile = MapPath(string.Format("{0}/Resource/images/no_image.png", this.TemplateSourceDirectory));
            bool isThum = false;
            if (nID > 0)
            {
                var objFile = NorteNor_xBlog_Multimedia.FindByID(nID);
                if (objFile != null && objFile.ID > 0)
                {
                    strDefaultFile = Server.MapPath(string.Format("{0}{1}", PortalSettings.HomeDirectory, objFile.FilePath));

                    string strCoverUrl = strDefaultFile;

                    // Only these lowercase extensions get a cache path; other files keep their own
                    // path and are sent unchanged when present.
                    if (StringExtensions.Contains(new string[] { ".jpg", ".jpeg", ".bmp", ".gif", ".png", ".emf", ".tiff", ".ico", ".exif" }, new string[] { Path.GetExtension(strCoverUrl).ToLower() }))
                    {
                        // For example, record 7 in module 3 at 200x200, mode AUTO, with
                        // FileExtension "jpg" gives thumbnails\3\7_200_200_AUTO.jpg under the
                        // portal home folder. Path.GetFileName keeps only the last path segment of
                        // mode.
                        strCoverUrl = string.Format(@"{0}NorteNor_xBlog\thumbnails\{1}\{2}_{3}_{4}_{5}.{6}",
                                PortalSettings.HomeDirectoryMapPath, objFile.ModuleId, objFile.ID, nWidth, nHeight
                                , Path.GetFileName(mode), objFile.FileExtension);
                    }

                    FileInfo downloadFile = new FileInfo(strCoverUrl);
                    // The folder is created even when the file already exists, so the generator
                    // always has a target directory.
                    if (!downloadFile.Directory.Exists)
                    {
                        downloadFile.Directory.Create();
                    }
                    // Set before either branch, so once a record is found the no_image fallback
                    // below is not sent.
                    isThum = true;
                    if (downloadFile.Exists)
                    {

                        Response.Clear();
                        Response.AddHeader("content-disposition", "attachment;filename=" + Server.UrlEncode(downloadFile.Name));
                        Response.AddHeader("content-length", downloadFile.Length.ToString());
                        // The content type comes from the record's FileMate value, not from the
                        // file extension.
                        Response.ContentType = objFile.FileMate;
                        Response.Charset = "utf-8";
                        Response.ContentEncoding = System.Text.Encoding.UTF8;
                        Response.WriteFile(downloadFile.FullName);
                        Response.Flush();
                        Response.End();
                    }
                    else
                    {
                        // The cache file is missing here, so the original file path, the cache
                        // path, the size and the mode go to the generator.
                        GenerateThumbnail.PushThumbnail(strDefaultFile, strCoverUrl, nWidth, nHeight, mode);
                    }
                }
            }

            // Reached with no positive ID or no matching record; the placeholder's content type
            // comes from its extension.
            if (!isThum)
            {
                {
                    FileInfo downloadFile = new FileInfo(strDefaultFile);
                    Response.Clear();
                    Response.AddHeader("content-disposition", "attachment;filename=" + Server.UrlEncode(downloadFile.Name));
                    Response.AddHeader("content-length", downloadFile.Length.ToString());
                    Response.ContentType = FileSystemUtils.GetContentType(downloadFile.Extension.Replace(".", ""));
                    Response.Charset = "utf-8";
                    Response.ContentEncoding = System.Text.Encoding.UTF8;
                    Response.WriteFile(downloadFile.FullName);
                    Response.Flush();
                    Response.End();
                }
            }
        }
        #endregion

        #region Sitemap
        /// <summary>
        /// Any error is logged and answered with a 500 status and an empty body.
        /// </summary>
        private void PushSiteMap()
        {
            try
            {
                this.Response.ContentType = "text/xml";
                this.Response.ContentEncoding = System.Text.Encoding.UTF8;
                this.Response.BufferOutput = true;
                BuildSiteMap(PortalSettings.PortalId);
            }
            catch (Exception ex)
            {
                // Response.End inside BuildSiteMap raises ThreadAbortException as normal ASP.NET
                // behaviour. It is left alone here, so a finished sitemap is not logged as an
                // error or replaced by a 500.
                if (!(ex is System.Threading.ThreadAbortException))
                {
                    DotNetNuke.Services.Exceptions.Exceptions.LogException(ex);
                    Response.Clear();
                    Response.StatusCode = 500;
                    Response.End();
                }
            }
        }

        /// <summary>
        /// Writes the sitemap into a memory buffer, then sends it in one Write. Category URLs come
        /// first when enabled: up to 1000, ordered by Sort. Article URLs follow, filtered by
        /// BindSearch, ordered by TopStatus descending then PublishTime, and capped at SitemapSize.
        /// </summary>
        private void BuildSiteMap(int PortalID)
        {
            int totalRows = 0;
            QueryParam qy = new QueryParam();
            using (MemoryStream ms = new MemoryStream())
            {

                XmlWriterSettings settins = new XmlWriterSettings();
                settins.Indent = true;
                // UTF8Encoding(false) writes no byte-order mark at the start of the XML.
                settins.Encoding = new System.Text.UTF8Encoding(false);
                using (System.Xml.XmlWriter tw = System.Xml.XmlWriter.Create(ms, settins))
                {
                    // The urlset element is not closed explicitly; disposing the XmlWriter at the
                    // end of its using block closes all open elements.
                    tw.WriteStartElement("urlset", "http://www.sitemaps.org/schemas/sitemap/0.9");
                    tw.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                    tw.WriteAttributeString("xsi", "schemaLocation", null, "http://www.sitemaps.org/schemas/sitemap/0.9");
                    int totalCategory = 0;
                    int totalArticle = 0;
                    if (SitemapIncludeCategoryURLs)
                    {
                        qy.Orderfld = "Sort";
                        qy.OrderType = 0;
                        qy.Where.Add(new SearchParam("ModuleId", this.ModuleId, SearchType.Equal));
                        List<NorteNor_xBlog_Categorys> articles = Entity<NorteNor_xBlog_Categorys>.FindAll(qy, out totalRows);
                        if (articles != null && articles.Count > 0)
                        {
                            TemplateFormat format = new TemplateFormat(this);
                            foreach (var articleItem in articles)
                            {
                                // At most 1000 category entries are written; the loop runs on over
                                // the rest without output.
                                if (totalCategory < 1000)
                                {
                                    totalCategory++;
                                    BuildURL(tw, format.GoUrl(articleItem), SitemapPriority, SitemapChangefreq, articleItem.LastTime);
                                }
                            }
                        }
                    }
                    qy = new QueryParam();
                    qy.PageSize = SitemapSize;
                    qy.Orderfld = string.Format("{0} desc,{1}", "TopStatus", "PublishTime");
                    qy = BindSearch(qy);
                    // pages holds the matching article count from FindCount, capped at SitemapSize
                    // below, not a page count.
                    int pages = Entity<NorteNor_xBlog_Articles>.FindCount(qy);
                    int nOldPage = 1;

                    #region Sitemap by SitemapSize
                    if (pages > SitemapSize) pages = SitemapSize;
                    var nFriendlyUrl = Settings_Seo_FriendlyUrl;

                    // The loop bound is the count divided by 100, plus one when the remainder
                    // exceeds 1. For example, 250 gives 3 iterations, 300 gives 3, 101 gives 1 and
                    // 0 gives none. A count of exactly 1 gets one iteration through the second
                    // test.
                    for (int nPage = 1; nPage <= pages / 100 + (pages % 100 > 1 ? 1 : 0) || nPage == pages && pages == 1; nPage++)
                    {
                        qy.PageIndex = nPage;
                        // Page 1 is always fetched, because nOldPage starts at 1. A later index is
                        // fetched only while it does not exceed the Pages value qy held after the
                        // previous fetch. Each fetch returns up to SitemapSize rows.
                        if (qy.PageIndex <= nOldPage)
                        {
                            totalRows = 0;
                            List<NorteNor_xBlog_Articles> articles = Entity<NorteNor_xBlog_Articles>.FindAll(qy, out totalRows);
                            nOldPage = qy.Pages;
                            if (articles != null && articles.Count > 0)
                            {
                                foreach (var articleItem in articles)
                                {
                                    // totalArticle caps article URLs at SitemapSize across all
                                    // fetched pages.
                                    if (totalArticle < SitemapSize)
                                    {
                                        totalArticle++;
                                        try
                                        {
                                            string strURL = string.Empty;
                                            // With friendly URLs on, the article's friendly URL is
                                            // made absolute. Otherwise the URL is a NavigateURL to
                                            // the settings tab, with a parameter named by
                                            // Settings_Seo_UrlParameterName set to the article ID.
                                            if (nFriendlyUrl)
                                            {
                                                strURL = FullPortalUrl(CommonFriendlyUrls.ArticleFriendlyUrl(articleItem, this));
                                            }
                                            else
                                            {
                                                strURL = FullPortalUrl(DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, PortalSettings, "", string.Format("{0}={1}", Settings_Seo_UrlParameterName, articleItem.ID)));
                                            }

                                            // Each article may carry its own Sitemap_Priority and
                                            // Sitemap_Changefreq, falling back to the module
                                            // values.
                                            string strpriority = TemplateFormat.ViewItemSettingByStatic(articleItem, "Sitemap_Priority", SitemapPriority).ToString();
                                            string strchangefreq = TemplateFormat.ViewItemSettingByStatic(articleItem, "Sitemap_Changefreq", SitemapChangefreq).ToString();

                                            BuildURL(tw, strURL, strpriority, strchangefreq, articleItem.LastTime);
                                        }
                                        catch (Exception exc)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
                // Reading ms here works because the XmlWriter was disposed, and so flushed, at the
                // end of its using block. The buffer is decoded and written as UTF-8 text, and
                // application/xml replaces the text/xml type set in PushSiteMap.
                Response.Clear();
                Response.ContentType = "application/xml";
                Response.Charset = "utf-8";
                Response.ContentEncoding = System.Text.Encoding.UTF8;
                Response.Write(System.Text.Encoding.UTF8.GetString(ms.ToArray()));
                Response.Flush();
                Response.End();
            }
        }

        /// <summary>
        /// Writes one url entry with loc, lastmod, changefreq and priority. VerifyXmlChars throws
        /// XmlException on characters XML cannot hold before anything is written, so such an entry
        /// is logged and left out while the sitemap continues.
        /// </summary>
        private void BuildURL(XmlWriter writer, string URL, string priority, string changefreq, DateTime lastmod)
        {
            try
            {
                XmlConvert.VerifyXmlChars(URL);
                XmlConvert.VerifyXmlChars(changefreq);
                XmlConvert.VerifyXmlChars(priority);
                writer.WriteStartElement("url");
                writer.WriteElementString("loc", URL);
                // lastmod is the stored time with a literal +00:00 suffix; no time-zone conversion
                // happens here.
                writer.WriteElementString("lastmod", lastmod.ToString("yyyy-MM-ddTHH:mm:ss+00:00",
                           System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteElementString("changefreq", changefreq);
                writer.WriteElementString("priority", priority);
                writer.WriteEndElement();
            }
            catch (Exception exc)
            {
                DotNetNuke.Services.Exceptions.Exceptions.LogException(exc);
            }
        }
        #endregion

    }
}
