/*
 * Turns blog articles, categories, tags, comments, archives and users into display text, absolute
 * URLs and HTML form fragments for templates to call. An instance is built around either a module
 * control (basePortalModule) or a page (BasePage). Most members first apply the IsModule test (a
 * module is attached and its ModuleId is positive) and then read settings, portal data and ids
 * from that host, or from the page otherwise. URL builders pass a tab id and a query pair to
 * DotNetNuke NavigateURL, take the query names from SEO settings, and finish with FullPortalUrl to
 * make the result absolute. Settings, portal settings, template name, portal URL and skin path are
 * cached in fields on first read, and many members use baseModule directly, so they need the
 * module constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;
using System.Data.OleDb;
using System.IO;
using DotNetNuke.Entities;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Services.Localization;
using DotNetNuke.Security.Roles;
using DotNetNuke.Services.FileSystem;
using DotNetNuke.ComponentModel;
using System.Globalization;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 模板格式化对象 （必须大写）
    /// </summary>
    public class TemplateFormat
    {
        /// <summary>
        /// Starts as an empty table rather than null, so it is the Count check in the getter that
        /// triggers the first load.
        /// </summary>
        Hashtable _xBlog_Settings = new Hashtable();
        public Hashtable xBlog_Settings
        {
            get
            {
                // Reloads whenever the cached table is null or empty, so a host whose settings
                // table is empty is asked again on every read.
                if (_xBlog_Settings == null || _xBlog_Settings.Count <= 0)
                {
                    // Uses the same module-or-page choice as IsModule: the module's settings when
                    // a module with a positive ModuleId is attached, otherwise the page's.
                    _xBlog_Settings = (baseModule != null && ((PortalModuleBase)baseModule).ModuleId > 0) ? baseModule.xBlog_Settings : basePage.xBlog_Settings;
                }
                return _xBlog_Settings;
            }
        }


        /// <summary>
        /// Host objects; each constructor that takes a host sets exactly one of these, and the
        /// other stays null.
        /// </summary>
        private basePortalModule baseModule;
        private BasePage basePage;
        private PortalSettings _xBlog_PortalSettings;
        public PortalSettings xBlog_PortalSettings
        {
            get
            {
                // Cached on the first read, so a later change to the host's portal settings is not
                // seen by this instance.
                if (_xBlog_PortalSettings == null)
                {
                    _xBlog_PortalSettings = (baseModule != null && ((PortalModuleBase)baseModule).ModuleId > 0) ? baseModule.PortalSettings : basePage.PortalSettings;
                }
                return _xBlog_PortalSettings;
            }
        }

        /// <summary>
        /// Not cached; evaluated on every access and used to choose between "http" and "https" when
        /// URLs are built here.
        /// </summary>
        public Boolean IsSSL
        {
            get
            {
                return (baseModule != null && ((PortalModuleBase)baseModule).ModuleId > 0) ? baseModule.IsSSL : basePage.IsSSL;
            }
        }

        private string _TemplateName = string.Empty;
        public string TemplateName
        {
            get
            {
                // Falls back to the module's skin name only while no value has been set; a value
                // assigned through the setter takes precedence. Reading the fallback needs
                // baseModule.
                if (string.IsNullOrEmpty(_TemplateName))
                {
                    _TemplateName = this.baseModule.Settings_SkinName;
                }
                return _TemplateName;
            }
            set { _TemplateName = value; }
        }

        /// <summary>
        /// Set by the caller; ViewRandomArticle and PreviousAndNext filter articles by this value,
        /// so it stays 0 unless assigned before those calls.
        /// </summary>
        private int _ModuleId = 0;
        public int ModuleId
        {
            get { return _ModuleId; }
            set { _ModuleId = value; }
        }

        /// <summary>
        /// Set by the caller and passed to the sharing tool in ViewSharingTool; it defaults to 0.
        /// </summary>
        private int _TabId = 0;
        public int TabId
        {
            get { return _TabId; }
            set { _TabId = value; }
        }

        /// <summary>
        /// Name of the theme view XML in use (set by the view before rendering).
        /// </summary>
        public string ThemeXmlName { get; set; }

        /// <summary>
        /// Must be assigned before ViewHtmlButton or ViewSearchTextBox, which read the button's
        /// UniqueID, ClientID and OnClientClick.
        /// </summary>
        private Button _ViewButton;
        public Button ViewButton
        {
            get { return _ViewButton; }
            set { _ViewButton = value; }
        }
        public HttpContext CurrentContext
        {
            get { return HttpContext.Current; }
        }

        /// <summary>
        /// The single test that the module-or-page members repeat; a module whose ModuleId is 0 or
        /// below counts as a page host.
        /// </summary>
        public Boolean IsModule
        {
            get { return (this.baseModule != null && ((PortalModuleBase)this.baseModule).ModuleId > 0); }
        }

        public String ModulePath
        {
            get { return IsModule ? baseModule.ModulePath : basePage.ModulePath; }
        }

        /// <summary>
        /// Settings_TabID is the tab that the URL builders navigate to, which can differ from the
        /// tab that hosts the module.
        /// </summary>
        public int Settings_TabID
        {
            get { return IsModule ? baseModule.Settings_TabID : basePage.Settings_TabID; }
        }
        public int Settings_ModuleID
        {
            get { return IsModule ? baseModule.Settings_ModuleID : basePage.Settings_ModuleID; }
        }
        public int Settings_PortalID
        {
            get { return IsModule ? baseModule.Settings_PortalID : basePage.Settings_PortalID; }
        }

        public int PortalId
        {
            get
            {
                return IsModule ? this.baseModule.PortalId : basePage.PortalId;
            }
        }

        public String language
        {
            get { return IsModule ? baseModule.language : basePage.language; }
        }


        String _PortalUrl = String.Empty;
        public String PortalUrl
        {
            get
            {
                // The result is cached only when it is not empty; if the alias branch produces
                // nothing, the value is worked out again on every read.
                if (String.IsNullOrEmpty(_PortalUrl))
                {
                    if (Settings_PortalID == PortalId)
                    {
                        _PortalUrl = String.Format("{0}://{1}", IsSSL ? "https" : "http", WebHelper.GetHomeUrl());
                    }
                    else
                    {
                        // For another portal, the value is the primary alias of
                        // xBlog_PortalSettings, with AddHTTP adding a scheme; an empty alias
                        // leaves PortalUrl empty.
                        if (!String.IsNullOrEmpty(xBlog_PortalSettings.PortalAlias.HTTPAlias))
                        {
                            _PortalUrl = DotNetNuke.Common.Globals.AddHTTP(xBlog_PortalSettings.PortalAlias.HTTPAlias);
                        }
                    }
                }
                return _PortalUrl;
            }
        }
        public String FullPortalUrl(string _Url)
        {
            if (!string.IsNullOrEmpty(_Url))
            {
                if (_Url.ToLower().IndexOf("http://") < 0 && _Url.ToLower().IndexOf("https://") < 0)
                {
                    _Url = string.Format("{0}{1}", PortalUrl, _Url);
                }
            }
            return _Url;
        }

        String _SkinPath = String.Empty;
        public String SkinPath
        {
            get
            {
                // Built once from the module's skin record; a ModulePath of "/DesktopModules/M/"
                // and a skin named "Default" give "/DesktopModules/M/Skins/Default/". This needs
                // baseModule.
                if (String.IsNullOrEmpty(_SkinPath))
                {
                    XmlDBEntity Entitys = baseModule.Setting_SkinDB;
                    _SkinPath = String.Format("{0}Skins/{1}/", baseModule.ModulePath, Entitys.Name);
                }
                return _SkinPath;
            }
        }

        /// <summary>
        /// Leaves both hosts null; members that read the module or the page need one of the other
        /// constructors.
        /// </summary>
        public TemplateFormat()
        {
        }

        public TemplateFormat(basePortalModule _base)
        {
            baseModule = _base;
        }

        public TemplateFormat(BasePage _base)
        {
            basePage = _base;
        }


        /// <summary>
        /// Looks up the key "Title.Text" in the module's LocalResourceFile and returns DefaultValue
        /// when no text is found.
        /// </summary>
        public string ViewTitle(string Title, string DefaultValue)
        {
            Title = ViewResourceText(Title, DefaultValue);
            return Title;
        }

        /// <summary>
        /// Reads a field by name through the entity indexer; a null item, an ID of 0 or below, or a
        /// null field value all give an empty string.
        /// </summary>
        public string ViewContent(string FieldName, NorteNor_xBlog_Tags DataItem)
        {
            if (DataItem != null && DataItem.ID > 0)
            {
                if (DataItem[FieldName] != null)
                {
                    return Convert.ToString(DataItem[FieldName]);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Field names are used as given, except that "ContentText" (compared case-insensitively)
        /// is HTML-decoded because article bodies are stored encoded; an empty field name gives an
        /// empty string.
        /// </summary>
        public string ViewContent(string FieldName, NorteNor_xBlog_Articles DataItem)
        {
            string resultValue = string.Empty;
            if (DataItem != null && DataItem.ID > 0)
            {
                if (!String.IsNullOrEmpty(FieldName))
                {
                    if (FieldName.ToLower() == "contenttext")
                    {
                        resultValue = HttpUtility.HtmlDecode(Convert.ToString(DataItem[FieldName]));
                    }
                    else {
                        resultValue = Convert.ToString(DataItem[FieldName]);
                    }
                }
            }
            return resultValue;
        }
        /// <summary>
        /// Uses "..." as the suffix that the four-argument overload passes to WebHelper.leftx.
        /// </summary>
        public string ViewContent(string FieldName, NorteNor_xBlog_Articles DataItem, int Lenght)
        {
            return ViewContent(FieldName, DataItem, Lenght, "...");
        }
        /// <summary>
        /// Reads the field through the two-argument overload, so ContentText is decoded before it
        /// is cut to Lenght by WebHelper.leftx.
        /// </summary>
        public string ViewContent(string FieldName, NorteNor_xBlog_Articles DataItem, int Lenght, string Suffix)
        {
            string ShowContent = this.ViewContent(FieldName, DataItem);
            return WebHelper.leftx(ShowContent, Lenght, Suffix);
        }


        /// <summary>
        /// Decodes a second time on top of the decoding done for ContentText, so text stored as
        /// "&amp;amp;lt;b&amp;amp;gt;" comes out as "&lt;b&gt;".
        /// </summary>
        public string ViewContent(NorteNor_xBlog_Articles DataItem)
        {
            return HttpUtility.HtmlDecode(this.ViewContent("ContentText", DataItem));
        }

        /// <summary>
        /// The starting UtcTime value is overwritten by TryParse, which uses the current culture;
        /// text that cannot be parsed gives an empty string instead of a formatted time.
        /// </summary>
        public string ViewDateTime(string FieldName, NorteNor_xBlog_Articles DataItem, string TimeFormat)
        {
            string ShowContent = this.ViewContent(FieldName, DataItem);
            DateTime TimeValue = xUserTime.UtcTime();
            if (DateTime.TryParse(ShowContent, out TimeValue))
                return TimeValue.ToString(TimeFormat);
            else
                return string.Empty;
        }
        /// <summary>
        /// Uses an empty suffix and strips HTML from the summary.
        /// </summary>
        public String ViewSummary(NorteNor_xBlog_Articles DataItem, int Length)
        {
            return ViewSummary(DataItem, Length, "");
        }

        public String ViewSummary(NorteNor_xBlog_Articles DataItem, int Length, string Suffix)
        {
            return ViewSummary(DataItem, Length, Suffix, true);
        }
        /// <summary>
        /// A Length of 0 or below gives an empty string. A non-empty Summary is used first, and its
        /// HTML is stripped only when isLostHTML is true. Otherwise ContentText is used, and its
        /// HTML is always stripped. The text is truncated before it is HTML-decoded, so an entity
        /// such as "&amp;amp;" counts by its encoded length when leftx cuts the text. DataItem must
        /// not be null.
        /// </summary>
        public String ViewSummary(NorteNor_xBlog_Articles DataItem, int Length, string Suffix, bool isLostHTML = true)
        {
            String strResult = string.Empty;
            if (Length > 0)
            {
                if (!String.IsNullOrEmpty(DataItem.Summary))
                {
                    strResult = DataItem.Summary;
                    if (isLostHTML)
                    {
                        strResult = Common.LostHTML(DataItem.Summary);
                    }
                    strResult = WebHelper.leftx(strResult, Length, Suffix);
                }
                else if (!String.IsNullOrEmpty(DataItem.ContentText))
                {
                    strResult = Common.LostHTML(DataItem.ContentText);
                    strResult = WebHelper.leftx(strResult, Length, Suffix);
                }
            }
            return HttpUtility.HtmlDecode(strResult);
        }

        /// <summary>
        /// Returns 0 for a null or unsaved article; otherwise it counts through
        /// NorteNor_xBlog_Comments.FindEffectiveCount.
        /// </summary>
        public int ViewCommentCount(NorteNor_xBlog_Articles DataItem)
        {
            int resultValue = 0;
            if (DataItem != null && DataItem.ID > 0)
            {
                resultValue = NorteNor_xBlog_Comments.FindEffectiveCount(DataItem.ID);
            }
            return resultValue;
        }

        /// <summary>
        /// Produces the inside of a JavaScript array literal, without brackets: each title is
        /// escaped with JavaScriptStringEncode, wrapped in single quotes and separated by commas.
        /// Titles A and B's give 'A','B\'s'. An empty list gives an empty string.
        /// </summary>
        public String ViewTitleToJson(List<NorteNor_xBlog_Articles> DataList)
        {
            StringBuilder strResult = new StringBuilder();
            foreach (NorteNor_xBlog_Articles DataItem in DataList)
            {
                if (strResult.Length > 0)
                {
                    strResult.Append(",");
                }
                strResult.AppendFormat("'{0}'", HttpUtility.JavaScriptStringEncode(DataItem.Title));
            }
            return strResult.ToString();
        }

        /// <summary>
        /// Delegates to Common.CreateFriendlySlugTitle on the article title.
        /// </summary>
        public String ViewFriendlyTitle(NorteNor_xBlog_Articles DataItem)
        {
            return NorteNor.Modules.xBlog.Common.CreateFriendlySlugTitle(DataItem.Title);
        }


        public String ViewFillVacancy(String CharTxt, int CharLen, string Vacancy)
        {
            return NorteNor.Modules.xBlog.Common.FillVacancy(CharTxt, CharLen, Vacancy);
        }


        /// <summary>
        /// Plain ordinal String.Replace of every occurrence, exposed so templates can call it;
        /// DefaultValue must not be null.
        /// </summary>
        public String Replace(String DefaultValue, String oldString, String newString)
        {
            return DefaultValue.Replace(oldString, newString);
        }

        /// <summary>
        /// Divides two numbers held as text and returns "0" when either is empty or the quotient is
        /// not above zero. Commas are turned into dots and both values are parsed with the
        /// invariant culture, so "1,5" reads as 1.5. Text that still fails to parse, such as
        /// "1,234.5", which becomes "1.234.5", makes float.Parse throw. For example, "10" and "4"
        /// give 2.5 and then "2.50".
        /// </summary>
        public String Division(String FirstNumber, String LastNumber)
        {
            string result = "0";
            if (!string.IsNullOrEmpty(FirstNumber) && !string.IsNullOrEmpty(LastNumber))
            {
                if (FirstNumber.IndexOf(",") >= 0)
                    FirstNumber = FirstNumber.Replace(",", ".");
                if (LastNumber.IndexOf(",") >= 0)
                    LastNumber = LastNumber.Replace(",", ".");

                float num = float.Parse(FirstNumber, System.Globalization.CultureInfo.InvariantCulture) / float.Parse(LastNumber, System.Globalization.CultureInfo.InvariantCulture);
                if (num > 0)
                {
                    // ToString uses the current culture, which may write a comma as the decimal
                    // separator; the next step turns it back into a dot so the output is the same
                    // across cultures.
                    result = num.ToString("0.00");
                    if (!String.IsNullOrEmpty(result))
                    {
                        if (result.IndexOf(",") >= 0)
                        {
                            result = result.Replace(",", ".");
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// An empty or null input gives an empty list instead of calling Common.GetList.
        /// </summary>
        public List<string> ToList(String Items)
        {
            List<string> resultValue = new List<string>();
            if (!string.IsNullOrEmpty(Items))
            {
                resultValue = Common.GetList(Items);
            }
            return resultValue;
        }

        /// <summary>
        /// Removes every space, not only the ones at the ends: "a b " becomes "ab". Null gives an
        /// empty string.
        /// </summary>
        public String ToTrim(String _Value)
        {
            if (!String.IsNullOrEmpty(_Value))
            {
                return _Value.Replace(" ", "");
            }
            else
                return String.Empty;
        }

        /// <summary>
        /// Removes spaces and the characters . , # ? &amp; + / so the text can be used in ids or
        /// URLs; "C# &amp; .NET" becomes "CNET".
        /// </summary>
        public String ToTrim2(String _Value)
        {
            if (!String.IsNullOrEmpty(_Value))
            {
                _Value = _Value.Replace(" ", "");
                _Value = _Value.Replace(".", "");
                _Value = _Value.Replace(",", "");
                _Value = _Value.Replace("#", "");
                _Value = _Value.Replace("?", "");
                _Value = _Value.Replace("&", "");
                _Value = _Value.Replace("+", "");
                _Value = _Value.Replace("/", "");
                return _Value;
            }
            else
                return String.Empty;
        }

        public String HtmlDecode(String Html)
        {
            return HttpUtility.HtmlDecode(Html);
        }

        public String HtmlEncode(String Html)
        {
            return HttpUtility.HtmlEncode(Html);
        }

        /// <summary>
        /// 返回主频道的访问地址
        /// </summary>
        /// <returns></returns>
        public String GoUrl()
        {
            // A call with no arguments binds to this overload rather than to the one with the
            // optional IsMain parameter.
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, "");
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// Any value other than exactly "true" (case-sensitive) navigates to the hosting module's
        /// own TabId instead of the settings tab; this branch needs baseModule.
        /// </summary>
        public String GoUrl(String IsMain = "true")
        {
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(IsMain == "true" ? Settings_TabID : baseModule.TabId, "");
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// Builds a query-string article link. The parameter name comes from
        /// "SEOSettings.ArticleUrl", then the older "xBlog_Seo_UrlParameterName", then "ArticleID".
        /// The friendly flag comes from "SEOSettings.FriendlyUrl" and defaults to the older integer
        /// setting being 1. With the name "ArticleID" and ID 42, the link has the extra part
        /// "ArticleID=42".
        /// </summary>
        public String GoUrl(int ID)
        {
            string ArticleID = ViewSettingT<string>("SEOSettings.ArticleUrl", ViewSettingT<string>("xBlog_Seo_UrlParameterName", "ArticleID"));
            bool FriendlyUrl = ViewSettingT<bool>("SEOSettings.FriendlyUrl", ViewSettingT<int>("xBlog_FriendlyUrl", 1) == 1);
            // The name falls back to "ArticleID" only in non-friendly mode; in friendly mode an
            // empty configured name is kept.
            if (!FriendlyUrl && string.IsNullOrEmpty(ArticleID))
            {
                ArticleID = "ArticleID";
            }

            int TabID = Settings_TabID;
            int xBlog_DetailPage = ViewSettingT<int>("xBlog_DetailPage", 0);
            // When the detail-page option is 1 and a bound tab above 0 is configured, article
            // links go to that tab instead of the main settings tab.
            if (xBlog_DetailPage == 1)
            {
                int xBlog_Details_Bind_TabID = ViewSettingT<int>("xBlog_Details_Bind_TabID", 0);
                if (xBlog_Details_Bind_TabID > 0)
                {
                    TabID = xBlog_Details_Bind_TabID;
                }
            }
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(TabID, "", String.Format("{0}={1}", ArticleID, ID));
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// An article whose options turn on EnableExtralink links to its own stored link, resolved
        /// through ViewLinkUrl, and gives an empty string when that link is empty. Otherwise the
        /// link is a friendly URL from CommonFriendlyUrls, built from whichever host applies, or
        /// the query form from GoUrl(int).
        /// </summary>
        public String GoUrl(NorteNor_xBlog_Articles DataItem)
        {
            String _Result = string.Empty;
            if (!ViewItemSettingT<Boolean>(DataItem, "EnableExtralink", false))
            {
                Boolean FriendlyUrl = ViewSettingT<bool>("SEOSettings.FriendlyUrl", ViewSettingT<int>("xBlog_FriendlyUrl", 1) == 1);
                if (FriendlyUrl)
                {
                    if (baseModule != null && ((PortalModuleBase)baseModule).ModuleId > 0)
                    {
                        _Result = CommonFriendlyUrls.ArticleFriendlyUrl(DataItem, baseModule);
                    }
                    else
                    {
                        _Result = CommonFriendlyUrls.ArticleFriendlyUrl(DataItem, basePage);
                    }
                    _Result = FullPortalUrl(_Result);
                }
                else
                {
                    // GoUrl(int) already returns an absolute URL, so this FullPortalUrl call
                    // leaves it unchanged unless PortalUrl is empty.
                    _Result = FullPortalUrl(GoUrl(DataItem.ID));
                }
            }
            else
            {
                string _LinkUrl = ViewItemSettingT<string>(DataItem, "Extralink", "");
                if (!String.IsNullOrEmpty(_LinkUrl))
                {
                    _Result = FullPortalUrl(ViewLinkUrl(_LinkUrl, "", DataItem.PortalId));
                }
            }
            return _Result;
        }

        /// <summary>
        /// Tag links are search links on the tag text, built by GoTagUrl.
        /// </summary>
        public string GoUrl(NorteNor_xBlog_Tags DataItem)
        {
            return GoTagUrl(DataItem.ContentText);
        }


        /// <summary>
        /// Category friendly URLs are controlled by "SEOSettings.CategoryFriendlyUrl", which
        /// defaults to off, whereas article friendly URLs default to on.
        /// </summary>
        public String GoUrl(NorteNor_xBlog_Categorys DataItem, string IsMain)
        {
            string _Result = string.Empty;

            string CategoryID = ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID");

            Boolean FriendlyUrl = ViewSettingT<bool>("SEOSettings.CategoryFriendlyUrl", false);
            if (FriendlyUrl)
            {
                if (baseModule != null && ((PortalModuleBase)baseModule).ModuleId > 0)
                {
                    _Result = CommonFriendlyUrls.CategoryFriendlyUrl(DataItem, baseModule);
                }
                else
                {
                    _Result = CommonFriendlyUrls.CategoryFriendlyUrl(DataItem, basePage);
                }
                _Result = FullPortalUrl(_Result);
            }
            else
            {
                // In query form the link has the extra part "{name}={ID}", for example
                // "CategoryID=7" with the default name.
                _Result = FullPortalUrl(DotNetNuke.Common.Globals.NavigateURL(IsMain == "true" ? Settings_TabID : Settings_TabID, "", String.Format("{0}={1}", CategoryID, DataItem.ID)));
            }

            return _Result;
        }

        public String GoUrl(NorteNor_xBlog_Categorys DataItem)
        {
            return GoUrl(DataItem, "true");
        }

        /// <summary>
        /// 归档查询Url
        /// </summary>
        /// <param name="DataItem"></param>
        /// <returns></returns>
        public String GoUrl(NorteNor_xBlog_Archive DataItem)
        {
            // Year and month are written as plain integers with no zero padding, so month 3
            // appears as "-3", not "-03", under the "Archive" name or its SEO override.
            string _page = ViewSettingT<string>("SEOSettings.ArchiveUrl", "Archive");
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, xBlog_PortalSettings, "", String.Format("{0}={1}-{2}", _page, DataItem.Year, DataItem.Month));
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// 年档案查询Url
        /// </summary>
        /// <param name="Year"></param>
        /// <returns></returns>
        public String GoYearUrl(String Year)
        {
            // Same pattern as the archive link, carrying only the year under "ArchiveYear" or its
            // SEO override.
            string _page = ViewSettingT<string>("SEOSettings.ArchiveYearUrl", "ArchiveYear");
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, xBlog_PortalSettings, "", String.Format("{0}={1}", _page, Year));
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// The tag is URL-encoded because it is free text and may contain spaces or symbols.
        /// </summary>
        public String GoTagUrl(String Tag)
        {
            string TagUrl = ViewSettingT<string>("SEOSettings.TagUrl", "SearchTag");
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, xBlog_PortalSettings, "", TagUrl + "=" + HttpUtility.UrlEncode(Tag));
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// The search text is URL-encoded and sent under "Search" or its SEO override, on the
        /// settings tab.
        /// </summary>
        public String GoSearchUrl(String SearchText)
        {
            string _page = ViewSettingT<string>("SEOSettings.SearchUrl", "Search");
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, xBlog_PortalSettings, "", _page + "=" + HttpUtility.UrlEncode(SearchText));
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// An author link is the author-filter link for the entity's CreateUser id.
        /// </summary>
        public String GoUrl(AuthorEntity DataItem)
        {
            return GoAuthorUrl(DataItem.CreateUser);
        }

        /// <summary>
        /// Passes the current raw request URL, URL-encoded, as the address to come back to after
        /// login.
        /// </summary>
        public String GoLogin()
        {
            return DotNetNuke.Common.Globals.LoginURL(HttpUtility.UrlEncode(HttpContext.Current.Request.RawUrl), false);
        }

        /// <summary>
        /// Builds the edit link through baseModule.xUrl with the key "ArticleID", the article id
        /// and the control key "Article".
        /// </summary>
        public String GoEditUrl(NorteNor_xBlog_Articles DataItem)
        {
            return FullPortalUrl(baseModule.xUrl("ArticleID", Convert.ToString(DataItem.ID), "Article", true));
        }

        public String GoFullUrl(String goUrl)
        {
            return FullPortalUrl(goUrl);
        }

        /// <summary>
        /// Returns the module's own PortalUrl property, not the value cached by this class; it
        /// needs baseModule.
        /// </summary>
        public String GoFullUrl()
        {
            return this.baseModule.PortalUrl;
        }

        /// <summary>
        /// 作者
        /// </summary>
        /// <param name="AuthorID"></param>
        /// <returns></returns>
        public String GoAuthorUrl(int AuthorID)
        {
            // The author id is written as an integer under "Author" or its SEO override.
            string _page = ViewSettingT<string>("SEOSettings.AuthorUrl", "Author");
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, xBlog_PortalSettings, "", _page + "=" + AuthorID.ToString());
            return FullPortalUrl(GoUrl);
        }

        public String GoCalendarUrl(String CalendarString)
        {
            string _page = ViewSettingT<string>("SEOSettings.CalendarUrl", "Calendar");
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, xBlog_PortalSettings, "", _page + "=" + HttpUtility.UrlEncode(CalendarString));
            return FullPortalUrl(GoUrl);
        }


        /// <summary>
        /// Builds an absolute address for the module's Resource_Ajax.aspx handler with the Sitemap
        /// ajax type. It always starts from WebHelper.GetHomeUrl() and the IsSSL scheme, without
        /// the portal-alias branch that PortalUrl takes for other portals.
        /// </summary>
        public String GoSitemapUrl()
        {
            String GoUrl = String.Format("{0}Resource_Ajax.aspx?ModuleId={1}&ajaxType={2}&TabId={3}&PortalId={4}&language={5}", baseModule.ModulePath, baseModule.Settings_ModuleID, (int)ajaxType.Sitemap, Settings_TabID, ((PortalModuleBase)baseModule).PortalId, baseModule.language);
            return string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(), GoUrl, IsSSL ? "https" : "http");
        }

        /// <summary>
        /// Returns a relative path, not passed through FullPortalUrl, built from the module's
        /// settings module id, settings tab id and portal id.
        /// </summary>
        public String MetaWeblogUrl()
        {
            string Url = String.Format("{0}MetaWeblogHandler.ashx?ModuleId={1}&TabId={2}&PortalId={3}", baseModule.ModulePath, baseModule.Settings_ModuleID, Settings_TabID, ((PortalModuleBase)baseModule).PortalId);
            return Url;
        }

        /// <summary>
        /// 重新排序生成链接
        /// </summary>
        /// <param name="Order_Field"></param>
        /// <returns></returns>
        public String GoSortUrl(String Order_Field)
        {
            // Sorts in descending order when no order type is given.
            return GoSortUrl(Order_Field, (int)EnumOrderType.desc);
        }
        /// <summary>
        /// Builds a sort link that keeps any tag, category, archive and author filters found in the
        /// current request, each read under its configured SEO name, so re-sorting does not drop
        /// the active filter. Order and OrderType are added only when a field is given. Filter
        /// values are appended exactly as read from the request. For example, sorting by ViewCount
        /// while SearchTag=x is in the request keeps SearchTag=x next to the order parameters.
        /// </summary>
        public String GoSortUrl(String Order_Field, int Order_Type)
        {
            List<String> urlParam = new List<string>();
            if (!string.IsNullOrEmpty(Order_Field))
            {
                urlParam.Add(string.Format("Order={0}", Order_Field));
                urlParam.Add(string.Format("OrderType={0}", Order_Type));
            }
            string TagUrl = ViewSettingT<string>("SEOSettings.TagUrl", "SearchTag");
            string txtSearchTag = WebHelper.GetStringParam(HttpContext.Current.Request, TagUrl, "", true);
            if (!string.IsNullOrEmpty(txtSearchTag))
            {
                urlParam.Add(string.Format("{0}={1}", TagUrl, txtSearchTag));
            }

            string CategoryID = ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID");
            string txtCategoryID = WebHelper.GetStringParam(HttpContext.Current.Request, CategoryID, "", true);
            if (!string.IsNullOrEmpty(txtCategoryID))
            {
                urlParam.Add(string.Format("{0}={1}", CategoryID, txtCategoryID));
            }

            string Archive = ViewSettingT<string>("SEOSettings.ArchiveUrl", "Archive");
            string txtArchive = WebHelper.GetStringParam(HttpContext.Current.Request, Archive, "", true);
            if (!string.IsNullOrEmpty(txtArchive))
            {
                urlParam.Add(string.Format("{0}={1}", Archive, txtArchive));
            }

            string Author = ViewSettingT<string>("SEOSettings.AuthorUrl", "Author");
            string txtAuthor = WebHelper.GetStringParam(HttpContext.Current.Request, Author, "", true);
            if (!string.IsNullOrEmpty(txtAuthor))
            {
                urlParam.Add(string.Format("{0}={1}", Author, txtAuthor));
            }

            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, xBlog_PortalSettings, "", urlParam.ToArray());
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// A fixed sort link by ViewCount in descending order, with no filters from the request
        /// carried over.
        /// </summary>
        public String GoPopularUrl()
        {
            List<String> urlParam = new List<string>();
            urlParam.Add(string.Format("Order={0}", "ViewCount"));
            urlParam.Add(string.Format("OrderType={0}", (int)EnumOrderType.desc));

            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, xBlog_PortalSettings, "", urlParam.ToArray());
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// 通知页面
        /// </summary>
        /// <param name="MessagesCode"></param>
        /// <param name="MessagesText"></param>
        /// <param name="MessagesType"></param>
        /// <returns></returns>
        public String GoMessagesUrl(String MessagesCode, String MessagesText, EnumMessagesType MessagesType)
        {
            return GoMessagesUrl(MessagesCode, MessagesText, (int)MessagesType);
        }
        /// <summary>
        /// Only the message text is URL-encoded; the code is appended as given. The type is added
        /// as "MT" only when it is 0 or above. "Token=Messages" is always added.
        /// </summary>
        public String GoMessagesUrl(String MessagesCode, String MessagesText, int MessagesType)
        {
            List<String> urlParam = new List<string>();
            if (!string.IsNullOrEmpty(MessagesCode))
            {
                urlParam.Add(string.Format("MessagesCode={0}", MessagesCode));
            }
            if (!string.IsNullOrEmpty(MessagesText))
            {
                urlParam.Add(string.Format("MessagesText={0}", HttpUtility.UrlEncode(MessagesText)));
            }
            if (MessagesType > -1)
            {
                urlParam.Add(string.Format("MT={0}", MessagesType));
            }
            urlParam.Add(string.Format("Token=Messages"));

            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, xBlog_PortalSettings, "", urlParam.ToArray());
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// 返还Url
        /// </summary>
        /// <returns></returns>
        public String GoReturnUrl()
        {
            // Navigates to the hosting module's own tab, not the settings tab, so this needs
            // baseModule.
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(baseModule.TabId);
            return FullPortalUrl(GoUrl);
        }

        /// <summary>
        /// Builds a relative feed link to Resource_Ajax.aspx with the RSS ajax type. It uses the
        /// hosting module's own ModuleId and TabId, not the Settings_ values. Each filter is added
        /// only when it is set: empty strings and zero ids are left out. Text filters are
        /// URL-encoded. For example, category 5 alone adds only "&amp;Category=5". The output names
        /// (Tag, Category, Author, Calendar, Archive, Search) are fixed and do not follow the SEO
        /// settings.
        /// </summary>
        public String GoRssUrl(String Search_Text, String Search_Tag, int Search_CategoryID, int Search_Author, String Search_Calendar, String Search_Archive)
        {
            String GoUrl = String.Format("{0}Resource_Ajax.aspx?ModuleId={1}&ajaxType={2}&TabId={3}&PortalId={4}&language={5}{6}{7}{8}{9}{10}{11}", baseModule.ModulePath, ((PortalModuleBase)baseModule).ModuleId, (int)ajaxType.RSS, ((PortalModuleBase)baseModule).TabId, ((PortalModuleBase)baseModule).PortalId, baseModule.language, String.IsNullOrEmpty(Search_Tag) ? "" : String.Format("&Tag={0}", HttpUtility.UrlEncode(Search_Tag)), Search_CategoryID == 0 ? "" : String.Format("&Category={0}", Search_CategoryID), Search_Author == 0 ? "" : String.Format("&Author={0}", Search_Author), String.IsNullOrEmpty(Search_Calendar) ? "" : String.Format("&Calendar={0}", HttpUtility.UrlEncode(Search_Calendar)), String.IsNullOrEmpty(Search_Archive) ? "" : String.Format("&Archive={0}", HttpUtility.UrlEncode(Search_Archive)), String.IsNullOrEmpty(Search_Text) ? "" : String.Format("&Search={0}", HttpUtility.UrlEncode(Search_Text)));
            return GoUrl;
        }

        public String GoRssUrl()
        {
            // The request is read under the configured SEO names, while GoRssUrl writes the values
            // under its fixed names, so the feed link carries the page's current filters.
            String Search_Text = WebHelper.GetStringParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.SearchUrl", "Search"), "", true);
            String Search_Tag = WebHelper.GetStringParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.TagUrl", "SearchTag"), "", true);
            int Search_CategoryID = WebHelper.GetIntParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID"), 0);
            int Search_Author = WebHelper.GetIntParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.AuthorUrl", "Author"), 0);
            String Search_Calendar = WebHelper.GetStringParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.CalendarUrl", "Calendar"), "", true);
            String Search_Archive = WebHelper.GetStringParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.ArchiveUrl", "Archive"), "", true);
            return GoRssUrl(Search_Text, Search_Tag, Search_CategoryID, Search_Author, Search_Calendar, Search_Archive);
        }

        public String GoRssUrl(NorteNor_xBlog_Categorys DataItem)
        {
            return GoRssUrl("", "", DataItem.ID, 0, "", "");
        }

        /// <summary>
        /// The year-month text is passed in the last position, so it is written as "&amp;Archive=",
        /// not "&amp;Calendar=".
        /// </summary>
        public String GoRssUrl(NorteNor_xBlog_Archive DataItem)
        {
            string SearchCalendar = String.Format("{0}-{1}", DataItem.Year, DataItem.Month);
            return GoRssUrl("", "", 0, 0, "", SearchCalendar);
        }

        /// <summary>
        /// 分享工具
        /// </summary>
        /// <param name="DataItem"></param>
        /// <returns></returns>
        public String ViewSharingTool(NorteNor_xBlog_Articles DataItem)
        {
            return ViewSharingTool(DataItem, 1);
        }

        /// <summary>
        /// The share script is included only when VisibleShareJS is above 0. A null or unsaved
        /// article gives an empty string. The caller-set TabId property is handed to the tool.
        /// </summary>
        public String ViewSharingTool(NorteNor_xBlog_Articles DataItem, int VisibleShareJS)
        {
            AddThisSharingTool share = new AddThisSharingTool(baseModule);
            share.VisibleShareJS = (VisibleShareJS > 0);
            String _Html = String.Empty;
            if (DataItem != null && DataItem.ID > 0)
            {
                _Html = share.ViewSharingTool(DataItem, TabId, this);
            }
            return _Html;
        }

        /// <summary>
        /// Collects the distinct year-and-month pairs of the articles' publish times, in the order
        /// they first appear: articles from months 3, 3 and 5 give two entries, 3 then 5. Each
        /// article is checked against the list built so far.
        /// </summary>
        public List<NorteNor_xBlog_Archive> ViewAllArchives(List<NorteNor_xBlog_Articles> DataList)
        {
            List<NorteNor_xBlog_Archive> result = new List<NorteNor_xBlog_Archive>();
            foreach (NorteNor_xBlog_Articles DataItem in DataList)
            {
                if (!result.Exists(r => r.Year == DataItem.PublishTime.Year && r.Month == DataItem.PublishTime.Month))
                {
                    NorteNor_xBlog_Archive Archive = new NorteNor_xBlog_Archive();
                    Archive.Month = DataItem.PublishTime.Month;
                    Archive.Year = DataItem.PublishTime.Year;
                    result.Add(Archive);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns every article in the list whose publish year and month match the archive entry.
        /// </summary>
        public List<NorteNor_xBlog_Articles> ViewFindArticlesByArchive(List<NorteNor_xBlog_Articles> DataList, NorteNor_xBlog_Archive Archive)
        {
            return DataList.FindAll(r => r.PublishTime.Year == Archive.Year && r.PublishTime.Month == Archive.Month);
        }

        /// <summary>
        /// The page count is the list size divided by PageSize, rounded up: 25 items at a size of
        /// 10 give 2 + 1 = 3 pages, each filled by Common.Split. A PageSize of 0 makes the division
        /// throw.
        /// </summary>
        public List<List<NorteNor_xBlog_Articles>> Split(List<NorteNor_xBlog_Articles> list, int PageSize)
        {
            List<List<NorteNor_xBlog_Articles>> result = new List<List<NorteNor_xBlog_Articles>>();

            //计算当前记录共能分多少页
            int pageCount = list.Count / PageSize + (list.Count % PageSize > 0 ? 1 : 0);
            //开始分离数据，添加到分割好的记录结合中
            for (int j = 1; j <= pageCount; j++)
            {
                result.Add(Common.Split<NorteNor_xBlog_Articles>(list, j, PageSize));
            }
            return result;
        }
        /// <summary>
        /// Returns one page, as numbered by Common.Split, without building the other pages.
        /// </summary>
        public List<NorteNor_xBlog_Articles> Split(List<NorteNor_xBlog_Articles> list, int PageIndex, int PageSize)
        {
            return Common.Split<NorteNor_xBlog_Articles>(list, PageIndex, PageSize);
        }

        /// <summary>
        /// 获得随机文章
        /// </summary>
        /// <returns></returns>
        public NorteNor_xBlog_Articles ViewRandomArticle()
        {
            // Ordering by newid() asks SQL Server for rows in random order, and the page size of 1
            // keeps one row.
            QueryParam queryParam = new QueryParam();
            queryParam.Orderfld = " newid() ";
            queryParam.PageIndex = 1;
            queryParam.PageSize = 1;
            // Filters on the caller-set ModuleId property, active status, and a local-time window
            // of already published and not yet ended; the query then goes through
            // baseModule.CreateQueryByRoles.
            queryParam.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
            queryParam.Where.Add(new SearchParam("Status", (int)EnumStatus.活动状态, SearchType.Equal));
            queryParam.Where.Add(new SearchParam("PublishTime", DateTime.Now, SearchType.LtEqual));
            queryParam.Where.Add(new SearchParam("EndTime", DateTime.Now, SearchType.GtEqual));
            queryParam = baseModule.CreateQueryByRoles(queryParam);
            int TotalCount = 0;
            return Entity<NorteNor_xBlog_Articles>.FindItem(queryParam, out TotalCount);
        }
        public String ViewArchiveString(NorteNor_xBlog_Archive ArchiveItem)
        {
            return String.Format("{0}-{1}", ArchiveItem.Year, ArchiveItem.Month);
        }

        /// <summary>
        /// Finds the neighbouring article by ID among active, already published articles of the
        /// caller-set ModuleId, after the role filter. "next" (any letter case) takes the nearest
        /// lower ID by sorting descending. Any other value takes the nearest higher ID. With IDs 8,
        /// 9, 10 and 11 and a current ID of 10, "next" gives 9 and the other value gives 11. When
        /// nothing matches, an empty entity is returned, which callers can recognise by its ID of
        /// 0.
        /// </summary>
        public NorteNor_xBlog_Articles PreviousAndNext(NorteNor_xBlog_Articles DataItem, String ArticleType)
        {
            QueryParam queryParam = new QueryParam();
            queryParam.Orderfld = "ID";
            queryParam.PageIndex = 1;
            queryParam.PageSize = 1;
            queryParam.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
            queryParam.Where.Add(new SearchParam("Status", (int)EnumStatus.活动状态, SearchType.Equal));
            queryParam.Where.Add(new SearchParam("PublishTime", DateTime.Now, SearchType.LtEqual));
            queryParam = baseModule.CreateQueryByRoles(queryParam);
            NorteNor_xBlog_Articles result = new NorteNor_xBlog_Articles();
            if (ArticleType.ToLower() == "next")
            {
                queryParam.OrderType = (int)EnumOrderType.desc;
                queryParam.Where.Add(new SearchParam("ID", DataItem.ID, SearchType.Lt));
            }
            else
            {
                queryParam.OrderType = (int)EnumOrderType.asc;
                queryParam.Where.Add(new SearchParam("ID", DataItem.ID, SearchType.Gt));
            }
            int TotalCount = 0;
            List<NorteNor_xBlog_Articles> items = Entity<NorteNor_xBlog_Articles>.FindAll(queryParam, out TotalCount);
            if (items != null && items.Count > 0)
            {
                result = items[0];
            }
            return result;
        }

        /// <summary>
        /// Runs one category lookup for each relationship row, skips ids that do not resolve, and
        /// joins the linked names with ", "; the separator is chosen by whether anything has been
        /// written yet.
        /// </summary>
        public String ViewCategories(NorteNor_xBlog_Articles DataItem)
        {
            List<NorteNor_xBlog_Category_Relationships> CategoryIds = NorteNor_xBlog_Category_Relationships.FindAllByArticleID(DataItem.ID);
            StringBuilder lblList = new StringBuilder();

            string CategoryID = ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID");
            foreach (NorteNor_xBlog_Category_Relationships ritem in CategoryIds)
            {
                NorteNor_xBlog_Categorys CategoryItem = NorteNor_xBlog_Categorys.FindByID(ritem.CategoryID);
                if (CategoryItem != null && CategoryItem.ID > 0)
                {
                    lblList.AppendFormat("{2}<a href=\"{0}\" >{1}</a>", GoUrl(CategoryItem), CategoryItem.Name, lblList.Length == 0 ? "" : ", ");
                }
            }
            return lblList.ToString();
        }

        /// <summary>
        /// Passes the settings module id to NorteNor_xBlog_Categorys.FindAllByTop and returns the
        /// list unchanged.
        /// </summary>
        public List<NorteNor_xBlog_Categorys> ViewCategorieListTop()
        {
            return NorteNor_xBlog_Categorys.FindAllByTop(baseModule.Settings_ModuleID);
        }

        /// <summary>
        /// True when any category in the list has Current as its parent.
        /// </summary>
        public Boolean ViewSubcategory(List<NorteNor_xBlog_Categorys> DataList, NorteNor_xBlog_Categorys Current)
        {
            return DataList.Exists(r1 => r1.ParentID == Current.ID);
        }

        /// <summary>
        /// Counts how many ancestors of Current can be found in DataList by following ParentID
        /// until it reaches 0 or a parent is not in the list. For C under B under root A, that
        /// count is 2. The count, "-" and an empty text are then passed to Common.FillVacancy.
        /// </summary>
        public String ViewCategorieSymbol(List<NorteNor_xBlog_Categorys> DataList, NorteNor_xBlog_Categorys Current)
        {
            int pNum = 0;
            NorteNor_xBlog_Categorys ICurrent = Current;
            while (ICurrent.ParentID != 0)
            {
                bool ParentFound = false;
                foreach (NorteNor_xBlog_Categorys item in DataList)
                {
                    if (ICurrent.ParentID == item.ID)
                    {
                        pNum++;
                        ICurrent = item;
                        ParentFound = true;
                        break;
                    }
                }
                if (!ParentFound)
                {
                    break;
                }
            }
            return ViewFillVacancy("", pNum, "-");
        }
        /// <summary>
        /// 查询所有栏目（简单加载）
        /// </summary>
        /// <returns></returns>
        public List<NorteNor_xBlog_Categorys> ViewAllCategoriesSimple()
        {
            // Loads only root categories (ParentID 0) of the settings module, sorted by the Sort
            // column with OrderType 0, with no paging.
            int TotalCount = 0;
            QueryParam qp = new QueryParam();
            qp.Orderfld = "Sort";
            qp.OrderType = 0;
            qp.Where.Add(new SearchParam("ModuleId", baseModule.Settings_ModuleID, SearchType.Equal));
            qp.Where.Add(new SearchParam("ParentID", 0, SearchType.Equal));
            return Entity<NorteNor_xBlog_Categorys>.FindAll(qp, out TotalCount);
        }

        public String ViewCategoriesToString(NorteNor_xBlog_Articles DataItem)
        {
            return ViewCategoriesToString(DataItem.ID);
        }

        /// <summary>
        /// Gives space-separated class names, one for each category of the article, such as
        /// "Categories_5 Categories_9", so list markup can be filtered by category.
        /// </summary>
        public String ViewCategoriesToString(int ArticleID)
        {
            List<NorteNor_xBlog_Category_Relationships> CategoryIds = NorteNor_xBlog_Category_Relationships.FindAllByArticleID(ArticleID);
            StringBuilder lblList = new StringBuilder();
            foreach (NorteNor_xBlog_Category_Relationships ritem in CategoryIds)
            {
                lblList.AppendFormat("{0}{1}", lblList.Length == 0 ? "" : " ", String.Format("Categories_{0}", ritem.CategoryID));
            }
            return lblList.ToString();
        }

        /// <summary>
        /// Passes baseModule to the category's own ViewArticleCount and returns the count as text.
        /// </summary>
        public String ViewArticleCount(NorteNor_xBlog_Categorys DataItem)
        {
            return DataItem.ViewArticleCount(baseModule).ToString();
        }

        /// <summary>
        /// Runs a count query on the relationship table instead of loading the rows.
        /// </summary>
        public Boolean IsIncludeCategory(NorteNor_xBlog_Articles DataItem, int CategoryID)
        {
            QueryParam _where = new QueryParam();
            _where.Where.Add(new SearchParam("CategoryID", CategoryID, SearchType.Equal));
            _where.Where.Add(new SearchParam("ArticleID", DataItem.ID, SearchType.Equal));
            return Entity<NorteNor_xBlog_Category_Relationships>.FindCount(_where) > 0;
        }

        /// <summary>
        /// Passes the article's AdditionalPicture id as ID. Width, height and mode are objects and
        /// are written with their ToString text into the Resource_Ajax.aspx query. The ids come
        /// from the Settings_ members, so this works for either host.
        /// </summary>
        public String ThumbnailUrl(NorteNor_xBlog_Articles DataItem, object width, object height, object mode)
        {
            return FullPortalUrl(String.Format("{0}Resource_Ajax.aspx?ajaxType=4&PortalId={1}&TabId={2}&ModuleId={3}&ID={4}&width={5}&height={6}&mode={7}&language={8}", ModulePath, Settings_PortalID, Settings_TabID, Settings_ModuleID, DataItem.AdditionalPicture, width, height, mode, language));
        }
        public String ThumbnailUrl(NorteNor_xBlog_Multimedia PhotoItem, object width, object height, object mode)
        {
            return FullPortalUrl(String.Format("{0}Resource_Ajax.aspx?ajaxType=4&PortalId={1}&TabId={2}&ModuleId={3}&ID={4}&width={5}&height={6}&mode={7}&language={8}", ModulePath, Settings_PortalID, Settings_TabID, Settings_ModuleID, PhotoItem.ID, width, height, mode, language));
        }

        /// <summary>
        /// Uses a 200 by 200 box with mode "AUTO".
        /// </summary>
        public String ThumbnailUrl(NorteNor_xBlog_Articles DataItem)
        {
            return ThumbnailUrl(DataItem, 200, 200, "AUTO");
        }

        public String ViewPicture(NorteNor_xBlog_Articles DataItem)
        {
            return ViewPicture(DataItem, false);
        }

        /// <summary>
        /// Starts from the module's placeholder image and replaces it only when the article has a
        /// positive AdditionalPicture that resolves to a media record. The result is relative
        /// unless IsFullUrl is true. A one-argument call binds to the overload above.
        /// </summary>
        public String ViewPicture(NorteNor_xBlog_Articles DataItem, Boolean IsFullUrl = false)
        {
            String _Result = String.Format("{0}Resource/images/no_image.png", ModulePath);
            if (DataItem != null && DataItem.ID > 0 && DataItem.AdditionalPicture > 0)
            {
                NorteNor_xBlog_Multimedia ImageItem = NorteNor_xBlog_Multimedia.FindByID(DataItem.AdditionalPicture);
                if (ImageItem != null && ImageItem.ID > 0)
                {
                    _Result = ViewPicture(ImageItem);
                }
            }
            return IsFullUrl ? FullPortalUrl(_Result) : _Result;
        }

        public String ViewPicture(NorteNor_xBlog_Multimedia DataItem)
        {
            String _Result = String.Format("{0}Resource/images/no_image.png", ModulePath);
            if (DataItem != null && DataItem.ID > 0)
            {
                string file_name = Path.GetFileName(DataItem.FilePath);
                // Only the file-name part is URL-path-encoded before the path is put after the
                // portal home directory, so "folder/a b.jpg" becomes HomeDirectory +
                // "folder/a%20b.jpg".
                _Result = String.Format("{0}{1}", xBlog_PortalSettings.HomeDirectory, DataItem.FilePath.Replace(file_name, baseModule != null && ((PortalModuleBase)baseModule).ModuleId > 0 ? baseModule.Server.UrlPathEncode(file_name) : basePage.Server.UrlPathEncode(file_name)));
            }
            return _Result;
        }

        public String ViewAttachment(NorteNor_xBlog_Multimedia DataItem)
        {
            String _Result = string.Empty;
            if (DataItem != null && DataItem.ID > 0)
            {
                // Unlike ViewPicture, the stored path is not encoded, and the result is made
                // absolute; a missing record gives an empty string.
                _Result = FullPortalUrl(String.Format("{0}{1}", xBlog_PortalSettings.HomeDirectory, DataItem.FilePath));
            }
            return _Result;
        }

        public List<NorteNor_xBlog_Multimedia> GetPhotosByArticle(NorteNor_xBlog_Articles DataItem, int FileType)
        {
            return NorteNor_xBlog_Multimedia.GetPhotosByArticle(DataItem, FileType);
        }



        /// <summary>
        /// The format receives {0} the tag link, {1} the id, {2} the tag text, {3} the description
        /// and {4} the quote count; for example "&lt;a href=\"{0}\"&gt;{2} ({4})&lt;/a&gt;".
        /// </summary>
        public String ViewTagItem(NorteNor_xBlog_Tags DataItem, String TagFormat)
        {
            return string.Format(TagFormat, this.GoUrl(DataItem), DataItem.ID, DataItem.ContentText, DataItem.Description, DataItem.QuoteCount);
        }

        /// <summary>
        /// 标签
        /// </summary>
        /// <param name="DataItem"></param>
        /// <returns></returns>
        public String ViewTagItem(NorteNor_xBlog_Tags DataItem)
        {
            // Both Random instances use the same seed, which is made by ORing the low and high
            // 32-bit halves of the ticks plus the tag id. The size is 9 to 29 pixels, since the
            // upper bound of Next is exclusive, and the colour index runs from 0 to the array
            // length minus 2.
            long maxValue = DateTime.Now.Ticks + DataItem.ID;
            String[] colorArray = new String[] { "#FF0000", "#FFCC00", "#FF9900", "#0099FF", "#999999", "#CC0033", "#336600", "#00CCFF", "#0099CC", "#000099", "#FF99CC", "#646464", "#FFFF33", "#9999FF" };
            int randsize = new Random((int)(maxValue & 4294967295L) | (int)(maxValue >> 32)).Next(9, 30);
            int randcolor = new Random((int)(maxValue & 4294967295L) | (int)(maxValue >> 32)).Next(colorArray.Length - 1);
            return String.Format("   &nbsp;<a href=\"{0}\" style=\"font-size:{1}px;color:{2};\">{3}</a>", GoUrl(DataItem), randsize, colorArray[randcolor], DataItem.ContentText);
        }

        /// <summary>
        /// Splits the article's Tags text with WebHelper.GetList and links each tag to the tag
        /// search on the settings tab, joining the links with ", ". A null article, an unsaved
        /// article or empty tags give an empty string.
        /// </summary>
        public String ViewTags(NorteNor_xBlog_Articles DataItem)
        {
            StringBuilder _Tags = new StringBuilder();
            if (DataItem != null && DataItem.ID > 0 && !string.IsNullOrEmpty(DataItem.Tags))
            {
                List<string> TagList = WebHelper.GetList(DataItem.Tags);
                if (TagList != null && TagList.Count > 0)
                {
                    string TagUrl = ViewSettingT<string>("SEOSettings.TagUrl", "SearchTag");
                    foreach (string tag in TagList)
                    {
                        _Tags.AppendFormat("{2}<a href=\"{0}\" title=\"{1}\">{1}</a>", FullPortalUrl(DotNetNuke.Common.Globals.NavigateURL(Settings_TabID, xBlog_PortalSettings, "", TagUrl + "=" + HttpUtility.UrlEncode(tag))), tag, _Tags.Length == 0 ? "" : ", ");

                    }
                }
            }
            return _Tags.ToString();
        }

        /// <summary>
        /// Maps the enum value to an ORDER BY expression: random through newid(), time through ID,
        /// count through QuoteCount, and random for unknown values. The query always sorts
        /// descending and returns at most PageSize rows of the settings module.
        /// </summary>
        public List<NorteNor_xBlog_Tags> ViewTagList(int Orderfld, int OrderType, int PageSize)
        {
            string Orderfld_str = string.Empty;
            switch (Orderfld)
            {
                case (int)Enum_TagOrder.随机:
                    Orderfld_str = " newid() ";
                    break;
                case (int)Enum_TagOrder.时间:
                    Orderfld_str = "ID";
                    break;
                case (int)Enum_TagOrder.计数:
                    Orderfld_str = "QuoteCount";
                    break;
                default:
                    Orderfld_str = " newid() ";
                    break;
            }

            StringBuilder sql = new StringBuilder();
            // The ORDER BY text comes only from the fixed choices above, and the module id and
            // page size are integers.
            sql.AppendFormat("Select top {0} * From {1} Where ModuleId = {2} Order By {3} desc ", PageSize, Entity<NorteNor_xBlog_Tags>.Meta.TableName, baseModule.Settings_ModuleID, Orderfld_str);
            DAL d = DAL.Create(Entity<NorteNor_xBlog_Tags>.Meta.ConnName);
            return Entity<NorteNor_xBlog_Tags>.LoadData(d.Select(sql.ToString(), Entity<NorteNor_xBlog_Tags>.Meta.TableName));
        }

        /// <summary>
        /// The same query keyed by name: "random", "time" or "quote", compared case-insensitively;
        /// any other name gives random order.
        /// </summary>
        public List<NorteNor_xBlog_Tags> ViewTagList(string Orderfld, int OrderType, int PageSize)
        {
            string Orderfld_str = string.Empty;
            switch (Orderfld.ToLower())
            {
                case "random":
                    Orderfld_str = " newid() ";
                    break;
                case "time":
                    Orderfld_str = "ID";
                    break;
                case "quote":
                    Orderfld_str = "QuoteCount";
                    break;
                default:
                    Orderfld_str = " newid() ";
                    break;
            }

            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("Select top {0} * From {1} Where ModuleId = {2} Order By {3} desc ", PageSize, Entity<NorteNor_xBlog_Tags>.Meta.TableName, baseModule.Settings_ModuleID, Orderfld_str);
            DAL d = DAL.Create(Entity<NorteNor_xBlog_Tags>.Meta.ConnName);
            return Entity<NorteNor_xBlog_Tags>.LoadData(d.Select(sql.ToString(), Entity<NorteNor_xBlog_Tags>.Meta.TableName));
        }

        /// <summary>
        /// 月份
        /// </summary>
        /// <param name="Month"></param>
        /// <returns></returns>
        public String ViewMonth(int Month)
        {
            // Only 1 to 12 are accepted. The enum text for the month is used both as the resource
            // key and as the fallback text, and other values give an empty string.
            if (Month > 0 && Month <= 12)
            {
                String Value = EnumHelper.GetEnumTextVal(Month, typeof(EnumMonth)) as String;
                return ViewResourceText(Value, Value);
            }
            else
                return String.Empty;
        }

        public String ViewMonth(NorteNor_xBlog_Archive DataItem)
        {
            return ViewMonth(DataItem.Month);
        }

        public String ViewArchiveClass(NorteNor_xBlog_Archive DataItem, String _CssClass)
        {
            string Result = string.Empty;
            // Reads the request under the fixed name "Archive", not the SEO setting, and uses a
            // substring test rather than an equality test.
            string txtArchive = WebHelper.GetStringParam(HttpContext.Current.Request, "Archive", "", true);
            if (!string.IsNullOrEmpty(txtArchive))
            {
                if (txtArchive.IndexOf(string.Format("{0}-{1}", DataItem.Year, DataItem.Month)) >= 0)
                {
                    Result = _CssClass;
                }
            }
            return Result;
        }

        /// <summary>
        /// Reads the fixed name "ArchiveYear" and returns the class only on an exact string match
        /// with the given year.
        /// </summary>
        public String ViewArchiveYearClass(string ArchiveYear, String _CssClass)
        {
            string Result = string.Empty;
            string txtArchiveYear = WebHelper.GetStringParam(HttpContext.Current.Request, "ArchiveYear", "", true);
            if (!string.IsNullOrEmpty(txtArchiveYear))
            {
                if (txtArchiveYear == ArchiveYear)
                {
                    Result = _CssClass;
                }
            }
            return Result;
        }

        /// <summary>
        /// Uses "No" as the Feature value, which turns into the featured flag 0.
        /// </summary>
        public List<NorteNor_xBlog_Articles> ViewArticleRankingList(string Orderfld, int OrderType, int PageSize)
        {
            return ViewArticleRankingList(Orderfld, OrderType, PageSize, "No");
        }
        /// <summary>
        /// Maps "time", "comment", "view" and "random" (in any letter case) to columns or newid(),
        /// and anything else to PublishTime. Feature "yes" (in any letter case) becomes 1, and any
        /// other text becomes 0. The settings module id and the publish-time option come from
        /// baseModule.
        /// </summary>
        public List<NorteNor_xBlog_Articles> ViewArticleRankingList(string Orderfld, int OrderType, int PageSize, string Feature)
        {
            string Orderfld_str = string.Empty;
            switch (Orderfld.ToLower())
            {
                case "time":
                    Orderfld_str = "PublishTime";
                    break;
                case "comment":
                    Orderfld_str = "CommentCount";
                    break;
                case "view":
                    Orderfld_str = "ViewCount";
                    break;
                case "random":
                    Orderfld_str = "newid()";
                    break;
                default:
                    Orderfld_str = "PublishTime";
                    break;
            }
            return NorteNor_xBlog_Articles.ViewArticleRankingList(Orderfld_str, OrderType, PageSize, Feature.ToLower() == "yes" ? 1 : 0, baseModule.Settings_ModuleID, baseModule.Settings_EnablePublishTime, baseModule);
        }

        public List<NorteNor_xBlog_Articles> ViewArticleRankingList(int Orderfld, int OrderType, int PageSize)
        {
            return ViewArticleRankingList(Orderfld, OrderType, PageSize, 0);
        }
        /// <summary>
        /// The enum form has no random choice; unknown values sort by PublishTime.
        /// </summary>
        public List<NorteNor_xBlog_Articles> ViewArticleRankingList(int Orderfld, int OrderType, int PageSize, int Feature)
        {
            string Orderfld_str = string.Empty;
            switch (Orderfld)
            {
                case (int)Enum_ArticleOrder.PublishTime:
                    Orderfld_str = "PublishTime";
                    break;
                case (int)Enum_ArticleOrder.CommentCount:
                    Orderfld_str = "CommentCount";
                    break;
                case (int)Enum_ArticleOrder.ViewCount:
                    Orderfld_str = "ViewCount";
                    break;
                default:
                    Orderfld_str = "PublishTime";
                    break;
            }
            return NorteNor_xBlog_Articles.ViewArticleRankingList(Orderfld_str, OrderType, PageSize, Feature, baseModule.Settings_ModuleID, baseModule.Settings_EnablePublishTime, baseModule);
        }

        /// <summary>
        /// Like the ranking list, with an extra "title" choice, and limited to CategoryItem through
        /// ViewArticleByCategory.
        /// </summary>
        public List<NorteNor_xBlog_Articles> ViewArticleListByCategory(NorteNor_xBlog_Categorys CategoryItem, string Orderfld, int OrderType, int PageSize, string Feature)
        {
            string Orderfld_str = string.Empty;
            switch (Orderfld.ToLower())
            {
                case "time":
                    Orderfld_str = "PublishTime";
                    break;
                case "comment":
                    Orderfld_str = "CommentCount";
                    break;
                case "view":
                    Orderfld_str = "ViewCount";
                    break;
                case "title":
                    Orderfld_str = "Title";
                    break;
                case "random":
                    Orderfld_str = "newid()";
                    break;
                default:
                    Orderfld_str = "PublishTime";
                    break;
            }
            return NorteNor_xBlog_Articles.ViewArticleByCategory(CategoryItem, Orderfld_str, OrderType, PageSize, Feature.ToLower() == "yes" ? 1 : 0, baseModule.Settings_ModuleID, baseModule.Settings_EnablePublishTime, baseModule);
        }

        /// <summary>
        /// The enum form of the category list, including Title, with PublishTime for unknown
        /// values.
        /// </summary>
        public List<NorteNor_xBlog_Articles> ViewArticleListByCategory(NorteNor_xBlog_Categorys CategoryItem, int Orderfld, int OrderType, int PageSize, int Feature)
        {
            string Orderfld_str = string.Empty;
            switch (Orderfld)
            {
                case (int)Enum_ArticleOrder.PublishTime:
                    Orderfld_str = "PublishTime";
                    break;
                case (int)Enum_ArticleOrder.CommentCount:
                    Orderfld_str = "CommentCount";
                    break;
                case (int)Enum_ArticleOrder.ViewCount:
                    Orderfld_str = "ViewCount";
                    break;
                case (int)Enum_ArticleOrder.Title:
                    Orderfld_str = "Title";
                    break;
                default:
                    Orderfld_str = "PublishTime";
                    break;
            }
            return NorteNor_xBlog_Articles.ViewArticleByCategory(CategoryItem, Orderfld_str, OrderType, PageSize, Feature, baseModule.Settings_ModuleID, baseModule.Settings_EnablePublishTime, baseModule);
        }

        public List<NorteNor_xBlog_Articles> ViewArticleListByCategory(NorteNor_xBlog_Categorys CategoryItem, int Orderfld, int OrderType, int PageSize)
        {
            return ViewArticleListByCategory(CategoryItem, Orderfld, OrderType, PageSize, 0);
        }
        public List<NorteNor_xBlog_Articles> ViewArticleListByCategory(NorteNor_xBlog_Categorys CategoryItem, string Orderfld, int OrderType, int PageSize)
        {
            return ViewArticleListByCategory(CategoryItem, Orderfld, OrderType, PageSize, "No");
        }

        /// <summary>
        /// Uses the ModuleId argument, not the property, and passes baseModule for its settings.
        /// </summary>
        public List<NorteNor_xBlog_Articles> ViewArticleListByUpcoming(int ModuleId)
        {
            return NorteNor_xBlog_Articles.ViewArticleListByUpcoming(ModuleId, baseModule);
        }

        /// <summary>
        /// 分类面包屑
        /// </summary>
        /// <param name="ArticleItem"></param>
        /// <returns></returns>
        public List<NorteNor_xBlog_Categorys> GetCategoryBreadcrumb(NorteNor_xBlog_Articles ArticleItem)
        {
            // Root categories (ParentID 0 or below) are inserted at the front, and child
            // categories are appended. Relations [child X, root R, child Y] give [R, X, Y]. When
            // there are several roots, a later root goes before an earlier one.
            List<NorteNor_xBlog_Categorys> resultValue = new List<NorteNor_xBlog_Categorys>();
            List<NorteNor_xBlog_Category_Relationships> CategoryIds = NorteNor_xBlog_Category_Relationships.FindAllByArticleID(ArticleItem.ID);
            StringBuilder lblList = new StringBuilder();
            foreach (NorteNor_xBlog_Category_Relationships ritem in CategoryIds)
            {
                NorteNor_xBlog_Categorys CategoryItem = NorteNor_xBlog_Categorys.FindByID(ritem.CategoryID);
                if (CategoryItem != null && CategoryItem.ID > 0)
                {
                    if (CategoryItem.ParentID > 0)
                    {
                        resultValue.Add(CategoryItem);
                    }
                    else
                    {
                        resultValue.Insert(0, CategoryItem);
                    }
                }
            }
            return resultValue;
        }

        public String GetCategoryBreadcrumbString(NorteNor_xBlog_Articles ArticleItem)
        {
            String resultValue = string.Empty;
            List<NorteNor_xBlog_Categorys> CategoryBreadcrumb = GetCategoryBreadcrumb(ArticleItem);
            if (CategoryBreadcrumb != null && CategoryBreadcrumb.Count > 0)
            {
                // Each breadcrumb becomes an <li> with a link built by GoUrl(category).
                foreach (NorteNor_xBlog_Categorys item in CategoryBreadcrumb)
                {
                    resultValue += string.Format("<li><a href=\"{0}\">{1}</a></li>", GoUrl(item), item.Name);
                }
            }
            return resultValue;
        }

        /// <summary>
        /// 查找作者最后的文章
        /// </summary>
        /// <param name="AuthorID"></param>
        /// <returns></returns>
        public NorteNor_xBlog_Articles ViewAuthorByNewArticle(int AuthorID)
        {
            // Passes the author id and the settings module id to
            // NorteNor_xBlog_Articles.FindAuthorByNewArticle.
            return NorteNor_xBlog_Articles.FindAuthorByNewArticle(AuthorID, baseModule.Settings_ModuleID);
        }

        /// <summary>
        /// HTML按钮
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="ClassName"></param>
        /// <returns></returns>
        public string ViewHtmlButton(string Name, string ClassName)
        {
            return ViewHtmlButton(Name, ClassName, false);
        }

        public string ViewHtmlButton(string Name, bool Verification)
        {
            return ViewHtmlButton(Name, "CommandButton", Verification);
        }

        /// <summary>
        /// Renders a plain submit input that takes ViewButton's UniqueID as its name, so the form
        /// posts back as a click of the server button, and copies its OnClientClick. The label is
        /// looked up in the template's resource file. Verification adds lang="Submit" to the input.
        /// </summary>
        public string ViewHtmlButton(string Name, string ClassName, bool Verification)
        {
            Name = ViewLanguage(Name, Name);
            StringBuilder strResult = new StringBuilder();
            strResult.AppendFormat("<input type=\"submit\" class=\"{0}\"", ClassName);
            strResult.AppendFormat(" name=\"{0}\" id=\"{1}\" value=\"{2}\" OnClick=\"{4}\"  {3} />", ViewButton.UniqueID, ViewButton.ClientID, Name, Verification ? "lang=\"Submit\"" : "", ViewButton.OnClientClick);
            return strResult.ToString();
        }

        public string ViewHtmlButton(string Name)
        {
            return ViewHtmlButton(Name, "CommandButton", false);
        }

        /// <summary>
        /// A "Search" button with the "CommandButton" class and no verification.
        /// </summary>
        public string ViewHtmlButton()
        {
            return ViewHtmlButton("Search", "CommandButton");
        }

        /// <summary>
        /// The default name includes the settings module id, so several modules on one page get
        /// different names.
        /// </summary>
        public string ViewTextBox()
        {
            return ViewTextBox(String.Format("Text{0}", baseModule.Settings_ModuleID), "", 150, "NormalTextBox");
        }
        public string ViewTextBox(string Name)
        {
            return ViewTextBox(Name, "", 150, "NormalTextBox");
        }
        /// <summary>
        /// TextBox
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="DefaultValue"></param>
        /// <param name="Width"></param>
        /// <returns></returns>
        public string ViewTextBox(string Name, string DefaultValue, int Width, string ClassCss, string Attribute = "", String Autocomplete = "off")
        {
            // A width of 50 or below is replaced by 150: 40 gives 150 and 51 stays 51.
            // DefaultValue and Attribute are inserted unchanged, so callers encode the value
            // themselves.
            return string.Format("<input type=\"text\" id=\"{0}\" name=\"{0}\" autocomplete=\"{5}\" Value=\"{1}\" style=\"width:{2}px;\" class=\"{3}\" {4}/>"
                                    , Name
                                    , DefaultValue
                                    , Width > 50 ? Width : 150
                                    , ClassCss
                                    , Attribute
                                    , Autocomplete);
        }
        public string ViewSearchTextBox()
        {
            // Fills the box with the request's "Search" value, trimmed and attribute-encoded, and
            // adds the speech attribute and the Common.EnterClick script for ViewButton, so
            // ViewButton must be set first.
            string Name = string.Format("SctlText{0}", baseModule.Settings_ModuleID);
            string txtSearch = WebHelper.GetStringParam(HttpContext.Current.Request, "Search", string.Empty, true).Trim();
            return ViewTextBox(Name, HttpUtility.HtmlAttributeEncode(txtSearch), 180, "NormalTextBox", "x-webkit-speech " + Common.EnterClick(ViewButton.UniqueID));
        }
        /// <summary>
        /// TextArea
        /// </summary>
        /// <param name="DefaultValue"></param>
        /// <param name="Width"></param>
        /// <param name="Rows"></param>
        /// <returns></returns>
        public string ViewTextArea(string Name, string DefaultValue, int Width, int Rows)
        {
            return ViewTextArea(Name, DefaultValue, Width, Rows, "NormalTextBox", "");
        }
        public string ViewTextArea(string Name, string DefaultValue, int Width, int Rows, string ClassCss, string Attribute = "")
        {
            // The height is 15 pixels for each row, so Rows 4 gives 60px; the width is used as
            // given, with no minimum.
            return string.Format("<textarea id=\"{0}\" name=\"{0}\" autocomplete=\"off\" style=\"width:{2}px; height:{3}px;\" rows=\"{4}\" class=\"{5}\" {6}>{1}</textarea>"
                                        , Name
                                        , DefaultValue
                                        , Width
                                        , Rows * 15
                                        , Rows
                                        , ClassCss
                                        , Attribute);
        }

        /// <summary>
        /// A Verification of "email" gives the class "validate[custom[email]]". Required adds a
        /// required attribute whether or not a verification is given. The element id and name are
        /// "CtlTextArea" followed by the settings module id.
        /// </summary>
        public string ViewCommentTextArea(string Name, int Width, int Rows, bool Required, string Verification)
        {
            string _Required = string.Empty;
            string _ClassName = string.Empty;
            if (!string.IsNullOrEmpty(Verification))
            {
                _ClassName = string.Format("custom[{0}]", Verification);
                if (!Required)
                    _ClassName = string.Format("validate[{0}]", _ClassName);
                else
                {
                    _ClassName = string.Format("validate[{0}]", _ClassName);
                    _Required = " required=\"required\" ";
                }
            }
            else if (Required)
            {
                _Required = " required=\"required\" ";
            }
            return ViewTextArea(string.Format("CtlTextArea{0}", baseModule.Settings_ModuleID), "", Width, Rows, _ClassName, _Required);
        }

        public string ViewCommentTextArea(string Name, int Width, int Rows, bool Required)
        {
            return ViewCommentTextArea(Name, Width, Rows, Required, "");
        }
        public string ViewCommentTextArea(int Width, int Rows, bool Required)
        {
            return ViewCommentTextArea(string.Format("CtlTextArea{0}", baseModule.Settings_ModuleID), Width, Rows, Required, "");
        }
        public string ViewCommentTextArea(int Width, int Rows, string ClassCss)
        {
            // Adds " :required" to the given CSS class instead of a required attribute.
            return ViewTextArea(string.Format("CtlTextArea{0}", baseModule.Settings_ModuleID), "", Width, Rows, ClassCss + " :required", "");
        }
        public string ViewCommentTextArea(int Width, int Rows)
        {
            return ViewCommentTextArea(Width, Rows, "NormalTextBox");
        }

        public string ViewCommentTextBox(string Name, int Width)
        {
            return ViewCommentTextBox(Name, Width, "NormalTextBox");
        }
        public string ViewCommentTextBox(string Name, int Width, string ClassCss)
        {
            // The id and name are "CtlText" + Name + settings module id, so "Email" in module 12
            // gives "CtlTextEmail12", which matches what ViewCommentTextBox writes.
            return ViewTextBox(string.Format("CtlText{0}{1}", Name, baseModule.Settings_ModuleID), "", Width, ClassCss + " :required", "");
        }
        /// <summary>
        /// Builds the class and required attribute the same way as ViewCommentTextArea and passes
        /// Autocomplete through to ViewTextBox.
        /// </summary>
        public string ViewCommentTextBox(string Name, int Width, bool Required, string Verification, String Autocomplete = "off")
        {
            string _Required = string.Empty;
            string _ClassName = string.Empty;
            if (!string.IsNullOrEmpty(Verification))
            {
                _ClassName = string.Format("custom[{0}]", Verification);
                if (!Required)
                    _ClassName = string.Format("validate[{0}]", _ClassName);
                else
                {
                    _ClassName = string.Format("validate[{0}]", _ClassName);
                    _Required = " required=\"required\" ";
                }
            }
            else if (Required)
            {
                _Required = " required=\"required\" ";
            }
            return ViewTextBox(string.Format("CtlText{0}{1}", Name, baseModule.Settings_ModuleID), "", Width, _ClassName, _Required, Autocomplete);
        }
        public string ViewCommentTextBox(string Name, int Width, bool Required)
        {
            return ViewCommentTextBox(Name, Width, Required, "", "off");
        }
        
        /// <summary>
        /// An HTML5 email input named the same way as the comment text boxes, with browser email
        /// autocomplete and the same 150-pixel minimum rule.
        /// </summary>
        public string ViewCommentEmailBox(string Name, int Width, bool Required, string ClassCss)
        {
            string _Required = Required ? " required=\"required\" " : "";
            string _Name = string.Format("CtlText{0}{1}", Name, baseModule.Settings_ModuleID);
            return string.Format("<input type=\"email\" id=\"{0}\" name=\"{0}\" autocomplete=\"email\" Value=\"{1}\" style=\"width:{2}px;\" class=\"{3}\" {4}/>"
                                    , _Name
                                    , ""
                                    , Width > 50 ? Width : 150
                                    , ClassCss
                                    , _Required);
        }

        public string ViewRating(NorteNor_xBlog_Articles DataItem)
        {
            // LoadScript runs before ViewScript, so the rating script is registered before the
            // markup that uses it is produced.
            jRatingHelper rating = new jRatingHelper(baseModule);
            rating.LoadScript();
            return rating.ViewScript(DataItem);
        }


        /// <summary>
        /// 转换时间
        /// </summary>
        /// <param name="StringDateTime"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public string ConvertDateTitme(string StringDateTime, string format)
        {
            string result = StringDateTime;
            DateTime theDateTime1 = xUserTime.UtcTime();
            string[] formats = new string[] { "G", "g", "f", "F" };

            // Accepts only the exact "MM/dd/yyyy HH:mm:ss" pattern with the en-US culture; other
            // input is returned unchanged, and matching input is formatted with the invariant
            // culture.
            if (DateTime.TryParseExact(StringDateTime, "MM/dd/yyyy HH:mm:ss", new CultureInfo("en-US", false), DateTimeStyles.AllowWhiteSpaces, out theDateTime1))
            {
                result = theDateTime1.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
            }
            return result;
        }

        public string ConvertDate(string StringDate, string format)
        {
            string result = StringDate;
            DateTime theDateTime1 = xUserTime.UtcTime();
            string[] formats = new string[] { "G", "g", "f", "F" };

            // The date-only version, using the pattern "MM/dd/yyyy" and the same rule of returning
            // unparsed input unchanged.
            if (DateTime.TryParseExact(StringDate, "MM/dd/yyyy", new CultureInfo("en-US", false), DateTimeStyles.AllowWhiteSpaces, out theDateTime1))
            {
                result = theDateTime1.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
            }
            return result;
        }

        public string ViewUser(int UserID, string FieldName)
        {
            return ViewUser(UserID, FieldName, string.Empty);
        }
        public string ViewUser(int UserID, string FieldName, string DefaultValue)
        {
            // Looks the user up in the hosting module's portal, so this needs baseModule.
            UserInfo user = new UserController().GetUser(baseModule.PortalId, UserID);
            return ViewUser(user, FieldName, DefaultValue);
        }
        public string ViewUser(UserInfo uInfo, string FieldName)
        {
            return ViewUser(uInfo, FieldName, string.Empty);
        }
        /// <summary>
        /// Supports username, email, firstname, lastname and displayname, in any letter case. A
        /// missing user, a UserID of 0 or below, or an unknown field give DefaultValue.
        /// </summary>
        public string ViewUser(UserInfo uInfo, string FieldName, string DefaultValue)
        {
            string resultValue = DefaultValue;
            if (uInfo != null && uInfo.UserID > 0 && !string.IsNullOrEmpty(FieldName))
            {
                switch (FieldName.ToLower())
                {
                    case "username":
                        resultValue = uInfo.Username;
                        break;
                    case "email":
                        resultValue = uInfo.Email;
                        break;
                    case "firstname":
                        resultValue = uInfo.FirstName;
                        break;
                    case "lastname":
                        resultValue = uInfo.LastName;
                        break;
                    case "displayname":
                        resultValue = uInfo.DisplayName;
                        break;
                    default:
                        resultValue = DefaultValue;
                        break;
                }
            }
            return resultValue;
        }


        public string ViewUserProfile(int UserID, string FieldName)
        {
            return ViewUserProfile(UserID, FieldName, string.Empty);
        }
        public string ViewUserProfile(int UserID, string FieldName, string DefaultValue)
        {
            UserInfo user = new UserController().GetUser(baseModule.PortalId, UserID);
            return ViewUserProfile(user, FieldName, DefaultValue);
        }
        public string ViewUserProfile(UserInfo uInfo, string FieldName)
        {
            return ViewUserProfile(uInfo, FieldName, string.Empty);
        }
        /// <summary>
        /// Reads any profile property by name and uses DefaultValue when the property is empty.
        /// </summary>
        public string ViewUserProfile(UserInfo uInfo, string FieldName, string DefaultValue)
        {
            string resultValue = DefaultValue;
            if (uInfo != null && uInfo.UserID > 0 && !string.IsNullOrEmpty(FieldName))
            {
                string ResultFieldName = uInfo.Profile.GetPropertyValue(FieldName);
                if (!string.IsNullOrEmpty(ResultFieldName))
                {
                    resultValue = ResultFieldName;
                }
            }
            return resultValue;
        }

        /// <summary>
        /// A UserID of 0 or below is not looked up; an empty UserInfo is passed on instead.
        /// </summary>
        public string ViewUserPic(int UserID)
        {
            if (UserID > 0)
            {
                return ViewUserPic(new UserController().GetUser(baseModule.PortalId, UserID));
            }
            else
            {
                return ViewUserPic(new UserInfo());
            }
        }

        public string ViewUserPic(UserInfo uInfo)
        {
            // Each overload adds a different query suffix to the placeholder image, so the URL
            // shows which path produced it.
            String resultUrl = FullPortalUrl(string.Format("{0}Resource/images/no_user.png?UserInfo", baseModule.ModulePath));
            if (uInfo != null && uInfo.UserID > 0)
            {
                resultUrl = ViewUserPic(uInfo.Email);
            }
            return resultUrl;
        }
        public string ViewUserPic(NorteNor_xBlog_Comments Comment)
        {
            String resultUrl = FullPortalUrl(string.Format("{0}Resource/images/no_user.png?Comment", baseModule.ModulePath));
            if (Comment != null && Comment.ID > 0)
            {
                resultUrl = ViewUserPic(Comment.Email);
            }
            return resultUrl;
        }

        /// <summary>
        /// With no email, the result is the absolute placeholder. Otherwise a Gravatar URL is built
        /// from the lowercase 32-character MD5 of the trimmed, lowercased address. The size
        /// defaults to 62, and the default-image and rating enums are written by name. Unset
        /// settings give "s=62&amp;d=mp&amp;r=R".
        /// </summary>
        public string ViewUserPic(string EmailAddress)
        {
            String resultUrl = string.Format("{0}Resource/images/no_user.png?EmailAddress", baseModule.ModulePath);
            if (resultUrl.ToLower().IndexOf("http://") < 0 && resultUrl.ToLower().IndexOf("https://") < 0)
            {
                resultUrl = FullPortalUrl(resultUrl);
            }
            if (!string.IsNullOrEmpty(EmailAddress))
            {
                EnumAvatarRating Rating = (EnumAvatarRating)(xBlog_Settings["xBlog_AvatarRating"] != null && !string.IsNullOrEmpty(xBlog_Settings["xBlog_AvatarRating"].ToString()) ? (Convert.ToInt32(xBlog_Settings["xBlog_AvatarRating"])) : (int)EnumAvatarRating.R);
                EnumDefaultAvatar DefaultAvatar = (EnumDefaultAvatar)(xBlog_Settings["xBlog_DefaultAvatar"] != null && !string.IsNullOrEmpty(xBlog_Settings["xBlog_DefaultAvatar"].ToString()) ? (Convert.ToInt32(xBlog_Settings["xBlog_DefaultAvatar"])) : (int)EnumDefaultAvatar.mp);
                int iSize = (xBlog_Settings["xBlog_AvatarSize"] != null && !string.IsNullOrEmpty(xBlog_Settings["xBlog_AvatarSize"].ToString()) ? (Convert.ToInt32(xBlog_Settings["xBlog_AvatarSize"])) : 62);
                EmailAddress = Common.md5(EmailAddress.ToLower().Trim(), 32).ToLower();
                resultUrl = string.Format("{4}://www.gravatar.com/avatar/{0}?s={1}&d={2}&r={3}", EmailAddress, iSize, DefaultAvatar, Rating, IsSSL ? "https" : "http");
            }
            return resultUrl;
        }

        public String ViewAuthorPic(AuthorEntity Author)
        {
            return ViewAuthorPic(Author.CreateUser);
        }
        public String ViewAuthorPic(NorteNor_xBlog_Articles DataItem)
        {
            return ViewAuthorPic(DataItem.CreateUser);
        }
        /// <summary>
        /// The avatar type defaults to GravatarProfile. With the Gravatar type and a comment email,
        /// the email is used. Otherwise, for a registered commenter, GravatarProfile goes to
        /// ViewAuthorPic2 and Profile goes to ViewAuthorPic. The Gravatar type with no email ends
        /// at the placeholder.
        /// </summary>
        public String ViewAuthorPic(NorteNor_xBlog_Comments DataItem)
        {
            String resultUrl = FullPortalUrl(string.Format("{0}Resource/images/no_user.png?CommentData", baseModule.ModulePath));
            int xBlog_AvatarType = (baseModule.xBlog_Settings["xBlog_AvatarType"] != null ? (Convert.ToInt32(baseModule.xBlog_Settings["xBlog_AvatarType"])) : (int)EnumAvatarType.GravatarProfile);
            if (DataItem != null && DataItem.ID > 0)
            {
                if (!string.IsNullOrEmpty(DataItem.Email) && xBlog_AvatarType == (int)EnumAvatarType.Gravatar)
                {
                    return ViewUserPic(DataItem.Email);
                }
                else if (DataItem.UserID > 0)
                {
                    UserInfo AuthorInfo = new UserController().GetUser(baseModule.PortalId, DataItem.UserID);
                    if (xBlog_AvatarType == (int)EnumAvatarType.GravatarProfile)
                    {
                        return ViewAuthorPic2(AuthorInfo);
                    }
                    else if (xBlog_AvatarType == (int)EnumAvatarType.Profile)
                    {
                        return ViewAuthorPic(AuthorInfo);
                    }
                }
            }
            return resultUrl;
        }

        public String ViewAuthorPic(int AuthorID)
        {
            UserInfo user = new UserController().GetUser(baseModule.PortalId, AuthorID);
            return ViewAuthorPic(user);
        }
        /// <summary>
        /// With the Profile type, the user's Photo profile value must be a positive file id, and
        /// the URL comes from UserProfilePicFormattedUrl formatted with the user id and the size
        /// twice. If that throws, the exception message is added to the placeholder URL. A user
        /// with no photo keeps the placeholder.
        /// </summary>
        public String ViewAuthorPic(UserInfo AuthorInfo)
        {
            String resultUrl = FullPortalUrl(string.Format("{0}Resource/images/no_user.png?AuthorInfo", baseModule.ModulePath));
            if (AuthorInfo != null && AuthorInfo.UserID > 0)
            {
                int xBlog_AvatarType = (baseModule.xBlog_Settings["xBlog_AvatarType"] != null ? (Convert.ToInt32(baseModule.xBlog_Settings["xBlog_AvatarType"])) : (int)EnumAvatarType.GravatarProfile);
                if (xBlog_AvatarType == (int)EnumAvatarType.GravatarProfile)
                {
                    resultUrl = ViewAuthorPic2(AuthorInfo);
                }
                else if (xBlog_AvatarType == (int)EnumAvatarType.Profile)
                {
                    string PhotoValue = ViewUserProfile(AuthorInfo, "Photo");
                    int PhotoNo = 0;
                    if (!string.IsNullOrEmpty(PhotoValue) && int.TryParse(PhotoValue.Trim(), out PhotoNo) && PhotoNo > 0)
                    {
                        string filenameContent = string.Empty;
                        try
                        {
                            int iSize = (xBlog_Settings["xBlog_AvatarSize"] != null && !string.IsNullOrEmpty(xBlog_Settings["xBlog_AvatarSize"].ToString()) ? (Convert.ToInt32(xBlog_Settings["xBlog_AvatarSize"])) : 62);
                            resultUrl = String.Format(DotNetNuke.Common.Globals.UserProfilePicFormattedUrl(), AuthorInfo.UserID, iSize, iSize);
                        }
                        catch (Exception e1)
                        {
                            resultUrl = resultUrl + "?ex=" + e1.Message + filenameContent;
                        }
                    }
                }
                else if (xBlog_AvatarType == (int)EnumAvatarType.Gravatar)
                {
                    if (!string.IsNullOrEmpty(AuthorInfo.Email))
                    {
                        resultUrl = ViewUserPic(AuthorInfo.Email);
                    }
                }
            }
            return resultUrl;
        }

        /// <summary>
        /// Uses the profile picture when Photo holds a positive file id, and uses the Gravatar URL
        /// when there is no photo or the lookup throws. A null or unsaved user gives an empty
        /// string, not the placeholder.
        /// </summary>
        public string ViewAuthorPic2(UserInfo AuthorInfo)
        {
            string Photo = string.Empty;
            if (AuthorInfo != null && AuthorInfo.UserID > 0)
            {
                Photo = AuthorInfo.Profile.GetPropertyValue("Photo");
                int PhotoNo = 0;
                if (!string.IsNullOrEmpty(Photo) && int.TryParse(Photo.Trim(), out PhotoNo) && PhotoNo > 0)
                {
                    try
                    {
                        int iSize = (xBlog_Settings["xBlog_AvatarSize"] != null && !string.IsNullOrEmpty(xBlog_Settings["xBlog_AvatarSize"].ToString()) ? (Convert.ToInt32(xBlog_Settings["xBlog_AvatarSize"])) : 62);
                        Photo = DotNetNuke.Framework.ServiceLocator<IUserController, UserController>.Instance.GetUserProfilePictureUrl(AuthorInfo.UserID, iSize, iSize);
                    }
                    catch
                    {
                        Photo = ViewUserPic(AuthorInfo.Email);
                    }
                }
                else
                {
                    Photo = ViewUserPic(AuthorInfo.Email);
                }
            }
            return Photo;
        }

        public String ViewAuthorBiography(AuthorEntity Author)
        {
            return ViewAuthorBiography(Author.CreateUser);
        }

        /// <summary>
        /// The biography profile property is stored encoded and is HTML-decoded here; a missing
        /// user or an empty value gives an empty string.
        /// </summary>
        public String ViewAuthorBiography(UserInfo AuthorInfo)
        {
            string _Biography = string.Empty;
            if (AuthorInfo != null && AuthorInfo.UserID > 0)
            {
                _Biography = AuthorInfo.Profile.GetPropertyValue("Biography");
                if (string.IsNullOrEmpty(_Biography))
                {
                    _Biography = string.Empty;
                }
            }
            return HttpUtility.HtmlDecode(_Biography);
        }

        public String ViewAuthorBiography(NorteNor_xBlog_Articles DataItem)
        {
            return ViewAuthorBiography(DataItem.CreateUser);
        }

        public String ViewAuthorBiography(int AuthorID)
        {
            UserInfo user = new UserController().GetUser(baseModule.PortalId, AuthorID);
            return ViewAuthorBiography(user);
        }

        /// <summary>
        /// Takes a link stored in the article's options and resolves it with ViewLinkUrl, which
        /// returns DefaultValue when nothing is stored.
        /// </summary>
        public string PictureUrl(NorteNor_xBlog_Articles DataItem, string FieldName, string DefaultValue)
        {
            string _ValueInfo = Convert.ToString(ViewItemSetting(DataItem, FieldName, ""));
            return ViewLinkUrl(_ValueInfo, DefaultValue);
        }

        public string PictureUrl(NorteNor_xBlog_Categorys DataItem, string FieldName, string DefaultValue)
        {
            string _ValueInfo = Convert.ToString(ViewCategorySetting(DataItem, FieldName, ""));
            return ViewLinkUrl(_ValueInfo, DefaultValue);
        }

        /// <summary>
        /// Resolves a stored link value. Empty or "0" gives DefaultValue. A value starting with
        /// "FileID=" is looked up through the DotNetNuke file manager. A value starting with
        /// "MediaID=" is looked up as a blog media record. "TabID=" becomes a NavigateURL for that
        /// tab. Anything else is returned as is. When the id part does not parse or resolve,
        /// DefaultValue is kept.
        /// </summary>
        public string ViewLinkUrl(string UrlValue, string DefaultValue, int PortalId)
        {
            if (!string.IsNullOrEmpty(UrlValue) && UrlValue != "0")
            {
                if (UrlValue.IndexOf("FileID=", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    int pFileID = 0;
                    if (int.TryParse(UrlValue.Replace("FileID=", ""), out pFileID) && pFileID > 0)
                    {
                        DotNetNuke.Services.FileSystem.IFileInfo FileInfo = DotNetNuke.ComponentModel.ComponentBase<DotNetNuke.Services.FileSystem.IFileManager, DotNetNuke.Services.FileSystem.FileManager>.Instance.GetFile(pFileID);
                        if (FileInfo != null && FileInfo.FileId > 0)
                        {
                            // Only the file name is path-encoded; the folder is put between the
                            // portal home directory and the name as stored.
                            DefaultValue = String.Format("{0}{1}{2}", xBlog_PortalSettings.HomeDirectory, FileInfo.Folder, CurrentContext.Server.UrlPathEncode(FileInfo.FileName));
                        }
                    }
                }
                else if (UrlValue.IndexOf("MediaID=", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    int pMediaID = 0;
                    if (int.TryParse(UrlValue.Replace("MediaID=", ""), out pMediaID) && pMediaID > 0)
                    {
                        NorteNor_xBlog_Multimedia MultimediaItem = NorteNor_xBlog_Multimedia.FindByID(pMediaID);
                        if (MultimediaItem != null && MultimediaItem.ID > 0)
                        {
                            // Here the whole home-directory-plus-path string is path-encoded, not
                            // just the file name.
                            DefaultValue = CurrentContext.Server.UrlPathEncode(String.Format("{0}{1}", xBlog_PortalSettings.HomeDirectory, MultimediaItem.FilePath));
                        }
                    }
                }
                else if (UrlValue.IndexOf("TabID=", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // Convert.ToInt32 throws when the text after "TabID=" is not a number.
                    DefaultValue = DotNetNuke.Common.Globals.NavigateURL(Convert.ToInt32(UrlValue.Replace("TabID=", "")), false, xBlog_PortalSettings, Null.NullString, "", "");
                }
                else
                {
                    DefaultValue = UrlValue;
                }
            }
            return DefaultValue;
        }
        public string ViewLinkUrl(string UrlValue, string DefaultValue)
        {
            return ViewLinkUrl(UrlValue, DefaultValue, this.baseModule.Settings_PortalID);
        }


        /// <summary>
        /// 编辑链接
        /// </summary>
        /// <param name="UrlValue"></param>
        /// <returns></returns>
        public string ViewLinkUrl(string UrlValue)
        {
            String _DefaultValue = string.Empty;
            // A placeholder image is used as the default only when the value contains "MediaID="
            // somewhere; other values default to an empty string.
            if (UrlValue.IndexOf("MediaID=", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                _DefaultValue = string.Format("{0}Resource/images/no_image.png", ModulePath);
            }
            return ViewLinkUrl(UrlValue, _DefaultValue, this.baseModule.Settings_PortalID);
        }

        public String ViewReplyButton(NorteNor_xBlog_Comments Comment, String Title)
        {
            Title = ViewLanguage(Title, "Reply");
            // The user name is HTML-decoded, escaped for JavaScript, then attribute-encoded, so it
            // fits safely inside the single-quoted Reply() argument in the onclick attribute; the
            // label falls back to "Reply".
            return string.Format("<a href=\"#comment_form\" onclick=\"Reply('{0}',{1})\">{2}</a>", HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlDecode(Comment.UserName))), Comment.ID, Title);
        }

        public object ViewSetting(string Name, object DefaultValue)
        {
            return this.IsModule ? baseModule.ViewSetting(Name, DefaultValue) : basePage.ViewSetting(Name, DefaultValue);
        }

        /// <summary>
        /// Reads the setting from the module or the page; every SEO-name lookup in this class goes
        /// through here.
        /// </summary>
        public T ViewSettingT<T>(string Name, T DefaultValue)
        {
            return this.IsModule ? baseModule.ViewSettingT<T>(Name, DefaultValue) : basePage.ViewSettingT<T>(Name, DefaultValue);
        }
        public object ViewSkinSetting(string Name, object DefaultValue)
        {
            string _Name = baseModule.SettingsFormat(baseModule.Settings_SkinName, Name);
            // The key is built by SettingsFormat from the skin name and Name. DefaultValue must
            // not be null, because its runtime type decides how Common.FormatValue converts the
            // stored text.
            return (baseModule.xBlog_Settings[_Name] != null ? Common.FormatValue(baseModule.xBlog_Settings[_Name].ToString(), DefaultValue.GetType()) : DefaultValue);
        }

        public T ViewSkinSettingT<T>(string Name, T DefaultValue)
        {
            object _Value = ViewSkinSetting(Name, DefaultValue);
            return (T)Convert.ChangeType(_Value, typeof(T));
        }

        public object ViewEffectSetting(string Name, object DefaultValue)
        {
            String Formatvalue = this.baseModule.SettingsFormat(baseModule.Settings_EffectName, Name);
            // Reads the module's own Settings, not xBlog_Settings, under a key built from the
            // effect name.
            return (this.baseModule.Settings[Formatvalue] != null ? ConvertTo.FormatValue(this.baseModule.Settings[Formatvalue].ToString(), DefaultValue.GetType()) : DefaultValue);
        }

        public T ViewEffectSettingT<T>(string Name, object DefaultValue)
        {
            return (T)Convert.ChangeType(ViewEffectSetting(Name, DefaultValue), typeof(T));
        }

        public object ViewSkinEffectSetting(string Name, object DefaultValue)
        {
            string _Name = baseModule.SettingsFormat(baseModule.Settings_SkinEffectName, Name);
            // Reads xBlog_Settings under a key built from the skin-effect name, converting with
            // ConvertTo.FormatValue to the type of DefaultValue.
            return (baseModule.xBlog_Settings[_Name] != null ? ConvertTo.FormatValue(baseModule.xBlog_Settings[_Name].ToString(), DefaultValue.GetType()) : DefaultValue);
        }

        public T ViewSkinEffectSettingT<T>(string Name, object DefaultValue)
        {
            return (T)Convert.ChangeType(ViewSkinEffectSetting(Name, DefaultValue), typeof(T));
        }

        public object ViewItemSetting(NorteNor_xBlog_Articles DataItem,string Name, object DefaultValue)
        {
            return ViewItemSettingByStatic(DataItem, Name, DefaultValue);
        }

        public T ViewItemSettingT<T>(NorteNor_xBlog_Articles DataItem, string Name, object DefaultValue)
        {
            // Convert.ChangeType turns the stored option into T, so a stored "True" becomes true
            // for bool.
            return (T)Convert.ChangeType(ViewItemSetting(DataItem, Name, DefaultValue), typeof(T));
        }

        /// <summary>
        /// Static so it can be used without a TemplateFormat. It deserializes the article's Options
        /// into key/value pairs and matches the key case-insensitively. Any failure during
        /// deserialization or lookup is caught, and DefaultValue is returned, as it is for a null
        /// item, an unsaved item or empty options.
        /// </summary>
        public static object ViewItemSettingByStatic(NorteNor_xBlog_Articles DataItem, string Name, object DefaultValue)
        {
            object _Value = DefaultValue;
            if (DataItem != null && DataItem.ID > 0 && !string.IsNullOrEmpty(DataItem.Options))
            {
                try
                {
                    List<KeyValueEntity> Items = ConvertTo.Deserialize<List<KeyValueEntity>>(DataItem.Options);
                    KeyValueEntity rItem = Items.Find(r1 => r1.Key.ToLower() == Name.ToLower());
                    if (rItem != null && !string.IsNullOrEmpty(rItem.Key))
                    {
                        _Value = rItem.Value;
                    }
                }
                catch
                {
                }
            }
            return _Value;
        }

        public object ViewCategorySetting(NorteNor_xBlog_Categorys DataItem, string Name, object DefaultValue)
        {
            return ViewCategorySettingByStatic(DataItem, Name, DefaultValue);
        }

        public T ViewCategorySettingT<T>(NorteNor_xBlog_Categorys DataItem, string Name, object DefaultValue)
        {
            return (T)Convert.ChangeType(ViewCategorySetting(DataItem, Name, DefaultValue), typeof(T));
        }

        /// <summary>
        /// Category options are read the same way as article options, with the same
        /// case-insensitive key match and DefaultValue on any failure.
        /// </summary>
        public static object ViewCategorySettingByStatic(NorteNor_xBlog_Categorys DataItem, string Name, object DefaultValue)
        {
            object _Value = DefaultValue;
            if (DataItem != null && DataItem.ID > 0 && !string.IsNullOrEmpty(DataItem.Options))
            {
                try
                {
                    List<KeyValueEntity> Items = ConvertTo.Deserialize<List<KeyValueEntity>>(DataItem.Options);
                    KeyValueEntity rItem = Items.Find(r1 => r1.Key.ToLower() == Name.ToLower());
                    if (rItem != null && !string.IsNullOrEmpty(rItem.Key))
                    {
                        _Value = rItem.Value;
                    }
                }
                catch
                {
                }
            }
            return _Value;
        }

        public NorteNor_xBlog_Categorys ViewCategoryItem(List<NorteNor_xBlog_Categorys> list, int Index)
        {
            // An index at or past the end, or an empty or null list, gives a new empty category
            // instead of throwing.
            if (list != null && list.Count > 0 && list.Count > Index)
            {
                return list[Index];
            }
            return new NorteNor_xBlog_Categorys();
        }

        #region 获取请求QueryString整数值



        /// <summary>
        /// 请求QS
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="errorReturn"></param>
        /// <returns></returns>
        public int GetIntParam(string paramName, int errorReturn)
        {
            // Reads the module's Request, so this needs baseModule.
            return WebHelper.GetIntParam(baseModule.Request, paramName, errorReturn);
        }

        public string GetStringParam(string paramName, string errorReturn)
        {
            return WebHelper.GetStringParam(this.baseModule.Request, paramName, errorReturn, true);
        }

        #endregion

        #region 语言相关

        public string ViewResourceText(string Title, string DefaultValue)
        {
            return ViewResourceText(Title, DefaultValue, "Text", this.baseModule.LocalResourceFile);
        }

        public String ViewLanguage(string Title, string DefaultValue)
        {
            // The template's resource file is ModulePath + "App_LocalResources/" + TemplateName +
            // ".ascx.resx"; the template "Default" gives
            // ".../App_LocalResources/Default.ascx.resx".
            String relativefileName = String.Format("{0}App_LocalResources/{1}.ascx.resx", this.baseModule.ModulePath, TemplateName);
            return this.ViewResourceText(Title, DefaultValue, "Text", relativefileName);
        }

        public string ViewResourceText(string Title, string DefaultValue, string Extension, string LocalResourceFile)
        {
            // The key is Title + "." + Extension, for example "Reply.Text"; a missing or empty
            // string gives DefaultValue.
            string resultValue = Localization.GetString(string.Format("{0}.{1}", Title, Extension), LocalResourceFile);
            if (string.IsNullOrEmpty(resultValue))
            {
                resultValue = DefaultValue;
            }
            return resultValue;
        }
        #endregion

        #region Ajax 相关

        /// <summary>
        /// 前台调用使用的通用参数
        /// </summary>
        public string AjaxParameters
        {
            get
            {
                // Starts and ends with a space so it can be placed inside an element tag, and
                // gives client script the ids and the absolute module path.
                return string.Format(" data-moduleid=\"{0}\" data-tabid=\"{1}\" data-portalid=\"{2}\" data-modulepath=\"{3}\" ", Settings_ModuleID, Settings_TabID, Settings_PortalID, this.FullPortalUrl(ModulePath));
            }
        }

        #endregion

        public List<DateTime> FindMonthByArticles(List<NorteNor_xBlog_Articles> Articles)
        {
            List<DateTime> MonthItems = new List<DateTime>();
            foreach (NorteNor_xBlog_Articles Article in Articles)
            {
                // Each article becomes the first day of its publish month. IndexOf uses DateTime
                // equality, which keeps one entry per month, and the list is then sorted newest
                // first.
                if (MonthItems.IndexOf(new DateTime(Article.PublishTime.Year, Article.PublishTime.Month, 1)) < 0)
                {
                    MonthItems.Add(new DateTime(Article.PublishTime.Year, Article.PublishTime.Month, 1));
                }
            }
            List<DateTime> result = MonthItems.OrderByDescending(x => x).ToList();
            return result;
        }

        public List<DateTime> FindDayByArticles(List<NorteNor_xBlog_Articles> Articles)
        {
            List<DateTime> DayItems = new List<DateTime>();
            foreach (NorteNor_xBlog_Articles Article in Articles)
            {
                // One entry per publish day, kept in the order the days first appear, not sorted.
                if (DayItems.IndexOf(new DateTime(Article.PublishTime.Year, Article.PublishTime.Month, Article.PublishTime.Day)) < 0)
                {
                    DayItems.Add(new DateTime(Article.PublishTime.Year, Article.PublishTime.Month, Article.PublishTime.Day));
                }
            }
            return DayItems.ToList();
        }

        public List<NorteNor_xBlog_Articles> FindArticlesByMonth(List<NorteNor_xBlog_Articles> Articles, DateTime CurrentTime)
        {
            List<NorteNor_xBlog_Articles> MonthItems = new List<NorteNor_xBlog_Articles>();
            foreach (NorteNor_xBlog_Articles Article in Articles)
            {
                // Comparing "yyyyMM" strings matches on year and month and ignores the rest of
                // CurrentTime.
                if (Article.PublishTime.ToString("yyyyMM") == CurrentTime.ToString("yyyyMM"))
                {
                    MonthItems.Add(Article);
                }
            }
            return MonthItems;
        }

        public string GoFilterUrlByQ1774(string Letter)
        {
            // Navigates to the portal's active tab, not the settings tab, adding "Letter="
            // followed by the given letter.
            String GoUrl = DotNetNuke.Common.Globals.NavigateURL(xBlog_PortalSettings.ActiveTab.TabID, xBlog_PortalSettings, "", String.Format("{0}={1}", "Letter", Letter));
            return FullPortalUrl(GoUrl);
        }

        public List<NorteNor_xBlog_Categorys> FindCategorysByArticle(NorteNor_xBlog_Articles DataItem)
        {
            List<NorteNor_xBlog_Categorys> result = new List<NorteNor_xBlog_Categorys>();
            // Keeps the order of the relationship rows and skips ids that no longer resolve.
            List<NorteNor_xBlog_Category_Relationships> CategoryIds = NorteNor_xBlog_Category_Relationships.FindAllByArticleID(DataItem.ID);
            StringBuilder lblList = new StringBuilder();
            foreach (NorteNor_xBlog_Category_Relationships ritem in CategoryIds)
            {
                NorteNor_xBlog_Categorys CategoryItem = NorteNor_xBlog_Categorys.FindByID(ritem.CategoryID);
                if (CategoryItem != null && CategoryItem.ID > 0)
                {
                    result.Add(CategoryItem);
                }
            }
            return result;
        }

        public NorteNor_xBlog_Categorys FindCategoryItemByArticle(NorteNor_xBlog_Articles DataItem, bool IsTop)
        {
            List<NorteNor_xBlog_Categorys> CategoryItems = FindCategorysByArticle(DataItem);
            if (CategoryItems != null && CategoryItems.Count > 0)
            {
                NorteNor_xBlog_Categorys CategoryItem = new NorteNor_xBlog_Categorys();
                if (IsTop)
                {
                    // Takes the first root category of the article, or with IsTop false the first
                    // child category; when none exists, a new empty category is returned.
                    CategoryItem = CategoryItems.Find(r => r.ParentID == 0);
                }
                else
                {
                    CategoryItem = CategoryItems.Find(r => r.ParentID > 0);
                }
                if (CategoryItem != null && CategoryItem.ID > 0)
                    return CategoryItem;
            }
            return new NorteNor_xBlog_Categorys();
        }

        public List<NorteNor_xBlog_Categorys> FindCategoryByID_Q3284(int CategoryID)
        {
            List<NorteNor_xBlog_Categorys> Items = new List<NorteNor_xBlog_Categorys>();
            // Returns the parent (when one exists and resolves) followed by the category, so the
            // path covers two levels at most; an unknown id gives an empty list.
            NorteNor_xBlog_Categorys CategoryItem = NorteNor_xBlog_Categorys.FindByID(CategoryID);
            if (CategoryItem != null && CategoryItem.ID > 0)
            {
                if (CategoryItem.ParentID > 0)
                {
                    NorteNor_xBlog_Categorys ParentItem = NorteNor_xBlog_Categorys.FindByID(CategoryItem.ParentID);
                    if (ParentItem != null && ParentItem.ID > 0)
                    {
                        Items.Add(ParentItem);
                    }
                }
                Items.Add(CategoryItem);
            }
            return Items;
        }

        public NorteNor_xBlog_Categorys FindCategoryByID(object CategoryID)
        {
            // Delegates to Entity<NorteNor_xBlog_Categorys>.FindByKeyForEdit with the key object
            // passed through unchanged.
            return Entity<NorteNor_xBlog_Categorys>.FindByKeyForEdit(CategoryID);
        }

        /// <summary>
        /// Whether a user is signed in (the article view's login-to-comment state).
        /// </summary>
        public bool IsLogin()
        {
            // A page-hosted instance, with no module, always reports not signed in.
            return baseModule != null && baseModule.UserId > 0;
        }

        /// <summary>
        /// Approved replies under a comment of the article view (View_Article_Info.GetComments).
        /// </summary>
        public List<NorteNor_xBlog_Comments> GetComments(int ParentID)
        {
            // Replies are loaded only when the host module is a View_Article_Info; any other host
            // gets an empty list.
            View_Article_Info view = baseModule as View_Article_Info;
            return view != null ? view.GetComments(ParentID) : new List<NorteNor_xBlog_Comments>();
        }
    }
}
