/*
 * Sends server files or in-memory streams to the browser as attachment downloads, saves uploaded
 * files and exported XML under portal folders, and checks file names against the host's extension
 * rules. Both DownloadFile overloads clear the response and set disposition, length and content
 * type headers. They then hand the data to the private WriteStream, which copies it in chunks and
 * closes the stream, and finally flush and end the response. The two UploadFile overloads follow
 * one path: strip the client path, validate with CheckValidFileName, create the module folder,
 * pick a free name, then save. Methods that touch the response read HttpContext.Current, so they
 * only work inside a request.
 */
using System;
using System.IO;
using System.Web;

namespace NorteNor.Modules.xBlog
{
    public class FileSystemUtils : DotNetNuke.Common.Utilities.FileSystemUtils
    {
        /// <summary>
        /// FileLoc is the physical path read from disk, while FileName is only the name offered to
        /// the browser. If the file does not exist, nothing is written and the response is left as
        /// it was.
        /// </summary>
        public static void DownloadFile(string FileLoc, string FileName)
        {
            FileInfo fi = new FileInfo(FileLoc);
            HttpResponse Response = HttpContext.Current.Response;
            string fileName = fi.Name;
            if (HttpContext.Current.Request.UserAgent != null && HttpContext.Current.Request.UserAgent.IndexOf("; MSIE ") > 0)
            {
                fileName = HttpUtility.UrlEncode(fileName, System.Text.Encoding.UTF8);
            }
            if (fi.Exists)
            {
                Response.ClearContent();
                Response.ClearHeaders();
                // UrlEncode keeps the header to safe characters, e.g. "my report.pdf" is sent as
                // "my+report.pdf".
                Response.AppendHeader("content-disposition", "attachment; filename=\"" + HttpUtility.UrlEncode(FileName) + "\"");
                Response.AppendHeader("Content-Length", fi.Length.ToString());
                // The content type comes from the real file's extension, not from FileName; the
                // dot is stripped because GetContentType expects "pdf", not ".pdf".
                Response.ContentType = GetContentType(fi.Extension.Replace(".", ""));
                WriteFile(fi.FullName);
                Response.Flush();
                // End stops the page at this point, so nothing rendered later in the request is
                // appended to the downloaded bytes.
                Response.End();
            }
        }

