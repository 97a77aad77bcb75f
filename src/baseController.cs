/*
 * Feeds a blog module's published articles into the site search index and exports or imports its
 * articles and settings as XML. GetModifiedSearchDocuments reads the module settings, counts the
 * matching articles, pages through them 100 at a time and turns each recently changed one into a
 * SearchDocument, using GetPortalSettings to build its link. ExportModule and ImportModule each
 * create an ImportExportHelper bound to one module ID and let it convert between article records
 * and XML entities.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Web;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Content.Taxonomy;
using DotNetNuke.Entities.Modules.Definitions;
using DotNetNuke.Entities.Content.Common;

using DotNetNuke.Entities.Content;

using DotNetNuke.Security.Roles;
using DotNetNuke.Services.Search;
using DotNetNuke.Services.Search.Entities;

namespace NorteNor.Modules.xBlog
{
    public class baseController : ModuleSearchBase, IPortable
    {
        #region "可搜索接口实现"
        public override IList<DotNetNuke.Services.Search.Entities.SearchDocument> GetModifiedSearchDocuments(ModuleInfo ModInfo, DateTime beginDateUtc)
        {
            var sd = new List<DotNetNuke.Services.Search.Entities.SearchDocument>();
            ModuleController objInfo = new ModuleController();
            Hashtable objSettings = objInfo.GetModule(ModInfo.ModuleID).ModuleSettings;

            // Missing settings fall back to defaults: indexing on, a count of 10000000, and the URL
            // parameter name read as article links read it (SEOSettings.ArticleUrl, then
            // xBlog_Seo_UrlParameterName, then "ArticleID"), an empty stored name counting as missing.
            bool Searchable = objSettings["xBlog_Searchable"] != null ? Convert.ToBoolean(objSettings["xBlog_Searchable"]) : true;
            int SearchableCount = objSettings["xBlog_SearchableCount"] != null ? Convert.ToInt32(objSettings["xBlog_SearchableCount"]) : 10000000;
            string UrlParameterName = (objSettings["SEOSettings.ArticleUrl"] != null && !string.IsNullOrEmpty(objSettings["SEOSettings.ArticleUrl"].ToString())) ? Convert.ToString(objSettings["SEOSettings.ArticleUrl"]) : (objSettings["xBlog_Seo_UrlParameterName"] != null && !string.IsNullOrEmpty(objSettings["xBlog_Seo_UrlParameterName"].ToString())) ? Convert.ToString(objSettings["xBlog_Seo_UrlParameterName"]) : "ArticleID";

            if (Searchable)
            {
                QueryParam param = new QueryParam();
                param.PageSize = 100;
                param.OrderType = 1;
                param.Orderfld = "PublishTime";
                // Only this module's articles with Status 1 whose publish window contains the
                // current UTC time are counted and fetched; the same param object is reused for
                // every page below, with only PageIndex changing.
                param.Where.Add(new SearchParam("ModuleId", ModInfo.ModuleID, SearchType.Equal));
                param.Where.Add(new SearchParam("Status", 1, SearchType.Equal));
                param.Where.Add(new SearchParam("PublishTime", xUserTime.UtcTime(), SearchType.LtEqual));
                param.Where.Add(new SearchParam("EndTime", xUserTime.UtcTime(), SearchType.GtEqual));
                int total = Entity<NorteNor_xBlog_Articles>.FindCount(param);
                // The cap is applied to the count, so it limits how many pages are requested
                // below.
                if (total > SearchableCount) total = SearchableCount;
                PortalSettings PortalSettings = this.GetPortalSettings(ModInfo.PortalID);

                // The page count rounds up: a total of 250 gives 250/100 = 2, plus 1 for the
                // remainder of 50, so pages 1 to 3 are read; a total of 0 reads no pages and
                // returns an empty list.
                for (int i = 1; i <= total / 100 + (total % 100 > 0 ? 1 : 0); i++)
                {
                    int t = 0;
                    param.PageIndex = i;
                    List<NorteNor_xBlog_Articles> results = Entity<NorteNor_xBlog_Articles>.FindAll(param, out t);

                    foreach (NorteNor_xBlog_Articles result in results.Take(total - (i - 1) * 100))
                    {
                        // Beyond the query filters, an article is indexed only if its last change
                        // time, in UTC, lies after beginDateUtc and before now; articles not
                        // changed since beginDateUtc are left out even though they were fetched.
                        if (result != null && result.ID > 0 && result.LastTime.ToUniversalTime() > beginDateUtc && result.LastTime.ToUniversalTime() < DateTime.UtcNow)
                        {
                            // Summary and body are HTML-decoded first and then passed to
                            // HtmlUtils.Clean, so the index receives text without markup.
                            string StrSummary = HtmlUtils.Clean(HttpUtility.HtmlDecode(result.Summary), false);
                            string StrContent = HtmlUtils.Clean(HttpUtility.HtmlDecode(result.ContentText), false);

                            // The article ID is the unique key, and the URL points to the module's
                            // page with the configured parameter set to that ID, for example
                            // ArticleID=42; the modified time is taken from PublishTime, not from
                            // LastTime.
                            var searchResult = new SearchDocument
                            {
                                UniqueKey = result.ID.ToString(),
                                PortalId = result.PortalId,
                                Title = result.Title,
                                Description = StrSummary,
                                Body = StrContent,
                                ModifiedTimeUtc = result.PublishTime.ToUniversalTime(),
                                Url = Globals.NavigateURL(ModInfo.TabID, PortalSettings, "", new string[] { string.Format("{0}={1}", UrlParameterName, result.ID) }),
                                AuthorUserId = result.CreateUser,
                                TabId = ModInfo.TabID,
                                ModuleId = ModInfo.ModuleID,
                                ModuleDefId = ModInfo.ModuleDefID,
                                CultureCode = ModInfo.CultureCode
                            };

                            if (!string.IsNullOrEmpty(result.Tags)) searchResult.Tags = Common.GetList(result.Tags);

                            sd.Add(searchResult);

                        }
                    }
                }

            }

            return sd;
        }

        /// <summary>
        /// Returns portal settings that carry an alias, taking the first alias registered for the
        /// portal, or a new alias holding only the portal ID when there is none, so that
        /// NavigateURL above always has an alias object to build links with.
        /// </summary>
        public PortalSettings GetPortalSettings(int PortalId)
        {
            PortalSettings PortalSettings = new PortalSettings(PortalId);

            PortalAliasController objAliases = new PortalAliasController();
            ArrayList arrAliases = objAliases.GetPortalAliasArrayByPortalID(PortalId);
            if (arrAliases != null && arrAliases.Count > 0)
            {
                PortalSettings.PortalAlias = (PortalAliasInfo)arrAliases[0];
            }
            else
            {
                PortalSettings.PortalAlias = new PortalAliasInfo();
                PortalSettings.PortalAlias.PortalID = PortalId;
            }

            return PortalSettings;
        }

        #endregion


        #region IPortable 接口

        /// <summary>
        /// 导出
        /// </summary>
        public string ExportModule(int ModuleID)
        {
            // Stays empty, and is returned as is, when the module has no articles; in that case
            // the settings are not exported either.
            string XmlContent = string.Empty;
            ImportExportHelper helper = new ImportExportHelper();
            helper.ModuleID = ModuleID;

            QueryParam param = new QueryParam();
            param.OrderType = 0; int total = 0;
            param.Where.Add(new SearchParam("ModuleId", ModuleID, SearchType.Equal));
            List<NorteNor_xBlog_Articles> articles = Entity<NorteNor_xBlog_Articles>.FindAll(param, out total);
            if (articles != null && articles.Count > 0)
            {

                List<ArticleEntity> NewsList = new List<ArticleEntity>();
                foreach (NorteNor_xBlog_Articles entity in articles)
                {
                    NewsList.Add(helper.EntityToXml(entity));
                }

                List<GallerySettingsEntity> List = new List<GallerySettingsEntity>();
                // Each setting name is written only once; a name already present in the list is
                // skipped.
                foreach (string key in helper.DNNGallery_Settings.Keys)
                {
                    if (!List.Exists(r1 => r1.SettingName == key))
                    {
                        List.Add(new GallerySettingsEntity(key, Convert.ToString(helper.DNNGallery_Settings[key])));
                    }
                }

                // The XML layout comes from a template file under the module's folder, mapped to a
                // physical path through the current request, so export depends on
                // HttpContext.Current being available.
                XmlFormat xml = new XmlFormat(HttpContext.Current.Server.MapPath(string.Format("{0}Resource/xml/ArticleEntity.xml", helper.ModulePath)));
                XmlContent = xml.ToXml<ArticleEntity>(NewsList, List);
            }

            return XmlContent;
        }

        /// <summary>
        /// 导入
        /// </summary>
        public void ImportModule(int ModuleID, string Content, string Version, int UserId)
        {
            ImportExportHelper helper = new ImportExportHelper();
            helper.ModuleID = ModuleID;
            helper.UserId = UserId;

            // Empty content imports nothing, neither articles nor settings.
            if (!string.IsNullOrEmpty(Content))
            {
                XmlFormat xml = new XmlFormat();
                xml.XmlDoc.LoadXml(Content);
                List<ArticleEntity> NewsList = xml.ToList<ArticleEntity>();
                // Articles and settings are both read from the same loaded document.
                List<GallerySettingsEntity> Settings = xml.ToList<GallerySettingsEntity>();


                int TotalNews = 0;
                foreach (var entity in NewsList)
                {
                    NorteNor_xBlog_Articles result = helper.XmlToEntity(entity);
                    // Categories and tags are processed only for articles whose Insert returned a
                    // value greater than zero; failed inserts are skipped silently.
                    if (result.Insert() > 0)
                    {
                        TotalNews++;

                        //文章分类
                        if (!string.IsNullOrEmpty(entity.Categories))
                        {
                            helper.ImportCategories(result, entity.Categories);
                        }

                        //文章标签
                        if (!string.IsNullOrEmpty(entity.Tags))
                        {
                            //更新标签数据
                            NorteNor_xBlog_Tags.Update(entity.Tags, ModuleID, helper.portalInfo.PortalID);
                        }

                    }
                }

                // Settings are written after all articles, whether or not any article was
                // inserted.
                foreach (GallerySettingsEntity PS in Settings)
                {
                    helper.UpdateModuleSetting(PS.SettingName, PS.SettingValue);
                }
            }


        }


        #endregion
    }
}
