using System;
using System.Collections.Generic;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// This object represents the properties and methods of a 邮件模板 Object.
    /// </summary>
    [Serializable, System.ComponentModel.DataObject, System.ComponentModel.Description("邮件模板"), BindTable("NorteNor_xBlog_Template", Description = "邮件模板", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_Template : Entity<NorteNor_xBlog_Template>
    {
        static NorteNor_xBlog_Template() { NorteNor_xBlog_Template entity = new NorteNor_xBlog_Template(); } //预调入操作

        #region Attributes &Property

        private int _ID = 0;
        [System.ComponentModel.DataObjectField(true, true, false, 10), System.ComponentModel.DisplayName("编号"), System.ComponentModel.Description("编号"), BindColumn(1, "ID", "编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return this._ID; }
            set { if (OnPropertyChange("ID", value)) this._ID = value; }
        }

        private int _ModuleId = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("模块编号"), System.ComponentModel.Description("模块编号"), BindColumn(2, "ModuleId", "模块编号", null, "int", 10, 0, false)]
        public virtual int ModuleId
        {
            get { return this._ModuleId; }
            set { if (OnPropertyChange("ModuleId", value)) this._ModuleId = value; }
        }

        private string _SubscriptionSubject = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 512), System.ComponentModel.DisplayName("订阅邮件标题"), System.ComponentModel.Description("订阅邮件标题"), BindColumn(3, "SubscriptionSubject", "订阅邮件标题", null, "nvarchar(512)", 0, 0, true)]
        public virtual string SubscriptionSubject
        {
            get { return this._SubscriptionSubject; }
            set { if (OnPropertyChange("SubscriptionSubject", value)) this._SubscriptionSubject = value; }
        }

        private string _SubscriptionTemplate = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("订阅邮件模板"), System.ComponentModel.Description("订阅邮件模板"), BindColumn(4, "SubscriptionTemplate", "订阅邮件模板", null, "ntext", 0, 0, true)]
        public virtual string SubscriptionTemplate
        {
            get { return this._SubscriptionTemplate; }
            set { if (OnPropertyChange("SubscriptionTemplate", value)) this._SubscriptionTemplate = value; }
        }

        private string _SubscriptionListSubject = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 512), System.ComponentModel.DisplayName("订阅列表邮件标题"), System.ComponentModel.Description("订阅列表邮件标题"), BindColumn(5, "SubscriptionListSubject", "订阅列表邮件标题", null, "nvarchar(512)", 0, 0, true)]
        public virtual string SubscriptionListSubject
        {
            get { return this._SubscriptionListSubject; }
            set { if (OnPropertyChange("SubscriptionListSubject", value)) this._SubscriptionListSubject = value; }
        }

        private string _SubscriptionListTemplate = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("订阅列表邮件模板"), System.ComponentModel.Description("订阅列表邮件模板"), BindColumn(6, "SubscriptionListTemplate", "订阅列表邮件模板", null, "ntext", 0, 0, true)]
        public virtual string SubscriptionListTemplate
        {
            get { return this._SubscriptionListTemplate; }
            set { if (OnPropertyChange("SubscriptionListTemplate", value)) this._SubscriptionListTemplate = value; }
        }

        private string _SubscriptionListTemplate_Items = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 1073741823), System.ComponentModel.DisplayName("订阅列表邮件模板项"), System.ComponentModel.Description("订阅列表邮件模板项"), BindColumn(7, "SubscriptionListTemplate_Items", "订阅列表邮件模板项", null, "ntext", 0, 0, true)]
        public virtual string SubscriptionListTemplate_Items
        {
            get { return this._SubscriptionListTemplate_Items; }
            set { if (OnPropertyChange("SubscriptionListTemplate_Items", value)) this._SubscriptionListTemplate_Items = value; }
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

        private string _LastIP = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 50), System.ComponentModel.DisplayName("最后更新IP"), System.ComponentModel.Description("最后更新IP"), BindColumn(10, "LastIP", "最后更新IP", null, "nvarchar(50)", 0, 0, true)]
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
                    case "ModuleId": return this._ModuleId;
                    case "SubscriptionSubject": return this._SubscriptionSubject;
                    case "SubscriptionTemplate": return this._SubscriptionTemplate;
                    case "SubscriptionListSubject": return this._SubscriptionListSubject;
                    case "SubscriptionListTemplate": return this._SubscriptionListTemplate;
                    case "SubscriptionListTemplate_Items": return this._SubscriptionListTemplate_Items;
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
                    case "ModuleId": this._ModuleId = Convert.ToInt32(value); break;
                    case "SubscriptionSubject": this._SubscriptionSubject = Convert.ToString(value); break;
                    case "SubscriptionTemplate": this._SubscriptionTemplate = Convert.ToString(value); break;
                    case "SubscriptionListSubject": this._SubscriptionListSubject = Convert.ToString(value); break;
                    case "SubscriptionListTemplate": this._SubscriptionListTemplate = Convert.ToString(value); break;
                    case "SubscriptionListTemplate_Items": this._SubscriptionListTemplate_Items = Convert.ToString(value); break;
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
            public const string ModuleId = "ModuleId";
            public const string SubscriptionSubject = "SubscriptionSubject";
            public const string SubscriptionTemplate = "SubscriptionTemplate";
            public const string SubscriptionListSubject = "SubscriptionListSubject";
            public const string SubscriptionListTemplate = "SubscriptionListTemplate";
            public const string SubscriptionListTemplate_Items = "SubscriptionListTemplate_Items";
            public const string LastTime = "LastTime";
            public const string LastUser = "LastUser";
            public const string LastIP = "LastIP";
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// 模块的邮件模板, a new one when the module has none
        /// </summary>
        public static NorteNor_xBlog_Template FindByModuleId(int ModuleId)
        {
            return Find(_.ModuleId, ModuleId) ?? new NorteNor_xBlog_Template();
        }

        /// <summary>
        /// 加载订阅邮件模板: the module's templates, or the texts of Message.ascx.resx.
        /// </summary>
        public static void LoadTemplate<T>(ref T Item, basePortalModule Bpm) where T : SubscribeEmail
        {
            NorteNor_xBlog_Template model = FindByModuleId(Bpm.ModuleId);
            string resx = Localization.GetResourceFile(Bpm, "Message.ascx.resx");
            Item.MailTemplate_Subject = !string.IsNullOrEmpty(model.SubscriptionSubject) ? model.SubscriptionSubject : Localization.GetString("SubscribeEmailTemplate_Subject.Template", resx);
            Item.MailTemplate_Content = !string.IsNullOrEmpty(model.SubscriptionTemplate) ? model.SubscriptionTemplate : Localization.GetString("SubscribeEmailTemplate_Content.Template", resx);
            Item.MailTemplate_ListSubject = !string.IsNullOrEmpty(model.SubscriptionListSubject) ? model.SubscriptionListSubject : Localization.GetString("SubscribeListEmailTemplate_Subject.Template", resx);
            Item.MailTemplate_ListContent = !string.IsNullOrEmpty(model.SubscriptionListTemplate) ? model.SubscriptionListTemplate : Localization.GetString("SubscribeListEmailTemplate_Content.Template", resx);
            Item.MailTemplate_ListContent_Items = !string.IsNullOrEmpty(model.SubscriptionListTemplate_Items) ? model.SubscriptionListTemplate_Items : Localization.GetString("SubscribeListEmailTemplate_Content_Items.Template", resx);
        }
        #endregion
    }
}
