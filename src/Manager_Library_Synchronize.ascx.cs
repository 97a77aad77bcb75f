/*
 * Imports files dropped into the portal's xBlog/SynchronizeFiles folder into the module's
 * multimedia library. On first load, BindDataItem makes sure the folder exists, shows its web and
 * server paths, and previews up to five files; the button is disabled when no importable file is
 * there. Clicking it runs SynchronizeAllFiles, which inserts one NorteNor_xBlog_Multimedia record
 * per file and queues a background move of each file into a dated uploads folder. The click then
 * redirects to the library after at least one insert, and back to this view otherwise.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke;
using DotNetNuke.Common;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Framework;
using DotNetNuke.Services.Exceptions;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Drawing;
using System.Text;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Library_Synchronize : basePortalModule
    {
        private MessageTips mTips = new MessageTips();

        #region Events
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Binding only on the first request is enough, because a postback comes from the
                // synchronize click, which always redirects.
                if (!IsPostBack)
                {
                    BindDataItem();
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void cmdSynchronizeFiles_Click(object sender, EventArgs e)
        {
            try
            {
                // The result counts inserted records, not moved files, because the moves run later
                // on pool threads.
                int webImages = SynchronizeAllFiles();
                if (webImages > 0)
                {
                    mTips.LoadMessage("SynchronizeFilesSuccess", EnumTips.Success, this, webImages);
                    // Passing false lets the request finish without a ThreadAbortException, so the
                    // catch below does not see the redirect.
                    Response.Redirect(xUrl("Library"), false);
                }
                else
                {
                    mTips.LoadMessage("SynchronizeFilesError", EnumTips.Error, this);
                    Response.Redirect(xUrl("Synchronize"), false);
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion

        #region Bind
        public void BindDataItem()
        {
            // SynchronizeAllFiles builds the same relative folder, and the two must match so that
            // the preview lists what the import reads.
            var webFolder = string.Format("{0}xBlog/SynchronizeFiles/", PortalSettings.HomeDirectory);
            var serverFolder = MapPath(webFolder);
            //check exists 
            var dirInfo = new DirectoryInfo(serverFolder);
            if (!dirInfo.Exists)
            {
                // Creating the folder on the first view gives users somewhere to put files before
                // any import.
                dirInfo.Create();
            }

            BindFileList(dirInfo);
            labShowWebFolderPath.Text = string.Format("WebSite Root: {0}", webFolder);
            labShowFolderPath.Text = string.Format("Server Path: {0}", serverFolder);
            // The confirm text is encoded for a single-quoted script string, so a localized
            // text holding an apostrophe cannot end that string early.
            cmdSynchronizeFiles.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(ViewResourceText("cmdSynchronizeFilesConfirm", "Are you sure you want to synchronize all files?")) + "');");
            hlReturnLibrary.NavigateUrl = xUrl("Library");
        }

        public void BindFileList(DirectoryInfo FolderPath)
        {
            var sb = new StringBuilder();
            // Thumbs.db entries are removed first, so the count and the preview describe only
            // importable files.
            var list = Common.Split(FolderPath.GetFiles(), 1, int.MaxValue);
            list.RemoveAll(r => r.Name.IndexOf("Thumbs.db", StringComparison.CurrentCultureIgnoreCase) >= 0);
            if (list != null && list.Count > 0)
            {
                sb.Append("<ul>").AppendLine();
                // At most five names are rendered. With 8 files, items 0 to 4 are listed and an
                // ellipsis item follows.
                for (var i = 0; i < list.Count && i < 5; i++)
                {
                    var fileInfo = list[i];
                    if (fileInfo.Name.IndexOf("Thumbs.db", StringComparison.CurrentCultureIgnoreCase) < 0)
                    {
                        var preViewFile = string.Format("xBlog/SynchronizeFiles/{0}", fileInfo.Name);
                        sb.AppendFormat("<li><img src=\"{1}\" style=\"border-width:0px; max-height:40px;max-width:80px;\"/> {0}</li>", fileInfo.Name, GetPhotoExtension(fileInfo.Extension.Replace(".", ""), preViewFile)).AppendLine();
                    }
                }
                if (list.Count > 5)
                {
                    sb.Append("<li>...</li>").AppendLine();
                }
                sb.Append("</ul>").AppendLine();
                // {0} receives the full filtered count, not just the five names shown.
                labShowFileCount.Text = string.Format(ViewResourceText("labShowFileCount", "There are {0} files waiting to be imported in current folder."), list.Count);
            }
            else
            {
                labShowFileCount.Text = ViewResourceText("labShowFileCountEmpty", "There isn’t any file in  current folder, you can can not click synchronize button.");
                // With nothing to import, the button is disabled, so this page never posts a click
                // for an empty folder.
                cmdSynchronizeFiles.Enabled = false;
            }
            liShowFileList.Text = sb.ToString();
        }
        #endregion

        #region Synchronize
        /// <summary>
        /// Imports every file in the folder; like the preview list this skips Thumbs.db.
        /// </summary>
        public int SynchronizeAllFiles()
        {
            var count = 0;
            // The folder is read again at click time, so files added or removed since the page was
            // drawn are included.
            var webFolder = string.Format("{0}xBlog/SynchronizeFiles/", PortalSettings.HomeDirectory);
            var serverFolder = MapPath(webFolder);
            var dirInfo = new DirectoryInfo(serverFolder);
            if (!dirInfo.Exists)
            {
                dirInfo.Create();
            }

            var list = Common.Split(dirInfo.GetFiles(), 1, int.MaxValue);
            list.RemoveAll(r => r.Name.IndexOf("Thumbs.db", StringComparison.CurrentCultureIgnoreCase) >= 0);
            foreach (var fileInfo in list)
            {
                // Each call yields 1 when its record was inserted and 0 otherwise, so the sum is
                // the number of new library entries.
                count += SynchronizeAllFiles(fileInfo);
            }
            return count;
        }

        /// <summary>
        /// Builds one library record for a file, picks a free name under today's upload folder,
        /// queues the physical move and inserts the record; returns 1 on insert, else 0.
        /// </summary>
        public int SynchronizeAllFiles(FileInfo SynchronizeFile)
        {
            var count = 0;
            var media = new NorteNor_xBlog_Multimedia();
            media.ModuleId = ModuleId;
            media.PortalId = PortalId;
            media.FileName = SynchronizeFile.Name;
            // Size is stored in whole kilobytes by integer division: 1536 bytes gives 1, and any
            // file under 1024 bytes gives 0.
            media.FileSize = Convert.ToInt32(SynchronizeFile.Length / 1024L);
            media.FileMate = FileSystemUtils.GetContentType(Path.GetExtension(media.FileName).Replace(".", ""));
            media.FileExtension = Path.GetExtension(media.FileName).Replace(".", "");
            // The name is the file name without its extension, so photo.jpg gives photo; a name
            // with no extension is kept as it is.
            media.Name = string.IsNullOrEmpty(Path.GetExtension(media.FileName)) ? Path.GetFileName(media.FileName) : Path.GetFileName(media.FileName).Replace(Path.GetExtension(media.FileName), "");
            media.Status = 1;

            // Any failure while reading the image is swallowed, which leaves the size and Exif
            // fields at their defaults and still imports the file.
            try
            {
                if ("png,gif,jpg,jpeg,bmp,webp".IndexOf(media.FileExtension, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Disposing the image releases its hold on the source file before the queued
                    // move needs it.
                    using (var image = System.Drawing.Image.FromFile(SynchronizeFile.FullName))
                    {
                        media.ImageWidth = image.Width;
                        media.ImageHeight = image.Height;
                        media.Exif = Common.Serialize<EXIFMetaData.Metadata>(new EXIFMetaData().GetEXIFMetaData(image));
                    }
                }
            }
            catch
            { }

            media.LastTime = xUserTime.UtcTime();
            media.LastIP = WebHelper.UserHost;
            media.LastUser = UserInfo.UserID;

            var fileName = media.Name;
            // The folder is the UTC year/month/day with no zero padding, so month 3 is written as
            // 3, not 03.
            var uploadFolder = string.Format("xBlog/uploads/{0}/{1}/{2}/", xUserTime.UtcTime().Year, xUserTime.UtcTime().Month, xUserTime.UtcTime().Day);
            var targetFile = new FileInfo(HttpContext.Current.Server.MapPath(string.Format("{0}{1}{2}.{3}", PortalSettings.HomeDirectory, uploadFolder, fileName, media.FileExtension)));
            // A folder that has just been created cannot hold a clash, so names are checked only
            // when the folder already exists.
            if (!Directory.Exists(targetFile.Directory.FullName))
            {
                Directory.CreateDirectory(targetFile.Directory.FullName);
            }
            else
            {
                var index = 1;
                // Appends _1, _2 and so on until a name is free: if photo.jpg and photo_1.jpg
                // exist, the file becomes photo_2.jpg.
                while (targetFile.Exists)
                {
                    fileName = string.Format("{0}_{1}", media.Name, index);
                    targetFile = new FileInfo(HttpContext.Current.Server.MapPath(string.Format("{0}{1}{2}.{3}", PortalSettings.HomeDirectory, uploadFolder, fileName, media.FileExtension)));
                    index++;
                }
            }

            media.FilePath = string.Format("{0}{1}.{2}", uploadFolder, fileName, media.FileExtension);
            media.FileName = string.Format("{0}.{1}", fileName, media.FileExtension);

            try
            {
                if (!targetFile.Directory.Exists)
                {
                    targetFile.Directory.Create();
                }
                var moveQueue = new List<string>();
                moveQueue.Add(SynchronizeFile.FullName);
                moveQueue.Add(targetFile.FullName);
                // The worker receives a two-item list, source first and target second, which is
                // the shape ThreadMoveTo checks for; the insert below does not wait for the move.
                ManagedThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ThreadMoveTo), moveQueue);
            }
            catch (Exception)
            { }

            var qp = new QueryParam();
            qp.ReturnFields = qp.Orderfld = "Sort";
            qp.OrderType = 1;
            qp.Where.Add(new SearchParam("PortalId", media.PortalId, SearchType.Equal));
            // Sort is the scalar the query returns for this portal, plus 2. A result of 5 gives 7,
            // and a null result converts to 0, giving 2.
            media.Sort = Convert.ToInt32(Entity<NorteNor_xBlog_Multimedia>.FindScalar(qp)) + 2;

            var mediaId = media.Insert();
            if (mediaId > 0)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Moves the file only when it gets exactly two paths and the source still exists; in any
        /// other case the file stays where it is.
        /// </summary>
        public void ThreadMoveTo(object oSynchronizeFileQueue)
        {
            var moveQueue = oSynchronizeFileQueue as List<string>;
            if (moveQueue != null && moveQueue.Count == 2)
            {
                var sourceFile = new FileInfo(moveQueue[0]);
                if (sourceFile.Exists)
                {
                    sourceFile.MoveTo(moveQueue[1]);
                }
            }
        }
        #endregion
    }
}
