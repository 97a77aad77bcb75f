using System;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// This object represents the properties and methods of a 文章文件(相册/附件) Object.
    /// </summary>
    [Serializable, System.ComponentModel.DataObject, System.ComponentModel.Description("文章文件(相册/附件)"), BindTable("NorteNor_xBlog_Articles_Files", Description = "文章文件(相册/附件)", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_Articles_Files : Entity<NorteNor_xBlog_Articles_Files>
    {
        static NorteNor_xBlog_Articles_Files() { NorteNor_xBlog_Articles_Files entity = new NorteNor_xBlog_Articles_Files(); } //预调入操作

        #region Attributes &Property

        private int _ID = 0;
        [System.ComponentModel.DataObjectField(true, true, false, 10), System.ComponentModel.DisplayName("编号"), System.ComponentModel.Description("编号"), BindColumn(1, "ID", "编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return this._ID; }
            set { if (OnPropertyChange("ID", value)) this._ID = value; }
        }

        private int _ArticleID = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("文章编号"), System.ComponentModel.Description("文章编号"), BindColumn(2, "ArticleID", "文章编号", null, "int", 10, 0, false)]
        public virtual int ArticleID
        {
            get { return this._ArticleID; }
            set { if (OnPropertyChange("ArticleID", value)) this._ArticleID = value; }
        }

        private int _MultimediaID = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("媒体编号"), System.ComponentModel.Description("媒体编号"), BindColumn(3, "MultimediaID", "媒体编号", null, "int", 10, 0, false)]
        public virtual int MultimediaID
        {
            get { return this._MultimediaID; }
            set { if (OnPropertyChange("MultimediaID", value)) this._MultimediaID = value; }
        }

        private int _Type = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("类型(0相册 1附件)"), System.ComponentModel.Description("类型(0相册 1附件)"), BindColumn(4, "Type", "类型(0相册 1附件)", null, "int", 10, 0, false)]
        public virtual int Type
        {
            get { return this._Type; }
            set { if (OnPropertyChange("Type", value)) this._Type = value; }
        }

        private string _Title = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 256), System.ComponentModel.DisplayName("标题"), System.ComponentModel.Description("标题"), BindColumn(5, "Title", "标题", null, "nvarchar(256)", 0, 0, true)]
        public virtual string Title
        {
            get { return this._Title; }
            set { if (OnPropertyChange("Title", value)) this._Title = value; }
        }

        private string _Description = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1024), System.ComponentModel.DisplayName("描述"), System.ComponentModel.Description("描述"), BindColumn(6, "Description", "描述", null, "nvarchar(1024)", 0, 0, true)]
        public virtual string Description
        {
            get { return this._Description; }
            set { if (OnPropertyChange("Description", value)) this._Description = value; }
        }

        private int _Sort = 99;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("排序"), System.ComponentModel.Description("排序"), BindColumn(7, "Sort", "排序", null, "int", 10, 0, false)]
        public virtual int Sort
        {
            get { return this._Sort; }
            set { if (OnPropertyChange("Sort", value)) this._Sort = value; }
        }

        private string _ImageWidth = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 32), System.ComponentModel.DisplayName("图片宽度"), System.ComponentModel.Description("图片宽度"), BindColumn(8, "ImageWidth", "图片宽度", null, "nvarchar(32)", 0, 0, true)]
        public virtual string ImageWidth
        {
            get { return this._ImageWidth; }
            set { if (OnPropertyChange("ImageWidth", value)) this._ImageWidth = value; }
        }

        private string _ImageHeight = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 32), System.ComponentModel.DisplayName("图片高度"), System.ComponentModel.Description("图片高度"), BindColumn(9, "ImageHeight", "图片高度", null, "nvarchar(32)", 0, 0, true)]
        public virtual string ImageHeight
        {
            get { return this._ImageHeight; }
            set { if (OnPropertyChange("ImageHeight", value)) this._ImageHeight = value; }
        }

        private DateTime _LastTime = xUserTime.UtcTime();
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("最后更新时间"), System.ComponentModel.Description("最后更新时间"), BindColumn(10, "LastTime", "最后更新时间", null, "datetime", 3, 0, false)]
        public virtual DateTime LastTime
        {
            get { return this._LastTime; }
            set { if (OnPropertyChange("LastTime", value)) this._LastTime = value; }
        }

        private int _LastUser = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("最后更新用户"), System.ComponentModel.Description("最后更新用户"), BindColumn(11, "LastUser", "最后更新用户", null, "int", 10, 0, false)]
        public virtual int LastUser
        {
            get { return this._LastUser; }
            set { if (OnPropertyChange("LastUser", value)) this._LastUser = value; }
        }

        private string _LastIP = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 50), System.ComponentModel.DisplayName("最后更新IP"), System.ComponentModel.Description("最后更新IP"), BindColumn(12, "LastIP", "最后更新IP", null, "nvarchar(50)", 0, 0, true)]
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
                    case "ArticleID": return this._ArticleID;
                    case "MultimediaID": return this._MultimediaID;
                    case "Type": return this._Type;
                    case "Title": return this._Title;
                    case "Description": return this._Description;
                    case "Sort": return this._Sort;
                    case "ImageWidth": return this._ImageWidth;
                    case "ImageHeight": return this._ImageHeight;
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
                    case "ArticleID": this._ArticleID = Convert.ToInt32(value); break;
                    case "MultimediaID": this._MultimediaID = Convert.ToInt32(value); break;
                    case "Type": this._Type = Convert.ToInt32(value); break;
                    case "Title": this._Title = Convert.ToString(value); break;
                    case "Description": this._Description = Convert.ToString(value); break;
                    case "Sort": this._Sort = Convert.ToInt32(value); break;
                    case "ImageWidth": this._ImageWidth = Convert.ToString(value); break;
                    case "ImageHeight": this._ImageHeight = Convert.ToString(value); break;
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
            public const string ArticleID = "ArticleID";
            public const string MultimediaID = "MultimediaID";
            public const string Type = "Type";
            public const string Title = "Title";
            public const string Description = "Description";
            public const string Sort = "Sort";
            public const string ImageWidth = "ImageWidth";
            public const string ImageHeight = "ImageHeight";
            public const string LastTime = "LastTime";
            public const string LastUser = "LastUser";
            public const string LastIP = "LastIP";
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// 文章的相册(0)或附件(1), by Sort
        /// </summary>
        public static List<NorteNor_xBlog_Articles_Files> FindAllByArticleID(int ArticleID, int Type)
        {
            QueryParam qp = new QueryParam { Orderfld = _.Sort, OrderType = 0 };
            qp.Where.Add(new SearchParam(_.ArticleID, ArticleID, SearchType.Equal));
            qp.Where.Add(new SearchParam(_.Type, Type, SearchType.Equal));
            int total;
            return FindAll(qp, out total);
        }

        /// <summary>
        /// 更新文章的相册或附件: the rows of this type become the given ones; returns how many were saved.
        /// </summary>
        public static int Update(int ArticleID, List<NorteNor_xBlog_Articles_Files> Files, int Type)
        {
            Meta.Dal.Execute(string.Format("DELETE FROM {0} WHERE [{1}] = @p0 AND [{2}] = @p1", Meta.TableName, _.ArticleID, _.Type), new List<object> { ArticleID, Type });
            int rsInt = 0;
            foreach (NorteNor_xBlog_Articles_Files item in Files)
            {
                item.ArticleID = ArticleID;
                item.Type = Type;
                if (item.Insert() > 0) rsInt++;
            }
            return rsInt;
        }

        public static int DeleteByMultimedia(int MultimediaID)
        {
            return Meta.Dal.Execute(string.Format("DELETE FROM {0} WHERE [{1}] = @p0", Meta.TableName, _.MultimediaID), new List<object> { MultimediaID });
        }
        #endregion
    }
}
