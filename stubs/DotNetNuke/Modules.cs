// Stand-in for the DotNetNuke host API: modules, module settings, the module control base classes and actions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using DotNetNuke.Common;
using DotNetNuke.Data;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Services.Search.Entities;
using DotNetNuke.UI.Modules;

namespace DotNetNuke.Entities.Modules
{
    public class DesktopModuleInfo
    {
        public int DesktopModuleID { get; set; } = -1;
        public string ModuleName { get; set; }
        public string FolderName { get; set; }
        public string Version { get; set; }
    }

    public class DesktopModuleController
    {
        public static DesktopModuleInfo GetDesktopModuleByModuleName(string moduleName, int portalID)
        {
            return HostDb.First("SELECT DesktopModuleID, ModuleName, FolderName, Version FROM {o}DesktopModules WHERE ModuleName = @p0",
                r => new DesktopModuleInfo { DesktopModuleID = HostDb.Int(r, "DesktopModuleID"), ModuleName = HostDb.Str(r, "ModuleName"), FolderName = HostDb.Str(r, "FolderName"), Version = HostDb.Str(r, "Version") }, moduleName);
        }
    }

    public interface IActionable
    {
        ModuleActionCollection ModuleActions { get; }
    }

    public interface IPortable
    {
        string ExportModule(int ModuleID);
        void ImportModule(int ModuleID, string Content, string Version, int UserID);
    }

    public interface IModuleController
    {
        void UpdateModule(ModuleInfo module);
    }

    public class ModuleControlInfo
    {
        public string ControlKey { get; set; }
        public string ControlSrc { get; set; }
    }

    public class ModuleInfo
    {
        private ModuleControlInfo moduleControl;
        private ModulePermissionCollection permissions;

        public int ModuleID { get; set; } = -1;
        public int TabModuleID { get; set; } = -1;
        public int TabID { get; set; } = -1;
        public int PortalID { get; set; } = -1;
        public int ModuleDefID { get; set; } = -1;
        public int DesktopModuleID { get; set; } = -1;
        public string ModuleName { get; set; }
        public string ModuleTitle { get; set; }
        public string Version { get; set; }
        public string CultureCode { get; set; }
        public int CacheTime { get; set; }
        public string CacheMethod { get; set; }
        public bool IsDeleted { get; set; }

        public Hashtable ModuleSettings { get { return new ModuleController().GetModuleSettings(ModuleID); } }

        public Hashtable TabModuleSettings { get { return new ModuleController().GetTabModuleSettings(TabModuleID); } }

        /// <summary>The module's default (view) control.</summary>
        public ModuleControlInfo ModuleControl
        {
            get
            {
                return moduleControl ?? (moduleControl = HostDb.First("SELECT ControlKey, ControlSrc FROM {o}ModuleControls WHERE ModuleDefID = @p0 AND (ControlKey IS NULL OR ControlKey = '')",
                    r => new ModuleControlInfo { ControlKey = HostDb.Str(r, "ControlKey"), ControlSrc = HostDb.Str(r, "ControlSrc") }, ModuleDefID) ?? new ModuleControlInfo());
            }
            set { moduleControl = value; }
        }

        public ModulePermissionCollection ModulePermissions
        {
            get { return permissions ?? (permissions = ModulePermissionController.GetModulePermissions(ModuleID)); }
            set { permissions = value; }
        }
    }

    public class ModuleController : Framework.ServiceLocator<IModuleController, ModuleController>, IModuleController
    {
        private const string Select = "SELECT m.ModuleID, m.PortalID, m.ModuleDefID, m.IsDeleted, tm.TabModuleID, tm.TabID, tm.ModuleTitle, tm.CacheTime, tm.CacheMethod, tm.CultureCode, tm.IsDeleted AS TabModuleDeleted, md.DesktopModuleID, dm.ModuleName, dm.Version"
            + " FROM {o}Modules m INNER JOIN {o}TabModules tm ON tm.ModuleID = m.ModuleID LEFT JOIN {o}ModuleDefinitions md ON md.ModuleDefID = m.ModuleDefID LEFT JOIN {o}DesktopModules dm ON dm.DesktopModuleID = md.DesktopModuleID ";

