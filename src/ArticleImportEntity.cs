/*
 * Copies a blog article's cover picture, gallery images and attachments into the module's storage
 * after the article row exists. The constructor takes the saved article and its parsed import
 * record, sets up a per-instance ImportExportHelper with the article's module and creator, and
 * splits the gallery and attachment strings into lists. Execute queues the instance on
 * ManagedThreadPool. The worker then imports each file through that same helper, writes the new
 * cover picture ID back to the article and saves it. The module and portal properties load their
 * records lazily from ModuleID.
 */
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;

using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Host;

using DotNetNuke.Common;

using DotNetNuke.Security;
using DotNetNuke.Security.Roles;

using DataProvider = DotNetNuke.Data.DataProvider;
using BlogML.Xml;
namespace NorteNor.Modules.xBlog
{
    #region 导入

    /// <summary>
    /// 文章 导入类
    /// </summary>
    public class ArticleImportEntity
    {
        #region 构造方法

        /// <summary>
        /// Created with the instance and shared by the constructor and the worker. The constructor
        /// sets its ModuleID and UserId, so every import call runs for the article's module and
        /// creating user.
        /// </summary>
        ImportExportHelper Import = new ImportExportHelper();
        public ArticleImportEntity(NorteNor_xBlog_Articles __ArticleItem, ArticleEntity XmlArticleItem)
        {
            _ArticleItem = __ArticleItem;
            // The chained assignment gives ImportExportHelper and this object the same module ID.
            // ModuleInfo and portalInfo look nothing up unless it is positive.
            Import.ModuleID = ModuleID = __ArticleItem.ModuleId;
            Import.UserId = __ArticleItem.CreateUser;

            AdditionalPicture = XmlArticleItem.AdditionalPicture;
            PictureName = XmlArticleItem.PictureName;
            // A null or empty gallery or attachment string leaves that list as the empty list from
            // its field initializer, so the worker's loop for it does nothing.
            if (!string.IsNullOrEmpty(XmlArticleItem.Gallerys))
            {
                _Gallerys = WebHelper.GetList(XmlArticleItem.Gallerys);
            }

            if (!string.IsNullOrEmpty(XmlArticleItem.Attachments))
            {
                _Attachments = WebHelper.GetList(XmlArticleItem.Attachments);
            }

        }
        #endregion

        #region 属性

        #region 模块 ID
        public int ModuleID { get; set; }
        #endregion

        #region 用户 ID
        public int UserId { get; set; }
        #endregion

        #region 模块信息
        private DotNetNuke.Entities.Modules.ModuleInfo _moduleInfo = new DotNetNuke.Entities.Modules.ModuleInfo();
        public DotNetNuke.Entities.Modules.ModuleInfo ModuleInfo
        {
            get
            {
                // Reloads whenever the cached value is null or lacks a positive ModuleID, so a
                // failed lookup is retried on the next read. When ModuleID is zero or less,
                // whatever is cached is returned, possibly the initial empty object.
                if (_moduleInfo == null || _moduleInfo.ModuleID <= 0)
                {
                    if (ModuleID > 0)
                    {
                        DotNetNuke.Entities.Modules.ModuleController objModules = new DotNetNuke.Entities.Modules.ModuleController();
                        _moduleInfo = objModules.GetModule(ModuleID);
                    }
                }
                return _moduleInfo;
            }
        }


        #endregion

        #region 门户信息类
        private DotNetNuke.Entities.Portals.PortalInfo _portalInfo = new DotNetNuke.Entities.Portals.PortalInfo();
        public DotNetNuke.Entities.Portals.PortalInfo portalInfo
        {
            get
            {
                // The portal is resolved through ModuleInfo, so it depends on the module lookup
                // succeeding. The result is kept once it has a positive PortalID.
                if (_portalInfo == null || _portalInfo.PortalID <= 0)
                {
                    if (ModuleID > 0)
                    {
                        DotNetNuke.Entities.Portals.PortalController objPortal = new DotNetNuke.Entities.Portals.PortalController();
                        _portalInfo = objPortal.GetPortal(ModuleInfo.PortalID);
                    }
                }
                return _portalInfo;
            }
        }

