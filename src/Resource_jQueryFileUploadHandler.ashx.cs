/*
 * Runs the upload endpoint for blog media: it saves posted files under the portal's home
 * directory, records each file as a NorteNor_xBlog_Multimedia row, and can also download or delete
 * a stored file. ProcessRequest turns off caching and passes control to HandleMethod. HandleMethod
 * first requires an editing user and a module whose PortalID matches the request, then dispatches
 * on the HTTP verb. Portal, module and tab IDs come from the query string when the handler is
 * built; PortalSettings, ModuleConfiguration and TabInfo are then loaded lazily from them and
 * cached for the request. UploadWholeFile and UploadPartialFile share the same naming, folder and
 * sort steps, and WriteJsonIframeSafe returns their statuses as JSON.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;

namespace NorteNor.Modules.xBlog
{
    public class Resource_jQueryFileUploadHandler : IHttpHandler
    {
        #region Open/Protect/Private Properties
        /// <summary>
        /// One serializer is shared by the upload statuses and the file list.
        /// </summary>
        private readonly JavaScriptSerializer js = new JavaScriptSerializer();
        /// <summary>
        /// Read from the request when the handler is built; the value is 0 when absent, and a
        /// ModuleId or TabId of 0 leaves ModuleConfiguration or TabInfo unloaded.
        /// </summary>
        public int PortalId = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "PortalId", 0);
        public int ModuleId = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "ModuleId", 0);
        public int TabId = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "TabId", 0);
        public string ModulePath = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "ModulePath", "", true);
        private PortalSettings _portalSettings;
        private TabInfo _tabInfo;
        /// <summary>
        /// Starts as an empty ModuleInfo, so with ModuleId 0 the getter returns this object rather
        /// than null.
        /// </summary>
        private ModuleInfo _ModuleConfiguration = new ModuleInfo();

        public UserInfo UserInfo
        {
            // Fetched again on every access rather than cached.
            get { return DotNetNuke.Entities.Users.UserController.GetCurrentUserInfo(); }
        }
        //判断用户是否有编辑权限，只有管理员或者拥有（CONTENT|EDIT|权限的用户允许编辑产品目录）
        public bool IsEdit
        {
            get
            {
                // Requires a signed-in user (UserID above 0) who is either an administrator or has
                // Edit access on this module; the null check here runs before IsAdministrator
                // dereferences UserInfo.
                return (UserInfo != null && UserInfo.UserID > 0 &&
                (IsAdministrator || ModulePermissionController.HasModuleAccess(SecurityAccessLevel.Edit, "CONTENT", ModuleConfiguration)));
            }
        }
        public bool IsAdministrator
        {
            // Superusers and members of the Administrators role count as administrators.
            get { return (UserInfo.IsSuperUser || UserInfo.IsInRole("Administrators")); }
        }
        public PortalSettings PortalSettings
        {
            get
            {
                // Rebuilt while unset or while its PortalId is Null.NullInteger; the alias carries
                // only PortalId, and TabId serves as the active tab.
                if (_portalSettings == null || _portalSettings.PortalId == Null.NullInteger)
                {
                    PortalAliasInfo PortalAlias = new PortalAliasInfo();
                    PortalAlias.PortalID = PortalId;
                    _portalSettings = new PortalSettings(TabId, PortalAlias);
                }
                return _portalSettings;
            }
        }
        public ModuleInfo ModuleConfiguration
        {
            get
            {
                // Loaded once per request from ModuleId and TabId; if GetModule returns null, the
                // next access tries again, and HandleMethod rejects a null result.
                if ((_ModuleConfiguration == null || _ModuleConfiguration.ModuleID <= 0) && ModuleId > 0)
                {
                    ModuleController controller = new ModuleController();
                    _ModuleConfiguration = controller.GetModule(ModuleId, TabId);
                }
                return _ModuleConfiguration;
            }
        }

        public TabInfo TabInfo
        {
            get
            {
                if ((_tabInfo == null || _tabInfo.TabID <= 0) && TabId > 0)
                {
                    TabController controller = new TabController();                    
                    _tabInfo = controller.GetTab(TabId);
                }
                return _tabInfo;
            }
        }
        #endregion

        #region IHttpHandler Members

        /// <summary>
        /// Each instance holds request-specific IDs read by its field initialisers, plus cached
        /// settings, so it must not serve another request.
        /// </summary>
        public bool IsReusable
        {
            // Return false in case your Managed Handler cannot be reused for another request.
            // Usually this would be false in case you have some state information preserved per request.
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // The no-cache headers are added before dispatch so that listings and downloads are
            // not cached.
            context.Response.AddHeader("Pragma", "no-cache");
            context.Response.AddHeader("Cache-Control", "private, no-cache");
            HandleMethod(context);
        }
        #endregion

        #region Gneral Method
        // Handle request based on method
        private void HandleMethod(HttpContext context)
        {
            // Both checks throw before any verb is handled, so a caller without edit rights, or
            // with a module from another portal, gets an exception instead of a response.
            if (!IsEdit) throw new HttpRequestValidationException("You are not permitted to access this page! :(");
            if (ModuleConfiguration == null || ModuleConfiguration.PortalID != PortalId) throw new HttpRequestValidationException("You are not permitted to access this page! :(");
            switch (context.Request.HttpMethod)
            {
                case "HEAD":
                case "GET":
                    // GET or HEAD with a PhotoID downloads that file; without one, an empty list
                    // is returned.
                    if (GivenFilename(context)) DeliverFile(context);
                    else ListCurrentFiles(context);
                    break;

                case "POST":
                case "PUT":
                    // POST and PUT both upload, although UploadFile can turn the request into a
                    // delete.
                    UploadFile(context);
                    break;

                case "DELETE":
                    DeleteFile(context);
                    break;

                case "OPTIONS":
                    ReturnOptions(context);
                    break;

                default:
                    // Clearing the headers drops the no-cache headers set in ProcessRequest before
                    // the 405 is sent.
                    context.Response.ClearHeaders();
                    context.Response.StatusCode = 405;
                    break;
            }
        }

        private static void ReturnOptions(HttpContext context)
        {
            // Lists exactly the verbs that HandleMethod accepts.
            context.Response.AddHeader("Allow", "DELETE,GET,HEAD,POST,PUT,OPTIONS");
            context.Response.StatusCode = 200;
        }
        /// <summary>
        /// Deletes the saved file by ID.
        /// </summary>
        /// <param name="context"></param>
        private void DeleteFile(HttpContext context)
        {
            // ID defaults to 0 when missing; the record must belong to this request's module and
            // portal, otherwise nothing is deleted.
            int id = WebHelper.GetIntParam(context.Request, "ID", 0);
            NorteNor_xBlog_Multimedia f = NorteNor_xBlog_Multimedia.FindByKeyForEdit(id);
            if (f != null && f.ID > 0 && f.ModuleId == ModuleId && f.PortalId == PortalId)
                {
                    // MapPath turns the portal-relative URL from GetPhotoPath into a physical
                    // path.
                    string filePath = HttpContext.Current.Server.MapPath(GetPhotoPath(f.FilePath));
                    //删除文章与媒体的关系
                    NorteNor_xBlog_Articles_Files.DeleteByMultimedia(f.ID);               
                    // A failed disk delete is ignored, so the record below is removed even if the
                    // file stays on disk.
                    if (System.IO.File.Exists(filePath))
                    {
                        try
                        {
                            System.IO.File.Delete(filePath);
                        }
                        catch
                        {

                        }
                    }
                    f.Delete();
               }
        }
        /// <summary>
        /// 得到相册图片完整路径
        /// </summary>
        /// <param name="media"></param>
        /// <returns></returns>
        public string GetPhotoPath(NorteNor_xBlog_Multimedia media)
        {
            string path = string.Empty;
            // Returns an empty string for a null or unsaved (ID 0) record, which DeliverFile
            // treats as not found.
            if (media != null && media.ID > 0)
            {
                path = GetPhotoPath(media.FilePath);
            }
            return path;
        }
        /// <summary>
        /// 得到相册图片完整路径
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public string GetPhotoPath(string FilePath)
        {
            // Joins the portal's HomeDirectory with the stored relative path, such as
            // "xBlog/uploads/Y/M/D/name.jpg".
            return string.Format("{0}{1}", PortalSettings.HomeDirectory, FilePath);
        }
        /// <summary>
        /// Uploads the file.
        /// </summary>
        /// <param name="context">The context.</param>
        private void UploadFile(HttpContext context)
        {
            List<Resource_FilesStatus> statuses = new List<Resource_FilesStatus>();
            var headers = context.Request.Headers;
            // type=DELETE lets a POST act as a delete; no JSON is written on that path.
            string requestType = WebHelper.GetStringParam(context.Request, "type", "", true);
            if (!string.IsNullOrEmpty(requestType) && requestType == "DELETE") { DeleteFile(context); return; }
            // An X-File-Name header selects the single-fragment path; otherwise every posted file
            // is processed.
            if (String.IsNullOrEmpty(headers["X-File-Name"])) UploadWholeFile(context, statuses);
            else UploadPartialFile(headers["X-File-Name"], context, statuses);
            WriteJsonIframeSafe(context, statuses);
        }
        private void UploadPartialFile(string fileName, HttpContext context, List<Resource_FilesStatus> statuses)
        {
            // Exactly one file is allowed per request on this path; zero files or several files
            // throw.
            if (context.Request.Files.Count != 1) throw new HttpRequestValidationException("Attempt to upload chunked file containing more than one fragment per request");
            var inputStream = context.Request.Files[0];
            // Empty, nameless or invalidly named files are skipped without adding a status.
            if (inputStream != null && !string.IsNullOrEmpty(inputStream.FileName) && inputStream.ContentLength > 0)
            {
                bool validName = FileSystemUtils.CheckValidFileName(inputStream.FileName);
                if (validName)
                {
                    // Spaces are stripped, so "my photo.jpg" becomes "myphoto.jpg".
                    String filename = Common.ReplaceNoCase(inputStream.FileName, " ", "");
                    NorteNor_xBlog_Multimedia xt = new NorteNor_xBlog_Multimedia();
                    xt.ModuleId = WebHelper.GetIntParam(context.Request, "ModuleId", 0);
                    xt.PortalId = WebHelper.GetIntParam(context.Request, "PortalId", 0);
                    xt.FileName = filename;
                    // Integer division gives whole kilobytes, so a 1500-byte file is stored as 1
                    // and a 500-byte file as 0.
                    xt.FileSize = inputStream.ContentLength / 1024;
                    xt.FileMate = WebHelper.leftx(FileSystemUtils.GetContentType(Path.GetExtension(xt.FileName).Replace(".", "")), 30);
                    xt.FileExtension = (Path.GetExtension(xt.FileName)).Replace(".", "");
                    xt.Name = Path.GetFileNameWithoutExtension(filename);
                    xt.Status = 1;
                    try
                    {
                        // The stream is decoded for width, height and EXIF only for image
                        // extensions; a decoding failure is swallowed, and those fields stay
                        // unset.
                        if ("png,gif,jpg,jpeg,bmp,webp".IndexOf(xt.FileExtension) >= 0)
                        {
                            using (System.Drawing.Image img = System.Drawing.Image.FromStream(inputStream.InputStream))
                            {
                                xt.ImageWidth = img.Width;
                                xt.ImageHeight = img.Height;
                                //获取图片EXIF信息
                                xt.Exif = Common.Serialize(new EXIFMetaData().GetEXIFMetaData(img));
                            }
                        }
                    }
                    catch
                    {
                    }
                    xt.LastTime = xUserTime.UtcTime();
                    xt.LastIP = WebHelper.UserHost;
                    xt.LastUser = UserInfo.UserID;
                    filename = xt.Name;
                    // Files go into a per-day folder built from the UTC year, month and day
                    // without zero padding, so month 3 and day 9 give .../3/9/.
                    string strAttached = string.Format("xBlog/uploads/{0}/{1}/{2}/", xUserTime.UtcTime().Year, xUserTime.UtcTime().Month, xUserTime.UtcTime().Day);
                    FileInfo fi = new FileInfo(HttpContext.Current.Server.MapPath(string.Format("{0}{1}{2}.{3}", PortalSettings.HomeDirectory, strAttached, xt.Name, xt.FileExtension)));
                    // A newly created folder cannot hold a clashing file, so the rename loop runs
                    // only when the folder already existed.
                    if (!Directory.Exists(fi.Directory.FullName)) { Directory.CreateDirectory(fi.Directory.FullName); }
                    else
                    {
                        int i = 1;
                        // Appends _1, _2 and so on until the name is free, so photo.jpg is
                        // followed by photo_1.jpg and then photo_2.jpg.
                        while (fi.Exists) { filename = string.Format("{0}_{1}", xt.Name, i); fi = new FileInfo(HttpContext.Current.Server.MapPath(string.Format("{0}{1}{2}.{3}", PortalSettings.HomeDirectory, strAttached, filename, xt.FileExtension))); i++; }
                    }
                    // FilePath stays relative to the portal home directory, and FileName is
                    // updated to the final, possibly suffixed, name.
                    xt.FilePath = string.Format("{0}{1}.{2}", strAttached, filename, xt.FileExtension);//相对路径
                    xt.FileName = string.Format("{0}.{1}", filename, xt.FileExtension);
                    try
                    {
                        if (!fi.Directory.Exists) { fi.Directory.Create(); }
                        // A save failure is rethrown, so no record is inserted and no status is
                        // added for that file.
                        inputStream.SaveAs(fi.FullName);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    QueryParam qp = new QueryParam();
                    qp.ReturnFields = qp.Orderfld = "Sort"; qp.OrderType = 1;
                    qp.Where.Add(new SearchParam("PortalId", xt.PortalId, SearchType.Equal));
                    // Takes the first Sort value among the portal's records ordered by Sort with
                    // OrderType 1 and adds 2; a null result converts to 0, which gives the first
                    // record a Sort of 2.
                    xt.Sort = Convert.ToInt32(NorteNor_xBlog_Multimedia.FindScalar(qp)) + 2;
                    int iResult = xt.Insert();
                    // Each saved file adds one status entry, built from the portal settings and
                    // ModulePath, to the JSON reply.
                    statuses.Add(new Resource_FilesStatus(xt, PortalSettings, ModulePath));
                }
            }
        }
        private void UploadWholeFile(HttpContext context, List<Resource_FilesStatus> statuses)
        {
            // Each posted file is handled on its own, so a skipped file does not stop the others,
            // but a rethrown save failure ends the loop.
            for (int i = 0; i < context.Request.Files.Count; i++)
            {
                var file = context.Request.Files[i];
                if (file != null && !string.IsNullOrEmpty(file.FileName) && file.ContentLength > 0)
                {
                    bool validName = FileSystemUtils.CheckValidFileName(file.FileName);
                    if (validName)
                    {
                        String filename = Common.ReplaceNoCase(file.FileName, " ", "");
                        NorteNor_xBlog_Multimedia xt = new NorteNor_xBlog_Multimedia();
                        xt.ModuleId = WebHelper.GetIntParam(context.Request, "ModuleId", 0);
                        xt.PortalId = WebHelper.GetIntParam(context.Request, "PortalId", 0);
                        xt.FileName = filename;
                        xt.FileSize = file.ContentLength / 1024;
                        xt.FileMate = WebHelper.leftx(FileSystemUtils.GetContentType(Path.GetExtension(xt.FileName).Replace(".", "")), 30);
                        xt.FileExtension = (Path.GetExtension(xt.FileName)).Replace(".", "");
                        xt.Name = Path.GetFileNameWithoutExtension(filename);
                        xt.Status = 1;
                        try
                        {
                            if ("png,gif,jpg,jpeg,bmp,webp".IndexOf(xt.FileExtension) >= 0)
                            {
                                using (System.Drawing.Image img = System.Drawing.Image.FromStream(file.InputStream))
                                {
                                    xt.ImageWidth = img.Width;
                                    xt.ImageHeight = img.Height;
                                    //获取图片EXIF信息
                                    xt.Exif = Common.Serialize(new EXIFMetaData().GetEXIFMetaData(img));
                                }
                            }
                        }
                        catch
                        {
                        }
                        xt.LastTime = xUserTime.UtcTime();
                        xt.LastIP = WebHelper.UserHost;
                        xt.LastUser = UserInfo.UserID;
                        // Follows the same naming, EXIF and sort steps as UploadPartialFile, with
                        // name holding the possibly suffixed base name.
                        string name = xt.Name;
                        string strAttached = string.Format("xBlog/uploads/{0}/{1}/{2}/", xUserTime.UtcTime().Year, xUserTime.UtcTime().Month, xUserTime.UtcTime().Day);
                        FileInfo fi = new FileInfo(HttpContext.Current.Server.MapPath(string.Format("{0}{1}{2}.{3}", PortalSettings.HomeDirectory, strAttached, name, xt.FileExtension)));
                        if (!Directory.Exists(fi.Directory.FullName)) { Directory.CreateDirectory(fi.Directory.FullName); }
                        else
                        {
                            int j = 1;
                            while (fi.Exists) { name = string.Format("{0}_{1}", xt.Name, j); fi = new FileInfo(HttpContext.Current.Server.MapPath(string.Format("{0}{1}{2}.{3}", PortalSettings.HomeDirectory, strAttached, name, xt.FileExtension))); j++; }
                        }
                        xt.FilePath = string.Format("{0}{1}.{2}", strAttached, name, xt.FileExtension);//相对路径
                        xt.FileName = string.Format("{0}.{1}", name, xt.FileExtension);
                        try
                        {
                            if (!fi.Directory.Exists) { fi.Directory.Create(); }
                            file.SaveAs(fi.FullName);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        QueryParam qp = new QueryParam();
                        qp.ReturnFields = qp.Orderfld = "Sort"; qp.OrderType = 1;
                        qp.Where.Add(new SearchParam("PortalId", xt.PortalId, SearchType.Equal));
                        xt.Sort = Convert.ToInt32(NorteNor_xBlog_Multimedia.FindScalar(qp)) + 2;
                        int iResult = xt.Insert();
                        statuses.Add(new Resource_FilesStatus(xt, PortalSettings, ModulePath));
                    }
                }
            }
        }
        private void WriteJsonIframeSafe(HttpContext context, List<Resource_FilesStatus> statuses)
        {
            // Vary: Accept tells caches that the body's content type depends on the Accept header.
            context.Response.AddHeader("Vary", "Accept");
            try
            {
                // JSON is declared only when Accept asks for it, and text/plain is used otherwise;
                // a missing header makes Contains throw, and the catch turns that into text/plain
                // as well.
                if (context.Request["HTTP_ACCEPT"].Contains("application/json")) context.Response.ContentType = "application/json";
                else context.Response.ContentType = "text/plain";
            }
            catch
            {
                context.Response.ContentType = "text/plain";
            }
            // The statuses are written as a JSON array, which is empty when no file was accepted.
            var jsonObj = js.Serialize(statuses.ToArray());
            context.Response.Write(jsonObj);
        }
        private static bool GivenFilename(HttpContext context)
        {
            // Any non-empty PhotoID marks the request as a download.
            return !string.IsNullOrEmpty(context.Request["PhotoID"]);
        }
        private void DeliverFile(HttpContext context)
        {
            // PhotoID is passed as a string that defaults to "0"; a missing record, or a record
            // whose file is missing, gives a 404.
            NorteNor_xBlog_Multimedia f = NorteNor_xBlog_Multimedia.FindByKeyForEdit(WebHelper.GetStringParam(context.Request, "PhotoID", "0", true));
            if (f != null && f.ID > 0)
            {
                string filePath = GetPhotoPath(f);
                if (!String.IsNullOrEmpty(filePath) && System.IO.File.Exists(context.Server.MapPath(filePath)))
                {
                    // The file is sent as an attachment under its stored FileName, and
                    // ClearContent discards anything already buffered before the file is written.
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + f.FileName + "\"");
                    context.Response.ContentType = "application/octet-stream";
                    context.Response.ClearContent();
                    context.Response.WriteFile(context.Server.MapPath(filePath));
                }
                else context.Response.StatusCode = 404;
            }
            else context.Response.StatusCode = 404;
        }
        private void ListCurrentFiles(HttpContext context)
        {
            List<Resource_FilesStatus> files = new List<Resource_FilesStatus>();
            // The list is always empty, so the reply is "[]", served inline as files.json.
            string jsonObj = js.Serialize(files);
            context.Response.AddHeader("Content-Disposition", "inline; filename=\"files.json\"");
            context.Response.Write(jsonObj);
            context.Response.ContentType = "application/json";
        }
        #endregion
    }
}
