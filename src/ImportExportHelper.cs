/*
 * Article export to and import from the module's XML format (ArticleEntity rows): same-named
 * fields are copied; categories travel as names, the cover, gallery images and attachments as
 * absolute file URLs that the import downloads into the portal's library.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;

namespace NorteNor.Modules.xBlog
{
    public class ImportExportHelper
    {
        public int ModuleID { get; set; }

        public int UserId { get; set; }

        public string ModulePath
        {
            get { return "~/DesktopModules/NorteNor_xBlog/"; }
        }

        private PortalInfo _portalInfo;
        public PortalInfo portalInfo
        {
            get
            {
                if (_portalInfo == null) _portalInfo = new PortalController().GetPortal(new ModuleController().GetModule(ModuleID).PortalID);
                return _portalInfo;
            }
        }

        private PortalSettings Home
        {
            get { return new PortalSettings(portalInfo.PortalID); }
        }

        /// <summary>
        /// settings of ModuleID
        /// </summary>
        public Hashtable DNNGallery_Settings
        {
            get { return new ModuleController().GetModuleSettings(ModuleID); }
        }

        public ArticleEntity EntityToXml(NorteNor_xBlog_Articles Article)
        {
            ArticleEntity item = new ArticleEntity();
            Copy(Article, item);
            item.Categories = string.Join(",", NorteNor_xBlog_Categorys.FindAllByArticle(Article).Select(c => c.Name));
            NorteNor_xBlog_Multimedia cover = Article.AdditionalPicture > 0 ? NorteNor_xBlog_Multimedia.FindByID(Article.AdditionalPicture) : null;
            if (cover != null && cover.ID > 0)
            {
                item.AdditionalPicture = FileUrl(cover.ID);
                item.PictureName = cover.FileName;
            }
            item.Gallerys = string.Join(",", NorteNor_xBlog_Articles_Files.FindAllByArticleID(Article.ID, (int)EnumArticleFileType.Image).Select(f => FileUrl(f.MultimediaID)));
            item.Attachments = string.Join(",", NorteNor_xBlog_Articles_Files.FindAllByArticleID(Article.ID, (int)EnumArticleFileType.Attachment).Select(f => FileUrl(f.MultimediaID)));
            return item;
        }

        /// <summary>
        /// A new (not yet inserted) article of ModuleID owned by UserId.
        /// </summary>
        public NorteNor_xBlog_Articles XmlToEntity(ArticleEntity Item)
        {
            NorteNor_xBlog_Articles article = new NorteNor_xBlog_Articles();
            Copy(Item, article);
            article.ModuleId = ModuleID;
            article.PortalId = portalInfo.PortalID;
            article.CreateUser = article.LastUser = UserId;
            article.LastTime = xUserTime.LocalTime();
            article.LastIP = HttpContext.Current != null ? WebHelper.UserHost : "";
            return article;
        }

        /// <summary>
        /// Link the article to the named categories (separated by "," as exported here, or ";/" as the
        /// news-article importer joins them), creating the missing ones.
        /// </summary>
        public void ImportCategories(NorteNor_xBlog_Articles Article, string Categories)
        {
            List<NorteNor_xBlog_Categorys> all = NorteNor_xBlog_Categorys.FindAllByModuleID(ModuleID);
            var linked = new List<NorteNor_xBlog_Categorys>();
            foreach (string name in Categories.Split(new[] { ",", ";/" }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).Where(n => n.Length > 0).Distinct())
            {
                NorteNor_xBlog_Categorys category = all.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
                if (category == null)
                {
                    category = new NorteNor_xBlog_Categorys { Name = name, ModuleId = ModuleID, PortalId = Article.PortalId, ParentID = 0, LastTime = xUserTime.UtcTime(), LastUser = UserId, LastIP = "" };
                    category.ID = category.Insert();
                    all.Add(category);
                }
                linked.Add(category);
            }
            NorteNor_xBlog_Category_Relationships.Update(Article.ID, linked);
        }

        /// <summary>
        /// Copy a picture (URL or local path) into the library; its ID, 0 on failure.
        /// </summary>
        public int ImportPicture(string Url, string Name)
        {
            string fileName = Path.GetFileName(new Uri(new Uri("http://localhost/"), Url).AbsolutePath);
            if (string.IsNullOrEmpty(Path.GetExtension(fileName))) return 0;
            DateTime now = DateTime.Now;
            NorteNor_xBlog_Multimedia media = new NorteNor_xBlog_Multimedia();
            media.FilePath = string.Format("xBlog/uploads/{0}/{1}/{2}/{3}", now.Year, now.Month, now.Day, fileName);
            string target = Path.Combine(Home.HomeDirectoryMapPath, media.FilePath);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            try
            {
                if (File.Exists(Url)) File.Copy(Url, target, true);
                else new WebClientX().DownloadFile(new Uri(Url), target);
            }
            catch
            {
                return 0;
            }
            media.FileExtension = Path.GetExtension(fileName).TrimStart('.');
            media.FileName = string.IsNullOrEmpty(Name) ? Path.GetFileNameWithoutExtension(fileName) : Name;
            media.FileSize = (int)(new FileInfo(target).Length / 1024);
            media.FileMate = DotNetNuke.Common.Utilities.FileSystemUtils.GetContentType(media.FileExtension);
            media.Status = 1;
            media.ModuleId = ModuleID;
            media.PortalId = portalInfo.PortalID;
            media.LastTime = xUserTime.UtcTime();
            media.LastUser = UserId;
            media.LastIP = "";
            return media.Insert() > 0 ? media.ID : 0;
        }

        /// <summary>
        /// Import a gallery image or attachment and link it to the article.
        /// </summary>
        public void ImportPicture2(string Url, int ArticleID, EnumArticleFileType Type)
        {
            int id = ImportPicture(Url, null);
            if (id <= 0) return;
            new NorteNor_xBlog_Articles_Files { ArticleID = ArticleID, MultimediaID = id, Type = (int)Type, LastTime = xUserTime.UtcTime(), LastUser = UserId, LastIP = "" }.Insert();
        }

        public void UpdateModuleSetting(string Name, string Value)
        {
            new ModuleController().UpdateModuleSetting(ModuleID, Name, Value);
        }

        private string FileUrl(int MultimediaID)
        {
            NorteNor_xBlog_Multimedia media = NorteNor_xBlog_Multimedia.FindByID(MultimediaID);
            if (media == null || media.ID <= 0) return "";
            string path = Home.HomeDirectory.TrimStart('~');
            path = (path.StartsWith("/") ? path : "/" + path).TrimEnd('/') + "/" + media.FilePath;
            HttpRequest request = HttpContext.Current != null ? HttpContext.Current.Request : null;
            return request != null ? string.Format("{0}://{1}{2}", request.Url.Scheme, request.Url.Authority, path) : Path.Combine(Home.HomeDirectoryMapPath, media.FilePath);
        }

        private static void Copy(object From, object To)
        {
            foreach (PropertyInfo p in From.GetType().GetProperties())
            {
                PropertyInfo q = To.GetType().GetProperty(p.Name);
                if (q != null && q.CanWrite && p.CanRead && q.PropertyType == p.PropertyType && p.GetIndexParameters().Length == 0 && q.DeclaringType != typeof(object))
                    q.SetValue(To, p.GetValue(From, null), null);
            }
        }
    }
}
