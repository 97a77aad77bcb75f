/*
 * Manages the blog categories that belong to the current module: it lists them as a tree, edits
 * one in a form, deletes them one at a time or in bulk, and moves them up or down. Request
 * parameters read in field initializers decide which category the form loads and how the grid is
 * filtered and sorted. CurrentUrl writes those parameters back, so searching and sorting work by
 * redirecting to the Categories view. On first load BindDataItem fills the form and BindDataList
 * fills the grid and the parent drop-down, with SortList putting the flat list into tree order. On
 * every load BindGroupsToPage renders the category setting controls, which SetItemSettings later
 * serializes into Category.Options and ItemSettings reads back.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using DotNetNuke;
using DotNetNuke.Services.Localization;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Common;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Security.Roles;

using NorteNor.Modules.xBlog.WebControls;
using System.Text;
namespace NorteNor.Modules.xBlog
{
    public class Manager_Categories : basePortalModule
    {
        /// <summary>
        /// Controls declared by the markup; ddlParent receives the category tree in BindDataList,
        /// and the two confirm-protected delete paths use cmdDelete and the per-row remove buttons.
        /// </summary>
        protected TextBox txtName;
        protected TextBox txtFriendlyUrl;
        protected CustDropDownList ddlParent;
        protected TextBox txtContentText;
        protected HtmlGenericControl divOptions;
        protected Repeater RepeaterGroup;
        protected Button cmdUpdate;
        protected Button cmdCancel;
        protected Button cmdDelete;
        protected TextBox txtSearch;
        protected LinkButton btnSearch;
        protected DropDownList ddlStatus;
        protected Button btnApply;
        protected Label lblRecordCount;
        protected GridView gvArticleList;

        /// <summary>
        /// Read once per request when the control is constructed; 0 puts the form in new-category
        /// mode, and a positive value selects the category to load, update or delete.
        /// </summary>
        private int CategoryID = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "CategoryID", 0);
        public int PageIndex = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "PageIndex", 1);
        /// <summary>
        /// -1 means no status value; CurrentUrl writes Status back only when it is 0 or greater.
        /// </summary>
        public int ArticleStatus = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "Status", -1);
        public string Search_Title = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "SearchText", "", true);
        /// <summary>
        /// Defaults to "Sort"; gvArticleList_Sorting compares it with the clicked column's sort
        /// expression to decide whether to flip the direction.
        /// </summary>
        public string Orderfld = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "sort_f", "Sort", true);
        /// <summary>
        /// Defaults to 1, and CurrentUrl writes sort_t only when it is 0, so a URL without it reads
        /// back as descending.
        /// </summary>
        public int OrderType = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "sort_t", 1);// 0=正序, 1=倒序
        private MessageTips mTips = new MessageTips();
        /// <summary>
        /// Set from qp.Pages once FindAll has reported the record count.
        /// </summary>
        public int RecordPages { get; set; }
        /// <summary>
        /// Rebuilds the list URL from the current filter and sort fields. Example: Status -1,
        /// sort_f "Name", OrderType 0 and search text "a b" give sort_f=Name, sort_t=0 and
        /// SearchText=a+b, with no Status entry.
        /// </summary>
        public string CurrentUrl
        {
            get
            {
                List<string> listvalue = new List<string>();
                if (ArticleStatus >= 0)
                {
                    listvalue.Add(string.Format("Status={0}", ArticleStatus));
                }
                if (!string.IsNullOrEmpty(Orderfld))
                {
                    listvalue.Add(string.Format("sort_f={0}", Orderfld));
                }
                if (OrderType == 0)
                {
                    listvalue.Add(string.Format("sort_t={0}", OrderType));
                }
                if (!string.IsNullOrEmpty(Search_Title))
                {
                    // Search_Title holds plain text and is URL-encoded here; reading the query
                    // string decodes it.
                    listvalue.Add(string.Format("SearchText={0}", System.Web.HttpUtility.UrlEncode(Search_Title)));
                }
                // The two empty strings leave out the key/value pair that the edit link passes
                // first, so the result carries no CategoryID and opens the form empty.
                return xUrl("", "", "Categories", listvalue.ToArray());
            }
        }
        #region Item
        /// <summary>
        /// Cached category for the form; it is filled lazily by CategoryItem.
        /// </summary>
        private NorteNor_xBlog_Categorys _CategoryItem;
        public NorteNor_xBlog_Categorys CategoryItem
        {
            get
            {
                // The cache is rebuilt whenever it holds no saved category (ID not positive), so
                // in new-category mode each access creates a fresh empty entity.
                if (_CategoryItem == null || _CategoryItem.ID <= 0)
                {
                    if (CategoryID > 0)
                        _CategoryItem = Entity<NorteNor_xBlog_Categorys>.FindByKeyForEdit(CategoryID);
                    else
                        _CategoryItem = new NorteNor_xBlog_Categorys();
                }
                return _CategoryItem;
            }
        }

        private List<KeyValueEntity> _ItemSettings;
        public List<KeyValueEntity> ItemSettings
        {
            get
            {
                // An empty list counts as not loaded, so a category whose Options hold an empty
                // list is deserialized again on each access.
                if (_ItemSettings == null || _ItemSettings.Count <= 0)
                {
                    if (CategoryItem != null && CategoryItem.ID > 0 && !string.IsNullOrEmpty(CategoryItem.Options))
                    {
                        try
                        {
                            // Options hold the text produced by SetItemSettings; if it cannot be
                            // parsed, the settings stay empty and every setting control keeps its
                            // default value.
                            _ItemSettings = ConvertTo.Deserialize<List<KeyValueEntity>>(CategoryItem.Options);
                        }
                        catch
                        {
                            _ItemSettings = new List<KeyValueEntity>();
                        }
                    }
                    else
                        _ItemSettings = new List<KeyValueEntity>();
                }
                return _ItemSettings;
            }
        }
        #endregion
        /// <summary>
        /// Every search is limited to the current module's categories; a Name Like condition is
        /// added only when search text is present.
        /// </summary>
        private List<SearchParam> BindSearch()
        {
            List<SearchParam> l = new List<SearchParam>();
            l.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
            if (!string.IsNullOrEmpty(Search_Title))
            {
                // The search text was decoded when the query string was read, so it is shown and
                // used for the Like match as is.
                txtSearch.Text = Search_Title;
                l.Add(new SearchParam("Name", Search_Title, SearchType.Like));
            }
            return l;
        }
        /// <summary>
        /// Loads the module's categories, writes the item and page counts, binds the grid in tree
        /// order and refills the parent drop-down from the same list.
        /// </summary>
        private void BindDataList()
        {
            QueryParam qp = new QueryParam();
            qp.Orderfld = Orderfld;
            // Rows are fetched ascending by Orderfld; List.FindAll inside SortList keeps that
            // order among siblings.
            qp.OrderType = 0;

            int totalRecord = 0;
            qp.Where = this.BindSearch();

            List<NorteNor_xBlog_Categorys> list = Entity<NorteNor_xBlog_Categorys>.FindAll(qp, out totalRecord);
            // RecordCount is assigned after FindAll so that qp.Pages can be read from it on the
            // next line.
            qp.RecordCount = totalRecord;
            RecordPages = qp.Pages;
            // Example: 12 records on 2 pages with the default texts give "12 Items / 2 Pages".
            lblRecordCount.Text = string.Format("{0} {2} / {1} {3}", totalRecord, RecordPages, ViewResourceText("Title_Items", "Items"), ViewResourceText("Title_Pages", "Pages"));

            // When nothing matches, the grid is bound with no data source set and ddlParent keeps
            // its existing items.
            if (list != null && list.Count > 0)
            {
                // Starting at parent 0 with level 0 lists root categories first, each followed by
                // its descendants.
                gvArticleList.DataSource = SortList(list, 0, 0);//bind       

                CategoryDropDownTree cdt = new CategoryDropDownTree();
                cdt.DropDownTree.BindToDropDownList(ddlParent, list);
                // Page_Load calls BindDataItem before this method, when ddlParent still had no
                // items, so the edited category is loaded again here to select its parent after
                // the refill.
                NorteNor_xBlog_Categorys parent = Entity<NorteNor_xBlog_Categorys>.FindByKeyForEdit(CategoryID);
                WebHelper.SelectedListByValue(ddlParent, parent.ParentID);
            }
            gvArticleList.DataBind();
        }

        #region 排序分类
        /// <summary>
        /// Depth-first walk that puts each category directly before its children and records its
        /// depth in AdditionalPicture. Example: A (ID 1, parent 0), B (ID 2, parent 1) and C (ID 3,
        /// parent 0) come out as A at level 0, B at level 1 and C at level 0. Only categories
        /// reachable from ParentID through the given list appear in the result.
        /// </summary>
        public List<NorteNor_xBlog_Categorys> SortList(List<NorteNor_xBlog_Categorys> list, int ParentID, int Level)
        {
            List<NorteNor_xBlog_Categorys> ls = new List<NorteNor_xBlog_Categorys>();
            //获取第一级分类
            List<NorteNor_xBlog_Categorys> lss = list.FindAll(r => r.ParentID == ParentID);
            foreach (var c in lss)
            {
                // AdditionalPicture carries the depth only for display; gvArticleList_RowDataBound
                // turns it into the indentation shown before the name.
                c.AdditionalPicture = Level;
                ls.Add(c);
                ls.AddRange(SortList(list, c.ID, Level + 1));//合并数据
            }
            List<NorteNor_xBlog_Categorys> lsr = ls;
            return lsr;
        }
        /// <summary>
        /// Compares the Sort values of two categories case-insensitively and returns a negative,
        /// zero or positive result in the usual comparer form.
        /// </summary>
        private int Compare(NorteNor_xBlog_Categorys info1, NorteNor_xBlog_Categorys info2)
        {
            int result;
            System.Collections.CaseInsensitiveComparer ObjectCompare = new System.Collections.CaseInsensitiveComparer();
            result = ObjectCompare.Compare(info1.Sort, info2.Sort);
            return result;
        }
        #endregion
        /// <summary>
        /// Fills the form from CategoryItem when a CategoryID is given; otherwise it clears the
        /// fields and hides the delete button.
        /// </summary>
        private void BindDataItem()
        {
            if (CategoryID > 0)
            {
                cmdDelete.Visible = true;
                // The localized confirm text is JavaScript-encoded, so quotes in a translation
                // cannot end the string literal and break the handler.
                cmdDelete.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");
                NorteNor_xBlog_Categorys Category = CategoryItem;
                txtName.Text = Category.Name;
                WebHelper.SelectedListByValue(ddlParent, Category.ParentID);
                txtFriendlyUrl.Text = Category.FriendlyUrl;

                txtContentText.Text = Category.ContentText;
            }
            else
            {
                cmdDelete.Visible = false;
                txtName.Text = "";
                WebHelper.SelectedListByValue(ddlParent, 0);
                txtContentText.Text = "";
                txtFriendlyUrl.Text = "";
            }
        }

        /// <summary>
        /// 绑定主题分组
        /// 1. 如果当前用户选择的主题数据库有数据，那么优先采用
        /// 2. 如果当前用户没有选择主题，那么通过读取配置文件
        /// </summary>
        private void BindGroupsToPage()
        {
            // Builds the option groups. When no groups are configured, one group is made for each
            // distinct Group name in the category settings.
            List<GroupEntity> Groups = Setting_CategoryGroupDB;
            //配置文件 
            if (Groups == null || Groups.Count <= 0)
            {
                //配置文件 
                foreach (SettingEntity ItemSetting in Setting_CategorySettingDB)
                {
                    // Groups are matched by name, so each distinct Group value is added once, in
                    // the order it first appears among the settings.
                    if (!Groups.Exists(r1 => r1.Name == ItemSetting.Group))
                    {
                        Groups.Add(new GroupEntity { Name = ItemSetting.Group });
                    }
                }

            }
            // divOptions becomes visible only when at least one group exists, and cmdUpdate_Click
            // writes Options only when it is visible.
            if (Groups != null && Groups.Count > 0)
            {
                RepeaterGroup.DataSource = Groups;
                RepeaterGroup.DataBind();
                divOptions.Visible = true;
            }
        }

        /// <summary>
        /// Binds the settings of one group to the given repeater and reports how many there are;
        /// OptionCount stays 0 when no settings exist, and the repeater is then left unbound.
        /// </summary>
        private void BindOptionsToPage(Repeater RepeaterOptions,string Group,out int OptionCount)
        {
            OptionCount = 0;
            List<SettingEntity> ThemeSettings = Setting_CategorySettingDB;
            if (ThemeSettings != null && ThemeSettings.Count > 0)
            {
                ThemeSettings = ThemeSettings.FindAll(r1 => r1.Group == Group);
                OptionCount = ThemeSettings.Count;
                RepeaterOptions.DataSource = ThemeSettings;
                RepeaterOptions.DataBind();
            }
        }
        /// <summary>
        /// 配置保存到文本
        /// </summary>
        public string SetItemSettings()
        {
            // Builds one key/value per category setting, with the setting Name as key and the
            // posted value of its generated control as value.
            List<SettingEntity> ThemeSettings = Setting_CategorySettingDB;
            List<KeyValueEntity> NewSettings = new List<KeyValueEntity>();
            if (ThemeSettings != null && ThemeSettings.Count > 0)
            {
                ControlHelper ctrHelper = new ControlHelper(ModuleId);
                foreach (SettingEntity s in ThemeSettings)
                {
                    KeyValueEntity kv = new KeyValueEntity();
                    kv.Key = s.Name;
                    kv.Value = ControlHelper.GetWebFormValue(s, this);
                    NewSettings.Add(kv);
                }
            }
            // With no settings defined, this serializes an empty list.
            return ConvertTo.Serialize<List<KeyValueEntity>>(NewSettings);
        }
        #region Events
        /// <summary>
        /// Handles the PreRender event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            try
            {
                // On first load there is nothing extra to do at this stage; any exception raised
                // here is passed to the module-load exception handler.
                if (!IsPostBack)
                {
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
            
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!this.IsPostBack)
                {
                    // The form and grid are bound only on first load; postback handlers rebind the
                    // grid or redirect.
                    this.BindDataItem();
                    this.BindDataList();
                }
                //主题
                BindGroupsToPage();
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        /// <summary>
        /// The row's category ID reaches this handler through CommandArgument, which
        /// gvArticleList_RowDataBound sets. The category is deleted only if it belongs to this
        /// module, and its relationship rows are removed only after the delete succeeds. The grid
        /// is then rebound so the change shows without a redirect.
        /// </summary>
        protected void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                LinkButton btnRemove = (LinkButton)sender;
                NorteNor_xBlog_Categorys Category = Entity<NorteNor_xBlog_Categorys>.FindByKeyForEdit(btnRemove.CommandArgument);

                mTips.IsPostBack = true;
                if (Category.ID > 0 && Category.ModuleId == ModuleId && Category.Delete() > 0)
                {
                    NorteNor_xBlog_Category_Relationships.DeleteByCategoryID(Category.ID);
                    mTips.LoadMessage("DeleteCategorySuccess", EnumTips.Success, this, Category.Name);                   
                }
                else
                {
                    mTips.LoadMessage("DeleteCategoryError", EnumTips.Error, this, Category.Name);
                }
                this.BindDataList();
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        /// <summary>
        /// Deletes the category open in the form, identified by the CategoryID query parameter,
        /// under the same module check as the row delete, and then returns to the list.
        /// </summary>
        protected void cmdDeleteCategory_Click(object sender, EventArgs e)
        {
            try
            {
                NorteNor_xBlog_Categorys Category = Entity<NorteNor_xBlog_Categorys>.FindByKeyForEdit(CategoryID);
                if (Category.ID > 0 && Category.ModuleId == ModuleId && Category.Delete() > 0)
                {
                    NorteNor_xBlog_Category_Relationships.DeleteByCategoryID(CategoryID);

                    mTips.LoadMessage("DeleteCategorySuccess", EnumTips.Success, this, Category.Name);
                }
                else
                {
                    mTips.LoadMessage("DeleteCategoryError", EnumTips.Error, this, Category.Name);
                }
                // Passing false lets the current request finish instead of ending the response at
                // once.
                Response.Redirect(xUrl("Categories"),false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        /// <summary>
        /// Saves the form either as an update or as an insert: a loaded category whose ID is not
        /// positive is treated as new. After saving, it redirects to the list whatever the outcome.
        /// </summary>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                NorteNor_xBlog_Categorys Category = Entity<NorteNor_xBlog_Categorys>.FindByKeyForEdit(CategoryID);

                Category.ContentText = txtContentText.Text;
                Category.Name = txtName.Text;
                // The parent is taken from the value of the selected drop-down item, so that value
                // must be a category ID.
                Category.ParentID = Convert.ToInt32(ddlParent.Items[ddlParent.SelectedIndex].Value);
                //Options
                if (divOptions.Visible)
                    Category.Options = SetItemSettings();
                // The friendly URL is trimmed, so a value of only spaces counts as blank and is
                // replaced by a slug for a new category.
                Category.FriendlyUrl = txtFriendlyUrl.Text.Trim();
                Category.LastIP = WebHelper.UserHost;
                // Times are stored in UTC.
                Category.LastTime = xUserTime.UtcTime();
                Category.LastUser = UserId;

                // AdditionalPicture holds the tree depth only while listing, so it is saved as 0.
                Category.AdditionalPicture = 0;
                if (Category.ID > 0)
                {
                    // For an existing category the article count is recalculated on each save.
                    Category.ArticleCount = Category.ViewArticleCount(this);  
                }
                else
                {
                    QueryParam qp = new QueryParam();
                    // A new category goes after all others in this module. Example: a highest Sort
                    // of 7 gives 8.
                    Category.Sort = NorteNor_xBlog_Categorys.FindMaxSort(ModuleId) + 1;
                    Category.ChildCount = 0;
                    Category.ArticleCount = 0;
                    Category.ModuleId = ModuleId;
                    Category.PortalId = PortalId;
                    if (string.IsNullOrEmpty(Category.FriendlyUrl))
                    {
                        // A blank friendly URL on a new category is derived from its name.
                        Category.FriendlyUrl = Common.CreateFriendlySlugTitle(Category.Name);
                    }
                }

                int ret = 0;
                if (Category.ID > 0)
                {
                    // A category from another module is not updated; ret stays 0 and the error
                    // message is loaded.
                    if (Category.ModuleId == ModuleId)
                        ret = Category.Update();
                }
                else
                {
                    ret = Category.Insert();
                }
                if (ret > 0)
                {
                    mTips.LoadMessage("SaveCategorySuccess", EnumTips.Success, this, Category.Name);
                }
                else
                {
                    mTips.LoadMessage("SaveCategoryError", EnumTips.Error, this, Category.Name);
                }
                Response.Redirect(xUrl("Categories"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("Categories"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// The button's ToolTip chooses the direction: "up" moves the category up and any other
        /// value moves it down. The move is limited to this module, and the grid is rebound
        /// afterwards.
        /// </summary>
        protected void lbSort_Click(object sender, EventArgs e)
        {
            LinkButton btnSortUp = (LinkButton)sender;
            if (btnSortUp != null)
            {
                NorteNor_xBlog_Categorys Category = Entity<NorteNor_xBlog_Categorys>.FindByKeyForEdit(btnSortUp.CommandArgument);
                mTips.IsPostBack = true;
                if (btnSortUp.ToolTip == "up")
                {
                    NorteNor_xBlog_Categorys.MoveField(Category, EnumMoveType.Up, ModuleId);
                    mTips.LoadMessage("UpMoveGroupSuccess", EnumTips.Success, this, "");
                }
                else
                {
                    NorteNor_xBlog_Categorys.MoveField(Category, EnumMoveType.Down, ModuleId);
                    mTips.LoadMessage("DownMoveGroupSuccess", EnumTips.Success, this, "");
                }
                BindDataList();
            }
        }
        
        #region GridView
        /// <summary>
        /// Adds a leading checkbox cell to each row. The header gets a select-all box, and every
        /// other row gets a box named Checkbox holding the row's ID, which btnApply_Click reads
        /// back from the posted form.
        /// </summary>
        protected void gvArticleList_RowCreated(object sender, GridViewRowEventArgs e)
        {
            int ID = 0;
            if (e.Row.RowType == DataControlRowType.Header)
            {
                TableCell tcAll = new TableCell();
                tcAll.Width = Unit.Pixel(5);
                tcAll.Text = @"<label> <input id='CheckboxAll' value='0' type='checkbox' class='input_text' onclick='SelectAll()'/></label>";
                e.Row.Cells.AddAt(0, tcAll);
                foreach (TableCell rt in e.Row.Cells)
                {
                    if (rt.Controls.Count > 0 && rt.Controls[0] is LinkButton)
                    {
                        string f = ((LinkButton)rt.Controls[0]).CommandArgument;
                        // Only the header of the current sort column gets an icon. Example:
                        // Orderfld "Sort" with OrderType 1 gives "fa fa-sort-amount-desc", and
                        // "Title" uses the alpha icons.
                        if (f == Orderfld)
                        {
                            LinkButton lb = (LinkButton)rt.Controls[0];
                            lb.Text += string.Format(@"<i class=""fa {0}{1}""></i>", Orderfld == "Title" ? "fa-sort-alpha-" : "fa-sort-amount-", OrderType == 0 ? "asc" : "desc");
                        }
                    }
                }
            }
            else
            {
                ID = Convert.ToInt32(DataBinder.Eval(e.Row.DataItem, "ID"));

                TableCell tc = new TableCell();
                tc.Width = Unit.Pixel(5);
                tc.Text = string.Format(@"<label> <input name='Checkbox' id='Checkbox' value='{0}' type='checkbox' type-item=""true"" class=""input_text"" /></label>", ID);
                e.Row.Cells.AddAt(0, tc);
            }
        }
        /// <summary>
        /// Copies the category ID into the desktop and mobile sort, edit and remove controls of
        /// each data row, and fills the name link and the article count.
        /// </summary>
        protected void gvArticleList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                NorteNor_xBlog_Categorys cg = e.Row.DataItem as NorteNor_xBlog_Categorys;

                LinkButton lbSortUp = e.Row.FindControl("lbSortUp") as LinkButton;
                LinkButton lbSortDown = e.Row.FindControl("lbSortDown") as LinkButton;
                LinkButton lbMobileSortUp = e.Row.FindControl("lbMobileSortUp") as LinkButton;
                LinkButton lbMobileSortDown = e.Row.FindControl("lbMobileSortDown") as LinkButton;
                lbSortUp.CommandArgument = lbSortDown.CommandArgument = lbMobileSortUp.CommandArgument = lbMobileSortDown.CommandArgument = cg.ID.ToString();

                HyperLink hlMobileEdit = e.Row.FindControl("hlMobileEdit") as HyperLink;
                HyperLink hlEdit = e.Row.FindControl("hlEdit") as HyperLink;
                hlMobileEdit.NavigateUrl = hlEdit.NavigateUrl = xUrl("CategoryID", cg.ID.ToString(), "Categories");

                LinkButton btnRemove = e.Row.FindControl("btnRemove") as LinkButton;
                LinkButton btnMobileRemove = e.Row.FindControl("btnMobileRemove") as LinkButton;
                btnMobileRemove.CommandArgument = btnRemove.CommandArgument = cg.ID.ToString();

                btnRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");
                btnMobileRemove.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem")) + "');");

                HyperLink linkHouse = e.Row.FindControl("hlCategorie") as HyperLink;
                // The name is prefixed according to the depth SortList stored in
                // AdditionalPicture, so children appear indented under their parent.
                linkHouse.Text = Common.FillVacancy("", cg.AdditionalPicture, "-") + cg.Name;
                linkHouse.NavigateUrl = new TemplateFormat(this).GoUrl(cg);

                // The index counts the checkbox cell that gvArticleList_RowCreated inserts at
                // position 0, so this is the third column declared in the markup.
                e.Row.Cells[3].Text = cg.ViewArticleCount(this).ToString();
            }
        }
        /// <summary>
        /// Clicking the current sort column flips the direction, while a new column keeps the
        /// current direction. Example: sorting again by "Sort" with OrderType 1 sets 0, and the
        /// redirect then carries sort_t=0.
        /// </summary>
        protected void gvArticleList_Sorting(object sender, GridViewSortEventArgs e)
        {
            if (Orderfld == e.SortExpression)
            {
                if (OrderType == 0)
                {
                    OrderType = 1;

                }
                else
                {
                    OrderType = 0;
                }
            }
            Orderfld = e.SortExpression;

            // This overload ends the response once the redirect is issued.
            Response.Redirect(CurrentUrl);
        }
        #endregion
        #region Button Event
        /// <summary>
        /// Nothing is done unless the status drop-down's posted value, read under its UniqueID, is
        /// 0 or greater. Each checked ID that parses as a number and names a category of this
        /// module is then deleted together with its relationships. Entries that do not parse are
        /// skipped, and with no box checked the single empty entry does nothing.
        /// </summary>
        protected void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                int ApprovalStatus = WebHelper.GetIntParam(Request, ddlStatus.UniqueID, -1);

                if (ApprovalStatus >= 0)
                {
                    string myids = WebHelper.GetStringParam(Request, "Checkbox", "", true);
                    string[] ids = myids.Split(',');
                    int vId = 0;
                    for (int i = 0; i < ids.Length; i++)
                    {
                        if (int.TryParse(ids[i], out vId))
                        {
                            NorteNor_xBlog_Categorys Category = Entity<NorteNor_xBlog_Categorys>.FindByKeyForEdit(vId);

                            if (Category != null && Category.ID > 0 && Category.ModuleId == ModuleId)
                            {
                                mTips.IsPostBack = true;
                                int result = Category.Delete();
                                if (result > 0)
                                {
                                    NorteNor_xBlog_Category_Relationships.DeleteByCategoryID(Category.ID);
                                }
                            }
                        }
                    }
                    this.BindDataList();
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        /// <summary>
        /// The trimmed search text is carried into the redirect URL, where BindSearch picks it up
        /// on the next request.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Stored as typed; CurrentUrl encodes it for the query string.
                Search_Title = txtSearch.Text.Trim();
                Response.Redirect(CurrentUrl, false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        #endregion
        #endregion
        #region 主题配置事件
        /// <summary>
        /// A saved value for the setting replaces its default before the control is built, so the
        /// form shows what is stored in Options. The label's for attribute points at the generated
        /// control's ID, the alias is preferred over the name, and help text appears only when a
        /// description exists.
        /// </summary>
        protected void RepeaterOptions_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                SettingEntity ThemeSetting = e.Item.DataItem as SettingEntity;
                KeyValueEntity kv = ItemSettings.Find(r1 => r1.Key == ThemeSetting.Name);
                if (kv != null && !string.IsNullOrEmpty(kv.Key))
                {
                    ThemeSetting.DefaultValue = kv.Value.ToString();
                }

                PlaceHolder ThemePH = e.Item.FindControl("ThemePH") as PlaceHolder;
                ControlHelper ctrHelper = new ControlHelper(this);
                ThemePH.Controls.Add(ctrHelper.ViewControl(ThemeSetting));

                Literal liTitle = e.Item.FindControl("liTitle") as Literal;
                liTitle.Text = string.Format(@"<label class=""col-sm-3 control-label"" for=""{1}"">{0}:</label>", !string.IsNullOrEmpty(ThemeSetting.Alias) ? ThemeSetting.Alias : ThemeSetting.Name, ctrHelper.ViewControlID(ThemeSetting));

                if (!string.IsNullOrEmpty(ThemeSetting.Description))
                {
                    Literal liHelp = e.Item.FindControl("liHelp") as Literal;
                    liHelp.Text = string.Format(@"<span class=""help-block""><i class=""fa fa-info-circle""></i> {0}</span>", ThemeSetting.Description);
                }
            }
        }
        #endregion
        #region 主题配置事件
        /// <summary>
        /// Binds each group's settings into its nested repeater and hides a group that has no
        /// settings.
        /// </summary>
        protected void RepeaterGroup_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater RepeaterOptions = e.Item.FindControl("RepeaterOptions") as Repeater;
                GroupEntity Setting = e.Item.DataItem as GroupEntity;
                int OptionCount = 0;
                BindOptionsToPage(RepeaterOptions, Setting.Name, out OptionCount);
                if (OptionCount == 0)
                {
                    e.Item.Visible = false;
                }
            }
        }
        #endregion
    }
}
