using System;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// This object represents the properties and methods of a 邮件订阅 Object.
    /// </summary>
    [Serializable, System.ComponentModel.DataObject, System.ComponentModel.Description("邮件订阅"), BindTable("NorteNor_xBlog_Subscription", Description = "邮件订阅", ConnName = "SiteSqlServer")]
    public class NorteNor_xBlog_Subscription : Entity<NorteNor_xBlog_Subscription>
    {
        static NorteNor_xBlog_Subscription() { NorteNor_xBlog_Subscription entity = new NorteNor_xBlog_Subscription(); } //预调入操作

        #region Attributes &Property

        private int _ID = 0;
        [System.ComponentModel.DataObjectField(true, true, false, 10), System.ComponentModel.DisplayName("编号"), System.ComponentModel.Description("编号"), BindColumn(1, "ID", "编号", null, "int", 10, 0, false)]
        public virtual int ID
        {
            get { return this._ID; }
            set { if (OnPropertyChange("ID", value)) this._ID = value; }
        }

        private string _SubscriptionEmail = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 256), System.ComponentModel.DisplayName("订阅邮箱"), System.ComponentModel.Description("订阅邮箱"), BindColumn(2, "SubscriptionEmail", "订阅邮箱", null, "nvarchar(256)", 0, 0, true)]
        public virtual string SubscriptionEmail
        {
            get { return this._SubscriptionEmail; }
            set { if (OnPropertyChange("SubscriptionEmail", value)) this._SubscriptionEmail = value; }
        }

        private string _SubscriptionName = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, true, 256), System.ComponentModel.DisplayName("订阅者名称"), System.ComponentModel.Description("订阅者名称"), BindColumn(3, "SubscriptionName", "订阅者名称", null, "nvarchar(256)", 0, 0, true)]
        public virtual string SubscriptionName
        {
            get { return this._SubscriptionName; }
            set { if (OnPropertyChange("SubscriptionName", value)) this._SubscriptionName = value; }
        }

        private int _SubscriptionUserID = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("订阅用户编号"), System.ComponentModel.Description("订阅用户编号"), BindColumn(4, "SubscriptionUserID", "订阅用户编号", null, "int", 10, 0, false)]
        public virtual int SubscriptionUserID
        {
            get { return this._SubscriptionUserID; }
            set { if (OnPropertyChange("SubscriptionUserID", value)) this._SubscriptionUserID = value; }
        }

        private int _SubscriptionRoleID = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("订阅角色编号"), System.ComponentModel.Description("订阅角色编号"), BindColumn(5, "SubscriptionRoleID", "订阅角色编号", null, "int", 10, 0, false)]
        public virtual int SubscriptionRoleID
        {
            get { return this._SubscriptionRoleID; }
            set { if (OnPropertyChange("SubscriptionRoleID", value)) this._SubscriptionRoleID = value; }
        }

        private int _SubscriptionType = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("订阅类型(2退订)"), System.ComponentModel.Description("订阅类型(2退订)"), BindColumn(6, "SubscriptionType", "订阅类型(2退订)", null, "int", 10, 0, false)]
        public virtual int SubscriptionType
        {
            get { return this._SubscriptionType; }
            set { if (OnPropertyChange("SubscriptionType", value)) this._SubscriptionType = value; }
        }

        private int _Status = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("状态(1激活 2待确认)"), System.ComponentModel.Description("状态(1激活 2待确认)"), BindColumn(7, "Status", "状态(1激活 2待确认)", null, "int", 10, 0, false)]
        public virtual int Status
        {
            get { return this._Status; }
            set { if (OnPropertyChange("Status", value)) this._Status = value; }
        }

        private DateTime _StartTime = xUserTime.UtcTime();
        /// <summary>
        /// StartTime is held in UTC; the property reads and writes local time.
        /// </summary>
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("开始时间"), System.ComponentModel.Description("开始时间"), BindColumn(8, "StartTime", "开始时间", null, "datetime", 3, 0, false)]
        public virtual DateTime StartTime
        {
            get { return xUserTime.LocalTime(this._StartTime); }
            set { if (OnPropertyChange("StartTime", xUserTime.UtcTime(value))) this._StartTime = xUserTime.UtcTime(value); }
        }

        private DateTime _EndTime = xUserTime.UtcTime().AddYears(10);
        /// <summary>
        /// EndTime is held in UTC; the property reads and writes local time.
        /// </summary>
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("结束时间"), System.ComponentModel.Description("结束时间"), BindColumn(9, "EndTime", "结束时间", null, "datetime", 3, 0, false)]
        public virtual DateTime EndTime
        {
            get { return xUserTime.LocalTime(this._EndTime); }
            set { if (OnPropertyChange("EndTime", xUserTime.UtcTime(value))) this._EndTime = xUserTime.UtcTime(value); }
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

        private DateTime _LastTime = xUserTime.UtcTime();
        [System.ComponentModel.DataObjectField(false, false, false, 3), System.ComponentModel.DisplayName("最后更新时间"), System.ComponentModel.Description("最后更新时间"), BindColumn(12, "LastTime", "最后更新时间", null, "datetime", 3, 0, false)]
        public virtual DateTime LastTime
        {
            get { return this._LastTime; }
            set { if (OnPropertyChange("LastTime", value)) this._LastTime = value; }
        }

        private int _LastUser = 0;
        [System.ComponentModel.DataObjectField(false, false, false, 10), System.ComponentModel.DisplayName("最后更新用户"), System.ComponentModel.Description("最后更新用户"), BindColumn(13, "LastUser", "最后更新用户", null, "int", 10, 0, false)]
        public virtual int LastUser
        {
            get { return this._LastUser; }
            set { if (OnPropertyChange("LastUser", value)) this._LastUser = value; }
        }

        private string _LastIP = string.Empty;
        [System.ComponentModel.DataObjectField(false, false, false, 50), System.ComponentModel.DisplayName("最后更新IP"), System.ComponentModel.Description("最后更新IP"), BindColumn(14, "LastIP", "最后更新IP", null, "nvarchar(50)", 0, 0, true)]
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
                    case "SubscriptionEmail": return this._SubscriptionEmail;
                    case "SubscriptionName": return this._SubscriptionName;
                    case "SubscriptionUserID": return this._SubscriptionUserID;
                    case "SubscriptionRoleID": return this._SubscriptionRoleID;
                    case "SubscriptionType": return this._SubscriptionType;
                    case "Status": return this._Status;
                    case "StartTime": return this._StartTime;
                    case "EndTime": return this._EndTime;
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
                    case "SubscriptionEmail": this._SubscriptionEmail = Convert.ToString(value); break;
                    case "SubscriptionName": this._SubscriptionName = Convert.ToString(value); break;
                    case "SubscriptionUserID": this._SubscriptionUserID = Convert.ToInt32(value); break;
                    case "SubscriptionRoleID": this._SubscriptionRoleID = Convert.ToInt32(value); break;
                    case "SubscriptionType": this._SubscriptionType = Convert.ToInt32(value); break;
                    case "Status": this._Status = Convert.ToInt32(value); break;
                    case "StartTime": this._StartTime = Convert.ToDateTime(value); break;
                    case "EndTime": this._EndTime = Convert.ToDateTime(value); break;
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
            public const string SubscriptionEmail = "SubscriptionEmail";
            public const string SubscriptionName = "SubscriptionName";
            public const string SubscriptionUserID = "SubscriptionUserID";
            public const string SubscriptionRoleID = "SubscriptionRoleID";
            public const string SubscriptionType = "SubscriptionType";
            public const string Status = "Status";
            public const string StartTime = "StartTime";
            public const string EndTime = "EndTime";
            public const string ModuleId = "ModuleId";
            public const string PortalId = "PortalId";
            public const string LastTime = "LastTime";
            public const string LastUser = "LastUser";
            public const string LastIP = "LastIP";
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// 按状态统计 (Status &lt; 0: all)
        /// </summary>
        public static int FindCountByStatus(int ModuleId, int Status)
        {
            QueryParam q = new QueryParam();
            q.Where.Add(new SearchParam(_.ModuleId, ModuleId, SearchType.Equal));
            if (Status >= 0) q.Where.Add(new SearchParam(_.Status, Status, SearchType.Equal));
            return FindCount(q);
        }

        /// <summary>
        /// The module's rows for the email: blacklist (SubscriptionType 2, unsubscribed) or the others.
        /// </summary>
        private static QueryParam ByEmail(string Email, int ModuleId, bool BlackList)
        {
            QueryParam q = new QueryParam();
            q.Where.Add(new SearchParam(_.ModuleId, ModuleId, SearchType.Equal));
            q.Where.Add(new SearchParam(_.SubscriptionEmail, Email, SearchType.Equal));
            q.Where.Add(new SearchParam(_.SubscriptionType, 2, BlackList ? SearchType.Equal : SearchType.Ne));
            return q;
        }

        public static bool isBlackList(string Email, int ModuleId)
        {
            return FindCount(ByEmail(Email, ModuleId, true)) > 0;
        }

        public static bool isWhiteList(string Email, int ModuleId)
        {
            return FindCount(ByEmail(Email, ModuleId, false)) > 0;
        }

        public static int DeleteBlackList(string Email, int ModuleId)
        {
            int rsInt = 0;
            int total;
            foreach (NorteNor_xBlog_Subscription item in FindAll(ByEmail(Email, ModuleId, true), out total))
            {
                rsInt += item.Delete();
            }
            return rsInt;
        }

        public static NorteNor_xBlog_Subscription FindWhiteItem(string Email, int ModuleId)
        {
            int total;
            return FindItem(ByEmail(Email, ModuleId, false), out total);
        }

        /// <summary>
        /// 用户的订阅
        /// </summary>
        public static NorteNor_xBlog_Subscription GetInfoByUser(int UserId, int ModuleId)
        {
            QueryParam q = new QueryParam();
            q.Where.Add(new SearchParam(_.ModuleId, ModuleId, SearchType.Equal));
            q.Where.Add(new SearchParam(_.SubscriptionUserID, UserId, SearchType.Equal));
            int total;
            return FindItem(q, out total);
        }

        /// <summary>
        /// 退订: the email's row becomes (or a new row is) an active blacklist row, which the
        /// mailers load and exclude.
        /// </summary>
        public static int Unsubscribe(string Email, int ModuleId, int PortalId)
        {
            if (isBlackList(Email, ModuleId)) return 1;
            NorteNor_xBlog_Subscription item = FindWhiteItem(Email, ModuleId) ?? new NorteNor_xBlog_Subscription { SubscriptionEmail = Email, ModuleId = ModuleId, PortalId = PortalId };
            item.SubscriptionType = 2;
            item.Status = 1;
            item.LastTime = xUserTime.UtcTime();
            return item.ID > 0 ? item.Update() : item.Insert();
        }
        #endregion
    }
}
