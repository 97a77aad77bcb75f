
/*
 * Builds search-friendly URLs for articles and categories through DotNetNuke's
 * Globals.FriendlyUrl. Each has one overload for a basePortalModule host and one for a BasePage
 * host, with the same steps. A URL is made from an optional ID query parameter, a slug, the target
 * tab, and a language parameter when the current culture differs from the portal's default. The
 * slug comes from the item's FriendlyUrl or is derived from its title or name, and the slug plus
 * ".aspx" becomes the page name. Article URLs go to the tab chosen by ViewTabID and resolved by
 * ViewTabInfo, while category URLs always use the host's own tab.
 */
namespace NorteNor.Modules.xBlog
{
    public class CommonFriendlyUrls
    {
        /// <summary>
        /// 构建文章化链接
        /// </summary>
        /// <param name="DataItem">文章实体</param>
        /// <param name="pmb">基础类</param>
        /// <returns></returns>
        public static string ArticleFriendlyUrl(NorteNor_xBlog_Articles DataItem, basePortalModule pmb)
        {
            string DNNString = string.Empty;
            string ParameterString = string.Empty;
            // The ID parameter is added when DisplayArticleID is on or the article has no stored
            // slug, but it is still left out when Settings_Seo_UrlParameterName is empty. E.g. the
            // name "ArticleID" and ID 42 give "&ArticleID=42".
            if (pmb.ViewSettingT<bool>("SEOSettings.DisplayArticleID", true) || string.IsNullOrEmpty(DataItem.FriendlyUrl))
            {
                ParameterString = !string.IsNullOrEmpty(pmb.Settings_Seo_UrlParameterName) ? string.Format("&{0}={1}", pmb.Settings_Seo_UrlParameterName, DataItem.ID) : "";
            }
            //使用变量记录唯一友好链接
            string FriendlySlug = DataItem.FriendlyUrl;
            //检索绑定详细页
            int TabId = ViewTabID(pmb);
            //创建用于显示的标题路径
            if (string.IsNullOrEmpty(FriendlySlug))
            {
                // The derived slug is used only when no stored slug exists. The ID-parameter check
                // above already ran on the stored value.
                FriendlySlug = Common.CreateFriendlySlugTitle(DataItem.Title);
            }
            //根据当前系统的默认语言来判断是否启用新的链接地址格式
            if (pmb.PortalSettings != null && pmb.PortalSettings.DefaultLanguage != Common.GetCurrentCulture())
                DNNString = DotNetNuke.Common.Globals.ApplicationURL(TabId) + "&language=" + Common.GetCurrentCulture() + ParameterString;
            else DNNString = DotNetNuke.Common.Globals.ApplicationURL(TabId) + ParameterString;
            // The same TabId feeds ApplicationURL and ViewTabInfo, so the tab object passed here
            // describes the tab named in the query string.
            return DotNetNuke.Common.Globals.FriendlyUrl(ViewTabInfo(pmb, TabId), DNNString, string.Format("{0}.aspx", FriendlySlug), pmb.PortalSettings);
        }

