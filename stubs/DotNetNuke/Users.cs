// Stand-in for the DotNetNuke host API: users, membership, profile and the forms sign-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;
using DotNetNuke.Common;
using DotNetNuke.Data;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Security.Membership;
using DotNetNuke.Security.Roles;

namespace DotNetNuke.Entities.Users
{
    public class UserInfo
    {
        private string[] roles;
        private UserProfile profile;

        public int UserID { get; set; } = -1;
        public int PortalID { get; set; } = -1;
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public bool IsSuperUser { get; set; }
        public bool IsDeleted { get; set; }
        public int AffiliateID { get; set; } = -1;
        public DateTime CreatedOnDate { get; set; }
        public DateTime LastModifiedOnDate { get; set; }
        public UserMembership Membership { get; set; } = new UserMembership();
        public UserProfile Profile { get { return profile ?? (profile = new UserProfile(UserID)); } }

        /// <summary>Names of the roles the user belongs to in its portal.</summary>
        public string[] Roles
        {
            get
            {
                if (roles == null)
                    roles = UserID < 0 ? new string[0] : HostDb.Query("SELECT r.RoleName FROM {o}UserRoles ur INNER JOIN {o}Roles r ON r.RoleID = ur.RoleID WHERE ur.UserID = @p0 AND r.PortalID = @p1 AND (ur.ExpiryDate IS NULL OR ur.ExpiryDate > @p2)",
                        r => r.GetString(0), UserID, PortalID, DateTime.Now).ToArray();
                return roles;
            }
            set { roles = value; }
        }

