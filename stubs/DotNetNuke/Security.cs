// Stand-in for the DotNetNuke host API: roles, module and page permissions, access levels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DotNetNuke.Data;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;

namespace DotNetNuke.Security
{
    public enum SecurityAccessLevel
    {
        Anonymous = -1,
        View = 0,
        Edit = 1,
        Admin = 2,
        Host = 3
    }

    public class PortalSecurity
    {
        public static bool IsInRole(string role) { return UserController.GetCurrentUserInfo().IsInRole(role); }

        internal static bool IsAdministrator(UserInfo user)
        {
            var settings = PortalSettings.Current;
            return user.IsSuperUser || (settings != null && user.IsInRole(settings.AdministratorRoleName));
        }
    }
}

namespace DotNetNuke.Security.Roles
{
    public enum SecurityMode
    {
        SecurityRole = 0,
        SocialGroup = 1,
        Both = 2
    }

    public class RoleInfo
    {
        public int RoleID { get; set; } = -1;
        public int PortalID { get; set; } = -1;
        public string RoleName { get; set; }
        public SecurityMode SecurityMode { get; set; }
    }

    public interface IRoleController
    {
        IList<UserInfo> GetUsersByRole(int portalId, string roleName);
    }

    public class RoleController : Framework.ServiceLocator<IRoleController, RoleController>, IRoleController
    {
        private const string Select = "SELECT RoleID, PortalID, RoleName, SecurityMode FROM {o}Roles ";

        protected override Func<IRoleController> GetFactory() { return () => new RoleController(); }

        internal static RoleInfo Map(IDataRecord r)
        {
            return new RoleInfo { RoleID = HostDb.Int(r, "RoleID"), PortalID = HostDb.Int(r, "PortalID"), RoleName = HostDb.Str(r, "RoleName"), SecurityMode = (SecurityMode)Math.Max(0, HostDb.Int(r, "SecurityMode")) };
        }

        public ArrayList GetPortalRoles(int portalId) { return new ArrayList(HostDb.Query(Select + "WHERE PortalID = @p0 ORDER BY RoleName", Map, portalId)); }

        public RoleInfo GetRole(int roleId, int portalId) { return HostDb.First(Select + "WHERE RoleID = @p0 AND PortalID = @p1", Map, roleId, portalId); }

        public RoleInfo GetRoleByName(int portalId, string roleName) { return HostDb.First(Select + "WHERE PortalID = @p0 AND RoleName = @p1", Map, portalId, roleName); }

        public ArrayList GetUsersByRoleName(int portalId, string roleName) { return new ArrayList(GetUsersByRole(portalId, roleName).ToList()); }

        public IList<UserInfo> GetUsersByRole(int portalId, string roleName)
        {
            return HostDb.Query("SELECT ur.UserID FROM {o}UserRoles ur INNER JOIN {o}Roles r ON r.RoleID = ur.RoleID WHERE r.PortalID = @p0 AND r.RoleName = @p1 AND (ur.ExpiryDate IS NULL OR ur.ExpiryDate > @p2)",
                r => Convert.ToInt32(r[0]), portalId, roleName, DateTime.Now).Select(id => UserController.GetUserById(portalId, id)).Where(u => u != null && !u.IsDeleted).ToList();
        }
    }
}

namespace DotNetNuke.Security.Roles.Internal
{
    public interface IRoleController
    {
        IList<RoleInfo> GetRoles(int portalId, Func<RoleInfo, bool> predicate);
    }

    public class TestableRoleController : Framework.ServiceLocator<IRoleController, TestableRoleController>, IRoleController
    {
        protected override Func<IRoleController> GetFactory() { return () => new TestableRoleController(); }

        public IList<RoleInfo> GetRoles(int portalId, Func<RoleInfo, bool> predicate)
        {
            return new RoleController().GetPortalRoles(portalId).Cast<RoleInfo>().Where(predicate).ToList();
        }
    }
}

namespace DotNetNuke.Security.Permissions
{
    public abstract class PermissionInfoBase
    {
        public string PermissionKey { get; set; }
        public bool AllowAccess { get; set; }
        public int RoleID { get; set; } = -4;
        public string RoleName { get; set; }
        public int UserID { get; set; } = -1;
        public string Username { get; set; }
        public string DisplayName { get; set; }

        /// <summary>Grant of a user, a portal role, or the pseudo roles All Users (-1) and Unauthenticated Users (-3).</summary>
        internal bool Matches(UserInfo user)
        {
            if (UserID >= 0) return UserID == user.UserID && user.UserID >= 0;
            return user.IsInRole(RoleName);
        }
    }

