/*
 * Maps theme rows to objects through the generic Entity base, with typed properties, a
 * string-keyed indexer and column-name constants for the same twelve columns. Static helpers turn
 * theme data into paths under the module's Resource folder. FindTemplateFileName gets a file name
 * from an EnumThemeList value, and FindFullTemplatePath places that file under Resource/Templates
 * and maps it to a physical path. FindTemplateDirectory gives the folder of a named theme under
 * Resource/Themes. Lookups go by ID or by name, and a name lookup that finds nothing yields an
 * empty instance rather than null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Portals;
namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// Themes(主题)
    /// </summary>
    [Serializable]
    [DataObject]
    [Description("主题")]
    [BindTable("NorteNor_xBlog_Themes", Description = "主题", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_Themes : Entity<NorteNor_xBlog_Themes>
    {

        /// <summary>
        /// Builds and discards one instance the first time the type is touched, so instance
        /// construction, including the Entity base constructor, has run before any static finder is
        /// used.
        /// </summary>
        static NorteNor_xBlog_Themes()
        {
            NorteNor_xBlog_Themes _ = new NorteNor_xBlog_Themes();
        }

        #region IDataEntity 成员


        /// <summary>
        /// Primary-key lookup through the base Find; what comes back on a miss is up to that call.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select)]
        public static NorteNor_xBlog_Themes FindByID(int id)
        {
            return Entity<NorteNor_xBlog_Themes>.Find("ID", id);
        }

        /// <summary>
        /// Matches Name exactly with no ModuleId or PortalId filter, so it searches every module
        /// and portal. When several rows share the name, the first is returned; with none, a new
        /// instance with ID 0 and empty strings is returned, so callers check ID.
        /// </summary>
        public static NorteNor_xBlog_Themes FindByName(string Name)
        {
            QueryParam qp = new QueryParam();
            int RecordCount = 0;
            qp.Where.Add(new SearchParam("Name", Name, SearchType.Equal));
            List<NorteNor_xBlog_Themes> li = NorteNor_xBlog_Themes.FindAll(qp, out RecordCount);
            if (li != null && li.Count > 0)
            {
                return li[0];
            }
            return new NorteNor_xBlog_Themes();
        }

        /// <summary>
        /// 根据主题方案类型和模块基类返回模板html物理路径
        /// </summary>
        public static string FindFullTemplatePath(basePortalModule pmb, EnumThemeList ThemeType)
        {
            // ModulePath is joined to "Resource/Templates/" with no separator, so it must end in
            // "/". For ModulePath "/Modules/Blog/" and file "list.html", the virtual path is
            // "/Modules/Blog/Resource/Templates/list.html" before MapPath. HttpContext.Current
            // must be set, so this only works while handling a request.
            string fileName = FindTemplateFileName(ThemeType);
            string filePath = string.Format("{0}Resource/Templates/{1}", pmb.ModulePath, fileName);
            return System.Web.HttpContext.Current.Server.MapPath(filePath);
        }

        /// <summary>
        /// 根据方案名称返回主题的目录
        /// </summary>
        public static string FindTemplateDirectory(basePortalModule pmb, string ThemeName)
        {
            // Returns a virtual path ending in "/", not mapped to disk, with ThemeName inserted
            // exactly as given; for theme "Dark" under "/Modules/Blog/" it is
            // "/Modules/Blog/Resource/Themes/Dark/".
            return string.Format("{0}Resource/Themes/{1}/", pmb.ModulePath, ThemeName);
        }

        /// <summary>
        /// 根据模板模式返回模板名称
        /// </summary>
        public static string FindTemplateFileName(EnumThemeList ThemeType)
        {
            // Passes the enum's integer value and its type to EnumHelper, and the text it gives
            // back for that value is used directly as the template file name.
            return EnumHelper.GetEnumTextVal((int)ThemeType, typeof(EnumThemeList));
        }

        #endregion

        #region 属性变量


        /// <summary>
        /// ID(主题编号)
        /// </summary>
        private int _ID;
        /// <summary>
        /// Primary key and identity, not nullable, per the DataObjectField arguments.
        /// </summary>
        [DisplayName("主题编号")]
        [Description("主题编号")]
        [DataObjectField(true, true, false, 10)]
        [BindColumn(1, "ID", "主题编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return _ID; }
            // A new value is stored only when OnPropertyChange returns true; the indexer setter
            // bypasses this check.
            set { if (OnPropertyChange("ID", value)) { _ID = value; } }
        }


        /// <summary>
        /// Name(主题名称)
        /// </summary>
        private string _Name = string.Empty;
        /// <summary>
        /// FindByName compares this column exactly, without any module or portal scope.
        /// </summary>
        [DisplayName("主题名称")]
        [Description("主题名称")]
        [DataObjectField(false, false, false, 128)]
        [BindColumn(2, "Name", "主题名称", null, "nvarchar(128)", 0, 0, true)]
        public virtual string Name
        {
            get { return _Name; }
            set { if (OnPropertyChange("Name", value)) { _Name = value; } }
        }


        /// <summary>
        /// Alias(主题别名)
        /// </summary>
        private string _Alias = string.Empty;
        [DisplayName("主题别名")]
        [Description("主题别名")]
        [DataObjectField(false, false, false, 128)]
        [BindColumn(3, "Alias", "主题别名", null, "nvarchar(128)", 0, 0, true)]
        public virtual string Alias
        {
            get { return _Alias; }
            set { if (OnPropertyChange("Alias", value)) { _Alias = value; } }
        }


        /// <summary>
        /// Description(主题描述)
        /// </summary>
        private string _Description = string.Empty;
        /// <summary>
        /// Nullable column (third DataObjectField argument true), though the field starts as an
        /// empty string in memory.
        /// </summary>
        [DisplayName("主题描述")]
        [Description("主题描述")]
        [DataObjectField(false, false, true, 512)]
        [BindColumn(4, "Description", "主题描述", null, "nvarchar(512)", 0, 0, true)]
        public virtual string Description
        {
            get { return _Description; }
            set { if (OnPropertyChange("Description", value)) { _Description = value; } }
        }


        /// <summary>
        /// Version(主题版本)
        /// </summary>
        private string _Version = string.Empty;
        [DisplayName("主题版本")]
        [Description("主题版本")]
        [DataObjectField(false, false, false, 32)]
        [BindColumn(5, "Version", "主题版本", null, "nvarchar(32)", 0, 0, true)]
        public virtual string Version
        {
            get { return _Version; }
            set { if (OnPropertyChange("Version", value)) { _Version = value; } }
        }


        /// <summary>
        /// Picture(主题图片)
        /// </summary>
        private string _Picture = string.Empty;
        [DisplayName("主题图片")]
        [Description("主题图片")]
        [DataObjectField(false, false, true, 512)]
        [BindColumn(6, "Picture", "主题图片", null, "nvarchar(512)", 0, 0, true)]
        public virtual string Picture
        {
            get { return _Picture; }
            set { if (OnPropertyChange("Picture", value)) { _Picture = value; } }
        }


        /// <summary>
        /// Tags(主题标签)
        /// </summary>
        private string _Tags = string.Empty;
        [DisplayName("主题标签")]
        [Description("主题标签")]
        [DataObjectField(false, false, true, 128)]
        [BindColumn(7, "Tags", "主题标签", null, "nvarchar(128)", 0, 0, true)]
        public virtual string Tags
        {
            get { return _Tags; }
            set { if (OnPropertyChange("Tags", value)) { _Tags = value; } }
        }


        /// <summary>
        /// ModuleId(模块编号)
        /// </summary>
        private int _ModuleId = 0;
        [DisplayName("模块编号")]
        [Description("模块编号")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(8, "ModuleId", "模块编号", null, "int", 10, 0, false)]
        public virtual int ModuleId
        {
            get { return _ModuleId; }
            set { if (OnPropertyChange("ModuleId", value)) { _ModuleId = value; } }
        }


        /// <summary>
        /// PortalId(站点编号)
        /// </summary>
        private int _PortalId = 0;
        [DisplayName("站点编号")]
        [Description("站点编号")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(9, "PortalId", "站点编号", null, "int", 10, 0, false)]
        public virtual int PortalId
        {
            get { return _PortalId; }
            set { if (OnPropertyChange("PortalId", value)) { _PortalId = value; } }
        }


        /// <summary>
        /// LastTime(更新时间)
        /// </summary>
        private DateTime _LastTime = xUserTime.UtcTime();
        /// <summary>
        /// Defaults to the current UTC time at construction, so a new row carries a time even if
        /// none is set.
        /// </summary>
        [DisplayName("更新时间")]
        [Description("更新时间")]
        [DataObjectField(false, false, false, 3)]
        [BindColumn(10, "LastTime", "更新时间", null, "datetime", 3, 0, false)]
        public virtual DateTime LastTime
        {
            get { return _LastTime; }
            set { if (OnPropertyChange("LastTime", value)) { _LastTime = value; } }
        }


        /// <summary>
        /// LastUser(更新用户)
        /// </summary>
        private int _LastUser = 0;
        [DisplayName("更新用户")]
        [Description("更新用户")]
        [DataObjectField(false, false, false, 10)]
        [BindColumn(11, "LastUser", "更新用户", null, "int", 10, 0, false)]
        public virtual int LastUser
        {
            get { return _LastUser; }
            set { if (OnPropertyChange("LastUser", value)) { _LastUser = value; } }
        }


        /// <summary>
        /// LastIP(更新IP)
        /// </summary>
        private string _LastIP = "127.0.0.1";
        [DisplayName("更新IP")]
        [Description("更新IP")]
        [DataObjectField(false, false, false, 50)]
        [BindColumn(12, "LastIP", "更新IP", null, "varchar(50)", 0, 0, false)]
        public virtual string LastIP
        {
            get { return _LastIP; }
            set { if (OnPropertyChange("LastIP", value)) { _LastIP = value; } }
        }
        #endregion

        #region 扩展属性
        /// <summary>
        /// 根据属性名获取或设置属性值
        /// </summary>		
        public override object this[string name]
        {
            // Returns the backing field for each of the twelve column names and defers any other
            // name to the base indexer.
            get
            {
                switch (name)
                {
                    #region CommandAttr

                    case "ID": return _ID; 
                    case "Name": return _Name; 
                    case "Alias": return _Alias; 
                    case "Description": return _Description; 
                    case "Version": return _Version; 
                    case "Picture": return _Picture; 
                    case "Tags": return _Tags; 
                    case "ModuleId": return _ModuleId; 
                    case "PortalId": return _PortalId; 
                    case "LastTime": return _LastTime; 
                    case "LastUser": return _LastUser; 
                    case "LastIP": return _LastIP; 
                    #endregion

                    default: return base[name];
                }
            }
            // Writes fields directly through Convert, bypassing OnPropertyChange: a null becomes
            // 0, an empty string or DateTime.MinValue, and an unconvertible value throws.
            set
            {
                switch (name)
                {
                    #region ValueAttr

                    case "ID": _ID = Convert.ToInt32(value); break;
                    case "Name": _Name = Convert.ToString(value); break;
                    case "Alias": _Alias = Convert.ToString(value); break;
                    case "Description": _Description = Convert.ToString(value); break;
                    case "Version": _Version = Convert.ToString(value); break;
                    case "Picture": _Picture = Convert.ToString(value); break;
                    case "Tags": _Tags = Convert.ToString(value); break;
                    case "ModuleId": _ModuleId = Convert.ToInt32(value); break;
                    case "PortalId": _PortalId = Convert.ToInt32(value); break;
                    case "LastTime": _LastTime = Convert.ToDateTime(value); break;
                    case "LastUser": _LastUser = Convert.ToInt32(value); break;
                    case "LastIP": _LastIP = Convert.ToString(value); break;


                    #endregion

                    default: base[name] = value; break;
                }
            }
        }
        #endregion

        #region 字段名常量

        /// <summary>
        /// Column names as constants, matching the BindColumn names and the indexer's keys.
        /// </summary>
        public class _
        {

            #region CommandColumn

            public const string ID = "ID";//主题编号
            public const string Name = "Name";//主题名称
            public const string Alias = "Alias";//主题别名
            public const string Description = "Description";//主题描述
            public const string Version = "Version";//主题版本
            public const string Picture = "Picture";//主题图片
            public const string Tags = "Tags";//主题标签
            public const string ModuleId = "ModuleId";//模块编号
            public const string PortalId = "PortalId";//站点编号
            public const string LastTime = "LastTime";//更新时间
            public const string LastUser = "LastUser";//更新用户
            public const string LastIP = "LastIP";//更新IP

            #endregion
        }
        #endregion
    }
}
