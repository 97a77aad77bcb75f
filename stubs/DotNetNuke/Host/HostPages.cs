// Stand-in host site: the application (first-start install, scheduler), the page that renders a
// portal page with its module instances, a plain sign-in page, and the host tools page (module
// export/import, search over the modules' search documents, "run now" for a schedule, the journal).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Common;
using DotNetNuke.Data;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security;
using DotNetNuke.Security.Membership;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Scheduling;

namespace DotNetNuke.HostSite
{
    public class HostApplication : HttpApplication
    {
        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            Installer.EnsureInstalled(Request);
            SchedulingProvider.Instance().Start();
        }
    }

    /// <summary>Default.aspx?tabid=N: the page's modules in their panes; with ctl=Key&amp;mid=M only that module, showing its control for the key.</summary>
    public class DefaultPage : Framework.PageBase
    {
        protected PlaceHolder Menu, ContentPane, RightPane;
        private readonly List<ModuleSettingsBase> settingsControls = new List<ModuleSettingsBase>();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            var user = UserController.GetCurrentUserInfo();
            var tab = PortalSettings.ActiveTab;
            Title = PortalSettings.PortalName + " - " + tab.TabName;
            var menu = new StringBuilder();
            foreach (TabInfo t in new TabController().GetTabsByPortal(PortalSettings.PortalId).Values.Where(t => !t.IsDeleted))
                menu.AppendFormat("<a href=\"{0}\"{1}>{2}</a> ", Globals.NavigateURL(t.TabID), t.TabID == tab.TabID ? " class=\"current\"" : "", HttpUtility.HtmlEncode(t.TabName));
            if (user.UserID < 0) menu.AppendFormat("| <a href=\"{0}\">Sign in</a>", Globals.LoginURL(HttpUtility.UrlEncode(Request.RawUrl), false));
            else
            {
                menu.AppendFormat("| {0} <a href=\"{1}?logoff=1\">Sign out</a>", HttpUtility.HtmlEncode(user.DisplayName), ResolveUrl("~/Login.aspx"));
                if (PortalSecurity.IsAdministrator(user)) menu.AppendFormat(" <a href=\"{0}\">Host tools</a>", ResolveUrl("~/HostTools.aspx"));
            }
            Menu.Controls.Add(new LiteralControl(menu.ToString()));

            string key = Request.QueryString["ctl"];
            int mid;
            if (!int.TryParse(Request.QueryString["mid"], out mid)) mid = -1;
            foreach (ModuleInfo module in new ModuleController().GetTabModules(tab.TabID).Values.Where(m => !m.IsDeleted))
            {
                if (!string.IsNullOrEmpty(key) && module.ModuleID != mid) continue;
                if (!ModulePermissionController.CanViewModule(module)) continue;
                bool right = string.IsNullOrEmpty(key) && (HostDb.Scalar("SELECT PaneName FROM {o}TabModules WHERE TabModuleID = @p0", module.TabModuleID) as string) == "RightPane";
                AddModule(module, key, right ? RightPane : ContentPane);
            }
        }

        private void AddModule(ModuleInfo module, string key, PlaceHolder pane)
        {
            var control = HostDb.First("SELECT ControlSrc, ControlType FROM {o}ModuleControls WHERE ModuleDefID = @p0 AND " + (string.IsNullOrEmpty(key) ? "(ControlKey IS NULL OR ControlKey = '')" : "ControlKey = @p1"),
                r => new { Src = HostDb.Str(r, "ControlSrc"), Type = (SecurityAccessLevel)HostDb.Int(r, "ControlType") }, module.ModuleID > 0 ? module.ModuleDefID : -1, key);
            var container = new Panel { CssClass = "container" };
            container.Controls.Add(new LiteralControl("<h2>" + HttpUtility.HtmlEncode(module.ModuleTitle) + "</h2>"));
            pane.Controls.Add(container);
            if (control == null) { container.Controls.Add(new LiteralControl("<p>No control for this key.</p>")); return; }
            if (control.Type != SecurityAccessLevel.View && !ModulePermissionController.HasModuleAccess(control.Type, "CONTENT,EDIT", module))
            {
                if (UserController.GetCurrentUserInfo().UserID < 0) Response.Redirect(Globals.LoginURL(HttpUtility.UrlEncode(Request.RawUrl), false), true);
                container.Controls.Add(new LiteralControl("<p>Access denied.</p>"));
                return;
            }
            var actions = new PlaceHolder();
            container.Controls.Add(actions);
            PortalModuleBase content;
            try
            {
                content = (PortalModuleBase)LoadControl("~/" + control.Src);
                content.ID = "ctr" + module.ModuleID;
                content.ModuleConfiguration = module;
                container.Controls.Add(content);
            }
            catch (Exception exc)
            {
                Exceptions.LogException(exc);
                container.Controls.Add(new LiteralControl("<p>Error: " + HttpUtility.HtmlEncode(control.Src) + " could not be loaded: " + HttpUtility.HtmlEncode(exc.Message) + "</p>"));
                return;
            }
            var links = new StringBuilder();
            var actionable = content as IActionable;
            if (actionable != null)
                foreach (ModuleAction action in actionable.ModuleActions)
                    if (action.Visible && ModulePermissionController.HasModuleAccess(action.Secure, "CONTENT,EDIT", module))
                        links.AppendFormat("<a href=\"{0}\"{1}>{2}</a> ", action.Url, action.NewWindow ? " target=\"_blank\"" : "", HttpUtility.HtmlEncode(action.Title));
            if (ModulePermissionController.CanEditModuleContent(module))
                links.AppendFormat("<a href=\"{0}\">Settings</a>", Globals.NavigateURL(module.TabID, "Settings", "mid=" + module.ModuleID));
            if (links.Length > 0) actions.Controls.Add(new LiteralControl("<div class=\"actions\">" + links + "</div>"));
            var settings = content as ModuleSettingsBase;
            if (settings != null && key == "Settings")
            {
                settingsControls.Add(settings);
                var update = new Button { ID = "cmdUpdate" + module.ModuleID, Text = "Update" };
                update.Click += (s, e) => { settings.UpdateSettings(); Response.Redirect(Globals.NavigateURL(module.TabID), true); };
                container.Controls.Add(update);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsPostBack) settingsControls.ForEach(s => s.LoadSettings());
        }
    }

    /// <summary>Login.aspx: user name and password checked against the users in the database; ?logoff=1 signs out.</summary>
    public class LoginPage : Framework.PageBase
    {
        protected TextBox txtUsername, txtPassword;
        protected Label lblMessage;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Request.QueryString["logoff"] == null) return;
            FormsAuthentication.SignOut();
            Response.Redirect(Globals.NavigateURL(PortalSettings.HomeTabId), true);
        }

        protected void cmdLogin_Click(object sender, EventArgs e)
        {
            var status = UserLoginStatus.LOGIN_FAILURE;
            var user = UserController.ValidateUser(PortalSettings.PortalId, txtUsername.Text, txtPassword.Text, "DNN", "", PortalSettings.PortalName, Request.UserHostAddress, ref status);
            if (user == null) { lblMessage.Text = "Login failed."; return; }
            UserController.UserLogin(PortalSettings.PortalId, user, PortalSettings.PortalName, Request.UserHostAddress, false);
            string returnUrl = Request.QueryString["returnurl"];
            Response.Redirect(string.IsNullOrEmpty(returnUrl) || !returnUrl.StartsWith("/") ? Globals.NavigateURL(PortalSettings.HomeTabId) : returnUrl, true);
        }
    }

    /// <summary>HostTools.aspx (administrators): export/import of a module instance, search, schedules with "run now", the journal.</summary>
    public class HostToolsPage : Framework.PageBase
    {
        protected DropDownList ddlModules;
        protected TextBox txtContent, txtSearch;
        protected Literal litResults, litSchedules, litJournal;
        protected Label lblMessage;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (!PortalSecurity.IsAdministrator(UserController.GetCurrentUserInfo())) Response.Redirect(Globals.LoginURL(HttpUtility.UrlEncode(Request.RawUrl), false), true);
            foreach (var m in Instances())
                ddlModules.Items.Add(new ListItem(m.Title + " (module " + m.ModuleID + ", " + m.ModuleName + ")", m.ModuleID.ToString()));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var rows = new StringBuilder("<table><tr><th>Schedule</th><th>Enabled</th><th>Last run</th><th>Succeeded</th><th>Notes</th><th></th></tr>");
            foreach (var s in HostDb.Query("SELECT s.ScheduleID, s.FriendlyName, s.Enabled, h.StartDate, h.Succeeded, h.LogNotes FROM {o}Schedule s LEFT JOIN {o}ScheduleHistory h ON h.ScheduleHistoryID = (SELECT MAX(ScheduleHistoryID) FROM {o}ScheduleHistory WHERE ScheduleID = s.ScheduleID)",
                r => new[] { HostDb.Str(r, "ScheduleID"), HostDb.Str(r, "FriendlyName"), HostDb.Str(r, "Enabled"), HostDb.Str(r, "StartDate"), HostDb.Str(r, "Succeeded"), HostDb.Str(r, "LogNotes") }))
                rows.AppendFormat("<tr><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td><pre>{5}</pre></td><td><a href=\"?runnow={0}\">Run now</a></td></tr>",
                    s.Select(HttpUtility.HtmlEncode).ToArray());
            litSchedules.Text = rows.Append("</table>").ToString();
            var journal = new StringBuilder("<table><tr><th>Date</th><th>User</th><th>Title</th><th>Summary</th><th>Group</th><th>Security</th></tr>");
            foreach (var j in HostDb.Query("SELECT j.DateCreated, u.DisplayName, j.Url, j.Title, j.Summary, j.SocialGroupId, j.SecuritySet FROM {o}Journal j LEFT JOIN {o}Users u ON u.UserID = j.UserId WHERE j.PortalId = @p0 ORDER BY j.JournalId DESC",
                r => new[] { HostDb.Str(r, "DateCreated"), HostDb.Str(r, "DisplayName"), HostDb.Str(r, "Url"), HostDb.Str(r, "Title"), HostDb.Str(r, "Summary"), HostDb.Str(r, "SocialGroupId"), HostDb.Str(r, "SecuritySet") }, PortalSettings.PortalId))
                journal.AppendFormat("<tr><td>{0}</td><td>{1}</td><td><a href=\"{2}\">{3}</a></td><td>{4}</td><td>{5}</td><td>{6}</td></tr>", j.Select(HttpUtility.HtmlEncode).ToArray());
            litJournal.Text = journal.Append("</table>").ToString();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            int id;
            if (!int.TryParse(Request.QueryString["runnow"], out id) || IsPostBack) return;
            var schedule = SchedulingProvider.Instance().GetSchedule(id);
            var history = SchedulingProvider.Instance().RunScheduleItemNow(schedule);
            lblMessage.Text = HttpUtility.HtmlEncode(schedule.FriendlyName + (history.Succeeded ? " succeeded." : " failed."));
        }

        protected void cmdExport_Click(object sender, EventArgs e)
        {
            var m = Instances().First(i => i.ModuleID.ToString() == ddlModules.SelectedValue);
            var portable = Controller(m) as IPortable;
            if (portable == null) { lblMessage.Text = "This module cannot be exported."; return; }
            txtContent.Text = portable.ExportModule(m.ModuleID);
            lblMessage.Text = "Exported.";
        }

        protected void cmdImport_Click(object sender, EventArgs e)
        {
            var m = Instances().First(i => i.ModuleID.ToString() == ddlModules.SelectedValue);
            var portable = Controller(m) as IPortable;
            if (portable == null) { lblMessage.Text = "This module cannot be imported."; return; }
            portable.ImportModule(m.ModuleID, txtContent.Text, m.Version, UserController.GetCurrentUserInfo().UserID);
            lblMessage.Text = "Imported.";
        }

        /// <summary>Asks each module whose business controller is a ModuleSearchBase for its search documents and lists those that hold every word.</summary>
        protected void cmdSearch_Click(object sender, EventArgs e)
        {
            var words = txtSearch.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var html = new StringBuilder("<ul>");
            foreach (var m in Instances())
            {
                var search = Controller(m) as ModuleSearchBase;
                if (search == null) continue;
                var module = new ModuleController().GetModule(m.ModuleID, m.TabID);
                foreach (var doc in search.GetModifiedSearchDocuments(module, new DateTime(2000, 1, 1)))
                {
                    string text = doc.Title + " " + doc.Description + " " + doc.Body + " " + string.Join(" ", doc.Tags ?? new string[0]);
                    if (words.All(w => text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
                        html.AppendFormat("<li><a href=\"{0}\">{1}</a> {2}</li>", doc.Url, HttpUtility.HtmlEncode(doc.Title), HttpUtility.HtmlEncode(doc.Description));
                }
            }
            litResults.Text = html.Append("</ul>").ToString();
        }

        private static object Controller(Instance m)
        {
            return string.IsNullOrEmpty(m.BusinessController) ? null : Activator.CreateInstance(Type.GetType(m.BusinessController, true));
        }

        private class Instance
        {
            public int ModuleID, TabID;
            public string Title, ModuleName, Version, BusinessController;
        }

        private IEnumerable<Instance> Instances()
        {
            return HostDb.Query("SELECT m.ModuleID, tm.TabID, tm.ModuleTitle, dm.ModuleName, dm.Version, dm.BusinessControllerClass FROM {o}Modules m INNER JOIN {o}TabModules tm ON tm.ModuleID = m.ModuleID"
                + " INNER JOIN {o}ModuleDefinitions md ON md.ModuleDefID = m.ModuleDefID INNER JOIN {o}DesktopModules dm ON dm.DesktopModuleID = md.DesktopModuleID WHERE m.PortalID = @p0 AND m.IsDeleted = 0 ORDER BY m.ModuleID",
                r => new Instance { ModuleID = HostDb.Int(r, "ModuleID"), TabID = HostDb.Int(r, "TabID"), Title = HostDb.Str(r, "ModuleTitle"), ModuleName = HostDb.Str(r, "ModuleName"), Version = HostDb.Str(r, "Version"), BusinessController = HostDb.Str(r, "BusinessControllerClass") },
                PortalSettings.PortalId);
        }
    }
}
