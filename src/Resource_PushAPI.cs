/*
 * Receives articles pushed over HTTP and answers with a short status text. On a non-postback
 * request, Page_Load writes the result of AcceptRequest. AcceptRequest checks the verification
 * string, then the user name and password, and then hands the signed-in user to AcceptPushArticle.
 * That method either updates the article in this module with the same Source or inserts a new one.
 * It fills the article from request parameters, downloads an optional picture and collects option
 * values described by ItemSetting.xml, and after a successful save it links tags and categories.
 * Failed checks answer with the caller's error template filled with a localized message, and
 * success answers with the caller's OK text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Security;
using DotNetNuke;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security.Membership;
using DotNetNuke.Security;

namespace NorteNor.Modules.xBlog
{
    public class Resource_PushAPI : BasePage
    {
        /// <summary>
        /// Read from the current request when the page object is constructed. The caller may choose
        /// its own success text through "Retrun[ok]", which is HTML-encoded; the default is "[ok]".
        /// </summary>
        private string ReturnMsg_OK = HttpUtility.HtmlEncode(WebHelper.GetStringParam(HttpContext.Current.Request, "Retrun[ok]", "[ok]"));
        /// <summary>
        /// The error text is also chosen by the caller and is used as a string.Format template
        /// whose {0} receives the message. With the default, a missing title answers "[error]."
        /// followed by the localized text. A template without {0} leaves the message out.
        /// </summary>
        private string ReturnMsg_Error = HttpUtility.HtmlEncode(WebHelper.GetStringParam(HttpContext.Current.Request, "Retrun[error]", "[error].{0}"));
        private string AppVerify = WebHelper.GetStringParam(HttpContext.Current.Request, "AppVerify", "");
        private string Username = WebHelper.GetStringParam(HttpContext.Current.Request, "UserName", "");
        private string Password = WebHelper.GetStringParam(HttpContext.Current.Request, "Password", "");
        public string Settings_AppVerify
        {
            get
            {
                // When the setting is absent, a fixed built-in string is used as the expected
                // value.
                if (Settings["xBlog_PushAPI_AppVerify"] == null) return "123";
                return Convert.ToString(Settings["xBlog_PushAPI_AppVerify"]);
            }
        }
        private List<SettingEntity> _Setting_ItemSettingDB = new List<SettingEntity>();
        public List<SettingEntity> Setting_ItemSettingDB
        {
            get
            {
                // Loads lazily and loads again whenever the cached list is empty. If
                // ItemSetting.xml is missing or yields no entries, the file is checked again on
                // every access and an empty list is returned.
                if (_Setting_ItemSettingDB == null || _Setting_ItemSettingDB.Count <= 0)
                {
                    string filePath = Server.MapPath(string.Format("{0}Resource/xml/ItemSetting.xml", ModulePath));
                    if (File.Exists(filePath))
                    {
                        XmlFormat xml = new XmlFormat(filePath);
                        _Setting_ItemSettingDB = xml.ToList<SettingEntity>();
                    }
                }
                return _Setting_ItemSettingDB;
            }
        }

        public string AcceptRequest()
        {
            string ReturnMessage = ReturnMsg_OK;
            // The checks run in order: verification string present, equal to the setting ignoring
            // case, both credentials present, then a valid login. The first check that fails
            // chooses the error message.
            if (!string.IsNullOrEmpty(AppVerify))
            {
                if (AppVerify.ToLower() == Settings_AppVerify.ToLower())
                {
                    if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
                    {
                        UserInfo LoginUserInfo = this.UserInfo;
                        // A request already signed in (UserId above 0) skips LoginUser and pushes
                        // as that user, though the user name and password must still be non-empty.
                        // Otherwise LoginUser replaces LoginUserInfo through ref with the
                        // validated account.
                        if (UserId > 0 || LoginUser(ref LoginUserInfo))
                        {
                            ReturnMessage = AcceptPushArticle(LoginUserInfo);
                        }
                        else
                        {
                            ReturnMessage = string.Format(ReturnMsg_Error, ViewResourceText("Login_Error", "登陆错误,用户名密码或不正确"));
                        }
                    }
                    else
                    {
                        ReturnMessage = string.Format(ReturnMsg_Error, ViewResourceText("Login_IsNullOrEmpty", "用户名或密码为空,请参考设置界面的规则"));
                    }
                }
                else
                {
                    ReturnMessage = string.Format(ReturnMsg_Error, ViewResourceText("AppVerify_Error", "验证串不正确,请前往设置界面查看。"));
                }
            }
            else
            {
                ReturnMessage = string.Format(ReturnMsg_Error, ViewResourceText("AppVerify_IsNullOrEmpty", "验证串不能为空,请前往设置界面查看。"));
            }
            return ReturnMessage;
        }

        public string AcceptPushArticle(UserInfo LoginUserInfo)
        {
            string ReturnMessage = ReturnMsg_OK;
            NorteNor_xBlog_Articles NewArticleItem = new NorteNor_xBlog_Articles();
            NewArticleItem.Title = WebHelper.GetStringParam(this.Request, "Title", "");
            // An empty title rejects the whole push before anything else is read or saved.
            if (!string.IsNullOrEmpty(NewArticleItem.Title))
            {
                NewArticleItem.Source = WebHelper.GetStringParam(this.Request, "Source", "");
                // Source is read first so IsNewAddArticle can look up an article in this module
                // with the same Source. On a match, NewArticleItem is replaced by the stored
                // record, and the fields set below overwrite that record's values.
                bool NewAdd = IsNewAddArticle(ref NewArticleItem);
                NewArticleItem.Summary = WebHelper.GetStringParam(this.Request, "Summary", "");
                NewArticleItem.ContentText = WebHelper.GetStringParam(this.Request, "ContentText", "");
                NewArticleItem.Tags = WebHelper.GetStringParam(this.Request, "Tags", "");
                NewArticleItem.SearchTitle = WebHelper.GetStringParam(this.Request, "SearchTitle", "");
                NewArticleItem.SearchKeywords = WebHelper.GetStringParam(this.Request, "SearchKeywords", "");
                NewArticleItem.SearchDescription = WebHelper.GetStringParam(this.Request, "SearchDescription", "");
                NewArticleItem.ViewCount = WebHelper.GetIntParam(this.Request, "ViewCount", 0);
                // The picture is fetched and recorded before the article is saved, so its media ID
                // can be kept on the article. The ID is 0 when there is no picture or it could not
                // be stored.
                NewArticleItem.AdditionalPicture = AcceptAdditionalPicture(LoginUserInfo);
                NewArticleItem.Options = AcceptPushOptions();
                // PublishTime defaults to now and EndTime to ten years from now when the request
                // does not supply them.
                NewArticleItem.PublishTime = WebHelper.GetDateTimeParam(this.Request, "PublishTime", DateTime.Now);
                NewArticleItem.EndTime = WebHelper.GetDateTimeParam(this.Request, "EndTime", DateTime.Now.AddYears(10));
                int result = 0;
                // Status, module, portal and creation data are set only for new articles. An
                // update keeps the stored status and creation fields and refreshes only the
                // last-change IP, time and user.
                if (NewAdd == true)
                {
                    // Superusers, portal Administrators and users named in the blog's manager list
                    // publish directly. A new article from anyone else is saved as Pending.
                    if (IsAdministrators(LoginUserInfo) || IsAdmins(LoginUserInfo))
                    {
                        NewArticleItem.Status = (int)EnumArticleStatus.Normal;
                    }
                    else
                    {
                        NewArticleItem.Status = (int)EnumArticleStatus.Pending;
                    }

                    NewArticleItem.ModuleId = this.ModuleId;
                    NewArticleItem.PortalId = this.PortalId;
                    NewArticleItem.LastIP = WebHelper.UserHost;
                    NewArticleItem.CreateTime = NewArticleItem.LastTime = DateTime.Now;
                    NewArticleItem.CreateUser = NewArticleItem.LastUser = LoginUserInfo.UserID;
                    result = NewArticleItem.Insert();
                }
                else
                {
                    NewArticleItem.LastIP = WebHelper.UserHost;
                    NewArticleItem.LastTime = DateTime.Now;
                    NewArticleItem.LastUser = LoginUserInfo.UserID;
                    result = NewArticleItem.Update();
                }
                if (result > 0)
                {
                    ReturnMessage = ReturnMsg_OK;
                    // Runs only after a successful save, because the links need the saved article.
                    // None of these calls changes ReturnMessage, so a saved article always answers
                    // with the OK text.
                    AcceptPushTags(NewArticleItem, ref ReturnMessage);
                    AcceptPushCategories(NewArticleItem, ref ReturnMessage);
                    AcceptPushAlbums(NewArticleItem, ref ReturnMessage);
                    AcceptPushAtachments(NewArticleItem, ref ReturnMessage);
                }
                else
                {
                    ReturnMessage = string.Format(ReturnMsg_Error, ViewResourceText("ArticleItem_SaveToDB_Error", "保存文章到数据库不成功"));
                }
            }
            else
            {
                ReturnMessage = string.Format(ReturnMsg_Error, ViewResourceText("ArticleTitle_IsNullOrEmpty", "文章标题不能为空,请检查推送的数据是否正确"));
            }
            return ReturnMessage;
        }

        public bool AcceptPushCategories(NorteNor_xBlog_Articles ArticleItem, ref string ReturnMessage)
        {
            bool result = true;
            string categories = WebHelper.GetStringParam(this.Request, "Categories", "");
            // With no Categories parameter, the article's category links are left as they are and
            // true is returned.
            if (!string.IsNullOrEmpty(categories))
            {
                List<string> lCategories = WebHelper.GetList(categories);
                List<string> lCategoryIDs = new List<string>();
                if (lCategories != null && lCategories.Count > 0)
                {
                    foreach (string item in lCategories)
                    {
                        int CategoryID = SearchCategories(item);
                        // Names that resolve to no category (0) are skipped. If every name fails
                        // to resolve, the relationship update still runs, with an empty list.
                        if (CategoryID > 0) lCategoryIDs.Add(CategoryID.ToString());
                    }
                    // True only when the relationship update reports a count above zero.
                    result = NorteNor_xBlog_Category_Relationships.Update(ArticleItem.ID, lCategoryIDs) > 0;
                }
            }
            return result;
        }

        public int SearchCategories(string CategorieName)
        {
            int result = 0;
            if (!string.IsNullOrEmpty(CategorieName))
            {
                //开始寻找匹配的栏目
                if (CategorieName.Contains("/"))
                {
                    // A "Parent/Child" name is matched in two steps. For "News/Sports", the first
                    // lookup finds "News" with 0 as the third argument, say ID 12. The second
                    // looks for "Sports" with 12, so only a child under that parent matches. A
                    // name with two or more slashes splits into more than two parts and resolves
                    // to 0.
                    List<string> lCategories = WebHelper.GetList(CategorieName, "/");
                    if (lCategories != null && lCategories.Count == 2)
                    {
                        result = NorteNor_xBlog_Categorys.FindCategoryID(lCategories[0], ModuleId, 0);
                    }
                    if (result > 0)
                    {
                        result = NorteNor_xBlog_Categorys.FindCategoryID(lCategories[1], ModuleId, result);
                    }
                }
                else
                {
                    // A name without a slash is looked up with -1 as the third argument instead of
                    // a parent ID.
                    result = NorteNor_xBlog_Categorys.FindCategoryID(CategorieName, ModuleId, -1);
                }
            }
            return result;
        }

        public bool AcceptPushTags(NorteNor_xBlog_Articles ArticleItem, ref string ReturnMessage)
        {
            // Passes the saved article, with the pushed Tags text, to NorteNor_xBlog_Tags.Update.
            // Success means it reported a count above zero.
            return NorteNor_xBlog_Tags.Update(ArticleItem) > 0;
        }

        public bool AcceptPushAlbums(NorteNor_xBlog_Articles ArticleItem, ref string ReturnMessage)
        {
            return false;
        }

        public bool AcceptPushAtachments(NorteNor_xBlog_Articles ArticleItem, ref string ReturnMessage)
        {
            return false;
        }

        public bool IsNewAddArticle(ref NorteNor_xBlog_Articles ArticleItem)
        {
            bool NewAdd = true;
            // Without a Source, every push creates a new article. With one, the first article in
            // this module with the same Source is reused.
            if (!string.IsNullOrEmpty(ArticleItem.Source))
            {
                QueryParam qp = new QueryParam();
                qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
                qp.Where.Add(new SearchParam("Source", ArticleItem.Source, SearchType.Equal));
                int fcount = Entity<NorteNor_xBlog_Articles>.FindCount(qp);
                if (fcount > 0)
                {
                    int dcount = 0;
                    // ArticleItem is replaced through ref by the stored article, which carries its
                    // stored title. The pushed title is therefore read from the request again.
                    ArticleItem = Entity<NorteNor_xBlog_Articles>.FindItem(qp, out dcount);
                    ArticleItem.Title = WebHelper.GetStringParam(this.Request, "Title", "");
                    NewAdd = false;
                }
            }
            return NewAdd;
        }

        public string AcceptPushOptions()
        {
            // Each setting in ItemSetting.xml adds a pair keyed by the setting's name, with a
            // value taken from the request or the setting's default. The list is then serialized
            // into one string. Without the file, the result is the serialized empty list.
            List<SettingEntity> fSetting = Setting_ItemSettingDB;
            List<KeyValueEntity> lSetting = new List<KeyValueEntity>();
            if (fSetting != null && fSetting.Count > 0)
            {
                ControlHelper ch = new ControlHelper(ModuleId);
                foreach (SettingEntity item in fSetting)
                {
                    KeyValueEntity NewItem = new KeyValueEntity();
                    NewItem.Key = item.Name;
                    NewItem.Value = GetWebFormValue(item, item.DefaultValue);
                    lSetting.Add(NewItem);
                }
            }
            return ConvertTo.Serialize<List<KeyValueEntity>>(lSetting);
        }

        public int AcceptAdditionalPicture(UserInfo LoginUserInfo)
        {
            int result = 0;
            string imageUrl = WebHelper.GetStringParam(this.Request, "Picture", "");
            // An empty Picture parameter returns 0 without any download. Otherwise the URL must be
            // absolute http or https, and its file name must end in an extension whose content
            // type starts with "image/"; anything else returns 0.
            if (!string.IsNullOrEmpty(imageUrl))
            {
                Uri imageUri;
                if (!Uri.TryCreate(imageUrl, UriKind.Absolute, out imageUri) || (imageUri.Scheme != Uri.UriSchemeHttp && imageUri.Scheme != Uri.UriSchemeHttps))
                {
                    return 0;
                }
                string filename;
                try
                {
                    filename = Path.GetFileName(imageUrl);
                }
                catch
                {
                    return 0;
                }
                string extension = Path.GetExtension(filename).TrimStart('.');
                if (string.IsNullOrEmpty(extension) || !IsImageExtension(extension))
                {
                    return 0;
                }
                NorteNor_xBlog_Multimedia entity = new NorteNor_xBlog_Multimedia();
                // Stored under the portal home directory in xBlog/uploads/year/month/day. The
                // numbers are not zero-padded, so month 3 gives "3" rather than "03".
                entity.FilePath = string.Format("xBlog/uploads/{0}/{1}/{2}/{3}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, filename);

                FileInfo fileInfo = new FileInfo(HttpContext.Current.Server.MapPath(string.Format("{0}{1}", PortalSettings.HomeDirectory, entity.FilePath)));
                // A picture of the same name pushed the same day gets a numbered name, as uploads do.
                string name = Path.GetFileNameWithoutExtension(filename), nameExtension = Path.GetExtension(filename);
                // For example, when cat.jpg already exists the name becomes cat_1.jpg, then
                // cat_2.jpg, and so on until a free name is found.
                for (int i = 1; fileInfo.Exists; i++)
                {
                    filename = string.Format("{0}_{1}{2}", name, i, nameExtension);
                    entity.FilePath = string.Format("xBlog/uploads/{0}/{1}/{2}/{3}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, filename);
                    fileInfo = new FileInfo(HttpContext.Current.Server.MapPath(string.Format("{0}{1}", PortalSettings.HomeDirectory, entity.FilePath)));
                }
                if (!Directory.Exists(fileInfo.Directory.FullName))
                {
                    Directory.CreateDirectory(fileInfo.Directory.FullName);
                }
                try
                {
                    // Only from a public address, and without following redirects to another one.
                    if (!IsPublicAddress(imageUri)) return 0;
                    WebClientX client = new WebClientX { AllowAutoRedirect = false };
                    // Any exception here returns 0 without a media entry. This includes a DNS
                    // failure inside IsPublicAddress and a download error.
                    client.DownloadFile(imageUri, fileInfo.FullName);
                }
                catch
                {
                    return 0;
                }
                entity.FileExtension = fileInfo.Extension.Replace(".", "");
                // FileName is the final name with its extension removed, so cat_1.jpg gives cat_1
                // and FileExtension gives jpg without the dot.
                entity.FileName = filename.Replace(fileInfo.Extension, "");
                entity.FileMate = DotNetNuke.Common.Utilities.FileSystemUtils.GetContentType(entity.FileExtension);
                entity.ModuleId = this.ModuleId;
                entity.PortalId = this.PortalId;
                entity.LastIP = WebHelper.UserHost;
                entity.LastTime = DateTime.Now;
                entity.LastUser = LoginUserInfo.UserID;
                // Only a successful insert yields the new media ID; otherwise the method returns
                // 0.
                if (entity.Insert() > 0)
                {
                    result = entity.ID;
                }
            }
            return result;
        }

        private static bool IsPublicAddress(Uri uri)
        {
            // Every address the host resolves to must pass, so one private address rejects the
            // whole host. A host that resolves to no address at all passes.
            foreach (System.Net.IPAddress address in System.Net.Dns.GetHostAddresses(uri.DnsSafeHost))
            {
                byte[] b = (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).GetAddressBytes();
                if (System.Net.IPAddress.IsLoopback(address) || address.IsIPv6LinkLocal || address.IsIPv6SiteLocal || address.Equals(System.Net.IPAddress.IPv6Any)
                    || (b.Length == 4 && (b[0] == 0 || b[0] == 10 || b[0] == 127 || (b[0] == 169 && b[1] == 254) || (b[0] == 172 && (b[1] & 0xF0) == 16) || (b[0] == 192 && b[1] == 168) || (b[0] == 100 && (b[1] & 0xC0) == 64)))
                    || (b.Length == 16 && (b[0] & 0xFE) == 0xFC))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsImageExtension(string extension)
        {
            string contentType = DotNetNuke.Common.Utilities.FileSystemUtils.GetContentType(extension);
            // Accepts an extension only when DNN's content type for it begins with "image/",
            // ignoring case.
            return !string.IsNullOrEmpty(contentType) && contentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase);
        }

        public string GetWebFormValue(SettingEntity fieldItem, string DefaultValue)
        {
            string result = string.Empty;
            ControlHelper ch = new ControlHelper(ModuleId);
            string controlName = ch.ViewControlName(fieldItem);
            string controlID = ch.ViewControlID(fieldItem);
            // For a CheckBox field, a posted "on" or "off" becomes "true" or "false". Any other
            // posted text, or none, falls back to the default.
            if (fieldItem.ControlType == EnumControlType.CheckBox.ToString())
            {
                result = WebHelper.GetStringParam(HttpContext.Current.Request, controlName, DefaultValue);
                if (!string.IsNullOrEmpty(result))
                {
                    if (result == "on")
                    {
                        result = "true";   //CheckBox的返回值为true|false
                    }
                    else if (result == "off")
                    {
                        result = "false";
                    }
                    else
                    {
                        result = DefaultValue;
                    }
                }
                else
                {
                    result = DefaultValue;
                }
            }
            else if (fieldItem.ControlType == EnumControlType.FileUpload.ToString())  //处理图片上传
            {
                HttpPostedFile file = HttpContext.Current.Request.Files[controlName] as HttpPostedFile;
                if (file != null && file.ContentLength > 0)
                {
                    result = string.Format("Url://{0}", FileSystemUtils.UploadFile(file, this));
                }
                else
                {
                    result = DefaultValue;
                }

            }
            else
            {
                // Every other control type takes the posted text as is, or the default when
                // nothing was posted.
                result = WebHelper.GetStringParam(HttpContext.Current.Request, controlName, DefaultValue);
            }
            return result;
        }


        #region LoginUser
        /// <summary>
        /// 登陆DNN
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool LoginUser(ref UserInfo info)
        {
            bool result = false;
            UserLoginStatus loginStatus = UserLoginStatus.LOGIN_FAILURE;
            // Validates against this portal using the request's client address. The result
            // replaces info through ref even when the login fails, but the caller uses it only
            // when true is returned.
            info = UserController.ValidateUser(this.PortalSettings.PortalId, Username, Password, "DNN", "", this.PortalSettings.PortalName, HttpContext.Current.Request.UserHostAddress, ref loginStatus);
            if (info == null) return false;
            // Only a successful or superuser login counts, and then only if the user is an
            // Administrator or has edit access to this module.
            if (loginStatus == UserLoginStatus.LOGIN_SUCCESS || loginStatus == UserLoginStatus.LOGIN_SUPERUSER)
            {
                if (IsAdministrators(info))
                {
                    result = true;
                }
                if (IsAuthor(info))
                {
                    result = true;
                }
            }
            return result;
        }
        #endregion


        #region isAdmin
        /// <summary>
        /// 系统管理员
        /// </summary>
        /// <param name="uInfo"></param>
        /// <returns></returns>
        private bool IsAdministrators(UserInfo uInfo)
        {
            return uInfo.IsSuperUser || uInfo.IsInRole("Administrators");
        }

        /// <summary>
        /// 博客管理员
        /// </summary>
        /// <param name="uInfo"></param>
        /// <returns></returns>
        private bool IsAdmins(UserInfo uInfo)
        {
            bool result = false;
            string ManagerModuleAdmin = this.xBlog_ManagerModuleAdmin;
            if (!string.IsNullOrEmpty(ManagerModuleAdmin))
            {

                // Entries are matched as ",user:ID," or ",role:Name," after a comma is appended,
                // so each entry must be preceded by a comma. For ",user:5,role:Editors", both user
                // 5 and the role Editors match.
                if ((ManagerModuleAdmin + ",").IndexOf(string.Format(",user:{0},", uInfo.UserID)) >= 0)
                {
                    result = true;
                }
                foreach (string item in uInfo.Roles)
                {
                    if ((ManagerModuleAdmin + ",").IndexOf(string.Format(",role:{0},", item)) >= 0)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// 编辑权限
        /// </summary>
        /// <returns></returns>
        public bool IsAuthor(UserInfo uInfo)
        {
            // A null user or one whose ID is not above 0 never counts as an author.
            if (uInfo == null || uInfo.UserID <= 0)
                return false;
            else
                return HasModuleAccess(SecurityAccessLevel.Edit, "MANAGE", ModuleConfiguration, uInfo);
        }
        #endregion


        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The status text written here is the response body; postbacks write nothing.
                Response.Write(AcceptRequest());
            }
        }
    }
}
