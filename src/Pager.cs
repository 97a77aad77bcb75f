/*
 * Renders the pager markup for an article list and computes the previous and next page URLs for
 * search-engine header links. CreateHtml and HeaderLinkHTML both round the record count up to a
 * page count, then call CreateUrl for each target page. CreateUrl copies only the allowed query
 * parameters from the current request, sets or drops the module's own page parameter, and can
 * switch to a friendly address. AllowQuerys is built lazily on first use from fixed names plus the
 * configured SEO parameter names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using DotNetNuke.Services.Localization;
using System.Collections.Specialized;
using System.Web.UI;
using DotNetNuke.Common;
using DotNetNuke.Entities.Portals;
using NorteNor.Modules.xBlog;

namespace NorteNor.Modules.xBlog
{
    public  class Pager
    {
         /// <summary>
         /// Module instance that supplies settings, ids, portal settings and the request context to
         /// every URL this pager builds.
         /// </summary>
         private basePortalModule _Context;

        public List<string> AllowQuerys 
        {
            get
            {
                // The field starts as an empty list, so the first read always fills it, and any
                // later read that finds it empty fills it again.
                if (_AllowQuerys == null || !(_AllowQuerys.Count > 0))
                {
                    _AllowQuerys = Common.Split<string>("calendar,archive,archiveyear,categoryid,search,searchtag,token,articleid,author,letter".Split(','), 1, 99);
                    _AllowQuerys.Add("OrderType");
                    _AllowQuerys.Add("Order");
                    // Each SEO setting adds the parameter name configured for a list kind, falling
                    // back to the default shown, so renamed parameters survive paging.
                    _AllowQuerys.Add(Context.ViewSettingT<string>("SEOSettings.ArticleUrl", "ArticleID"));
                    _AllowQuerys.Add(Context.ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID"));
                    _AllowQuerys.Add(Context.ViewSettingT<string>("SEOSettings.TagUrl", "SearchTag"));
                    _AllowQuerys.Add(Context.ViewSettingT<string>("SEOSettings.AuthorUrl", "Author"));
                    _AllowQuerys.Add(Context.ViewSettingT<string>("SEOSettings.ArchiveUrl", "Archive"));
                    _AllowQuerys.Add(Context.ViewSettingT<string>("SEOSettings.ArchiveYearUrl", "ArchiveYear"));
                    _AllowQuerys.Add(Context.ViewSettingT<string>("SEOSettings.CalendarUrl", "Calendar"));
                    _AllowQuerys.Add(Context.ViewSettingT<string>("SEOSettings.SearchUrl", "Search"));
                }
                
                return _AllowQuerys;
            }
        }

        public basePortalModule Context
        {
            get { return _Context; }
            set { _Context = value; }
        }
       
        private List<string> _AllowQuerys = new List<string>();

        public Pager(basePortalModule __Context) {
            Context = __Context;
        }

        private int _PageIndex, _PageSize, _ModuleId, _RecordCount;
        private EnumPageType _UrlType;
        private bool _AllQuerys;

        /// <summary>
        /// Pager of a stand-alone page: links to the current page with pageindex{ModuleId}; with
        /// AllQuerys the other query values are kept, NormalURL keeps the page's path, otherwise
        /// the DNN page URL is used.
        /// </summary>
        public Pager(int PageIndex, int PageSize, int ModuleId, int RecordCount, EnumPageType UrlType, bool AllQuerys)
        {
            _PageIndex = PageIndex; _PageSize = PageSize; _ModuleId = ModuleId; _RecordCount = RecordCount;
            _UrlType = UrlType; _AllQuerys = AllQuerys;
        }

        public string CreateHtml()
        {
            return CreateHtml(_PageIndex, _PageSize, _RecordCount);
        }

        private string CreatePageUrl(int _PageIndex)
        {
            string pageQueryKey = string.Format("pageindex{0}", _ModuleId);
            NameValueCollection Querys = HttpContext.Current.Request.QueryString;
            List<string> queryValues = new List<string>();
            foreach (var Qkey in Querys.AllKeys)
            {
                if (!string.IsNullOrEmpty(Qkey) && Qkey.ToLower() != pageQueryKey && (_AllQuerys || Qkey.ToLower() == "moduleid"))
                    queryValues.Add(string.Format("{0}={1}", Qkey, HttpUtility.UrlEncode(Querys[Qkey])));
            }
            if (_PageIndex > 1) { queryValues.Add(string.Format("{0}={1}", pageQueryKey, _PageIndex)); }
            if (_UrlType != EnumPageType.NormalURL) return Globals.NavigateURL("", queryValues.ToArray());
            return HttpContext.Current.Request.Path + (queryValues.Count > 0 ? "?" + string.Join("&", queryValues) : "");
        }

        /// <summary>
        /// Returns an empty string when there are no records or the page size is zero, which also
        /// prevents division by zero below.
        /// </summary>
        public string CreateHtml(int PageIndex, int PageSize,int RecordCount) {
            StringBuilder strHtml = new StringBuilder();

            if (RecordCount == 0 || PageSize == 0)
                return strHtml.ToString() ;

            // Integer division rounded up: 23 records at 10 per page give 2, and the remainder 3
            // adds a third page.
            int PageCount = RecordCount / PageSize;
            if ((RecordCount % PageSize) > 0)
                ++PageCount;

            string strPagesText = string.Empty;
            string strPrevText = string.Empty;
            string strNextText = string.Empty;
            string strIndexText = string.Empty;

            // On the first page, First and Previous are rendered as disabled spans instead of
            // links.
            if (PageIndex != 1)
            {
                strPrevText = string.Format("{0}<a rel=\"prev\" class=\"first button\" href=\"{1}\">{2}</a>", strPrevText, CreateUrl(1), Localization.GetString("First", Localization.SharedResourceFile));
                strPrevText = string.Format("{0}<a rel=\"prev\" class=\"previous button\" href=\"{1}\">{2}</a>", strPrevText, CreateUrl(PageIndex - 1), Localization.GetString("Previous", Localization.SharedResourceFile));
            }
            else
            {
                strPrevText = string.Format("{0}<span class=\"first disabled\">{1}</span>", strPrevText, Localization.GetString("First", Localization.SharedResourceFile));
                strPrevText = string.Format("{0}<span class=\"previous disabled\">{1}</span>", strPrevText, Localization.GetString("Previous", Localization.SharedResourceFile));
            }

            // Next and Last become links only when a later page exists; a single page or the last
            // page shows them disabled.
            if (PageIndex < PageCount && PageCount > 1)
            {
                strNextText = string.Format("{0}<a rel=\"next\" class=\"next button\" href=\"{1}\">{2}</a>", strNextText, CreateUrl(PageIndex + 1), Localization.GetString("Next", Localization.SharedResourceFile));
                strNextText = string.Format("{0}<a rel=\"next\" class=\"last button\" href=\"{1}\">{2}</a>", strNextText, CreateUrl(PageCount), Localization.GetString("Last", Localization.SharedResourceFile));
            }
            else
            {
                strNextText = string.Format("{0}<span class=\"next disabled\">{1}</span>", strNextText, Localization.GetString("Next", Localization.SharedResourceFile));
                strNextText = string.Format("{0}<span class=\"last disabled\">{1}</span>", strNextText, Localization.GetString("Last", Localization.SharedResourceFile));
            }

            int _fromPageIndex = 1;
            int _toPageIndex = PageCount;
            // With more than five pages, a five-page window is shown. With 10 pages, page 6 shows
            // 4 to 8, pages 1 and 2 show 1 to 5, and pages 9 and 10 show 6 to 10.
            if (PageCount > 5)
            {
                if (PageIndex > 2 && PageIndex < (PageCount - 1))
                {
                    _fromPageIndex = PageIndex - 2;
                    _toPageIndex = PageIndex + 2;
                }
                else if (PageIndex <= 2)
                {
                    _fromPageIndex = 1;
                    _toPageIndex = 5;
                }
                else if (PageIndex >= (PageCount - 1))
                {
                    _fromPageIndex = PageCount - 4;
                    _toPageIndex = PageCount;
                }
            }

            for (int i = _fromPageIndex; i <= _toPageIndex; i++)
            {
                if (PageIndex == i)
                    strIndexText += "<span class=\"index disabled\">[" + i + "]</span>";
                else
                {
                    // Numbered links before the current page get rel prev and those after it get
                    // rel next.
                    string _rel = (i < PageIndex ? "prev" : "next");
                    strIndexText += string.Format("<a rel=\"{0}\" class=\"index button\"  href=\"{1}\">{2}</a>", _rel, CreateUrl(i), i);
                }
            }
            // The localized Pages.Text format receives the current page as {0} and the page count
            // as {1}.
            strPagesText = string.Format(Localization.GetString("Pages.Text", Localization.SharedResourceFile), PageIndex, PageCount);
            strHtml.Append("<div class=\"pager\">");
            strHtml.AppendFormat("<span class=\"total\">{0}</span> {1} {2} {3}", strPagesText, strPrevText, strIndexText, strNextText);
            strHtml.Append("</div>");

            return strHtml.ToString();
        
        }


        /// <summary>
        /// Does not render anything. It stores the previous and next URLs in the per-request
        /// HttpContext.Items under xBlog keys, and skips whichever is missing on the first or last
        /// page.
        /// </summary>
        public void HeaderLinkHTML(int PageIndex, int PageSize, int RecordCount)
        {
            if (RecordCount == 0 || PageSize == 0)
                return;

            int PageCount = RecordCount / PageSize;
            if ((RecordCount % PageSize) > 0)
                ++PageCount;

            if (PageIndex > 1)
                Context.HttpContext.Items.Set("xBlog.SeoPagingPrev", CreateUrl(PageIndex - 1));
            if (PageIndex < PageCount)
                Context.HttpContext.Items.Set("xBlog.SeoPagingNext", CreateUrl(PageIndex + 1));
        }

        private string CreateUrl(int _PageIndex)
        {
            if (Context == null) return CreatePageUrl(_PageIndex);
            // The page key includes the module id, so several list modules on one page keep
            // separate page numbers, for example pageindex412.
            string pageQueryKey = string.Format("pageindex{0}", Context.ModuleId);
            string f = string.Empty;
            NameValueCollection Querys = HttpContext.Current.Request.QueryString;
            System.Collections.Generic.List<string> queryValues = new System.Collections.Generic.List<string>();

            foreach (var Qkey in Querys.AllKeys)
            {
                if (!string.IsNullOrEmpty(Qkey))
                {
                    // Keys are matched without regard to case, and only allowed keys are copied.
                    // The page key is never copied, because pageQueryKey is lower case and is
                    // compared with the lowered key.
                    if (AllowQuerys.Exists(r => r.ToLower() == Qkey.ToLower()))
                    {
                        if (pageQueryKey != Qkey.ToLower())
                        {
                            // Only values are URL-encoded; keys are copied as they appear in the
                            // request.
                            queryValues.Add(string.Format("{0}={1}", Qkey, HttpUtility.UrlEncode(Querys[Qkey])));
                        }
                    }
                  
                }

            }

            // Page 1 gets no page parameter, so the first page's address is the same as the
            // unpaged list address.
            if (_PageIndex > 1) { queryValues.Add(string.Format("{0}={1}", pageQueryKey, _PageIndex)); }
           
            string url = Globals.NavigateURL("", queryValues.ToArray());

            // When the module has an article friendly name, the standard address is replaced by a
            // friendly URL with that name plus .aspx as the page name, carrying the current
            // culture and the same query pairs.
            if (!string.IsNullOrEmpty(Context.ArticleFriendlyUrl))
            {
                string _FriendlyUrl = Globals.ApplicationURL(Context.TabId) + "&language=" + Common.GetCurrentCulture() + QuerysToString(queryValues);
                url = Globals.FriendlyUrl(Context.PortalSettings.ActiveTab, _FriendlyUrl, string.Format("{0}.aspx", Context.ArticleFriendlyUrl), Context.PortalSettings);
            }
          
            return url;
        }

        /// <summary>
        /// Prefixes every name=value pair with an ampersand: a=1 and b=2 give &amp;a=1&amp;b=2. An
        /// empty list gives an empty string.
        /// </summary>
        public string QuerysToString(List<string> Querys)
        {
            string QueryString = string.Empty;
            Querys.ForEach(q => { QueryString += "&" + q; });
            return QueryString;
        }
    }
}