        protected override Func<IModuleController> GetFactory() { return () => new ModuleController(); }

        private static ModuleInfo Map(IDataRecord r)
        {
            return new ModuleInfo
            {
                ModuleID = HostDb.Int(r, "ModuleID"), PortalID = HostDb.Int(r, "PortalID"), ModuleDefID = HostDb.Int(r, "ModuleDefID"), TabModuleID = HostDb.Int(r, "TabModuleID"),
                TabID = HostDb.Int(r, "TabID"), ModuleTitle = HostDb.Str(r, "ModuleTitle"), CacheTime = Math.Max(0, HostDb.Int(r, "CacheTime")), CacheMethod = HostDb.Str(r, "CacheMethod"),
                CultureCode = HostDb.Str(r, "CultureCode"), IsDeleted = HostDb.Bool(r, "IsDeleted") || HostDb.Bool(r, "TabModuleDeleted"),
                DesktopModuleID = HostDb.Int(r, "DesktopModuleID"), ModuleName = HostDb.Str(r, "ModuleName"), Version = HostDb.Str(r, "Version")
            };
        }

        public ModuleInfo GetModule(int moduleID) { return HostDb.First(Select + "WHERE m.ModuleID = @p0 ORDER BY tm.IsDeleted, tm.TabModuleID", Map, moduleID); }

        public ModuleInfo GetModule(int moduleID, int tabID) { return HostDb.First(Select + "WHERE m.ModuleID = @p0 AND tm.TabID = @p1", Map, moduleID, tabID); }

        public ModuleInfo GetModule(int moduleID, int tabID, bool ignoreCache) { return GetModule(moduleID, tabID); }

        public Dictionary<int, ModuleInfo> GetTabModules(int tabId)
        {
            var modules = new Dictionary<int, ModuleInfo>();
            foreach (var m in HostDb.Query(Select + "WHERE tm.TabID = @p0 ORDER BY tm.ModuleOrder, tm.TabModuleID", Map, tabId)) modules[m.ModuleID] = m;
            return modules;
        }

        public Hashtable GetModuleSettings(int ModuleId) { return Cached("ModuleSettings", "ModuleID", ModuleId); }

        public Hashtable GetTabModuleSettings(int TabModuleId) { return Cached("TabModuleSettings", "TabModuleID", TabModuleId); }

        public void UpdateModuleSetting(int moduleId, string settingName, string settingValue)
        {
            HostDb.SetValue("ModuleSettings", "ModuleID", moduleId, settingName, settingValue ?? "");
            ClearCache("ModuleSettings", moduleId);
        }

        public void UpdateModule(ModuleInfo module)
        {
            HostDb.Execute("UPDATE {o}TabModules SET ModuleTitle = @p1, CacheTime = @p2, CacheMethod = @p3, CultureCode = @p4 WHERE TabModuleID = @p0",
                module.TabModuleID, module.ModuleTitle, module.CacheTime, module.CacheMethod, module.CultureCode);
            HostDb.Execute("UPDATE {o}Modules SET IsDeleted = @p1 WHERE ModuleID = @p0", module.ModuleID, module.IsDeleted);
        }

        // Settings are read once per request and dropped when written or when a module synchronizes.
        private static Hashtable Cached(string table, string keyColumn, int id)
        {
            var items = HttpContext.Current?.Items;
            string key = table + ":" + id;
            if (items != null && items[key] is Hashtable h) return h;
            h = HostDb.Values(table, keyColumn, id);
            if (items != null) items[key] = h;
            return h;
        }

        internal static void ClearCache(string table, int id) { HttpContext.Current?.Items.Remove(table + ":" + id); }
    }

    public abstract class ModuleSearchBase
    {
        public abstract IList<SearchDocument> GetModifiedSearchDocuments(ModuleInfo moduleInfo, DateTime beginDateUtc);
    }

    public class PortalModuleBase : Framework.UserControlBase
    {
        private ModuleInfo moduleConfiguration;
        private string localResourceFile;
        private int nextActionId;

        public ModuleInfo ModuleConfiguration
        {
            get { return moduleConfiguration ?? (moduleConfiguration = new ModuleInfo()); }
            set { moduleConfiguration = value; }
        }

