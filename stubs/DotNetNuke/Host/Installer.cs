// Stand-in host site: on the first start, installs the host's tables and plain seed data (portal 0,
// pages, users, roles), then each module package whose manifest lies under DesktopModules/ (its
// definitions, controls, install scripts and schedules), and puts one instance of each module
// definition on a page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using DotNetNuke.Data;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security;
using DotNetNuke.Services.Scheduling;

namespace DotNetNuke.HostSite
{
    internal static class Installer
    {
        private static readonly object Sync = new object();
        private static bool installed;

        // Users of the seed: name, password, display name, super user, roles.
        private static readonly string[][] Users =
        {
            new[] { "host", "host123", "Host Account", "1", "" },
            new[] { "admin", "admin123", "Site Administrator", "0", "Administrators" },
            new[] { "author", "author123", "Blog Author", "0", "" },
            new[] { "user", "user123", "Registered User", "0", "Subscribers" },
        };

        // Page of each package's instances; packages not named here go on the first page.
        private static readonly Dictionary<string, string> PageOfPackage = new Dictionary<string, string>
        {
            { "NorteNor.xBlog.ArticleDetails", "Article" },
            { "NorteNor.xBlog.DashBoard", "Dashboard" },
        };

        internal static void EnsureInstalled(HttpRequest request)
        {
            if (installed) return;
            lock (Sync)
            {
                if (installed) return;
                object done;
                try { done = HostDb.Scalar("SELECT SettingValue FROM {o}HostSettings WHERE SettingName = 'Installed'"); }
                catch { done = null; }
                if (done == null) Install(request.Url.Authority + request.ApplicationPath.TrimEnd('/'));
                installed = true;
            }
        }

        private static void Install(string alias)
        {
            RunScript(HostingEnvironment.MapPath("~/App_Data/Install/Host.SqlDataProvider"));
            int admins = HostDb.Insert("INSERT INTO {o}Roles (PortalID, RoleName, Description) VALUES (0, @p0, @p0)", "Administrators");
            HostDb.Insert("INSERT INTO {o}Roles (PortalID, RoleName, Description) VALUES (0, @p0, @p0)", "Registered Users");
            HostDb.Insert("INSERT INTO {o}Roles (PortalID, RoleName, Description) VALUES (0, @p0, @p0)", "Subscribers");
            var pages = new List<int>();
            foreach (string name in new[] { "Blog", "Article", "Dashboard" })
            {
                int tab = HostDb.Insert("INSERT INTO {o}Tabs (PortalID, TabName, TabOrder) VALUES (0, @p0, @p1)", name, pages.Count);
                HostDb.Execute("INSERT INTO {o}TabPermission (TabID, PermissionKey, AllowAccess, RoleID) VALUES (@p0, 'VIEW', 1, -1)", tab);
                pages.Add(tab);
            }
            HostDb.Execute("INSERT INTO {o}Portals (PortalID, PortalName, HomeDirectory, DefaultLanguage, HomeTabId, AdministratorRoleId) VALUES (0, 'xBlog', 'Portals/0', 'en-US', @p0, @p1)", pages[0], admins);
            HostDb.Execute("INSERT INTO {o}PortalAlias (PortalID, HTTPAlias, IsPrimary) VALUES (0, @p0, 1)", alias);
            HostDb.Execute("INSERT INTO {o}HostSettings (SettingName, SettingValue) VALUES ('HostEmail', 'host@example.com')");
            HostDb.Execute("INSERT INTO {o}HostSettings (SettingName, SettingValue) VALUES ('GUID', @p0)", Guid.NewGuid().ToString());
            HostDb.Execute("INSERT INTO {o}HostSettings (SettingName, SettingValue) VALUES ('FileExtensions', 'jpg,jpeg,gif,png,bmp,webp,svg,txt,pdf,doc,docx,xls,xlsx,zip,xml,mp3,mp4')");
            foreach (var u in Users)
            {
                int id = HostDb.Insert("INSERT INTO {o}Users (Username, FirstName, LastName, DisplayName, Email, IsSuperUser, Password, CreatedOnDate, LastModifiedOnDate) VALUES (@p0, @p0, '', @p1, @p2, @p3, @p4, @p5, @p5)",
                    u[0], u[2], u[0] + "@example.com", u[3] == "1", UserController.HashPassword(u[1]), DateTime.Now);
                HostDb.Execute("INSERT INTO {o}UserPortals (UserId, PortalId, CreatedDate, Authorised) VALUES (@p0, 0, @p1, 1)", id, DateTime.Now);
                foreach (string role in new[] { "Registered Users", u[4] }.Where(r => r != ""))
                    HostDb.Execute("INSERT INTO {o}UserRoles (UserID, RoleID) SELECT @p0, RoleID FROM {o}Roles WHERE RoleName = @p1", id, role);
            }
            int author = Convert.ToInt32(HostDb.Scalar("SELECT UserID FROM {o}Users WHERE Username = 'author'"));
            var tabs = new Dictionary<string, int> { { "Blog", pages[0] }, { "Article", pages[1] }, { "Dashboard", pages[2] } };
            foreach (string manifest in Directory.GetFiles(HostingEnvironment.MapPath("~/DesktopModules"), "*.dnn", SearchOption.AllDirectories))
                InstallPackages(manifest, tabs, admins, author);
            HostDb.Execute("INSERT INTO {o}HostSettings (SettingName, SettingValue) VALUES ('Installed', @p0)", DateTime.Now.ToString("s"));
        }

