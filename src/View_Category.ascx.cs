/*
 * Renders the blog's categories as nested HTML lists into one Literal on the first, non-postback
 * load. BindDataItem checks that a bound module and a theme exist and loads every category of the
 * bound module in one query. BuilderCategory then recurses from parent 0, calling
 * GetChildCategorys for each level. The requested category id drives NodeExpand, whose list of
 * ancestors marks the open branch as active. Each item's inner markup comes from a configurable
 * template with placeholder tokens.
 */
namespace NorteNor.Modules.xBlog
{
    using DotNetNuke.Common;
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
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// 分类列表模块
    /// </summary>
    public class View_Category : basePortalModule, IActionable
    {
        /// <summary>
        /// 当访问分类页面的时候，获得带过来的当前分类ID
        /// </summary>
        public int CategoryID
        {
            get { return WebHelper.GetIntParam(HttpContext.Current.Request, ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID"), 0); }
        }

        /// <summary>
        /// 默认分类LI的格式
        /// </summary>
        private const string LiContent = "<a href=\"{Url}\" title=\"{ContentText}\"><span>{Name}</span></a>";

        /// <summary>
        /// Holds the complete output: either the category tree or the fallback markup chosen in
        /// BindDataItem.
        /// </summary>
        protected Literal liContent;

        /// <summary>
        /// 获取自定义的分类LI格式
        /// </summary>
        private string CategoryLiFormat
        {
            get
            {
                // A missing or blank setting falls back to the same markup as LiContent, so every
                // item still gets a link and a name.
                if ((base.Settings["xBlog_Category_LiFormat"] == null) || string.IsNullOrEmpty(base.Settings["xBlog_Category_LiFormat"].ToString()))
                {
                    return "<a href=\"{Url}\" title=\"{ContentText}\"><span>{Name}</span></a>";
                }
                return Convert.ToString(base.Settings["xBlog_Category_LiFormat"]);
            }
        }

        /// <summary>
        /// 绑定数据 
        /// </summary>
        private void BindDataItem()
        {
            // Settings_ModuleID names the module whose categories are listed. The tree is built
            // only when that value is non-zero and differs from this module's own ModuleId. For
            // example, ModuleId 12 with Settings_ModuleID 12 or 0 ends at ViewNoSettingBind.
            int iModuleID = Settings_ModuleID;

            if (ModuleId != iModuleID)
            {
                if (iModuleID != 0)
                {
                    NorteNor_xBlog_Themes theme = this.ThemeItem;
                    // A theme with ID 0 or less counts as absent, and ViewNoTemplate is shown
                    // instead of the tree.
                    if ((theme != null) && (theme.ID > 0))
                    {
                        Hashtable hashtable = new Hashtable();
                        List<NorteNor_xBlog_Categorys> dataList = this.GetTagList();
                        int level = 0;
                        StringBuilder sb = new StringBuilder();
                        // Parent id 0 marks top-level categories, so the recursion starts there at
                        // level 0. The whole tree is appended into one builder before it reaches
                        // the Literal.
                        this.BuilderCategory(dataList, 0, level, ref sb);
                        this.liContent.Text = sb.ToString();
                        return;
                    }
                    this.liContent.Text = this.ViewNoTemplate();
                    return;
                }
            }
            this.liContent.Text = this.ViewNoSettingBind();
        }

        /// <summary>
        /// 获得分类集合
        /// </summary>
        /// <returns>返回文章分类集合</returns>
        private List<NorteNor_xBlog_Categorys> GetTagList()
        {
            // All categories of the bound module are fetched once and the tree is assembled in
            // memory, so deeper nesting adds no queries.
            QueryParam queryParam = new QueryParam();
            queryParam.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));
            int totalRecords = 0;
            return Entity<NorteNor_xBlog_Categorys>.FindAll(queryParam, out totalRecords);
        }

