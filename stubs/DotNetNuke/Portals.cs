// Stand-in for the DotNetNuke host API: host settings, portals, portal aliases and tabs (pages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Data;
using DotNetNuke.Entities.Tabs;

namespace DotNetNuke.Entities.Host
{
    public class Host
    {
        public static FileExtensionWhitelist AllowedExtensionWhitelist { get { return new FileExtensionWhitelist(HostSettings.GetHostSetting("FileExtensions")); } }

        public static bool EnableSMTPSSL { get { return HostSettings.GetHostSetting("SMTPEnableSSL") == "Y"; } }

        public static string HostEmail { get { return HostSettings.GetHostSetting("HostEmail"); } }

        public static string GUID { get { return HostSettings.GetHostSetting("GUID"); } }
    }

    public class HostSettings
    {
        public static string GetHostSetting(string key)
        {
            return HostDb.Scalar("SELECT SettingValue FROM {o}HostSettings WHERE SettingName = @p0", key) as string ?? "";
        }
    }
}

namespace DotNetNuke.Entities.Portals
{
    public class PortalAliasInfo
    {
        public int PortalAliasID { get; set; }
        public int PortalID { get; set; }
        public string HTTPAlias { get; set; }
    }

    public class PortalAliasController
    {
        public ArrayList GetPortalAliasArrayByPortalID(int PortalID)
        {
            return new ArrayList(HostDb.Query("SELECT PortalAliasID, PortalID, HTTPAlias FROM {o}PortalAlias WHERE PortalID = @p0 ORDER BY IsPrimary DESC, PortalAliasID",
                r => new PortalAliasInfo { PortalAliasID = HostDb.Int(r, "PortalAliasID"), PortalID = HostDb.Int(r, "PortalID"), HTTPAlias = HostDb.Str(r, "HTTPAlias") }, PortalID));
        }
    }

    public class PortalInfo
    {
        public int PortalID { get; set; } = -1;
        public string PortalName { get; set; }
        public string HomeDirectory { get; set; }
        public string DefaultLanguage { get; set; }
        public int HomeTabId { get; set; } = -1;
        public int AdministratorRoleId { get; set; } = -1;
    }

    public class PortalController
    {
        public PortalInfo GetPortal(int portalID)
        {
            return HostDb.First("SELECT PortalID, PortalName, HomeDirectory, DefaultLanguage, HomeTabId, AdministratorRoleId FROM {o}Portals WHERE PortalID = @p0",
                r => new PortalInfo { PortalID = HostDb.Int(r, "PortalID"), PortalName = HostDb.Str(r, "PortalName"), HomeDirectory = HostDb.Str(r, "HomeDirectory"),
                    DefaultLanguage = HostDb.Str(r, "DefaultLanguage"), HomeTabId = HostDb.Int(r, "HomeTabId"), AdministratorRoleId = HostDb.Int(r, "AdministratorRoleId") }, portalID);
        }

        public static PortalSettings GetCurrentPortalSettings() { return PortalSettings.Current; }

        /// <summary>Portals here keep their own users.</summary>
        public static int GetEffectivePortalId(int portalId) { return portalId; }
    }

    public class PortalSettings
    {
        public PortalSettings(int portalID) : this(Null.NullInteger, portalID) { }

        public PortalSettings(int tabID, PortalAliasInfo objPortalAliasInfo) : this(tabID, objPortalAliasInfo.PortalID)
        {
            if (!string.IsNullOrEmpty(objPortalAliasInfo.HTTPAlias)) PortalAlias = objPortalAliasInfo;
        }