        /// <summary>
        /// Opens the file with FileShare.Read so other readers can still open it during the copy.
        /// Any error text is written into the response, after the download headers, so it becomes
        /// part of the body.
        /// </summary>
        public static void WriteFile(string strFileName)
        {
            HttpResponse Response = HttpContext.Current.Response;
            Stream objStream = null;
            try
            {
                objStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                WriteStream(Response, objStream);
            }
            catch (Exception err)
            {
                Response.Write("Error : " + err.Message);
            }
            finally
            {
                if (objStream != null)
                {
                    objStream.Close();
                    objStream.Dispose();
                }
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="FileStream"></param>
        /// <param name="FileName"></param>
        public static void DownloadFile(MemoryStream FileStream, string FileName)
        {
            HttpResponse Response = HttpContext.Current.Response;
            Response.ClearContent();
            Response.ClearHeaders();
            Response.AppendHeader("content-disposition", "attachment; filename=\"" + HttpUtility.UrlEncode(FileName) + "\"");
            Response.AppendHeader("Content-Length", FileStream.Length.ToString());
            Response.ContentType = GetContentType(Path.GetExtension(FileName).Replace(".", ""));
            FileStream.Position = 0;
            WriteStream(FileStream);
            Response.Flush();
            Response.End();
        }

        public static void WriteStream(MemoryStream FileStream)
        {
            HttpResponse Response = HttpContext.Current.Response;
            Stream objStream = null;
            try
            {
                WriteStream(Response, FileStream);
            }
            catch (Exception err)
            {
                Response.Write("Error : " + err.Message);
            }
            finally
            {
                if (objStream != null)
                {
                    objStream.Close();
                    objStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies in 10000-byte chunks and flushes after each one so data reaches the client as it
        /// is read; e.g. a 25000-byte stream goes out as 10000, 10000 and 5000. The count starts
        /// from the stream's total Length.
        /// </summary>
        static void WriteStream(HttpResponse objResponse, Stream objStream)
        {
            byte[] aryBytes = new byte[10000];
            try
            {
                long lngRemaining = objStream.Length;
                while (lngRemaining > 0)
                {
                    // If the browser has gone away, the remaining count is set to -1 to leave the
                    // loop without reading the rest.
                    if (objResponse.IsClientConnected)
                    {
                        int len = objStream.Read(aryBytes, 0, 10000);
                        if (len <= 0)
                            break;
                        objResponse.OutputStream.Write(aryBytes, 0, len);
                        objResponse.Flush();
                        lngRemaining = lngRemaining - len;
                    }
                    else
                    {
                        lngRemaining = -1;
                    }
                }
            }
            catch (Exception err)
            {
                objResponse.Write("Error : " + err.Message);
            }
            finally
            {
                // The stream passed in is always closed here, so ownership passes to this method.
                if (objStream != null)
                {
                    objStream.Close();
                    objStream.Dispose();
                }
            }
        }

        #region 资源文件
        /// <summary>
        /// 资源文件
        /// </summary>
        /// <param name="PathName"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static string Resource(string PathName, string FileName, basePortalModule pmb)
        {
            // Joins the module's path with a subfolder and file name, e.g. PathName "images" and
            // FileName "a.png" give ModulePath + "images/a.png".
            return string.Format("{0}{1}/{2}", pmb.ModulePath, PathName, FileName);
        }
        #endregion

        #region 创建文件操作
        /// <summary>
        /// 创建文件夹及文件
        /// </summary>
        /// <param name="FullFileName">完整的文件路径及文件名</param>
        public static void CreateText(string FullFileName)
        {
            // Creates the folder and an empty file only when the file is missing; an existing file
            // is left untouched.
            FileInfo fi = new FileInfo(FullFileName);

            if (!fi.Exists)
            {
                if (!fi.Directory.Exists)
                {
                    fi.Directory.Create();
                }
                File.CreateText(FullFileName).Dispose();
                return;
            }
            return;
        }
        #endregion

        /// <summary> 
        /// 上传文件
        /// </summary> 
        public static string UploadFile(HttpPostedFile httpFile, basePortalModule pmb)
        {
            string uploadfilename = httpFile.FileName;
            // Keeps only the text after the last backslash, e.g. "C:\docs\a.jpg" becomes "a.jpg".
            // Path.GetFileName then also drops any forward-slash path.
            if ((uploadfilename.IndexOf("\\") >= 0))
                uploadfilename = uploadfilename.Substring(uploadfilename.LastIndexOf("\\"), uploadfilename.Length - uploadfilename.LastIndexOf("\\")).Replace("\\", "");
            uploadfilename = Path.GetFileName(uploadfilename);
            // Validation runs before any folder is created or file saved, so a rejected name
            // leaves the disk unchanged.
            if (!CheckValidFileName(uploadfilename))
                throw new ArgumentException("File type is not allowed: " + uploadfilename);

            //文件扩展名
            var fileExt = Path.GetExtension(uploadfilename).Replace(".", "");

            var filename = uploadfilename;

            // Files go to ~/Portals/{PortalId}/xBlog/{ModuleId}/, one folder per module.
            var HostMapPath = pmb.MapPath(string.Format("~/Portals/{0}/xBlog/{1}/{2}", pmb.PortalId, pmb.ModuleId, uploadfilename));

            //判断服务器路径是否存在，不存在则创建目录
            FileInfo xx = new FileInfo(HostMapPath);
            if (!xx.Directory.Exists)
                xx.Directory.Create();

            //目标路径 
            int i = 1;
            // Tries numbered names until one is free: if "photo.jpg" exists, then "photo_1.jpg",
            // then "photo_2.jpg". The base name drops every ".jpg" occurrence, so "a.jpg.jpg"
            // becomes "a_1.jpg".
            while (xx.Exists)
            {
                filename = string.Format("{0}_{1}.{2}", uploadfilename.Replace("." + fileExt, ""), i, fileExt);
                xx = new FileInfo(pmb.MapPath(string.Format("~/Portals/{0}/xBlog/{1}/{2}", pmb.PortalId, pmb.ModuleId, filename)));
                i++;
            }

            //保存文件路径
            httpFile.SaveAs(xx.FullName);
            // Returns just the stored file name, not the path, which may differ from the uploaded
            // name.
            return filename;
        }

        /// <summary> 
        /// 上传文件
        /// </summary> 
        public static string UploadFile(HttpPostedFile httpFile, BasePage pmb)
        {
            string uploadfilename = httpFile.FileName;
            if ((uploadfilename.IndexOf("\\") >= 0))
                uploadfilename = uploadfilename.Substring(uploadfilename.LastIndexOf("\\"), uploadfilename.Length - uploadfilename.LastIndexOf("\\")).Replace("\\", "");
            uploadfilename = Path.GetFileName(uploadfilename);
            if (!CheckValidFileName(uploadfilename))
                throw new ArgumentException("File type is not allowed: " + uploadfilename);

            //文件扩展名
            var fileExt = Path.GetExtension(uploadfilename).Replace(".", "");

            var filename = uploadfilename;

            var HostMapPath = pmb.MapPath(string.Format("~/Portals/{0}/xBlog/{1}/{2}", pmb.PortalId, pmb.ModuleId, uploadfilename));

            //判断服务器路径是否存在，不存在则创建目录
            FileInfo xx = new FileInfo(HostMapPath);
            if (!xx.Directory.Exists)
                xx.Directory.Create();

            //目标路径 
            int i = 1;
            while (xx.Exists)
            {
                filename = string.Format("{0}_{1}.{2}", uploadfilename.Replace("." + fileExt, ""), i, fileExt);
                xx = new FileInfo(pmb.MapPath(string.Format("~/Portals/{0}/xBlog/{1}/{2}", pmb.PortalId, pmb.ModuleId, filename)));
                i++;
            }

            //保存文件路径
            httpFile.SaveAs(xx.FullName);
            return filename;
        }
        #region 保存Xml到文件
        /// <summary>
        /// 保存Xml到文件
        /// </summary>
        /// <param name="XmlName"></param>
        /// <param name="XmlContent"></param>
        /// <returns></returns>
        public static string SaveXmlToFile(string XmlName, string XmlContent, basePortalModule pmb)
        {
            // Writes under the portal home directory in xBlog\Export. A file of the same name is
            // overwritten, because StreamWriter with only a path does not append.
            string strFilePath = string.Format(@"{0}xBlog\Export\{1}", pmb.PortalSettings.HomeDirectoryMapPath, XmlName);

            FileInfo file = new FileInfo(strFilePath);
            if (!file.Directory.Exists)
                file.Directory.Create();

            using (StreamWriter sw = new StreamWriter(strFilePath))
            {
                sw.Write(XmlContent);
                sw.Flush();
                sw.Close();
            }

            // Returns the physical path, not a URL.
            return strFilePath;
        }
        #endregion

        /// <summary>
        /// Unzip a package into the folder, creating its sub-folders; entries that would land
        /// outside the folder, and files the web server would run, are skipped.
        /// </summary>
        public static void xUnzipFile(string ZipFile, string Folder, DotNetNuke.Entities.Portals.PortalSettings Settings)
        {
            string root = System.IO.Path.GetFullPath(Folder).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(ZipFile)))
            {
                ICSharpCode.SharpZipLib.Zip.ZipEntry entry;
                while ((entry = zip.GetNextEntry()) != null)
                {
                    string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, entry.Name.Replace('\\', '/')));
                    if (!target.StartsWith(root) || ZipHelper.IsServerFile(entry.Name)) continue;
                    if (entry.IsDirectory) { Directory.CreateDirectory(target); continue; }
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                    using (FileStream fw = File.Create(target)) zip.CopyTo(fw);
                }
            }
        }

        /// <summary>
        /// 判断文件名是否安全合法
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool CheckValidFileName(string fileName)
        {
            // A name passes only with a non-empty extension, listed in the host's
            // allowed-extension whitelist, that FileExtensionRegex does not match. For example,
            // "README" fails because it has no extension.
            string extension = Path.GetExtension(fileName);
            return !string.IsNullOrEmpty(extension) && DotNetNuke.Entities.Host.Host.AllowedExtensionWhitelist.IsAllowedExtension(extension) && !DotNetNuke.Common.Globals.FileExtensionRegex.IsMatch(fileName);
        }

        public static string GetContentType(string extension)
        {
            DotNetNuke.Services.FileSystem.FileManager fmg = new DotNetNuke.Services.FileSystem.FileManager();
            return fmg.GetContentType(extension);
        }
    }
}
