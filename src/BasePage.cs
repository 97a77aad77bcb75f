/*
 * Base of the module's stand-alone pages (Index_Manager.aspx, Resource_*.aspx, the MetaWeblog
 * handler). They are opened by URL, so the module comes from the PortalId/TabId/ModuleId query
 * values; the settings, links and texts shared with the controls come from a basePortalModule
 * bound to that module.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using System.Globalization;
using System.Web;
using System.Web.UI.WebControls;
using DotNetNuke.Common;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Users;
using DotNetNuke.Framework;
using DotNetNuke.Security;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    public class BasePage : PageBase
    {
        private HttpRequest CurrentRequest
        {
            get { return System.Web.HttpContext.Current.Request; }
        }

        public int ModuleId { get { return WebHelper.GetIntParam(CurrentRequest, "ModuleId", -1); } }
        public int TabId { get { return WebHelper.GetIntParam(CurrentRequest, "TabId", -1); } }
        public int PortalId { get { return WebHelper.GetIntParam(CurrentRequest, "PortalId", PortalSettings != null ? PortalSettings.PortalId : 0); } }
        public UserInfo UserInfo { get { return UserController.GetCurrentUserInfo(); } }
        public int UserId { get { return UserInfo.UserID; } }

        private ModuleInfo _ModuleConfiguration;
        public ModuleInfo ModuleConfiguration
        {
            get { return _ModuleConfiguration ?? (_ModuleConfiguration = new ModuleController().GetModule(ModuleId, TabId) ?? new ModuleInfo { ModuleID = ModuleId, TabID = TabId, PortalID = PortalId }); }
        }

        public string ModulePath
        {
            // A handler (.ashx) is no template: its folder is that of the requested file.
            get { return string.IsNullOrEmpty(TemplateSourceDirectory) ? VirtualPathUtility.GetDirectory(CurrentRequest.FilePath) : TemplateSourceDirectory + "/"; }
        }

        private basePortalModule _Module;
        /// <summary>
        /// A control bound to the page's module, for the members pages share with controls.
        /// </summary>
        private basePortalModule Module
        {
            get
            {
                if (_Module == null)
                {
                    _Module = new basePortalModule { ModuleConfiguration = ModuleConfiguration, ModulePath = ModulePath };
                    _Module.LocalResourceFile = string.Format("{0}App_LocalResources/{1}.resx", ModulePath, Path.GetFileName(CurrentRequest.FilePath));
                }
                return _Module;
            }
        }

        public Hashtable Settings { get { return Module.Settings; } }
        public Hashtable xBlog_Settings { get { return Module.xBlog_Settings; } }
        public string BaseModuleName { get { return Module.BaseModuleName; } }
        public string CurrentUrl { get { return CurrentRequest.Url.ToString(); } }
        public string language { get { return Module.language; } }
        public bool IsAdministrator { get { return Module.IsAdministrator; } }
        public bool IsSSL { get { return Module.IsSSL; } }
        public int Settings_ModuleID { get { return Module.Settings_ModuleID; } }
        public int Settings_TabID { get { return Module.Settings_TabID; } }
        public TabInfo Settings_TabInfo { get { return Module.Settings_TabInfo; } }
        public int Settings_PortalID { get { return Module.Settings_PortalID; } }
        public string Settings_Seo_UrlParameterName { get { return Module.Settings_Seo_UrlParameterName; } }
        public bool Settings_Seo_FriendlyUrl { get { return Module.ViewSettingT("xBlog_Seo_FriendlyUrl", false); } }
        public string xBlog_ManagerModuleAdmin { get { return Module.xBlog_ManagerModuleAdmin; } }

        public T ViewSettingT<T>(string Name, T DefaultValue) { return Module.ViewSettingT(Name, DefaultValue); }
        public object ViewSetting(string Name, object DefaultValue) { return Module.ViewSetting(Name, DefaultValue); }
        public string ViewResourceText(string Key, string DefaultText) { return Module.ViewResourceText(Key, DefaultText); }
        public string FullPortalUrl(string Url) { return Module.FullPortalUrl(Url); }
        public string GetPhotoPath(string FilePath) { return Module.GetPhotoPath(FilePath); }
        public string ModuleProperty(ModuleInfo Module, string Name) { return this.Module.ModuleProperty(Module, Name); }

        public string GetPhotoExtension(string FileExtension, string FilePath) { return Module.GetPhotoExtension(FileExtension, FilePath); }

        /// <summary>
        /// Pages are shown in the language of the "language" query value.
        /// </summary>
        protected virtual void Page_Init(object sender, EventArgs e)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(language);
            }
            catch (CultureNotFoundException) { }
        }

        /// <summary>
        /// Loads a module control of this folder into the holder, bound to the page's module.
        /// </summary>
        public void LoadModule(string ControlFile, ref PlaceHolder Holder)
        {
            var control = (basePortalModule)LoadControl(ModulePath + ControlFile);
            control.ModuleConfiguration = ModuleConfiguration;
            control.ID = Path.GetFileNameWithoutExtension(ControlFile);
            control.LocalResourceFile = string.Format("{0}App_LocalResources/{1}.resx", ModulePath, ControlFile);
            Holder.Controls.Add(control);
        }

        /// <summary>
        /// Whether the user has the access level on the module: super users and administrators
        /// always; Edit needs a grant of the permission key (default CONTENT,EDIT) or of EDIT without a deny.
        /// </summary>
        public bool HasModuleAccess(SecurityAccessLevel Level, string PermissionKey, ModuleInfo Module, UserInfo User)
        {
            if (User == null || Module == null) return false;
            if (User.IsSuperUser || (PortalSettings != null && User.IsInRole(PortalSettings.AdministratorRoleName)) || Level == SecurityAccessLevel.Anonymous) return true;
            if (Level > SecurityAccessLevel.Edit) return false;
            string[] keys = (Level == SecurityAccessLevel.View ? "VIEW" : string.IsNullOrEmpty(PermissionKey) ? "CONTENT,EDIT" : PermissionKey + ",EDIT").Split(',');
            var grants = Module.ModulePermissions.Cast<ModulePermissionInfo>()
                .Where(p => keys.Contains(p.PermissionKey, StringComparer.OrdinalIgnoreCase) && (p.UserID >= 0 ? p.UserID == User.UserID && User.UserID >= 0 : User.IsInRole(p.RoleName))).ToList();
            return grants.Any(p => p.AllowAccess) && !grants.Any(p => !p.AllowAccess);
        }

        /// <summary>
        /// Sends users who may not edit the module's articles to the sign-in page.
        /// </summary>
        public void VerificationAuthor()
        {
            if (!HasModuleAccess(SecurityAccessLevel.Edit, "CONTENT,EDIT", ModuleConfiguration, UserInfo))
                Response.Redirect(Globals.LoginURL(HttpUtility.UrlEncode(CurrentRequest.RawUrl), false), true);
        }
    }
}
