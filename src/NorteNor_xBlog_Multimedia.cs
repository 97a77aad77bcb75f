using System;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// This object represents the properties and methods of a 媒体库 Object.
    /// </summary>
    [Serializable, System.ComponentModel.DataObject, System.ComponentModel.Description("媒体库"), BindTable("NorteNor_xBlog_Multimedia", Description = "媒体库", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_Multimedia : Entity<NorteNor_xBlog_Multimedia>
    {
        static NorteNor_xBlog_Multimedia() { NorteNor_xBlog_Multimedia entity = new NorteNor_xBlog_Multimedia(); } //预调入操作

        #region Attributes &Property

        private int _ID = 0;
        [System.ComponentModel.DataObjectField(true, true, false, 10), System.ComponentModel.DisplayName("编号"), System.ComponentModel.Description("编号"), BindColumn(1, "ID", "编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return this._ID; }
            set { if (OnPropertyChange("ID", value)) this._ID = value; }
        }

        private string _Name = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 256), System.ComponentModel.DisplayName("名称"), System.ComponentModel.Description("名称"), BindColumn(2, "Name", "名称", null, "nvarchar(256)", 0, 0, true)]
        public virtual string Name
        {
            get { return this._Name; }
            set { if (OnPropertyChange("Name", value)) this._Name = value; }
        }

        private string _FileName = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 256), System.ComponentModel.DisplayName("文件名"), System.ComponentModel.Description("文件名"), BindColumn(3, "FileName", "文件名", null, "nvarchar(256)", 0, 0, true)]
        public virtual string FileName
        {
            get { return this._FileName; }
            set { if (OnPropertyChange("FileName", value)) this._FileName = value; }
        }

        private string _FilePath = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 512), System.ComponentModel.DisplayName("文件路径"), System.ComponentModel.Description("文件路径"), BindColumn(4, "FilePath", "文件路径", null, "nvarchar(512)", 0, 0, true)]
        public virtual string FilePath
        {
            get { return this._FilePath; }
            set { if (OnPropertyChange("FilePath", value)) this._FilePath = value; }
        }

        private string _FileExtension = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 32), System.ComponentModel.DisplayName("扩展名"), System.ComponentModel.Description("扩展名"), BindColumn(5, "FileExtension", "扩展名", null, "nvarchar(32)", 0, 0, true)]
        public virtual string FileExtension
        {
            get { return this._FileExtension; }
            set { if (OnPropertyChange("FileExtension", value)) this._FileExtension = value; }
        }

        private int _FileSize = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("文件大小(KB)"), System.ComponentModel.Description("文件大小(KB)"), BindColumn(6, "FileSize", "文件大小(KB)", null, "int", 10, 0, false)]
        public virtual int FileSize
        {
            get { return this._FileSize; }
            set { if (OnPropertyChange("FileSize", value)) this._FileSize = value; }
        }

        private string _FileMate = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 128), System.ComponentModel.DisplayName("文件类型(MIME)"), System.ComponentModel.Description("文件类型(MIME)"), BindColumn(7, "FileMate", "文件类型(MIME)", null, "nvarchar(128)", 0, 0, true)]
        public virtual string FileMate
        {
            get { return this._FileMate; }
            set { if (OnPropertyChange("FileMate", value)) this._FileMate = value; }
        }

        private string _Exif = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("EXIF"), System.ComponentModel.Description("EXIF"), BindColumn(8, "Exif", "EXIF", null, "ntext", 0, 0, true)]
        public virtual string Exif
        {
            get { return this._Exif; }
            set { if (OnPropertyChange("Exif", value)) this._Exif = value; }
        }

        private int _ImageWidth = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("图片宽度"), System.ComponentModel.Description("图片宽度"), BindColumn(9, "ImageWidth", "图片宽度", null, "int", 10, 0, false)]
        public virtual int ImageWidth
        {
            get { return this._ImageWidth; }
            set { if (OnPropertyChange("ImageWidth", value)) this._ImageWidth = value; }
        }

        private int _ImageHeight = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("图片高度"), System.ComponentModel.Description("图片高度"), BindColumn(10, "ImageHeight", "图片高度", null, "int", 10, 0, false)]
        public virtual int ImageHeight
        {
            get { return this._ImageHeight; }
            set { if (OnPropertyChange("ImageHeight", value)) this._ImageHeight = value; }
        }

        private int _Status = 1;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("状态"), System.ComponentModel.Description("状态"), BindColumn(11, "Status", "状态", null, "int", 10, 0, false)]
        public virtual int Status
        {
            get { return this._Status; }
            set { if (OnPropertyChange("Status", value)) this._Status = value; }
        }

        private int _Sort = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("排序"), System.ComponentModel.Description("排序"), BindColumn(12, "Sort", "排序", null, "int", 10, 0, false)]
        public virtual int Sort
        {
            get { return this._Sort; }
            set { if (OnPropertyChange("Sort", value)) this._Sort = value; }
        }

        private int _ModuleId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("模块编号"), System.ComponentModel.Description("模块编号"), BindColumn(13, "ModuleId", "模块编号", null, "int", 10, 0, false)]
        public virtual int ModuleId
        {
            get { return this._ModuleId; }
            set { if (OnPropertyChange("ModuleId", value)) this._ModuleId = value; }
        }

        private int _PortalId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("站点编号"), System.ComponentModel.Description("站点编号"), BindColumn(14, "PortalId", "站点编号", null, "int", 10, 0, false)]
        public virtual int PortalId
        {
            get { return this._PortalId; }
            set { if (OnPropertyChange("PortalId", value)) this._PortalId = value; }
        }

        private DateTime _LastTime = xUserTime.UtcTime();
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("最后更新时间"), System.ComponentModel.Description("最后更新时间"), BindColumn(15, "LastTime", "最后更新时间", null, "datetime", 3, 0, false)]
        public virtual DateTime LastTime
        {
            get { return this._LastTime; }
            set { if (OnPropertyChange("LastTime", value)) this._LastTime = value; }
        }

        private int _LastUser = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("最后更新用户"), System.ComponentModel.Description("最后更新用户"), BindColumn(16, "LastUser", "最后更新用户", null, "int", 10, 0, false)]
        public virtual int LastUser
        {
            get { return this._LastUser; }
            set { if (OnPropertyChange("LastUser", value)) this._LastUser = value; }
        }

        private string _LastIP = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 50), System.ComponentModel.DisplayName("最后更新IP"), System.ComponentModel.Description("最后更新IP"), BindColumn(17, "LastIP", "最后更新IP", null, "nvarchar(50)", 0, 0, true)]
        public virtual string LastIP
        {
            get { return this._LastIP; }
            set { if (OnPropertyChange("LastIP", value)) this._LastIP = value; }
        }

        /// <summary>
        /// 索引 (raw fields, without OnPropertyChange)
        /// </summary>
        public override object this[string name]
        {
            get
            {
                switch (name)
                {
                    case "ID": return this._ID;
                    case "Name": return this._Name;
                    case "FileName": return this._FileName;
                    case "FilePath": return this._FilePath;
                    case "FileExtension": return this._FileExtension;
                    case "FileSize": return this._FileSize;
                    case "FileMate": return this._FileMate;
                    case "Exif": return this._Exif;
                    case "ImageWidth": return this._ImageWidth;
                    case "ImageHeight": return this._ImageHeight;
                    case "Status": return this._Status;
                    case "Sort": return this._Sort;
                    case "ModuleId": return this._ModuleId;
                    case "PortalId": return this._PortalId;
                    case "LastTime": return this._LastTime;
                    case "LastUser": return this._LastUser;
                    case "LastIP": return this._LastIP;
                    default: return base[name];
                }
            }
            set
            {
                switch (name)
                {
                    case "ID": this._ID = Convert.ToInt32(value); break;
                    case "Name": this._Name = Convert.ToString(value); break;
                    case "FileName": this._FileName = Convert.ToString(value); break;
                    case "FilePath": this._FilePath = Convert.ToString(value); break;
                    case "FileExtension": this._FileExtension = Convert.ToString(value); break;
                    case "FileSize": this._FileSize = Convert.ToInt32(value); break;
                    case "FileMate": this._FileMate = Convert.ToString(value); break;
                    case "Exif": this._Exif = Convert.ToString(value); break;
                    case "ImageWidth": this._ImageWidth = Convert.ToInt32(value); break;
                    case "ImageHeight": this._ImageHeight = Convert.ToInt32(value); break;
                    case "Status": this._Status = Convert.ToInt32(value); break;
                    case "Sort": this._Sort = Convert.ToInt32(value); break;
                    case "ModuleId": this._ModuleId = Convert.ToInt32(value); break;
                    case "PortalId": this._PortalId = Convert.ToInt32(value); break;
                    case "LastTime": this._LastTime = Convert.ToDateTime(value); break;
                    case "LastUser": this._LastUser = Convert.ToInt32(value); break;
                    case "LastIP": this._LastIP = Convert.ToString(value); break;
                    default: base[name] = value; break;
                }
            }
        }

        /// <summary>
        /// 字段名
        /// </summary>
        public class _
        {
            public const string ID = "ID";
            public const string Name = "Name";
            public const string FileName = "FileName";
            public const string FilePath = "FilePath";
            public const string FileExtension = "FileExtension";
            public const string FileSize = "FileSize";
            public const string FileMate = "FileMate";
            public const string Exif = "Exif";
            public const string ImageWidth = "ImageWidth";
            public const string ImageHeight = "ImageHeight";
            public const string Status = "Status";
            public const string Sort = "Sort";
            public const string ModuleId = "ModuleId";
            public const string PortalId = "PortalId";
            public const string LastTime = "LastTime";
            public const string LastUser = "LastUser";
            public const string LastIP = "LastIP";
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// 按照主键查找一个对象
        /// </summary>
        [System.ComponentModel.DataObjectMethod(System.ComponentModel.DataObjectMethodType.Select, false)]
        public static NorteNor_xBlog_Multimedia FindByID(int id)
        {
            return Find(_.ID, id);
        }

        /// <summary>
        /// 按文件类型过滤 (extension lists of EnumFileType)
        /// </summary>
        public static List<SearchParam> ByType(List<SearchParam> Where, int FileType)
        {
            string extensions;
            switch ((EnumFileType)FileType)
            {
                case EnumFileType.Image: extensions = "'jpg','jpeg','gif','png','bmp','webp','svg'"; break;
                case EnumFileType.Zip: extensions = "'zip','rar','7z','gz','tar'"; break;
                case EnumFileType.Video: extensions = "'mp4','mkv','avi','ogv','webm','m4v'"; break;
                case EnumFileType.Doc: extensions = "'doc','docx','xls','xlsx','ppt','pptx','pdf','txt'"; break;
                default: return Where;
            }
            Where.Add(new SearchParam(_.FileExtension, extensions, SearchType.In));
            return Where;
        }

        /// <summary>
        /// 站点的文件数量 (FileType &lt; 0: all types)
        /// </summary>
        public static int FindCountByType(int PortalId, int FileType)
        {
            QueryParam qp = new QueryParam();
            qp.Where.Add(new SearchParam(_.PortalId, PortalId, SearchType.Equal));
            if (FileType >= 0) ByType(qp.Where, FileType);
            return FindCount(qp);
        }

        /// <summary>
        /// 文章的相册(0)或附件(1)的媒体, in the article's order
        /// </summary>
        public static List<NorteNor_xBlog_Multimedia> GetPhotosByArticle(NorteNor_xBlog_Articles Article, int FileType)
        {
            List<NorteNor_xBlog_Multimedia> list = new List<NorteNor_xBlog_Multimedia>();
            foreach (NorteNor_xBlog_Articles_Files f in NorteNor_xBlog_Articles_Files.FindAllByArticleID(Article.ID, FileType))
            {
                NorteNor_xBlog_Multimedia item = FindByID(f.MultimediaID);
                if (item != null) list.Add(item);
            }
            return list;
        }
        #endregion
    }
}
