/*
 * Base of the module's controls: the blog module a control is bound to and its settings, manager
 * and service links, permissions, the licence state, texts, template rendering and the files a
 * control registers on its page. A control created bare (new basePortalModule()) is usable outside
 * a page: request values come from HttpContext.Current, the page from the current handler.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Users;
using DotNetNuke.Services.Localization;
using NorteNor.Modules.License3;
using Scriban;
using Scriban.Runtime;

namespace NorteNor.Modules.xBlog
{
    public class basePortalModule : PortalModuleBase
    {
        #region 模块与请求

        private string _BaseModuleName;
        /// <summary>
        /// DNN module name of the hosting module; the licence is kept under this name.
        /// </summary>
        public string BaseModuleName
        {
            get { return _BaseModuleName ?? ModuleConfiguration.ModuleName ?? string.Empty; }
            set { _BaseModuleName = value; _Authorization = null; }
        }

        private string _ModulePath;
        /// <summary>
        /// Module folder URL ending in "/"; a page sets it for the control it shares members through.
        /// </summary>
        public new string ModulePath
        {
            get { return _ModulePath ?? base.ModulePath; }
            set { _ModulePath = value; }
        }

        public HttpContext HttpContext
        {
            get { return System.Web.HttpContext.Current; }
        }

        public string Token
        {
            get { return WebHelper.GetStringParam(HttpContext.Request, "Token", "", true); }
        }

        public string language
        {
            get { return WebHelper.GetStringParam(HttpContext.Request, "language", Common.GetCurrentCulture(), true); }
        }

        public bool IsSSL
        {
            get { return HttpContext != null && HttpContext.Request.IsSecureConnection; }
        }

        public string PortalUrl
        {
            get { return string.Format("{0}://{1}", IsSSL ? "https" : "http", WebHelper.GetHomeUrl()); }
        }

        public string FullPortalUrl(string Url)
        {
            if (string.IsNullOrEmpty(Url) || Url.IndexOf("://", StringComparison.Ordinal) > 0) return Url;
            return PortalUrl + Url;
        }

        public int ArticleID
        {
            get { return string.IsNullOrEmpty(Settings_Seo_UrlParameterName) ? 0 : WebHelper.GetIntParam(HttpContext.Request, Settings_Seo_UrlParameterName, 0); }
        }

        public bool IsDetail
        {
            get { return ArticleID > 0; }
        }

        private NorteNor_xBlog_Articles _ArticleItem;
        public NorteNor_xBlog_Articles ArticleItem
        {
            get { return _ArticleItem ?? (_ArticleItem = ArticleID > 0 ? NorteNor_xBlog_Articles.FindByKeyForEdit(ArticleID) : null); }
        }

        /// <summary>
        /// Slug of the article on show, used as the page name of friendly paging links; empty on lists.
        /// </summary>
        public string ArticleFriendlyUrl
        {
            get
            {
                var item = ArticleItem;
                if (item == null || item.ID <= 0) return string.Empty;
                return string.IsNullOrEmpty(item.FriendlyUrl) ? Common.CreateFriendlySlugTitle(item.Title) : item.FriendlyUrl;
            }
        }

        private NorteNor_xBlog_Themes _ThemeItem;
        /// <summary>
        /// Old-style theme of the widgets (Resource/Themes/{Name}/), by the name in xBlog_ThemeName.
        /// </summary>
        public NorteNor_xBlog_Themes ThemeItem
        {
            get { return _ThemeItem ?? (_ThemeItem = NorteNor_xBlog_Themes.FindByName(ViewSettingT("xBlog_ThemeName", "Default"))); }
        }

        #endregion

        #region 设置

        /// <summary>
        /// Blog module this control shows (setting xBlog_ModuleID), else this module.
        /// </summary>
        public int Settings_ModuleID
        {
            get { return SettingInt("xBlog_ModuleID", ModuleId); }
        }

        public int Settings_TabID
        {
            get { return SettingInt("xBlog_TabID", TabId); }
        }

        public TabInfo Settings_TabInfo
        {
            get { return new TabController().GetTab(Settings_TabID) ?? PortalSettings?.ActiveTab; }
        }

        public int Settings_PortalID
        {
            get
            {
                if (Settings_ModuleID == ModuleId) return PortalId;
                var module = new ModuleController().GetModule(Settings_ModuleID);
                return module != null ? module.PortalID : PortalId;
            }
        }

        private int SettingInt(string Name, int DefaultValue)
        {
            int value;
            return int.TryParse(Convert.ToString(Settings[Name]), out value) && value > 0 ? value : DefaultValue;
        }

        /// <summary>
        /// Settings of the bound blog module (this module's own when not bound).
        /// </summary>
        public Hashtable xBlog_Settings
        {
            get { return Settings_ModuleID == ModuleId ? Settings : new ModuleController().GetModuleSettings(Settings_ModuleID); }
        }

        /// <summary>
        /// A setting of this module, else of the bound blog module, converted to the default's type;
        /// the default when missing, empty or not convertible.
        /// </summary>
        public T ViewSettingT<T>(string Name, T DefaultValue)
        {
            return (T)ViewSetting(Name, DefaultValue, typeof(T));
        }

        public object ViewSetting(string Name, object DefaultValue)
        {
            return ViewSetting(Name, DefaultValue, DefaultValue != null ? DefaultValue.GetType() : typeof(string));
        }

        private object ViewSetting(string Name, object DefaultValue, Type type)
        {
            string value = Convert.ToString(Settings[Name]);
            if (string.IsNullOrEmpty(value)) value = Convert.ToString(xBlog_Settings[Name]);
            if (string.IsNullOrEmpty(value)) return DefaultValue;
            try { return Common.FormatValue(value, type); }
            catch (Exception) { return DefaultValue; }
        }

        public string Settings_SkinName { get { return ViewSettingT("xBlog_SkinName", "Default"); } }
        public string Settings_SkinEffectName { get { return ViewSettingT("xBlog_SkinEffectName", ""); } }
        public string Settings_SkinEffectThemeName { get { return ViewSettingT("xBlog_SkinEffectThemeName", ""); } }
        public string Settings_EffectName { get { return ViewSettingT("xBlog_EffectName", ""); } }
        public string Settings_EffectThemeName { get { return ViewSettingT("xBlog_EffectThemeName", ""); } }
        public bool Settings_EnablePublishTime { get { return ViewSettingT("xBlog_EnablePublishTime", true); } }
        public string Settings_Seo_UrlParameterName { get { return ViewSettingT("SEOSettings.ArticleUrl", ViewSettingT("xBlog_Seo_UrlParameterName", "ArticleID")); } }
        public string xBlog_ManagerModuleAdmin { get { return ViewSettingT("xBlog_ManagerModule", ""); } }

        public void UpdateModuleSetting(string Name, string Value)
        {
            UpdateModuleSetting(ModuleId, Name, Value);
        }

        public void UpdateModuleSetting(int ModuleID, string Name, string Value)
        {
            new ModuleController().UpdateModuleSetting(ModuleID, Name, Value);
        }

        /// <summary>
        /// Key of a skin or effect option: {owner}_{setting}.
        /// </summary>
        public string SettingsFormat(string OwnerName, string SettingName)
        {
            return string.Format("{0}_{1}", OwnerName, SettingName);
        }

        public string ThemeXmlSettingsFormat(string XmlName, string SettingName, int ThemeID)
        {
            return string.Format("Theme{0}_{1}_{2}", ThemeID, XmlName, SettingName);
        }

        #endregion

        #region 选项描述 (SkinDB.xml of a skin/effect folder, Resource/xml/*Setting.xml)

        private XmlDBEntity _SkinDB, _SkinEffectDB, _EffectDB;
        public XmlDBEntity Setting_SkinDB { get { return _SkinDB ?? (_SkinDB = FolderXml("Skins", Settings_SkinName).ToItem<XmlDBEntity>()); } }
        public XmlDBEntity Setting_SkinEffectDB { get { return _SkinEffectDB ?? (_SkinEffectDB = FolderXml("SkinEffects", Settings_SkinEffectName).ToItem<XmlDBEntity>()); } }
        public XmlDBEntity Setting_EffectDB { get { return _EffectDB ?? (_EffectDB = FolderXml("Effects", Settings_EffectName).ToItem<XmlDBEntity>()); } }
        public List<GroupEntity> Setting_SkinGroupDB { get { return FolderXml("Skins", Settings_SkinName).ToList<GroupEntity>(); } }
        public List<SettingEntity> Setting_SkinSettingDB { get { return FolderXml("Skins", Settings_SkinName).ToList<SettingEntity>(); } }
        public List<GroupEntity> Setting_SkinEffectGroupDB { get { return FolderXml("SkinEffects", Settings_SkinEffectName).ToList<GroupEntity>(); } }
        public List<SettingEntity> Setting_SkinEffectSettingDB { get { return FolderXml("SkinEffects", Settings_SkinEffectName).ToList<SettingEntity>(); } }
        public List<GroupEntity> Setting_EffectGroupDB { get { return FolderXml("Effects", Settings_EffectName).ToList<GroupEntity>(); } }
        public List<SettingEntity> Setting_EffectSettingDB { get { return FolderXml("Effects", Settings_EffectName).ToList<SettingEntity>(); } }
        public List<GroupEntity> Setting_CategoryGroupDB { get { return ResourceXml("CategorySetting.xml").ToList<GroupEntity>(); } }
        public List<SettingEntity> Setting_CategorySettingDB { get { return ResourceXml("CategorySetting.xml").ToList<SettingEntity>(); } }
        public List<GroupEntity> Setting_ItemGroupDB { get { return ResourceXml("ItemSetting.xml").ToList<GroupEntity>(); } }
        public List<SettingEntity> Setting_ItemSettingDB { get { return ResourceXml("ItemSetting.xml").ToList<SettingEntity>(); } }

        private XmlFormat FolderXml(string Folder, string Name)
        {
            return string.IsNullOrEmpty(Name) ? new XmlFormat() : new XmlFormat(MapPath(string.Format("{0}{1}/{2}/SkinDB.xml", ModulePath, Folder, Name)));
        }

        private XmlFormat ResourceXml(string FileName)
        {
            return new XmlFormat(MapPath(string.Format("{0}Resource/xml/{1}", ModulePath, FileName)));
        }

        /// <summary>
        /// File of a site URL, also outside a request (scheduler threads, tests: from the application base).
        /// </summary>
        private string MapPath(string Url)
        {
            return System.Web.Hosting.HostingEnvironment.MapPath(Url) ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Url.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
        }

        #endregion

        #region 链接

        /// <summary>
        /// Manager page (Index_Manager.aspx in the module folder) of this module; no token opens
        /// the manager's default panel.
        /// </summary>
        public string xUrl()
        {
            return xUrl("", "", "");
        }

        public string xUrl(string Token)
        {
            return xUrl("", "", Token);
        }

        public string xUrl(string Key, string Value, string Token, params string[] Parameters)
        {
            return xUrl(Key, Value, Token, false, Parameters);
        }

        /// <summary>
        /// OnlyMenu = true shows only the token's own menu entry in the manager.
        /// </summary>
        public string xUrl(string Key, string Value, string Token, bool OnlyMenu, params string[] Parameters)
        {
            var sb = new StringBuilder(ModuleUrl("Index_Manager.aspx"));
            if (!string.IsNullOrEmpty(Token)) sb.AppendFormat("&Token={0}", HttpUtility.UrlEncode(Token));
            sb.AppendFormat("&language={0}", HttpUtility.UrlEncode(language));
            if (!string.IsNullOrEmpty(Key)) sb.AppendFormat("&{0}={1}", Key, HttpUtility.UrlEncode(Value));
            if (OnlyMenu && !string.IsNullOrEmpty(Token)) sb.AppendFormat("&OnlyMenu={0}", HttpUtility.UrlEncode(Token));
            foreach (string p in Parameters ?? new string[0])
                if (!string.IsNullOrEmpty(p)) sb.Append("&").Append(p);
            return sb.ToString();
        }

        private string ModuleUrl(string Page)
        {
            return string.Format("{0}{1}?PortalId={2}&TabId={3}&ModuleId={4}", ModulePath, Page, PortalId, TabId, ModuleId);
        }

        public string GetPopupUrl(string Master)
        {
            return string.Format("{0}Popup_Masters.aspx?Master={1}&PortalId={2}&TabId={3}&ModuleId={4}&language={5}", ModulePath, Master, PortalId, TabId, ModuleId, language);
        }

        /// <summary>
        /// Resource_Service.aspx link for a token, ending with the query prefix so a value can follow.
        /// </summary>
        public string GetServiceUrl(string Service, string Query)
        {
            return string.Format("{0}&language={1}&Token={2}&{3}", ModuleUrl("Resource_Service.aspx"), language, Service, Query);
        }

        public string GetThumbnailUrl()
        {
            return string.Format("{0}&ajaxType={1}", ModuleUrl("Resource_Ajax.aspx"), (int)EnumAjax.Thumbnail);
        }

        #endregion

        #region 权限

        public bool IsAdministrator
        {
            get { return UserInfo.IsSuperUser || (PortalSettings != null && UserInfo.IsInRole(PortalSettings.AdministratorRoleName)); }
        }

        /// <summary>
        /// Module manager: listed in the setting xBlog_ManagerModule as ",user:{id}" or ",role:{name}".
        /// </summary>
        public bool IsAdmin
        {
            get
            {
                string admins = xBlog_ManagerModuleAdmin;
                if (string.IsNullOrEmpty(admins) || UserId <= 0) return false;
                return (admins + ",").IndexOf(string.Format(",user:{0},", UserId)) >= 0 || UserInfo.Roles.Any(r => (admins + ",").IndexOf(string.Format(",role:{0},", r)) >= 0);
            }
        }

        public bool IsEdit
        {
            get { return IsEditable || IsAdmin; }
        }

        public bool DisplayAdminOption
        {
            get { return IsAdministrator || IsAdmin; }
        }

        /// <summary>
        /// Adds the role visibility of articles for the current user: anonymous users see articles
        /// open to all users, super users everything, others also those of their roles.
        /// </summary>
        public QueryParam CreateQueryByRoles(QueryParam qp)
        {
            if (UserId <= 0)
            {
                qp.Where.Add(new SearchParam("Per_AllUsers", 0, SearchType.Equal));
            }
            else if (!UserInfo.IsSuperUser)
            {
                var parts = new List<string> { new SearchParam("Per_AllUsers", 0, SearchType.Equal).ToSql() };
                foreach (string role in UserInfo.Roles)
                {
                    parts.Add(new SearchParam("Per_Roles", string.Format(",{0},", role), SearchType.Like).ToSql());
                    parts.Add(string.Format(" (',' + Per_Roles + ',') LIKE '%,{0},%' ", role.Replace("'", "''")));
                }
                if (qp.WhereSql.Length > 0) qp.WhereSql.Append(" AND ");
                qp.WhereSql.AppendFormat(" ( {0} ) ", string.Join(" OR ", parts));
            }
            return qp;
        }

        #endregion

        #region 授权

        private AuthorizationEntity _Authorization;
        public AuthorizationEntity Authorization
        {
            get { return _Authorization ?? (_Authorization = Authenticator.Verify(BaseModuleName)); }
        }

        public bool IsExpiration
        {
            get { return DateTime.Now > Authorization.ExpirationTime; }
        }

        public int ExpirationDays
        {
            get { return (int)Math.Floor((Authorization.ExpirationTime - DateTime.Now).TotalDays); }
        }

        public void RemoteAuthentication()
        {
            _Authorization = Authenticator.Verify(BaseModuleName);
        }

        public AuthorizationEntity ViewManagerAuthentication()
        {
            return Authorization;
        }

        public string ViewMachineKey()
        {
            return Authenticator.MachineKey();
        }

        #endregion

        #region 文本

        public string ViewResourceText(string Key, string DefaultText)
        {
            string text = Localization.GetString(Key, LocalResourceFile);
            return string.IsNullOrEmpty(text) ? DefaultText : text;
        }

        public string ViewHelp(string Key, string DefaultText)
        {
            return ViewResourceText(Key + ".Help", DefaultText);
        }

        public string ShowMenuText(TokenItem Item)
        {
            return ViewResourceText("Menu_" + Item.Token, Item.Title);
        }

        public string ViewNoTemplate()
        {
            return string.Format("<div class=\"alert alert-warning\">{0}</div>", ViewResourceText("NoTemplate", "No template or skin is selected for this view."));
        }

        public string ViewNoSettingBind()
        {
            return ViewNoSettingBind("NoSettingBind");
        }

        /// <summary>
        /// The notice that the module is not bound to a blog; the key names its text in the control's resources.
        /// </summary>
        public string ViewNoSettingBind(string Key)
        {
            return string.Format("<div class=\"alert alert-info\">{0}</div>", ViewResourceText(Key, "This module is not bound to a blog module yet: open its Settings and choose one."));
        }

        /// <summary>
        /// A named property of the module ("ModuleName", "Version", "ModuleTitle" …), or "".
        /// </summary>
        public string ModuleProperty(ModuleInfo Module, string Name)
        {
            var property = Module == null ? null : typeof(ModuleInfo).GetProperty(Name);
            return property == null ? string.Empty : Convert.ToString(property.GetValue(Module, null));
        }

        #endregion

        #region 模板

        private static readonly ConcurrentDictionary<string, Tuple<DateTime, Template>> Templates = new ConcurrentDictionary<string, Tuple<DateTime, Template>>();

        public string ViewTemplate(NorteNor_xBlog_Themes Theme, EnumThemeList ThemeType, Hashtable Data)
        {
            string file = MapPath(NorteNor_xBlog_Themes.FindTemplateDirectory(this, Theme.Name) + NorteNor_xBlog_Themes.FindTemplateFileName(ThemeType));
            return RenderTemplate(File.Exists(file) ? file : NorteNor_xBlog_Themes.FindFullTemplatePath(this, ThemeType), Data, new TemplateFormat(this));
        }

        public string ViewTemplate(NorteNor_xBlog_Themes Theme, string FileName, Hashtable Data, TemplateFormat Format)
        {
            return RenderTemplate(MapPath(NorteNor_xBlog_Themes.FindTemplateDirectory(this, Theme.Name) + FileName), Data, Format);
        }

        /// <summary>
        /// A template file of the skin, skin effect or dashboard effect the descriptor came from.
        /// </summary>
        public string ViewTemplate(XmlDBEntity DB, string FileName, Hashtable Data, TemplateFormat Format)
        {
            return RenderTemplate(MapPath(string.Format("{0}{1}/{2}/{3}", ModulePath, XmlDBFolder(DB), DB.Name, FileName)), Data, Format);
        }

        private string XmlDBFolder(XmlDBEntity DB)
        {
            return DB == _SkinEffectDB ? "SkinEffects" : DB == _EffectDB ? "Effects" : "Skins";
        }

        /// <summary>
        /// Renders with Scriban: each Data entry is a global, the TemplateFormat is "tf" and its
        /// public methods are called by name, the overload chosen from the arguments.
        /// </summary>
        private string RenderTemplate(string FilePath, Hashtable Data, TemplateFormat Format)
        {
            if (!File.Exists(FilePath)) return ViewNoTemplate();
            DateTime stamp = File.GetLastWriteTimeUtc(FilePath);
            Tuple<DateTime, Template> cached;
            if (!Templates.TryGetValue(FilePath, out cached) || cached.Item1 != stamp)
                Templates[FilePath] = cached = Tuple.Create(stamp, Template.Parse(File.ReadAllText(FilePath), FilePath));
            if (cached.Item2.HasErrors) return HttpUtility.HtmlEncode(string.Join("; ", cached.Item2.Messages));

            var globals = new ScriptObject();
            foreach (DictionaryEntry entry in Data ?? new Hashtable()) globals[Convert.ToString(entry.Key)] = entry.Value;
            var tf = new ScriptObject();
            MethodInfo call = typeof(TemplateMethod).GetMethod("Call");
            foreach (string name in Format.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => !m.IsSpecialName && m.DeclaringType != typeof(object)).Select(m => m.Name).Distinct())
                tf[name] = DynamicCustomFunction.Create(new TemplateMethod(Format, name), call);
            globals["tf"] = tf;

            var context = new TemplateContext { MemberRenamer = m => m.Name, LoopLimit = 0, LimitToString = 0, EnableRelaxedTargetAccess = true };
            context.PushGlobal(globals);
            return cached.Item2.Render(context);
        }

        private class TemplateMethod
        {
            private readonly object Target;
            private readonly string Name;

            public TemplateMethod(object target, string name) { Target = target; Name = name; }

            public object Call(params object[] args)
            {
                return Target.GetType().InvokeMember(Name, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, Target, args);
            }
        }

        /// <summary>
        /// Registers the .css and .js files at the top of a skin/effect folder ("Skin",
        /// "SkinEffect", "Effect": folder {kind}s/{name}/).
        /// </summary>
        public void BindXmlDBToPage(XmlDBEntity DB, string Kind)
        {
            if (DB == null || string.IsNullOrEmpty(DB.Name)) return;
            string url = string.Format("{0}{1}s/{2}/", ModulePath, Kind, DB.Name);
            var dir = new DirectoryInfo(MapPath(url));
            if (!dir.Exists) return;
            foreach (FileInfo file in dir.GetFiles("*.css").OrderBy(f => f.Name)) BindStyleFile(string.Format("{0}_{1}_{2}", Kind, DB.Name, file.Name), url + file.Name);
            foreach (FileInfo file in dir.GetFiles("*.js").OrderBy(f => f.Name)) BindJavaScriptFile(string.Format("{0}_{1}_{2}", Kind, DB.Name, file.Name), url + file.Name);
        }

        /// <summary>
        /// Canonical link and noindex of the page on show, as the views leave them in
        /// Context.Items (xBlog.SeoCanonical, xBlog.SeoNoIndex).
        /// </summary>
        public void SetPageSeoMetas()
        {
            Page page = CurrentPage;
            if (page == null || page.Header == null || !Once("Canonical")) return;
            string canonical = Convert.ToString(Context.Items["xBlog.SeoCanonical"]);
            if (!string.IsNullOrEmpty(canonical))
            {
                var link = new HtmlLink { Href = FullPortalUrl(canonical) };
                link.Attributes["rel"] = "canonical";
                page.Header.Controls.Add(link);
            }
            if (Context.Items["xBlog.SeoNoIndex"] is bool && (bool)Context.Items["xBlog.SeoNoIndex"])
                page.Header.Controls.Add(new HtmlMeta { Name = "robots", Content = "noindex" });
        }

        public string ViewUserPic(UserInfo User)
        {
            return new TemplateFormat(this).ViewUserPic(User);
        }

        #endregion

        #region 脚本与样式

        public void LoadViewScript()
        {
            LoadSystemJQueryScript();
            BindJavaScriptFile("xBlog_View", ModulePath + "Resource/js/view.js");
        }

        public void LoadThemeScript()
        {
            var theme = ThemeItem;
            if (theme != null && theme.ID > 0)
                BindStyleFile("xBlog_Theme_" + theme.Name, NorteNor_xBlog_Themes.FindTemplateDirectory(this, theme.Name) + "style.css");
        }

        public void LoadManagerScript()
        {
            LoadSystemJQueryScript();
        }

        public void LoadSystemJQueryScript()
        {
            BindJavaScriptFile("jquery", ModulePath + "Resource/js/jquery.min.js");
        }

        public void BindStyleFile(string Key, string Url)
        {
            Page page = CurrentPage;
            if (page == null || !Once("css_" + Key)) return;
            if (page.Header != null)
            {
                var link = new HtmlLink { Href = Url };
                link.Attributes["rel"] = "stylesheet";
                link.Attributes["type"] = "text/css";
                page.Header.Controls.Add(link);
            }
            else page.ClientScript.RegisterClientScriptBlock(typeof(basePortalModule), "css_" + Key, string.Format("<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\" />", Url));
        }

        public void BindJavaScriptFile(string Key, string Url)
        {
            Page page = CurrentPage;
            if (page == null || !Once("js_" + Key)) return;
            if (page.Header != null) page.Header.Controls.Add(new LiteralControl(string.Format("<script type=\"text/javascript\" src=\"{0}\"></script>", Url)));
            else page.ClientScript.RegisterClientScriptInclude(typeof(basePortalModule), "js_" + Key, Url);
        }

        private Page CurrentPage
        {
            get { return Page ?? HttpContext?.Handler as Page; }
        }

        /// <summary>
        /// True the first time a key is seen in this request.
        /// </summary>
        private bool Once(string Key)
        {
            string key = "xBlog_Registered_" + Key;
            if (HttpContext == null || HttpContext.Items.Contains(key)) return false;
            HttpContext.Items[key] = true;
            return true;
        }

        #endregion

        #region 列表与文件

        /// <summary>
        /// When the grid has no rows, binds one placeholder row so it keeps its header; the row shows EmptyDataText.
        /// </summary>
        public void BindGridViewEmpty<T>(GridView Grid, T EmptyItem)
        {
            if (Grid.Rows.Count > 0) return;
            Grid.DataSource = new List<T> { EmptyItem };
            Grid.DataBind();
            if (Grid.Rows.Count == 0) return;
            int columns = Grid.Rows[0].Cells.Count;
            Grid.Rows[0].Cells.Clear();
            Grid.Rows[0].Cells.Add(new TableCell { ColumnSpan = columns, Text = Grid.EmptyDataText });
        }

        public string GetPhotoPath(string FilePath)
        {
            return PortalSettings.HomeDirectory + FilePath;
        }

        private static readonly string[] ImageExtensions = { "jpg", "jpeg", "png", "gif", "bmp", "webp" };

        /// <summary>
        /// Pictures show themselves; other files the placeholder image.
        /// </summary>
        public string GetPhotoExtension(string FileExtension, string FilePath)
        {
            string ext = (FileExtension ?? "").TrimStart('.').ToLowerInvariant();
            return ImageExtensions.Contains(ext) ? GetPhotoPath(FilePath) : ModulePath + "Resource/images/no_image.png";
        }

        #endregion

        #region 异常与验证

        public void ProcessModuleLoadException(Exception exc)
        {
            DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, exc);
        }

        /// <summary>
        /// reCAPTCHA v3 check (when xBlog_Recaptcha_v3_Enable) at {xBlog_Recaptcha_v3_BaseAddress}/api/siteverify;
        /// the score must reach xBlog_Recaptcha_v3_Social.
        /// </summary>
        public bool VerifyGoogleRecaptcha(string Response, ref string Message)
        {
            if (!ViewSettingT("xBlog_Recaptcha_v3_Enable", false)) return true;
            try
            {
                string address = ViewSettingT("xBlog_Recaptcha_v3_BaseAddress", "https://www.google.com/recaptcha").TrimEnd('/') + "/api/siteverify";
                string json;
                using (var client = new WebClient())
                {
                    var form = new System.Collections.Specialized.NameValueCollection { { "secret", ViewSettingT("xBlog_Recaptcha_v3_SecretKey", "") }, { "response", Response ?? "" }, { "remoteip", WebHelper.UserHost } };
                    json = Encoding.UTF8.GetString(client.UploadValues(address, form));
                }
                var result = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
                double score = result.ContainsKey("score") ? Convert.ToDouble(result["score"]) : 1;
                if (result.ContainsKey("success") && true.Equals(result["success"]) && score >= ViewSettingT("xBlog_Recaptcha_v3_Social", 0.5)) return true;
                Message = ViewResourceText("RecaptchaFailed", "The human verification failed, please try again.");
            }
            catch (Exception exc)
            {
                DotNetNuke.Services.Exceptions.Exceptions.LogException(exc);
                Message = ViewResourceText("RecaptchaUnavailable", "The human verification could not be checked, please try again later.");
            }
            return false;
        }

        #endregion
    }
}
