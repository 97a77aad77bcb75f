using System;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// This object represents the properties and methods of a 文章多语言链接 Object.
    /// </summary>
    [Serializable, System.ComponentModel.DataObject, System.ComponentModel.Description("文章多语言链接"), BindTable("NorteNor_xBlog_Articles_Language", Description = "文章多语言链接", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_Articles_Language : Entity<NorteNor_xBlog_Articles_Language>
    {
        static NorteNor_xBlog_Articles_Language() { NorteNor_xBlog_Articles_Language entity = new NorteNor_xBlog_Articles_Language(); } //预调入操作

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

        private string _Language = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 32), System.ComponentModel.DisplayName("语言"), System.ComponentModel.Description("语言"), BindColumn(3, "Language", "语言", null, "nvarchar(32)", 0, 0, true)]
        public virtual string Language
        {
            get { return this._Language; }
            set { if (OnPropertyChange("Language", value)) this._Language = value; }
        }

        private string _ArticleLink = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1024), System.ComponentModel.DisplayName("文章链接"), System.ComponentModel.Description("文章链接"), BindColumn(4, "ArticleLink", "文章链接", null, "nvarchar(1024)", 0, 0, true)]
        public virtual string ArticleLink
        {
            get { return this._ArticleLink; }
            set { if (OnPropertyChange("ArticleLink", value)) this._ArticleLink = value; }
        }

        private int _Status = 1;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("状态"), System.ComponentModel.Description("状态"), BindColumn(5, "Status", "状态", null, "int", 10, 0, false)]
        public virtual int Status
        {
            get { return this._Status; }
            set { if (OnPropertyChange("Status", value)) this._Status = value; }
        }

        private DateTime _CreateTime = xUserTime.UtcTime();
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("创建时间"), System.ComponentModel.Description("创建时间"), BindColumn(6, "CreateTime", "创建时间", null, "datetime", 3, 0, false)]
        public virtual DateTime CreateTime
        {
            get { return this._CreateTime; }
            set { if (OnPropertyChange("CreateTime", value)) this._CreateTime = value; }
        }

        private int _CreateUser = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("创建用户"), System.ComponentModel.Description("创建用户"), BindColumn(7, "CreateUser", "创建用户", null, "int", 10, 0, false)]
        public virtual int CreateUser
        {
            get { return this._CreateUser; }
            set { if (OnPropertyChange("CreateUser", value)) this._CreateUser = value; }
        }

        private DateTime _LastTime = xUserTime.UtcTime();
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("最后更新时间"), System.ComponentModel.Description("最后更新时间"), BindColumn(8, "LastTime", "最后更新时间", null, "datetime", 3, 0, false)]
        public virtual DateTime LastTime
        {
            get { return this._LastTime; }
            set { if (OnPropertyChange("LastTime", value)) this._LastTime = value; }
        }

        private int _LastUser = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("最后更新用户"), System.ComponentModel.Description("最后更新用户"), BindColumn(9, "LastUser", "最后更新用户", null, "int", 10, 0, false)]
        public virtual int LastUser
        {
            get { return this._LastUser; }
            set { if (OnPropertyChange("LastUser", value)) this._LastUser = value; }
        }

        private int _ModuleId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("模块编号"), System.ComponentModel.Description("模块编号"), BindColumn(10, "ModuleId", "模块编号", null, "int", 10, 0, false)]
        public virtual int ModuleId
        {
            get { return this._ModuleId; }
            set { if (OnPropertyChange("ModuleId", value)) this._ModuleId = value; }
        }

        private int _PortalId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("站点编号"), System.ComponentModel.Description("站点编号"), BindColumn(11, "PortalId", "站点编号", null, "int", 10, 0, false)]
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
                    case "ArticleID": return this._ArticleID;
                    case "Language": return this._Language;
                    case "ArticleLink": return this._ArticleLink;
                    case "Status": return this._Status;
                    case "CreateTime": return this._CreateTime;
                    case "CreateUser": return this._CreateUser;
                    case "LastTime": return this._LastTime;
                    case "LastUser": return this._LastUser;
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
                    case "ArticleID": this._ArticleID = Convert.ToInt32(value); break;
                    case "Language": this._Language = Convert.ToString(value); break;
                    case "ArticleLink": this._ArticleLink = Convert.ToString(value); break;
                    case "Status": this._Status = Convert.ToInt32(value); break;
                    case "CreateTime": this._CreateTime = Convert.ToDateTime(value); break;
                    case "CreateUser": this._CreateUser = Convert.ToInt32(value); break;
                    case "LastTime": this._LastTime = Convert.ToDateTime(value); break;
                    case "LastUser": this._LastUser = Convert.ToInt32(value); break;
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
            public const string ArticleID = "ArticleID";
            public const string Language = "Language";
            public const string ArticleLink = "ArticleLink";
            public const string Status = "Status";
            public const string CreateTime = "CreateTime";
            public const string CreateUser = "CreateUser";
            public const string LastTime = "LastTime";
            public const string LastUser = "LastUser";
            public const string ModuleId = "ModuleId";
            public const string PortalId = "PortalId";
        }

        #endregion
    }
}