        public System.Web.UI.Control Control { get { return this; } }
        public ModuleInstanceContext ModuleContext { get { return new ModuleInstanceContext(this); } }
        public int ModuleId { get { return ModuleConfiguration.ModuleID; } }
        public int TabId { get { return ModuleConfiguration.TabID; } }
        public int TabModuleId { get { return ModuleConfiguration.TabModuleID; } }
        public int PortalId { get { return ModuleConfiguration.PortalID; } }
        public UserInfo UserInfo { get { return UserController.GetCurrentUserInfo(); } }
        public int UserId { get { return UserInfo.UserID; } }
        public PortalAliasInfo PortalAlias { get { return PortalSettings?.PortalAlias; } }
        public string ControlPath { get { return TemplateSourceDirectory + "/"; } }
        public string ModulePath { get { return ControlPath; } }
        public bool IsEditable { get { return ModulePermissionController.CanEditModuleContent(ModuleConfiguration); } }

        /// <summary>Module settings overlaid with the tab-module settings.</summary>
        public Hashtable Settings
        {
            get
            {
                var settings = new Hashtable(ModuleConfiguration.ModuleSettings);
                foreach (DictionaryEntry e in ModuleConfiguration.TabModuleSettings) settings[e.Key] = e.Value;
                return settings;
            }
        }

        public string LocalResourceFile
        {
            get { return localResourceFile ?? ControlPath + "App_LocalResources/" + Path.GetFileName(AppRelativeVirtualPath ?? GetType().BaseType.Name + ".ascx"); }
            set { localResourceFile = value; }
        }

        public string EditUrl(string ControlKey) { return EditUrl("", "", ControlKey); }

        public string EditUrl(string KeyName, string KeyValue, string ControlKey) { return EditUrl(KeyName, KeyValue, ControlKey, new string[0]); }

        public string EditUrl(string KeyName, string KeyValue, string ControlKey, params string[] AdditionalParameters)
        {
            var parameters = new List<string> { "mid=" + ModuleId };
            if (!string.IsNullOrEmpty(KeyName) && !string.IsNullOrEmpty(KeyValue)) parameters.Add(KeyName + "=" + KeyValue);
            parameters.AddRange(AdditionalParameters ?? new string[0]);
            return Globals.NavigateURL(TabId, string.IsNullOrEmpty(ControlKey) ? "Edit" : ControlKey, parameters.ToArray());
        }

        public int GetNextActionID() { return ++nextActionId; }

        public void SynchronizeModule()
        {
            ModuleController.ClearCache("ModuleSettings", ModuleId);
            ModuleController.ClearCache("TabModuleSettings", TabModuleId);
        }
    }

    public class ModuleSettingsBase : PortalModuleBase
    {
        public virtual void LoadSettings() { }

        public virtual void UpdateSettings() { }
    }
}

namespace DotNetNuke.Entities.Modules.Actions
{
    public class ModuleAction
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string CommandName { get; set; }
        public string CommandArgument { get; set; }
        public string Icon { get; set; }
        public string Url { get; set; }
        public bool UseActionEvent { get; set; }
        public SecurityAccessLevel Secure { get; set; }
        public bool Visible { get; set; }
        public bool NewWindow { get; set; }
    }

    public class ModuleActionCollection : CollectionBase
    {
        public ModuleAction Add(int ID, string Title, string CmdName, string CmdArg, string Icon, string Url, bool UseActionEvent, SecurityAccessLevel Secure, bool Visible, bool NewWindow)
        {
            var action = new ModuleAction { ID = ID, Title = Title, CommandName = CmdName, CommandArgument = CmdArg, Icon = Icon, Url = Url, UseActionEvent = UseActionEvent, Secure = Secure, Visible = Visible, NewWindow = NewWindow };
            List.Add(action);
            return action;
        }
    }

    public class ModuleActionType
    {
        public const string AddContent = "AddContent.Action";
    }
}

namespace DotNetNuke.UI.Modules
{
    public class ModuleInstanceContext
    {
        private readonly Entities.Modules.PortalModuleBase control;

        public ModuleInstanceContext(Entities.Modules.PortalModuleBase control) { this.control = control; }

        public PortalAliasInfo PortalAlias { get { return control.PortalAlias; } }
    }
}
