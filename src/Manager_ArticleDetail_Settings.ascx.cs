/*
 * Lets an editor choose which blog module instance, on which page, this module works with, and
 * stores that choice in module settings. BindModuleList lists every non-deleted instance of the
 * blog desktop module in the portal that the current user can edit. Each entry is labelled with
 * its page path and title and valued "TabID-ModuleID"; BindDataToPage then preselects the stored
 * pair. On update, SetDataItem splits the chosen value back into tab and module IDs. For the
 * article-details module it also writes this module's IDs into the chosen module, so each module
 * points at the other.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Content;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Security.Permissions;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// The Settings Manager View Control for the module
    /// </summary>
    public partial class Manager_ArticleDetail_Settings : basePortalModule
    {
        MessageTips mTips = new MessageTips();

        private static ModuleController controller = new ModuleController();

        #region "Private Methods"

        private void BindDataToPage()
        {
            BindModuleList();
            // Builds the lookup value in the same form as the list values; for example, tab 55 and
            // module 312 give "55-312".
            WebHelper.SelectedListByValue(ddlTabModule, string.Format("{0}-{1}", Settings_TabID, Settings_ModuleID));
        }

        private void SetDataItem()
        {
            // When the list is empty, nothing is saved and the existing settings stay as they
            // were.
            if (ddlTabModule.Items.Count > 0)
            {
                string[] array = ddlTabModule.SelectedValue.Split( Convert.ToChar("-"));
                if (array.Length == 2)
                {
                    UpdateModuleSetting(ModuleId, "xBlog_TabID", array[0]);
                    UpdateModuleSetting(ModuleId, "xBlog_ModuleID", array[1]);

                    // Back-links only from the article-details module. For example, picking
                    // "55-312" from module 400 on tab 60 writes xBlog_Details_Bind_ModuleID=400
                    // and xBlog_Details_Bind_TabID=60 into module 312.
                    if (ModuleProperty(ModuleConfiguration, "ModuleName") == "NorteNor.xBlog.ArticleDetails")
                    {
                        int mid = 0;

                        if (int.TryParse(array[1], out mid))
                        {
                            UpdateModuleSetting(mid, "xBlog_Details_Bind_ModuleID", ModuleId.ToString());
                            UpdateModuleSetting(mid, "xBlog_Details_Bind_TabID", TabId.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch by scanning every page of the portal. If the blog desktop
        /// module is not found, the list stays empty.
        /// </summary>
        private void BindModuleList()
        {
            DesktopModuleInfo xblog = DesktopModuleController.GetDesktopModuleByModuleName("NorteNor.xBlog", PortalId);
            ddlTabModule.Items.Clear();

            if (xblog != null)
            {
                TabController mytabs = new TabController();
                ArrayList tabArray = mytabs.GetTabsByPortal(PortalId).ToArrayList();
                foreach (TabInfo TabInfo in tabArray)
                {
                    if (TabInfo != null)
                    {
                        if (!TabInfo.IsDeleted)
                        {
                            ModuleController objModule = new ModuleController();
                            foreach (KeyValuePair<int, ModuleInfo> kvp in objModule.GetTabModules(TabInfo.TabID))
                            {
                                ModuleInfo tm = kvp.Value;
                                if (!tm.IsDeleted)
                                {
                                    if (tm.DesktopModuleID == xblog.DesktopModuleID)
                                    {
                                        // Offers only the instances that the current user may
                                        // edit.
                                        if (ModulePermissionController.CanEditModuleContent(tm) && !tm.IsDeleted)
                                        {
                                            string name = TabInfo.TabName;
                                            TabInfo parent = TabInfo;

                                            // Walks up the parent pages to build a breadcrumb
                                            // label, stopping at the root or at a parent that
                                            // can't be loaded. For example, a page Posts under
                                            // Blog gives "Blog -> Posts -> " followed by the
                                            // module title.
                                            while (parent.ParentId != Null.NullInteger)
                                            {
                                                parent = mytabs.GetTab(parent.ParentId, TabInfo.PortalID, false);
                                                if (parent == null)
                                                {
                                                    break;
                                                }
                                                name = parent.TabName + " -> " + name;
                                            }

                                            ListItem li = new ListItem();
                                            li.Value = tm.TabID + "-" + tm.ModuleID;
                                            li.Text = name + " -> " + tm.ModuleTitle;
                                            ddlTabModule.Items.Add(li);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region "Event Handlers"

        /// <summary>
        /// Page_Load runs when the control is loaded
        /// </summary>
        protected void Page_Load(System.Object sender, EventArgs e)
        {
            try
            {
                // Binding only on the first load keeps the posted selection intact for
                // cmdUpdate_Click.
                if (!IsPostBack)
                {
                    BindDataToPage();
                }
            }
            catch (Exception exc) //Module failed to load
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, exc);
            }
        }


        /// <summary>
        /// cmdUpdate_Click runs when the cmdUpdate Button control is clicked
        /// </summary>
        protected void cmdUpdate_Click(System.Object sender, EventArgs e)
        {
            try
            {
                SetDataItem();
                mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, "");

                this.SynchronizeModule();

                // The OnlyMenu query value is carried into the Settings view; passing true to
                // Redirect ends the response immediately.
                var OnlyMenu = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "OnlyMenu", "", true);

                Response.Redirect(xUrl("OnlyMenu", OnlyMenu, "Settings"), true);
            }
            catch (Exception exc)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, exc);
            }
        }


        /// <summary>
        /// cmdCancel_Click runs when the cmdCancel Button control is clicked
        /// </summary>
        protected void cmdCancel_Click(System.Object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("Settings"), true);
            }
            catch (Exception exc)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        #endregion
    }
}