        /// <summary>
        /// 构建文章化链接
        /// </summary>
        /// <param name="DataItem">文章实体</param>
        /// <param name="bPage">基础类</param>
        /// <returns></returns>
        public static string ArticleFriendlyUrl(NorteNor_xBlog_Articles DataItem, BasePage bPage)
        {
            string DNNString = string.Empty;
            string ParameterString = string.Empty;
            if (bPage.ViewSettingT<bool>("SEOSettings.DisplayArticleID", true) || string.IsNullOrEmpty(DataItem.FriendlyUrl))
            {
                ParameterString = !string.IsNullOrEmpty(bPage.Settings_Seo_UrlParameterName) ? string.Format("&{0}={1}", bPage.Settings_Seo_UrlParameterName, DataItem.ID) : "";
            }
            //使用变量记录唯一友好链接
            string FriendlySlug = DataItem.FriendlyUrl;
            //检索绑定详细页
            int TabId = ViewTabID(bPage);
            //创建用于显示的标题路径
            if (string.IsNullOrEmpty(FriendlySlug))
            {
                FriendlySlug = Common.CreateFriendlySlugTitle(DataItem.Title);
            }
            //根据当前系统的默认语言来判断是否启用新的链接地址格式
            if (bPage.PortalSettings != null && bPage.PortalSettings.DefaultLanguage != Common.GetCurrentCulture())
                DNNString = DotNetNuke.Common.Globals.ApplicationURL(TabId) + "&language=" + Common.GetCurrentCulture() + ParameterString;
            else DNNString = DotNetNuke.Common.Globals.ApplicationURL(TabId) + ParameterString;
            // Unlike the basePortalModule overload, PortalSettings is not passed to FriendlyUrl
            // here.
            return DotNetNuke.Common.Globals.FriendlyUrl(ViewTabInfo(bPage, TabId), DNNString, string.Format("{0}.aspx", FriendlySlug));
        }

        /// <summary>
        /// 构建分类化链接
        /// </summary>
        /// <param name="DataItem">分类实体</param>
        /// <param name="pmb">基础类</param>
        /// <returns></returns>
        public static string CategoryFriendlyUrl(NorteNor_xBlog_Categorys DataItem, basePortalModule pmb)
        {
            string DNNString = string.Empty;
            //格式化分类链接的参数
            string ParameterName = pmb.ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID");
            // An empty CategoryUrl setting falls back to "CategoryID", and the ID is always
            // appended; e.g. category 7 gives "&CategoryID=7".
            string ParameterString = string.Format("&{0}={1}", !string.IsNullOrEmpty(ParameterName) ? ParameterName : "CategoryID", DataItem.ID);
            //使用变量记录唯一友好链接
            string FriendlySlug = DataItem.FriendlyUrl;
            //创建用于显示的标题路径
            if (string.IsNullOrEmpty(FriendlySlug))
            {
                // Categories derive their slug from Name, not Title.
                FriendlySlug = Common.CreateFriendlySlugTitle(DataItem.Name);
            }
            //根据当前系统的默认语言来判断是否启用新的链接地址格式
            if (pmb.PortalSettings != null && pmb.PortalSettings.DefaultLanguage != Common.GetCurrentCulture())
                DNNString = DotNetNuke.Common.Globals.ApplicationURL(pmb.Settings_TabID) + "&language=" + Common.GetCurrentCulture() + ParameterString;
            else DNNString = DotNetNuke.Common.Globals.ApplicationURL(pmb.Settings_TabID) + ParameterString;
            //返回友好链接
            return DotNetNuke.Common.Globals.FriendlyUrl(pmb.Settings_TabInfo, DNNString, string.Format("{0}.aspx", FriendlySlug), pmb.PortalSettings);
        }


        /// <summary>
        /// 构建分类化链接
        /// </summary>
        /// <param name="DataItem">分类实体</param>
        /// <param name="bPage">基础类</param>
        /// <returns></returns>
        public static string CategoryFriendlyUrl(NorteNor_xBlog_Categorys DataItem, BasePage bPage)
        {
            string DNNString = string.Empty;
            //格式化分类链接的参数
            string ParameterName = bPage.ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID");
            // Same parameter-name fallback and ID rule as the basePortalModule overload.
            string ParameterString = string.Format("&{0}={1}", !string.IsNullOrEmpty(ParameterName) ? ParameterName : "CategoryID", DataItem.ID);
            //使用变量记录唯一友好链接
            string FriendlySlug = DataItem.FriendlyUrl;
            //创建用于显示的标题路径
            if (string.IsNullOrEmpty(FriendlySlug))
            {
                FriendlySlug = Common.CreateFriendlySlugTitle(DataItem.Name);
            }
            //根据当前系统的默认语言来判断是否启用新的链接地址格式
            if (bPage.PortalSettings != null && bPage.PortalSettings.DefaultLanguage != Common.GetCurrentCulture())
                DNNString = DotNetNuke.Common.Globals.ApplicationURL(bPage.Settings_TabID) + "&language=" + Common.GetCurrentCulture() + ParameterString;
            else DNNString = DotNetNuke.Common.Globals.ApplicationURL(bPage.Settings_TabID) + ParameterString;
            //返回友好链接
            return DotNetNuke.Common.Globals.FriendlyUrl(bPage.Settings_TabInfo, DNNString, string.Format("{0}.aspx", FriendlySlug));
        }

