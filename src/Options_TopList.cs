/*
 * Edits four module settings prefixed xBlog_TopList_: a display count, a list type, a yes/no
 * feature flag and a category. The first load binds each list from its enum or from the module's
 * categories and then selects the stored value. It uses "10" for the count and 0 for the others
 * when a setting is missing or empty. Update writes all four, shows a success tip, synchronizes
 * the module and redirects to the Options edit view. Cancel returns to the module's page.
 */
using System;
using System.Collections.Generic;
using DotNetNuke;
using DotNetNuke.Common;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.UI.UserControls;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using NorteNor.Modules.xBlog.WebControls;

namespace NorteNor.Modules.xBlog
{
    public class Options_TopList : basePortalModule
    {
        protected System.Web.UI.UserControl dshSettings;
        protected HtmlTable tbSettings;
        protected System.Web.UI.UserControl lblDisplayNumber;
        protected TextBox txtDisplayNumber;
        protected System.Web.UI.UserControl lblTopListType;
        protected RadioButtonList rblTopListType;
        protected System.Web.UI.UserControl lblFeature;
        protected RadioButtonList rblFeature;
        protected System.Web.UI.UserControl lblCategories;
        protected CustDropDownList ddlCategories;
        protected LinkButton cmdUpdate;
        protected LinkButton cmdCancel;

        /// <summary>
        /// Static, so one controller instance is shared by every instance of this control across
        /// requests.
        /// </summary>
        private static ModuleController controller = new ModuleController();
        MessageTips mTips = new MessageTips();
        protected void Page_Load(Object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                try
                {
                    BindDataItem();
                    LoadManagerScript();
                }
                catch (Exception exc)
                {
                    Exceptions.ProcessModuleLoadException(this, exc);
                }
            }
        }

        protected void cmdUpdate_Click(Object sender, System.EventArgs e)
        {
            try
            {
                SetDataItem();
                Response.Redirect(EditUrl("Options"), true);
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }


        protected void cmdCancel_Click(Object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(Globals.NavigateURL(), true);
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }



        #region 自已的方法
        private void BindDataItem()
        {
            txtDisplayNumber.Text = Settings["xBlog_TopList_DisplayNumber"] != null && !string.IsNullOrEmpty(Settings["xBlog_TopList_DisplayNumber"].ToString()) ? Convert.ToString(Settings["xBlog_TopList_DisplayNumber"]) : "10";
            // Each list is bound before its stored value is selected, because the list holds no
            // items until BindList runs.
            WebHelper.BindList(rblTopListType, typeof(EnumTopList));
            WebHelper.SelectedListByValue(rblTopListType, Settings["xBlog_TopList_Type"] != null && !string.IsNullOrEmpty(Settings["xBlog_TopList_Type"].ToString()) ? Convert.ToInt32(Settings["xBlog_TopList_Type"]) : 0);
            //Feature
            WebHelper.BindList(rblFeature, typeof(EnumYesNo));
            WebHelper.SelectedListByValue(rblFeature, Settings["xBlog_TopList_Feature"] != null && !string.IsNullOrEmpty(Settings["xBlog_TopList_Feature"].ToString()) ? Convert.ToInt32(Settings["xBlog_TopList_Feature"]) : 0);
            //类目
            BindCategories();
            // When BindCategories finds no categories, it adds nothing to the drop-down.
            WebHelper.SelectedListByValue(ddlCategories, Settings["xBlog_TopList_Categories"] != null && !string.IsNullOrEmpty(Settings["xBlog_TopList_Categories"].ToString()) ? Convert.ToInt32(Settings["xBlog_TopList_Categories"]) : 0);
        }

        private void SetDataItem()
        {
            controller.UpdateModuleSetting(ModuleId, "xBlog_TopList_DisplayNumber", txtDisplayNumber.Text.Trim());
            // The two radio lists need a selection. With SelectedIndex at -1 the indexer throws,
            // and the remaining settings are not written.
            controller.UpdateModuleSetting(ModuleId, "xBlog_TopList_Type", rblTopListType.Items[rblTopListType.SelectedIndex].Value);
            controller.UpdateModuleSetting(ModuleId, "xBlog_TopList_Feature", rblFeature.Items[rblFeature.SelectedIndex].Value);
            // Unlike the radio lists, the category choice is guarded. No selection stores an empty
            // string, which BindDataItem treats as missing and replaces with 0.
            controller.UpdateModuleSetting(ModuleId, "xBlog_TopList_Categories", ddlCategories.SelectedIndex >= 0 ? ddlCategories.Items[ddlCategories.SelectedIndex].Value : string.Empty);
            mTips.IsPostBack = true;
            mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, "");
            SynchronizeModule();
        }

        private void BindCategories()
        {
            QueryParam qp = new QueryParam();
            int fcount = 0;
            // Categories are filtered by Settings_ModuleID rather than ModuleId, so the drop-down
            // lists the categories of the module named by that setting.
            qp.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));
            List<NorteNor_xBlog_Categorys> lCategorys = NorteNor_xBlog_Categorys.FindAll(qp, out fcount);
            if (lCategorys != null && lCategorys.Count > 0)
            {
                // Created only when at least one category was found. It turns the flat category
                // list into the drop-down's items.
                CategoryDropDownTree ddt = new CategoryDropDownTree();
                ddt.DropDownTree.BindToDropDownList(ddlCategories, lCategorys);
            }
        }
        #endregion
    }
}
