/*
 * Lists the bound module's published articles, ranked by publish time, comment count or view
 * count, through the theme's ranking-list template on the first load. The settings properties
 * supply the count, the ranking kind, the featured filter and the category, each with a default
 * when missing or blank. GetArticleList turns these into one sorted, size-limited query.
 * BindDataItem passes the result and the count to ViewTemplate and writes the decoded HTML into
 * the Literal.
 */
namespace NorteNor.Modules.xBlog
{
    using DotNetNuke.Entities.Modules;
    using DotNetNuke.Entities.Modules.Actions;
    using DotNetNuke.Entities.Portals;
    using DotNetNuke.Security;
    using DotNetNuke.Services.Exceptions;
    using DotNetNuke.Services.Localization;
    using DotNetNuke.UI.Modules;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// 近期排行模块
    /// </summary>
    public class View_TopList : basePortalModule, IActionable
    {
        protected Literal liContent;

        /// <summary>
        /// 近期排行文章数量 
        /// </summary>
        private int DisplayNumber
        {
            get
            {
                if ((base.Settings["xBlog_TopList_DisplayNumber"] == null) || string.IsNullOrEmpty(base.Settings["xBlog_TopList_DisplayNumber"].ToString()))
                {
                    // Up to 10 articles are listed when this is not configured. A non-numeric
                    // setting makes Convert.ToInt32 throw, and Page_Load reports that error.
                    return 10;
                }
                return Convert.ToInt32(base.Settings["xBlog_TopList_DisplayNumber"]);
            }
        }

        /// <summary>
        /// 近期排行类型（最新发表/最多评论/最多浏览）
        /// </summary>
        private int TopListType
        {
            get
            {
                if ((base.Settings["xBlog_TopList_Type"] == null) || string.IsNullOrEmpty(base.Settings["xBlog_TopList_Type"].ToString()))
                {
                    // Returns 0 when not configured. GetArticleList sorts by publish time for
                    // every value that is neither the view-count nor the comment-count ranking.
                    return 0;
                }
                return Convert.ToInt32(base.Settings["xBlog_TopList_Type"]);
            }
        }

        /// <summary>
        /// 推荐
        /// </summary>
        private int Feature
        {
            get
            {
                if ((base.Settings["xBlog_TopList_Feature"] == null) || string.IsNullOrEmpty(base.Settings["xBlog_TopList_Feature"].ToString()))
                {
                    return 0;
                }
                return Convert.ToInt32(base.Settings["xBlog_TopList_Feature"]);
            }
        }

        /// <summary>
        /// 近期排行模版文件
        /// </summary>
        private string TopListTemplateFile
        {
            get
            {
                if ((base.Settings["xBlog_TopList_TemplateFile"] == null) || string.IsNullOrEmpty(base.Settings["xBlog_TopList_TemplateFile"].ToString()))
                {
                    return EnumHelper.GetEnumTextVal((int)EnumThemeList.View_RankingList, typeof(EnumThemeList));
                }
                return Convert.ToString(base.Settings["xBlog_TopList_TemplateFile"]);
            }
        }

        /// <summary>
        /// 近期排行频道
        /// </summary>
        private int TopListCategories
        {
            get
            {
                if ((base.Settings["xBlog_TopList_Categories"] == null) || string.IsNullOrEmpty(base.Settings["xBlog_TopList_Categories"].ToString()))
                {
                    // 0 means no category filter; only positive ids restrict the list.
                    return 0;
                }
                return Convert.ToInt32(base.Settings["xBlog_TopList_Categories"]);
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void BindDataItem()
        {
            int iModuleID = Settings_ModuleID;

            // The binding rule matches the category list: this module must point at a different,
            // non-zero module, otherwise the no-setting view is shown.
            if (ModuleId != iModuleID)
            {
                if (iModuleID != 0)
                {
                    NorteNor_xBlog_Themes theme = this.ThemeItem;
                    // A theme with ID 0 or less leads to the no-template view.
                    if ((theme != null) && (theme.ID > 0))
                    {
                        Hashtable hashtable = new Hashtable();
                        List<NorteNor_xBlog_Articles> dataList = this.GetArticleList();
                         
                        // The template receives the articles under DataList and the configured
                        // count under DisplayNumber.
                        hashtable.Add("DataList", dataList);
                        hashtable.Add("DisplayNumber", this.DisplayNumber);

                        // The template result is HTML-decoded before output, so any encoded markup
                        // it returns is written as live HTML.
                        this.liContent.Text = HttpUtility.HtmlDecode(this.ViewTemplate(theme, EnumThemeList.View_RankingList, hashtable));
                        return;
                    }
                    this.liContent.Text = this.ViewNoTemplate();
                    return;
                }
            }
            this.liContent.Text = this.ViewNoSettingBind();
        }

        /// <summary>
        /// 获得文章列表
        /// </summary>
        /// <returns>返回文章列表</returns>
        private List<NorteNor_xBlog_Articles> GetArticleList()
        {
            QueryParam queryParam = new QueryParam();
            int total = 0;

            // Every ranking sorts with OrderType 1 on the chosen field, and PageSize caps the rows
            // at DisplayNumber, e.g. the top 10 by ViewCount.
            queryParam.OrderType = 1;
            queryParam.PageSize = DisplayNumber;

            if (TopListType == (int)EnumArticleTopList.ViewCount)
            {
                queryParam.Orderfld = "ViewCount";
            }
            else if (TopListType == (int)EnumArticleTopList.CommentCount)
            {
                queryParam.Orderfld = "CommentCount"; 
            }
            else
            {
                queryParam.Orderfld = "PublishTime";
            }
             
            if (TopListCategories > 0)
            {
                // Keeps only articles whose IDs are in the set built from the category
                // relationships for the configured category.
                queryParam.Where.Add(new SearchParam("ID", NorteNor_xBlog_Category_Relationships.BuilderArticleIDs(TopListCategories), SearchType.In));
            }

            // The featured filter is added only for the Yes value; any other setting includes all
            // articles.
            if (Feature == (int)EnumArticleFeature.Yes)
            {
                queryParam.Where.Add(new SearchParam("Feature", Feature, SearchType.Equal));
            }
            // Only published articles of the bound module are ever listed, whatever the other
            // settings are.
            queryParam.Where.Add(new SearchParam("Status", (int)EnumArticle.Publish, SearchType.Equal));
            queryParam.Where.Add(new SearchParam("ModuleId", this.Settings_ModuleID, SearchType.Equal));

            return Entity<NorteNor_xBlog_Articles>.FindAll(queryParam, out total); 
        }

        /// <summary>
        /// 页面装载初始化事件 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Scripts load on every request, while the list is bound only on the first load.
                LoadViewScript();
                LoadThemeScript();

                if (!this.IsPostBack)
                {
                    BindDataItem();
                }
            }
            catch (Exception exception)
            {
                // Errors, including bad setting values, go to the portal's module error handling.
                Exceptions.ProcessModuleLoadException(this, exception);
            }
        }
        #region IActionable 成员
        public ModuleActionCollection ModuleActions
        {
            get
            {
                ModuleActionCollection actions = new ModuleActionCollection();
                // Adds a single Options action, shown only to users with edit rights.
                actions.Add(base.GetNextActionID(), Localization.GetString("Options.Text", base.LocalResourceFile), "AddContent.Action", "", "settings.gif", base.EditUrl("Options"), false, SecurityAccessLevel.Edit, true, false);
                return actions;
            }
        }
        #endregion
    }
}
