/*
 * Manages the asset files of a theme under the module's Resource/Themes/{theme name} folder. It
 * lists them as ThemeResource records, saves an uploaded single file or zip into that folder, and
 * deletes a file by name. Every static method maps paths through the supplied module's Server and
 * ModulePath, and the listing and single-file save create the theme folder when it is missing.
 */
using DotNetNuke.Entities.Modules;
using System;
using System.Collections.Generic;
using System.IO;
namespace NorteNor.Modules.xBlog
{
    public class ThemeResource
    {
        private DateTime _CreateTime; 
        private int _Length; 
        private string _FileName = string.Empty;
        private string _FilePath = string.Empty;
        private string _Suffix = string.Empty;
        /// <summary>
        /// Extensions accepted by SaveResource for a single, non-zip upload, compared in lower
        /// case.
        /// </summary>
        private static readonly string[] AllowedResourceTypes = new string[] { ".jpg", ".jpeg", ".gif", ".png", ".bmp", ".ico", ".svg", ".css", ".js", ".htm", ".html", ".txt", ".xml", ".swf", ".ttf", ".otf", ".eot", ".woff", ".woff2" };

        /// <summary>
        /// A null or missing file leaves the defaults: empty strings and zero length. Length is
        /// stored in whole kilobytes, truncated; for example, 3,500 bytes gives 3.
        /// </summary>
        public ThemeResource(FileInfo Resource)
        {
            if (Resource != null && Resource.Exists)
            {
                _CreateTime = Resource.CreationTime;
                _FileName = Resource.Name;
                _FilePath = Resource.FullName;
                _Length = Convert.ToInt32(Resource.Length / 1024);
                _Suffix = Resource.Extension;
            }
        }
        public  DateTime CreateTime { get { return _CreateTime; } set { this._CreateTime = value; } }
        public  string FileName { get { return _FileName; } set { this._FileName = value; } }
        public  string FilePath { get { return _FilePath; } set { this._FilePath = value; } }
        public  string Suffix { get { return _Suffix; } set { this._Suffix = value; } }
        public  int Length { get { return _Length; } set { this._Length = value; } }

        /// <summary>
        /// Returns only files that sit directly in the theme folder, not those in subfolders.
        /// </summary>
        public static List<ThemeResource> GetResourceList(NorteNor_xBlog_Themes ThemeItem, PortalModuleBase pmb)
        {
            List<ThemeResource> FilesList = new List<ThemeResource>();
            string realTheme = pmb.Server.MapPath(string.Format("{0}Resource/Themes/{1}/", pmb.ModulePath, ThemeItem.Name));
            DirectoryInfo di = new DirectoryInfo(realTheme);
            if (!di.Exists)
            {
                di.Create();
            }
            foreach (FileInfo fi in di.GetFiles())
            {
                // Skips any extension that occurs inside the list string, so .html, .htm, .js and
                // .css files are left out. A file with no extension gives IndexOf 0 and is skipped
                // too.
                if (",.html,.htm,.js,.css".IndexOf(fi.Extension) < 0)
                {
                    FilesList.Add(new ThemeResource(fi));
                }
            }
            return FilesList;
        }



        /// <summary>
        /// Returns false when a single file's extension is not allowed. A zip is always unpacked
        /// and reported as true unless an exception escapes.
        /// </summary>
        public static bool SaveResource(System.Web.HttpPostedFile PostedFile, NorteNor_xBlog_Themes ThemeItem, PortalModuleBase pmb)
        {
            bool Result = false;
            if (Path.GetExtension(PostedFile.FileName).ToLower() != ".zip")
            {
                if (Array.IndexOf(AllowedResourceTypes, Path.GetExtension(PostedFile.FileName).ToLower()) < 0)
                {
                    return Result;
                }
                // Path.GetFileName drops any client-side folder part and keeps only the bare name.
                // An existing file of that name is deleted first, then replaced.
                string realTheme = pmb.Server.MapPath(string.Format("{0}Resource/Themes/{1}/{2}", pmb.ModulePath, ThemeItem.Name, Path.GetFileName(PostedFile.FileName)));
                FileInfo fi = new FileInfo(realTheme);
                //判断是否为根目录
                if (!Directory.Exists(fi.DirectoryName))
                {
                    Directory.CreateDirectory(fi.DirectoryName);
                }
                if (fi.Exists)
                {
                    fi.Delete();
                }
                PostedFile.SaveAs(realTheme);
                Result = true;
            }
            else
            {
                DirectoryInfo fi = new DirectoryInfo((pmb.Server.MapPath(string.Format("{0}Resource/Themes/", pmb.ModulePath))));
                if (!fi.Exists)
                {
                    fi.Create();
                }
                string tempName = string.Format("{0}Temps/{1}", fi.FullName, Path.GetFileName(PostedFile.FileName));
                string UnZipPath = string.Format("{0}{1}/", fi.FullName, ThemeItem.Name);
                ZipHelper Zip = new ZipHelper();
                string UnStr = string.Empty;
                // UnZipPath ends with a slash because UnZipDir joins entry names by plain
                // concatenation. Entries that resolve outside the theme folder and server-side
                // file types are skipped.
                Zip.UnZipDir(PostedFile.InputStream, UnZipPath, "", ref UnStr);
                Result = true;
            }
            return Result;
        }
        /// <summary>
        /// Returns true only if the named file existed in the theme folder and was deleted.
        /// </summary>
        public static bool DeleteResource(string FileName, NorteNor_xBlog_Themes ThemeItem, PortalModuleBase pmb)
        {
            bool Result = false;
            string realTheme = pmb.Server.MapPath(string.Format("{0}Resource/Themes/{1}/{2}", pmb.ModulePath, ThemeItem.Name, FileName));
            if (File.Exists(realTheme))
            {
                File.Delete(realTheme);
                Result = true;
            }
            return Result;
        }

    }
}
