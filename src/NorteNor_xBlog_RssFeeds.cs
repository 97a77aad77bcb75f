using System;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// This object represents the properties and methods of a RSS采集 Object.
    /// </summary>
    [Serializable, System.ComponentModel.DataObject, System.ComponentModel.Description("RSS采集"), BindTable("NorteNor_xBlog_RssFeeds", Description = "RSS采集", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_RssFeeds : Entity<NorteNor_xBlog_RssFeeds>
    {
        static NorteNor_xBlog_RssFeeds() { NorteNor_xBlog_RssFeeds entity = new NorteNor_xBlog_RssFeeds(); } //预调入操作

        #region Attributes &Property

        private int _ID = 0;
        [System.ComponentModel.DataObjectField(true, true, false, 10), System.ComponentModel.DisplayName("编号"), System.ComponentModel.Description("编号"), BindColumn(1, "ID", "编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return this._ID; }
            set { if (OnPropertyChange("ID", value)) this._ID = value; }
        }

        private string _Title = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 256), System.ComponentModel.DisplayName("标题"), System.ComponentModel.Description("标题"), BindColumn(2, "Title", "标题", null, "nvarchar(256)", 0, 0, true)]
        public virtual string Title
        {
            get { return this._Title; }
            set { if (OnPropertyChange("Title", value)) this._Title = value; }
        }

        private string _Url = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 1024), System.ComponentModel.DisplayName("地址"), System.ComponentModel.Description("地址"), BindColumn(3, "Url", "地址", null, "nvarchar(1024)", 0, 0, true)]
        public virtual string Url
        {
            get { return this._Url; }
            set { if (OnPropertyChange("Url", value)) this._Url = value; }
        }

        private int _Author = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("作者"), System.ComponentModel.Description("作者"), BindColumn(4, "Author", "作者", null, "int", 10, 0, false)]
        public virtual int Author
        {
            get { return this._Author; }
            set { if (OnPropertyChange("Author", value)) this._Author = value; }
        }

        private int _Activation = 1;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("启用"), System.ComponentModel.Description("启用"), BindColumn(5, "Activation", "启用", null, "int", 10, 0, false)]
        public virtual int Activation
        {
            get { return this._Activation; }
            set { if (OnPropertyChange("Activation", value)) this._Activation = value; }
        }

        private int _categories = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("分类编号"), System.ComponentModel.Description("分类编号"), BindColumn(6, "categories", "分类编号", null, "int", 10, 0, false)]
        public virtual int categories
        {
            get { return this._categories; }
            set { if (OnPropertyChange("categories", value)) this._categories = value; }
        }

        private int _ErrorNum = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("错误次数"), System.ComponentModel.Description("错误次数"), BindColumn(7, "ErrorNum", "错误次数", null, "int", 10, 0, false)]
        public virtual int ErrorNum
        {
            get { return this._ErrorNum; }
            set { if (OnPropertyChange("ErrorNum", value)) this._ErrorNum = value; }
        }

        private DateTime _GetLastTime = xUserTime.UtcTime();
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("最后采集时间"), System.ComponentModel.Description("最后采集时间"), BindColumn(8, "GetLastTime", "最后采集时间", null, "datetime", 3, 0, false)]
        public virtual DateTime GetLastTime
        {
            get { return this._GetLastTime; }
            set { if (OnPropertyChange("GetLastTime", value)) this._GetLastTime = value; }
        }

        private DateTime _LastTime = xUserTime.UtcTime();
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("最后更新时间"), System.ComponentModel.Description("最后更新时间"), BindColumn(9, "LastTime", "最后更新时间", null, "datetime", 3, 0, false)]
        public virtual DateTime LastTime
        {
            get { return this._LastTime; }
            set { if (OnPropertyChange("LastTime", value)) this._LastTime = value; }
        }

        private int _LastUser = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("最后更新用户"), System.ComponentModel.Description("最后更新用户"), BindColumn(10, "LastUser", "最后更新用户", null, "int", 10, 0, false)]
        public virtual int LastUser
        {
            get { return this._LastUser; }
            set { if (OnPropertyChange("LastUser", value)) this._LastUser = value; }
        }

        private string _LastIP = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 50), System.ComponentModel.DisplayName("最后更新IP"), System.ComponentModel.Description("最后更新IP"), BindColumn(11, "LastIP", "最后更新IP", null, "nvarchar(50)", 0, 0, true)]
        public virtual string LastIP
        {
            get { return this._LastIP; }
            set { if (OnPropertyChange("LastIP", value)) this._LastIP = value; }
        }

        private int _ModuleId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("模块编号"), System.ComponentModel.Description("模块编号"), BindColumn(12, "ModuleId", "模块编号", null, "int", 10, 0, false)]
        public virtual int ModuleId
        {
            get { return this._ModuleId; }
            set { if (OnPropertyChange("ModuleId", value)) this._ModuleId = value; }
        }

        private int _PortalId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("站点编号"), System.ComponentModel.Description("站点编号"), BindColumn(13, "PortalId", "站点编号", null, "int", 10, 0, false)]
        public virtual int PortalId
        {
            get { return this._PortalId; }
            set { if (OnPropertyChange("PortalId", value)) this._PortalId = value; }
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
                    case "Title": return this._Title;
                    case "Url": return this._Url;
                    case "Author": return this._Author;
                    case "Activation": return this._Activation;
                    case "categories": return this._categories;
                    case "ErrorNum": return this._ErrorNum;
                    case "GetLastTime": return this._GetLastTime;
                    case "LastTime": return this._LastTime;
                    case "LastUser": return this._LastUser;
                    case "LastIP": return this._LastIP;
                    case "ModuleId": return this._ModuleId;
                    case "PortalId": return this._PortalId;
                    default: return base[name];
                }
            }
            set
            {
                switch (name)
                {
                    case "ID": this._ID = Convert.ToInt32(value); break;
                    case "Title": this._Title = Convert.ToString(value); break;
                    case "Url": this._Url = Convert.ToString(value); break;
                    case "Author": this._Author = Convert.ToInt32(value); break;
                    case "Activation": this._Activation = Convert.ToInt32(value); break;
                    case "categories": this._categories = Convert.ToInt32(value); break;
                    case "ErrorNum": this._ErrorNum = Convert.ToInt32(value); break;
                    case "GetLastTime": this._GetLastTime = Convert.ToDateTime(value); break;
                    case "LastTime": this._LastTime = Convert.ToDateTime(value); break;
                    case "LastUser": this._LastUser = Convert.ToInt32(value); break;
                    case "LastIP": this._LastIP = Convert.ToString(value); break;
                    case "ModuleId": this._ModuleId = Convert.ToInt32(value); break;
                    case "PortalId": this._PortalId = Convert.ToInt32(value); break;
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
            public const string Title = "Title";
            public const string Url = "Url";
            public const string Author = "Author";
            public const string Activation = "Activation";
            public const string categories = "categories";
            public const string ErrorNum = "ErrorNum";
            public const string GetLastTime = "GetLastTime";
            public const string LastTime = "LastTime";
            public const string LastUser = "LastUser";
            public const string LastIP = "LastIP";
            public const string ModuleId = "ModuleId";
            public const string PortalId = "PortalId";
        }

        #endregion
    }
}