        /// <summary>
        /// 搭建分类LI 列表
        /// </summary>
        /// <param name="DataList">分类集合</param>
        /// <param name="ParentID">父分类ID</param>
        /// <param name="Level">当前树级</param>
        /// <param name="sb">html字符串对象，在此是指向是ViewTopicCategory.ascx中div或ul对象。用于追加字符串</param>
        /// <returns></returns>
        private bool BuilderCategory(List<NorteNor_xBlog_Categorys> DataList, int ParentID, int Level, ref StringBuilder sb)
        {
            // Nothing is emitted when ParentID has no children, which ends the recursion at
            // leaves. The return value tells whether a list was written.
            List<NorteNor_xBlog_Categorys> childCategorys = this.GetChildCategorys(DataList, ParentID);
            bool flag = false;
            if ((childCategorys != null) && (childCategorys.Count > 0))
            {
                flag = true;

                if (Level == 0)
                {
                    sb.Append("<ul class=\"category_wrapper\">").AppendLine();
                }
                else
                {
                    sb.Append("<ul>").AppendLine();
                }

                for (int i = 0; i < childCategorys.Count; i++)
                {
                    NorteNor_xBlog_Categorys category = childCategorys[i];
                    //自动添加样式 rss || normal || special
                    string className = string.Empty;
                    string isRoot = string.Empty;
                    // collexpand marks items that have children of their own, found by a second
                    // scan of the full list for this category's id.
                    if (this.GetChildCategorys(DataList, (int)category.ID).Count > 0)
                    {
                        isRoot = "collexpand";
                    }
                    string activeClass = string.Empty;
                    // An item is active when it is the requested category or one of its ancestors,
                    // so the whole path from the root down to the current category is opened.
                    if (NodeExpand(DataList).Contains(category.ID) || category.ID == CategoryID)
                    {
                        activeClass = "active";
                    }
                    // The classes combine the depth with the optional markers, e.g. level_1 for a
                    // child of a top-level category. An empty marker just leaves an extra space.
                    sb.AppendFormat("<li class=\"node level_{0} {1} {2}\">", Level, activeClass, isRoot);

                    string strTemplate = this.CategoryLiFormat;
                    // Tokens are matched case-insensitively, so {url} also works, and {ICON} is
                    // always removed. The link targets Settings_TabID with the category id as a
                    // query value.
                    strTemplate = Regex.Replace(strTemplate, "{ICON}", "", RegexOptions.IgnoreCase);
                    strTemplate = Regex.Replace(strTemplate, "{Url}", Globals.NavigateURL(Settings_TabID, "", new string[]{ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID") + "=" + category.ID.ToString()}), RegexOptions.IgnoreCase);
                    strTemplate = Regex.Replace(strTemplate, "{ContentText}", category.ContentText, RegexOptions.IgnoreCase);
                    strTemplate = Regex.Replace(strTemplate, "{Name}", category.Name, RegexOptions.IgnoreCase);
                    strTemplate = Regex.Replace(strTemplate, "{Rss}", new TemplateFormat(this).GoRssUrl(category), RegexOptions.IgnoreCase); 

                    sb.Append(strTemplate);
                    // The child list is written inside the current li before that li is closed,
                    // which nests sub-categories under their parent.
                    BuilderCategory(DataList, (int)category.ID, Level + 1, ref sb);
                    sb.Append("</li>").AppendLine();
                }
                sb.Append("</ul>").AppendLine();
            }
            return flag;
        }

        #region 展开分类  
        /// <summary>
        /// 获得该分类的子分类集合 
        /// </summary>
        /// <param name="DataList">所有分类集合</param>
        /// <param name="ParentID">父分类ID</param>
        /// <returns></returns>
        private List<NorteNor_xBlog_Categorys> GetChildCategorys(List<NorteNor_xBlog_Categorys> DataList, int ParentID)
        {
            return DataList.FindAll(Predicate => (Predicate.ParentID == ParentID));
        }
        /// <summary>
        /// 展开指定分类
        /// </summary>
        /// <param name="DataList">所有分类集合</param>
        /// <returns></returns>
        private List<int> NodeExpand(List<NorteNor_xBlog_Categorys> DataList)
        {
            List<int> intList = new List<int>();

            // Walks upward from the requested category, adding each parent id, until it reaches 0
            // or an id missing from the list. For example, 9 with parent 7, 7 with parent 3 and 3
            // with parent 0 gives 7, 3, 0. The requested id itself is not added; BuilderCategory
            // checks it separately.
            int CID = CategoryID;
            NorteNor_xBlog_Categorys category;
            while (CID > 0)
            {
                category = DataList.Find(R => R.ID == CID);
                if (category != null && category.ID > 0)
                {
                    intList.Add(category.ParentID);
                    CID = category.ParentID;
                }
                else
                {
                    break;
                }
            }
            return intList;
        }

        #endregion
         
        /// <summary>
        /// 页面装载初始化事件
        /// Load(SUB/FUNC) - Function called when the frame loads. Contains custom code
        /// that handles the loading of data into the controls.
        /// </summary>
        /// <list type="bullet">
        /// <item>
        /// <term>
        /// param name="sender" - The source of the event.
        /// </term>
        /// </item>
        /// <item>
        /// <term>
        /// param name="e" - An EventArgs that contains the event data.
        /// </term>
        /// </item>
        /// </list>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Scripts are registered on every request, while the tree is bound only on the
                // first load.
                LoadViewScript();
                LoadThemeScript();
                if (!this.IsPostBack)
                {
                    BindDataItem();
                }
            }
            catch (Exception exception)
            {
                // Any failure while loading, including the data query, goes to the portal's module
                // error handling instead of ending the page.
                Exceptions.ProcessModuleLoadException(this, exception);
            }
        }

        #region IActionable 成员
        public ModuleActionCollection ModuleActions
        {
            get
            {
                ModuleActionCollection actions = new ModuleActionCollection();
                // Adds a single Options entry that links to this module's Options control and is
                // offered only to users with edit rights.
                actions.Add(base.GetNextActionID(), Localization.GetString("Options.Text", base.LocalResourceFile), "AddContent.Action", "", "settings.gif", base.EditUrl("Options"), false, SecurityAccessLevel.Edit, true, false);
                return actions;
            }
        }
        #endregion
    }
}