        /// <summary>
        /// 获取页面TabInfo
        /// </summary>
        /// <param name="pmb"></param>
        /// <param name="TabID"></param>
        /// <returns></returns>
        public static DotNetNuke.Entities.Tabs.TabInfo ViewTabInfo(basePortalModule pmb, int TabID)
        {
            // Starts from the host's own tab and loads another through TabController.GetTab only
            // when TabID is positive and differs. A TabID of 0, a negative value, or the host's
            // own tab ID returns Settings_TabInfo.
            DotNetNuke.Entities.Tabs.TabInfo TabInface = pmb.Settings_TabInfo;
            if (TabID > 0 && TabID != TabInface.TabID)
            {
                DotNetNuke.Entities.Tabs.TabController TabCon = new DotNetNuke.Entities.Tabs.TabController();
                TabInface = TabCon.GetTab(TabID);
            }
            return TabInface;
        }

        /// <summary>
        /// 获取页面TabInfo
        /// </summary>
        /// <param name="bPage"></param>
        /// <param name="TabID"></param>
        /// <returns></returns>
        public static DotNetNuke.Entities.Tabs.TabInfo ViewTabInfo(BasePage bPage, int TabID)
        {
            // Same lookup rule as the basePortalModule overload.
            DotNetNuke.Entities.Tabs.TabInfo TabInface = bPage.Settings_TabInfo;
            if (TabID > 0 && TabID != TabInface.TabID)
            {
                DotNetNuke.Entities.Tabs.TabController TabCon = new DotNetNuke.Entities.Tabs.TabController();
                TabInface = TabCon.GetTab(TabID);
            }
            return TabInface;
        }

        /// <summary>
        /// 获取转向页面ID
        /// </summary>
        /// <param name="bPage"></param>
        /// <returns></returns>
        public static int ViewTabID(BasePage bPage)
        {
            // The host's tab is used unless xBlog_DetailPage is 1 and xBlog_Details_Bind_TabID is
            // positive. E.g. DetailPage 1 with bind 57 returns 57, while bind 0 or DetailPage 2
            // keeps Settings_TabID.
            int TabId = bPage.Settings_TabID;
            int DetailPageType = bPage.ViewSettingT<int>("xBlog_DetailPage", 0);
            if (DetailPageType == 1)
            {
                int BindTabId = bPage.ViewSettingT<int>("xBlog_Details_Bind_TabID", 0);
                if (BindTabId > 0)
                {
                    TabId = BindTabId;
                }
            }
            return TabId;
        }

        /// <summary>
        /// 获取转向页面ID
        /// </summary>
        /// <param name="pmb"></param>
        /// <returns></returns>
        public static int ViewTabID(basePortalModule pmb)
        {
            // Same selection rule as the BasePage overload, read from the module's settings.
            int TabId = pmb.Settings_TabID;
            int DetailPageType = pmb.ViewSettingT<int>("xBlog_DetailPage", 0);
            if (DetailPageType == 1)
            {
                int BindTabId = pmb.ViewSettingT<int>("xBlog_Details_Bind_TabID", 0);
                if (BindTabId > 0)
                {
                    TabId = BindTabId;
                }
            }
            return TabId;
        }
    }
}