        public bool IsInRole(string role)
        {
            if (IsSuperUser || role == "All Users") return true;
            if (role == "Unauthenticated Users") return UserID < 0;
            if (role == "Registered Users" && UserID >= 0) return true;
            return Roles.Any(r => string.Equals(r, role, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class UserMembership
    {
        public bool Approved { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool UpdatePassword { get; set; }
    }

    public class UserProfile
    {
        private readonly int userId;
        private Dictionary<string, string> values;

        internal UserProfile(int userId) { this.userId = userId; }

        public string GetPropertyValue(string propName)
        {
            if (values == null)
                values = userId < 0 ? new Dictionary<string, string>() : HostDb.Query("SELECT PropertyName, PropertyValue FROM {o}UserProfile WHERE UserID = @p0",
                    r => new KeyValuePair<string, string>(r.GetString(0), r.IsDBNull(1) ? "" : r.GetString(1)), userId).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
            string value;
            return values.TryGetValue(propName ?? "", out value) ? value : "";
        }
    }

    public interface IUserController
    {
        string GetUserProfilePictureUrl(int userId, int width, int height);
    }

    public class UserController : Framework.ServiceLocator<IUserController, UserController>, IUserController
    {
        private const string Select = "SELECT u.UserID, u.Username, u.FirstName, u.LastName, u.DisplayName, u.Email, u.IsSuperUser, u.IsDeleted, u.AffiliateId, u.UpdatePassword, u.CreatedOnDate, u.LastModifiedOnDate, up.PortalId, up.Authorised, up.CreatedDate"
            + " FROM {o}Users u LEFT JOIN {o}UserPortals up ON up.UserId = u.UserID AND up.PortalId = @p0 WHERE (up.PortalId IS NOT NULL OR u.IsSuperUser = 1) ";

        protected override Func<IUserController> GetFactory() { return () => new UserController(); }

        private static UserInfo Map(IDataRecord r)
        {
            return new UserInfo
            {
                UserID = HostDb.Int(r, "UserID"), PortalID = HostDb.Int(r, "PortalId"), Username = HostDb.Str(r, "Username"), FirstName = HostDb.Str(r, "FirstName"),
                LastName = HostDb.Str(r, "LastName"), DisplayName = HostDb.Str(r, "DisplayName"), Email = HostDb.Str(r, "Email"), IsSuperUser = HostDb.Bool(r, "IsSuperUser"),
                IsDeleted = HostDb.Bool(r, "IsDeleted"), AffiliateID = HostDb.Int(r, "AffiliateId"), CreatedOnDate = HostDb.Date(r, "CreatedOnDate"),
                LastModifiedOnDate = HostDb.Date(r, "LastModifiedOnDate"),
                Membership = new UserMembership { Approved = HostDb.Bool(r, "Authorised") || HostDb.Bool(r, "IsSuperUser"), CreatedDate = HostDb.Date(r, "CreatedOnDate"), UpdatePassword = HostDb.Bool(r, "UpdatePassword") }
            };
        }

        /// <summary>The user signed in with the forms-authentication cookie, or an anonymous user (UserID -1).</summary>
        public static UserInfo GetCurrentUserInfo()
        {
            var ctx = HttpContext.Current;
            if (ctx == null) return new UserInfo();
            var user = ctx.Items["UserInfo"] as UserInfo;
            if (user != null) return user;
            int portalId = PortalSettings.Current?.PortalId ?? 0;
            if (ctx.Request.IsAuthenticated) user = GetUserByName(portalId, ctx.User.Identity.Name);
            user = user ?? new UserInfo { PortalID = portalId };
            ctx.Items["UserInfo"] = user;
            return user;
        }

        public UserInfo GetUser(int portalId, int userId) { return GetUserById(portalId, userId); }

        public static UserInfo GetUserById(int portalId, int userId) { return HostDb.First(Select + "AND u.UserID = @p1", Map, portalId, userId); }

        public static UserInfo GetUserByName(int portalId, string username) { return HostDb.First(Select + "AND u.Username = @p1", Map, portalId, username); }

        public static void GetUserMembership(UserInfo user)
        {
            var loaded = GetUserById(user.PortalID, user.UserID);
            user.Membership = loaded != null ? loaded.Membership : new UserMembership();
        }

        public static ArrayList GetUsers(int portalId, int pageIndex, int pageSize, ref int totalRecords)
        {
            return Page(HostDb.Query(Select + "AND up.PortalId IS NOT NULL AND u.IsDeleted = 0 ORDER BY u.Username", Map, portalId), pageIndex, pageSize, ref totalRecords);
        }

        public static ArrayList GetUsersByUserName(int portalId, string userNameToMatch, int pageIndex, int pageSize, ref int totalRecords)
        {
            return Page(HostDb.Query(Select + "AND up.PortalId IS NOT NULL AND u.IsDeleted = 0 AND u.Username LIKE @p1 ORDER BY u.Username", Map, portalId, userNameToMatch), pageIndex, pageSize, ref totalRecords);
        }

        private static ArrayList Page(List<UserInfo> all, int pageIndex, int pageSize, ref int totalRecords)
        {
            totalRecords = all.Count;
            if (pageSize <= 0 || pageSize == int.MaxValue) return new ArrayList(all);
            return new ArrayList(all.Skip(Math.Max(0, pageIndex) * pageSize).Take(pageSize).ToList());
        }

        public static void UpdateUser(int portalId, UserInfo user)
        {
            HostDb.Execute("UPDATE {o}Users SET Username = @p1, FirstName = @p2, LastName = @p3, DisplayName = @p4, Email = @p5, IsDeleted = @p6, UpdatePassword = @p7, LastModifiedOnDate = @p8 WHERE UserID = @p0",
                user.UserID, user.Username, user.FirstName, user.LastName, user.DisplayName, user.Email, user.IsDeleted, user.Membership.UpdatePassword, DateTime.Now);
            HostDb.Execute("UPDATE {o}UserPortals SET Authorised = @p2 WHERE UserId = @p0 AND PortalId = @p1", user.UserID, portalId, user.Membership.Approved);
            var current = HttpContext.Current?.Items["UserInfo"] as UserInfo;
            if (current != null && current.UserID == user.UserID) HttpContext.Current.Items["UserInfo"] = user;
            else HttpContext.Current?.Items.Remove("UserInfo");
        }

        public static void UserLogin(int portalId, UserInfo user, string portalName, string ip, bool createPersistentCookie)
        {
            FormsAuthentication.SetAuthCookie(user.Username, createPersistentCookie);
            HostDb.Execute("UPDATE {o}Users SET LastIPAddress = @p1 WHERE UserID = @p0", user.UserID, ip);
            if (HttpContext.Current != null) HttpContext.Current.Items["UserInfo"] = user;
        }

        /// <summary>Checks the user name and password (stored as the hex SHA-256 of the password); only approved, not deleted users sign in.</summary>
        public static UserInfo ValidateUser(int portalId, string username, string password, string authType, string verificationCode, string portalName, string ip, ref UserLoginStatus loginStatus)
        {
            loginStatus = UserLoginStatus.LOGIN_FAILURE;
            var user = GetUserByName(portalId, username);
            if (user == null || user.IsDeleted || !user.Membership.Approved) return null;
            string stored = HostDb.Scalar("SELECT Password FROM {o}Users WHERE UserID = @p0", user.UserID) as string;
            if (string.IsNullOrEmpty(stored) || !string.Equals(stored, HashPassword(password ?? ""), StringComparison.OrdinalIgnoreCase)) return null;
            loginStatus = user.IsSuperUser ? UserLoginStatus.LOGIN_SUPERUSER : UserLoginStatus.LOGIN_SUCCESS;
            return user;
        }

        internal static string HashPassword(string password)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
        }

        public string GetUserProfilePictureUrl(int userId, int width, int height)
        {
            return string.Format(Globals.UserProfilePicFormattedUrl(), userId, width, height);
        }
    }
}

namespace DotNetNuke.Security.Membership
{
    public enum UserLoginStatus
    {
        LOGIN_FAILURE = 0,
        LOGIN_FAILED = 0,
        LOGIN_SUCCESS = 1,
        LOGIN_SUPERUSER = 2
    }
}
