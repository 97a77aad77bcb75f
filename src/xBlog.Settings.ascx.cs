/*
 * Lists every non-deleted instance of the "NorteNor.xBlog" module on the site's pages that the
 * current user may edit, and saves the chosen one as this module's source. LoadSettings fills the
 * drop-down only on the first request, so the posted choice survives to UpdateSettings. Each
 * entry's value pairs a page id with a module id, and UpdateSettings splits that pair back into
 * the two stored settings, which the properties read.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using NorteNor.Modules.xBlog;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Content;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Security;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Services.Exceptions;

namespace NorteNor.Modules.xBlog
{
  public class Settings : ModuleSettingsBase
  {
    protected UserControl plModule;
    protected DropDownList ddlModule;

    #region Properties

    public int Settings_ModuleID
    {
      // When nothing is stored yet, this module's own id is used, so the list preselects this
      // module itself.
      get { return (Settings["xBlog_ModuleID"] != null) ? Convert.ToInt32(Settings["xBlog_ModuleID"]) : ModuleId; }
    }

    public int Settings_TabID
    {
      get { return (Settings["xBlog_TabID"] != null) ? Convert.ToInt32(Settings["xBlog_TabID"]) : TabId; }
    }

    #endregion Properties

    /// <summary>
    /// LoadSettings loads the module list on first request.
    /// </summary>
    public override void LoadSettings()
    {
      try
      {
        if (!Page.IsPostBack)
        {
          BindModules();
        }
      }
      catch (Exception exc)
      {
        Exceptions.ProcessModuleLoadException(this, exc);
      }
    }

    private void BindModules()
    {
      var dmi = DesktopModuleController.GetDesktopModuleByModuleName("NorteNor.xBlog", PortalId);
      if (dmi != null)
      {
        var tc = new TabController();
        var tl = tc.GetTabsByPortal(PortalId).ToArrayList();

        foreach (TabInfo t in tl)
        {
          if (t != null)
          {
            if (!t.IsDeleted)
            {
              var mc = new ModuleController();
              foreach (var pair in mc.GetTabModules(t.TabID))
              {
                ModuleInfo m = pair.Value;
                if (!m.IsDeleted)
                {
                  if (m.DesktopModuleID == dmi.DesktopModuleID)
                  {
                    // Only instances the current user can edit are offered.
                    if (ModulePermissionController.CanEditModuleContent(m) & !m.IsDeleted)
                    {
                      string tabName = t.TabName;
                      TabInfo tempTab = t;
                      // Walks up the parent chain, prefixing each ancestor's name; for example,
                      // "Posts" under "News" under "Home" becomes "Home -> News -> Posts". The
                      // loop stops at the root or at a missing parent.
                      while (tempTab.ParentId != Null.NullInteger)
                      {
                        tempTab = tc.GetTab(tempTab.ParentId, t.PortalID, false);

                        if (tempTab == null) break;

                        tabName = tempTab.TabName + " -> " + tabName;
                      }

                      var li = new ListItem();
                      // Tab 12 with module 345 gives "12-345", the form UpdateSettings splits on
                      // the dash.
                      li.Value = m.TabID + "-" + m.ModuleID;
                      li.Text = tabName + " -> " + m.ModuleTitle;
                      ddlModule.Items.Add(li);
                    }
                  }
                }
              }
            }
          }
        }

        WebHelper.SelectedListByValue(ddlModule, String.Format("{0}-{1}", Settings_TabID, Settings_ModuleID));
      }
    }

    /// <summary>
    /// UpdateSettings save modified settings.
    /// </summary>
    public override void UpdateSettings()
    {
      try
      {
        var objModules = new ModuleController();

        // With an empty list nothing is written, so any earlier settings stay in place.
        if (ddlModule.Items.Count > 0)
        {
          string[] value = ddlModule.SelectedValue.Split(Convert.ToChar("-"));
          // Only a value that splits into exactly two parts is saved.
          if (value.Length == 2)
          {
            objModules.UpdateModuleSetting(ModuleId, "xBlog_TabID", value[0]);
            objModules.UpdateModuleSetting(ModuleId, "xBlog_ModuleID", value[1]);
          }
        }
      }
      catch (Exception exc)
      {
        Exceptions.ProcessModuleLoadException(this, exc);
      }
    }
  }
}