    public class ModulePermissionInfo : PermissionInfoBase
    {
        public int ModuleID { get; set; }
    }

    public class ModulePermissionCollection : CollectionBase
    {
        public int Add(ModulePermissionInfo value) { return List.Add(value); }
    }

    internal static class PermissionRows
    {
        internal static List<T> Load<T>(string table, string keyColumn, int id) where T : PermissionInfoBase, new()
        {
            return HostDb.Query("SELECT p.PermissionKey, p.AllowAccess, p.RoleID, p.UserID, r.RoleName, u.Username, u.DisplayName FROM {o}" + table + " p LEFT JOIN {o}Roles r ON r.RoleID = p.RoleID LEFT JOIN {o}Users u ON u.UserID = p.UserID WHERE p." + keyColumn + " = @p0",
                r =>
                {
                    int roleId = HostDb.Int(r, "RoleID"), userId = HostDb.Int(r, "UserID");
                    string roleName = roleId == -1 ? "All Users" : roleId == -3 ? "Unauthenticated Users" : HostDb.Str(r, "RoleName");
                    return new T { PermissionKey = HostDb.Str(r, "PermissionKey"), AllowAccess = HostDb.Bool(r, "AllowAccess"), RoleID = userId >= 0 ? -4 : roleId, RoleName = userId >= 0 ? "" : roleName, UserID = userId, Username = HostDb.Str(r, "Username"), DisplayName = HostDb.Str(r, "DisplayName") };
                }, id);
        }

        /// <summary>Super users and administrators pass; otherwise a matching grant of one of the keys is needed and a matching deny wins.</summary>
        internal static bool Has(IEnumerable<PermissionInfoBase> permissions, string permissionKey)
        {
            var user = UserController.GetCurrentUserInfo();
            if (PortalSecurity.IsAdministrator(user)) return true;
            var keys = (permissionKey ?? "").Split(',').Select(k => k.Trim().ToUpperInvariant()).ToList();
            var matching = permissions.Where(p => keys.Contains((p.PermissionKey ?? "").ToUpperInvariant()) && p.Matches(user)).ToList();
            return matching.Any(p => p.AllowAccess) && !matching.Any(p => !p.AllowAccess);
        }
    }

    public class ModulePermissionController
    {
        internal static ModulePermissionCollection GetModulePermissions(int moduleId)
        {
            var collection = new ModulePermissionCollection();
            foreach (var p in PermissionRows.Load<ModulePermissionInfo>("ModulePermission", "ModuleID", moduleId)) { p.ModuleID = moduleId; collection.Add(p); }
            return collection;
        }

        public static bool HasModulePermission(ModulePermissionCollection modulePermissions, string permissionKey)
        {
            return PermissionRows.Has(modulePermissions.Cast<PermissionInfoBase>(), permissionKey);
        }

        public static bool CanViewModule(ModuleInfo module) { return HasModulePermission(module.ModulePermissions, "VIEW"); }

        public static bool CanEditModuleContent(ModuleInfo module) { return HasModulePermission(module.ModulePermissions, "CONTENT,EDIT"); }

        public static bool HasModuleAccess(SecurityAccessLevel accessLevel, string permissionKey, ModuleInfo moduleConfiguration)
        {
            var user = UserController.GetCurrentUserInfo();
            switch (accessLevel)
            {
                case SecurityAccessLevel.Anonymous: return true;
                case SecurityAccessLevel.View: return CanViewModule(moduleConfiguration);
                // With the standard permissions, module content (CONTENT) is what EDIT grants.
                case SecurityAccessLevel.Edit: return HasModulePermission(moduleConfiguration.ModulePermissions, string.IsNullOrEmpty(permissionKey) || permissionKey == "CONTENT" ? "CONTENT,EDIT" : permissionKey);
                case SecurityAccessLevel.Admin: return PortalSecurity.IsAdministrator(user);
                default: return user.IsSuperUser;
            }
        }
    }

    internal class TabPermissionInfo : PermissionInfoBase { }

    public class TabPermissionController
    {
        private static bool HasCurrentTabPermission(string permissionKey)
        {
            var tab = PortalSettings.Current?.ActiveTab;
            var permissions = tab == null ? new List<TabPermissionInfo>() : PermissionRows.Load<TabPermissionInfo>("TabPermission", "TabID", tab.TabID);
            return PermissionRows.Has(permissions, permissionKey);
        }

        public static bool CanViewPage() { return HasCurrentTabPermission("VIEW"); }

        public static bool CanAddContentToPage() { return HasCurrentTabPermission("CONTENT,EDIT"); }
    }
}