        #endregion

        #region 模块路径
        public string ModulePath
        {
            get
            {
                return "~/DesktopModules/NorteNor_xBlog/";
            }
        }
        #endregion


        #region 文章信息类
        /// <summary>
        /// The constructor replaces this. The worker only runs when it holds an article with a
        /// positive ID.
        /// </summary>
        private NorteNor_xBlog_Articles _ArticleItem = new NorteNor_xBlog_Articles();
        public NorteNor_xBlog_Articles ArticleItem
        {
            get { return _ArticleItem; }
            set { _ArticleItem = value; }
        }
        #endregion

        #region 封面
        private string _AdditionalPicture = string.Empty;
        /// <summary>
        /// 封面
        /// </summary>
        public string AdditionalPicture
        {
            get { return _AdditionalPicture; }
            set { _AdditionalPicture = value; }
        }

        private string _PictureName = string.Empty;
        /// <summary>
        /// 文件名称
        /// </summary>
        public string PictureName
        {
            get { return _PictureName; }
            set { _PictureName = value; }
        }
        #endregion

        #region 图片列表
        private List<string> _Gallerys = new List<string>();
        /// <summary>
        /// 图片列表
        /// </summary>
        public List<string> Gallerys
        {
            get { return _Gallerys; }
            set { _Gallerys = value; }
        }
        #endregion

        #region 附件列表
        private List<string> _Attachments = new List<string>();
        /// <summary>
        /// 附件列表
        /// </summary>
        public List<string> Attachments
        {
            get { return _Attachments; }
            set { _Attachments = value; }
        }
        #endregion

        #endregion

        /// <summary>
        /// 线程异步
        /// </summary>
        public void Execute()
        {
            // Returns at once and the caller does not wait for pictures or attachments. The import
            // runs later on a pool thread with this instance as its state.
            ManagedThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Execute), this);
        }

        private void Execute(object o_ArticleImport)
        {
            ArticleImportEntity _ArticleImport = o_ArticleImport as ArticleImportEntity;
            // If the state is not an ArticleImportEntity, or the article has no positive ID, the
            // work ends without importing any file.
            if (_ArticleImport != null && _ArticleImport.ArticleItem != null && _ArticleImport.ArticleItem.ID > 0)
            {
                #region 封面
                if (!string.IsNullOrEmpty(_ArticleImport.AdditionalPicture))
                {

                    // ImportPicture returns the stored picture's integer ID, which replaces the
                    // article's cover reference. Update then saves the article; it is the only
                    // step here that writes the article row.
                    int Add_AdditionalPic = Import.ImportPicture(_ArticleImport.AdditionalPicture, _ArticleImport.PictureName);
                    _ArticleImport.ArticleItem.AdditionalPicture = Add_AdditionalPic;
                    _ArticleImport.ArticleItem.Update();
                }
                #endregion

                #region 文章图片

                if(_ArticleImport.Gallerys != null && _ArticleImport.Gallerys.Count > 0)
                {
                    foreach (var img in _ArticleImport.Gallerys)
                    {
                        // Each gallery entry is imported as an Image file linked to the article
                        // ID. Attachments below use the same call with the Attachment type, and
                        // the return values are not used.
                        Import.ImportPicture2(img, _ArticleImport.ArticleItem.ID, EnumArticleFileType.Image);
                    }
                }
                #endregion

                #region 文章附件
                if (_ArticleImport.Attachments != null && _ArticleImport.Attachments.Count > 0)
                {
                    foreach (var att in _ArticleImport.Attachments)
                    {
                        Import.ImportPicture2(att, _ArticleImport.ArticleItem.ID, EnumArticleFileType.Attachment);
                    }
                }
                #endregion

            }
        }
    }
    #endregion
}