        /// <summary>Runs a script of DNN's form: batches split on GO lines, {databaseOwner}{objectQualifier} filled in.</summary>
        internal static void RunScript(string path)
        {
            var provider = DataProvider.Instance();
            string script = File.ReadAllText(path).Replace("{databaseOwner}", provider.DatabaseOwner).Replace("{objectQualifier}", provider.ObjectQualifier);
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                if (batch.Trim().Length > 0) HostDb.Execute(batch);
        }

        private static void InstallPackages(string manifest, Dictionary<string, int> tabs, int admins, int author)
        {
            var doc = new XmlDocument();
            doc.Load(manifest);
            string folder = Path.GetDirectoryName(manifest);
            foreach (XmlNode package in doc.SelectNodes("//package"))
            {
                string name = package.Attributes["name"].Value;
                foreach (XmlNode script in package.SelectNodes("components/component[@type='Script']/scripts/script[@type='Install']"))
                    RunScript(Path.Combine(folder, script.SelectSingleNode("path")?.InnerText ?? "", script.SelectSingleNode("name").InnerText));
                foreach (XmlNode item in package.SelectNodes("components/component[@type='Scheduler']/scheduleItem"))
                    SchedulingProvider.Instance().AddSchedule(new ScheduleItem
                    {
                        TypeFullName = item.SelectSingleNode("typeFullName").InnerText, FriendlyName = item.SelectSingleNode("friendlyName").InnerText,
                        TimeLapse = int.Parse(item.SelectSingleNode("timeLapse").InnerText), TimeLapseMeasurement = item.SelectSingleNode("timeLapseMeasurement").InnerText,
                        RetryTimeLapse = 30, RetryTimeLapseMeasurement = "m", RetainHistoryNum = 10, Enabled = item.SelectSingleNode("enabled").InnerText == "true", ObjectDependencies = ""
                    });
                XmlNode module = package.SelectSingleNode("components/component[@type='Module']/desktopModule");
                int desktopModule = HostDb.Insert("INSERT INTO {o}DesktopModules (ModuleName, FriendlyName, FolderName, Version, BusinessControllerClass) VALUES (@p0, @p1, @p2, @p3, @p4)",
                    name, package.SelectSingleNode("friendlyName").InnerText, module.SelectSingleNode("foldername").InnerText, package.Attributes["version"].Value,
                    module.SelectSingleNode("businessControllerClass")?.InnerText);
                string page;
                int tab = tabs[PageOfPackage.TryGetValue(name, out page) ? page : "Blog"];
                foreach (XmlNode definition in module.SelectNodes("moduleDefinitions/moduleDefinition"))
                {
                    string friendlyName = definition.SelectSingleNode("friendlyName").InnerText;
                    int moduleDef = HostDb.Insert("INSERT INTO {o}ModuleDefinitions (DesktopModuleID, FriendlyName, DefinitionName) VALUES (@p0, @p1, @p1)", desktopModule, friendlyName);
                    foreach (XmlNode control in definition.SelectNodes("moduleControls/moduleControl"))
                    {
                        string key = control.SelectSingleNode("controlKey").InnerText;
                        var type = (SecurityAccessLevel)Enum.Parse(typeof(SecurityAccessLevel), control.SelectSingleNode("controlType").InnerText);
                        HostDb.Execute("INSERT INTO {o}ModuleControls (ModuleDefID, ControlKey, ControlTitle, ControlSrc, ControlType) VALUES (@p0, @p1, @p2, @p3, @p4)",
                            moduleDef, key == "" ? null : key, control.SelectSingleNode("controlTitle").InnerText, control.SelectSingleNode("controlSrc").InnerText, (int)type);
                    }
                    int moduleId = HostDb.Insert("INSERT INTO {o}Modules (PortalID, ModuleDefID) VALUES (0, @p0)", moduleDef);
                    int order = Convert.ToInt32(HostDb.Scalar("SELECT COUNT(*) FROM {o}TabModules WHERE TabID = @p0", tab));
                    HostDb.Execute("INSERT INTO {o}TabModules (TabID, ModuleID, PaneName, ModuleOrder, ModuleTitle) VALUES (@p0, @p1, @p2, @p3, @p4)",
                        tab, moduleId, order == 0 ? "ContentPane" : "RightPane", order, friendlyName.Substring(friendlyName.LastIndexOf('.') + 1));
                    HostDb.Execute("INSERT INTO {o}ModulePermission (ModuleID, PermissionKey, AllowAccess, RoleID) VALUES (@p0, 'VIEW', 1, -1)", moduleId);
                    HostDb.Execute("INSERT INTO {o}ModulePermission (ModuleID, PermissionKey, AllowAccess, RoleID) VALUES (@p0, 'EDIT', 1, @p1)", moduleId, admins);
                    HostDb.Execute("INSERT INTO {o}ModulePermission (ModuleID, PermissionKey, AllowAccess, RoleID, UserID) VALUES (@p0, 'EDIT', 1, NULL, @p1)", moduleId, author);
                }
            }
        }
    }
}