        private PortalSettings(int tabID, int portalID)
        {
            var portal = new PortalController().GetPortal(portalID) ?? new PortalInfo { PortalID = portalID, HomeDirectory = "Portals/" + portalID };
            PortalId = portal.PortalID;
            PortalName = portal.PortalName;
            DefaultLanguage = string.IsNullOrEmpty(portal.DefaultLanguage) ? "en-US" : portal.DefaultLanguage;
            HomeTabId = portal.HomeTabId;
            AdministratorRoleId = portal.AdministratorRoleId;
            var role = new Security.Roles.RoleController().GetRole(portal.AdministratorRoleId, PortalId);
            AdministratorRoleName = role != null ? role.RoleName : "Administrators";
            HomeDirectory = Globals.ApplicationPath + (string.IsNullOrEmpty(portal.HomeDirectory) ? "Portals/" + PortalId : portal.HomeDirectory).Trim('/') + "/";
            ActiveTab = new TabController().GetTab(tabID > 0 ? tabID : HomeTabId) ?? new TabInfo { TabID = tabID, PortalID = PortalId };
            var aliases = new PortalAliasController().GetPortalAliasArrayByPortalID(PortalId).Cast<PortalAliasInfo>().ToList();
            var request = HttpContext.Current?.Request;
            string host = request == null ? null : (request.Url.Authority + request.ApplicationPath).TrimEnd('/');
            PortalAlias = aliases.FirstOrDefault(a => string.Equals(a.HTTPAlias, host, StringComparison.OrdinalIgnoreCase)) ?? aliases.FirstOrDefault()
                ?? new PortalAliasInfo { PortalID = PortalId, HTTPAlias = host ?? "localhost" };
        }

        public TabInfo ActiveTab { get; set; }
        public int AdministratorRoleId { get; set; } = -1;
        public string AdministratorRoleName { get; set; }
        public string DefaultLanguage { get; set; }
        public string HomeDirectory { get; set; }
        public string HomeDirectoryMapPath { get { var p = Globals.MapPath(HomeDirectory); return p.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? p : p + System.IO.Path.DirectorySeparatorChar; } }
        public int HomeTabId { get; set; } = -1;
        public PortalAliasInfo PortalAlias { get; set; }
        public int PortalId { get; set; } = -1;
        public string PortalName { get; set; }

        /// <summary>Settings of the request's portal: the portal of the "tabid" query value, else portal 0 on its home page; null outside a request.</summary>
        public static PortalSettings Current
        {
            get
            {
                var ctx = HttpContext.Current;
                if (ctx == null) return null;
                if (ctx.Items["PortalSettings"] is PortalSettings s) return s;
                int tabId;
                if (!int.TryParse(ctx.Request.QueryString["tabid"], out tabId)) tabId = Null.NullInteger;
                var tab = tabId > 0 ? new TabController().GetTab(tabId) : null;
                s = new PortalSettings(tab != null ? tab.TabID : Null.NullInteger, tab != null ? tab.PortalID : 0);
                ctx.Items["PortalSettings"] = s;
                return s;
            }
        }
    }
}

namespace DotNetNuke.Entities.Tabs
{
    public class TabInfo
    {
        public int TabID { get; set; } = -1;
        public int PortalID { get; set; } = -1;
        public string TabName { get; set; }
        public string LocalizedTabName { get { return TabName; } }
        public int ParentId { get; set; } = -1;
        public bool IsDeleted { get; set; }
    }

    public class TabCollection : Dictionary<int, TabInfo>
    {
        public ArrayList ToArrayList() { return new ArrayList(Values); }
    }

    public class TabController
    {
        private const string Select = "SELECT TabID, PortalID, TabName, ParentId, IsDeleted FROM {o}Tabs ";

        private static TabInfo Map(System.Data.IDataRecord r)
        {
            return new TabInfo { TabID = HostDb.Int(r, "TabID"), PortalID = HostDb.Int(r, "PortalID"), TabName = HostDb.Str(r, "TabName"), ParentId = HostDb.Int(r, "ParentId"), IsDeleted = HostDb.Bool(r, "IsDeleted") };
        }

        public TabInfo GetTab(int tabId) { return HostDb.First(Select + "WHERE TabID = @p0", Map, tabId); }

        public TabInfo GetTab(int tabId, int portalId, bool ignoreCache) { return HostDb.First(Select + "WHERE TabID = @p0 AND PortalID = @p1", Map, tabId, portalId); }

        public TabCollection GetTabsByPortal(int portalId)
        {
            var tabs = new TabCollection();
            foreach (var t in HostDb.Query(Select + "WHERE PortalID = @p0 ORDER BY TabOrder, TabID", Map, portalId)) tabs[t.TabID] = t;
            return tabs;
        }
    }
}
