/*
 * Edits one newsletter subscription, either for a portal role or for an email address, as chosen
 * by the "type" query value. On first load, BindPageItem shows the matching input block and fills
 * the role list. BindDataItem then copies the stored record into the form. SubscriptionItem loads
 * that record by the "ID" query value and keeps it for the request, so the load and save paths
 * work on the same instance. On save, SetDataItem reads the raw posted values, updates or inserts
 * the record, and redirects to the subscription list with a message. Delete and cancel also return
 * to the list.
 */
namespace NorteNor.Modules.xBlog
{
    #region

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using DotNetNuke.Entities.Portals;
    using DotNetNuke.Entities.Users;
    using DotNetNuke.Security.Roles;
    using DotNetNuke.Services.Localization;

    #endregion

    public class Manager_Subscription : basePortalModule
    {
        #region Controls

        protected HtmlGenericControl divRole;

        protected DropDownList ddlRoleList;

        protected HtmlGenericControl divEmail;

        protected TextBox txtUserEmail;

        protected TextBox txtBeginDate;

        protected TextBox txtEndDate;

        protected Button cmdUpdate;

        protected Button cmdCancel;

        protected Button cmdDelete;

        #endregion

        #region Private Properties

        /// <summary>
        ///     获得消息提示对象
        /// </summary>
        private readonly MessageTips mTips = new MessageTips();

        #endregion

        #region Public Properties

        /// <summary>
        /// Read from the query string when the control is constructed, so each request gets its own
        /// value. A value of 0 or less hides the delete button and leaves SubscriptionItem on its
        /// unsaved initial instance, which SetDataItem then inserts.
        /// </summary>
        public int SubscriptionID = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "ID", 0);

        /// <summary>
        /// Decides which half of the form is shown and which kind of record is saved. A value equal
        /// to EnumSubscriptionType.UserRoles takes the role path, and any other value takes the
        /// email path.
        /// </summary>
        public int SubscriptionType = WebHelper.GetIntParam(System.Web.HttpContext.Current.Request, "type", 2);

        public List<string> PingServices
        {
            get
            {
                // Falls back to an empty string when the setting is missing or empty, so the list
                // below is built from "".
                var sPingService = this.Settings["xBlog_PingService"] != null
                                   && !String.IsNullOrEmpty(Settings["xBlog_PingService"].ToString())
                                     ? Convert.ToString(Settings["xBlog_PingService"])
                                     : "";
                // "\r\n" is replaced before "\n" so that each Windows line break becomes a single
                // comma: "a\r\nb" turns into "a,b", whereas the reverse order would leave "a\r,b".
                return WebHelper.GetList(sPingService.Replace("\r\n", ",").Replace("\n", ","));
            }
        }

        /// <summary>
        ///     获得DNNGo_xBlog_Subscription对象
        /// </summary>
        private NorteNor_xBlog_Subscription _SubscriptionItem = new NorteNor_xBlog_Subscription();

        /// <summary>
        /// Lazily loads the subscription being edited and caches it in _SubscriptionItem. With no
        /// positive query ID, it returns the instance created by the field initializer.
        /// </summary>
        public NorteNor_xBlog_Subscription SubscriptionItem
        {
            get
            {
                // Once the cached record has a positive ID, it is returned as is. Later calls in
                // the same request therefore see the values already assigned to it.
                if (this._SubscriptionItem == null || this._SubscriptionItem.ID <= 0)
                {
                    if (this.SubscriptionID > 0)
                    {
                        var entity = NorteNor_xBlog_Subscription.FindByKeyForEdit(this.SubscriptionID);
                        // A record stored under another module is replaced by null, so its values
                        // are neither shown nor saved here. A null cache makes the next call run
                        // the lookup again.
                        this._SubscriptionItem = entity != null && entity.ModuleId != this.ModuleId ? null : entity;
                    }
                }

                return this._SubscriptionItem;
            }
        }

        #endregion

        #region Event handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // BindPageItem must run first because it fills ddlRoleList, and BindDataItem
                    // selects the stored role in that list.
                    this.BindPageItem();
                    this.BindDataItem();
                }
            }
            catch (Exception ex)
            {
                this.ProcessModuleLoadException(ex);
            }
        }

        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetDataItem();
            }
            catch (Exception ex)
            {
                this.ProcessModuleLoadException(ex);
            }
        }

        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Passing false avoids the ThreadAbortException that an ending redirect raises,
                // which the catch below would otherwise receive.
                Response.Redirect(this.xUrl("NewsletterList"), false);
            }
            catch (Exception ex)
            {
                this.ProcessModuleLoadException(ex);
            }
        }

        protected void cmdDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // The record is loaded again here rather than through SubscriptionItem, and the
                // same module check clears a record that belongs to another module.
                var item = NorteNor_xBlog_Subscription.FindByKeyForEdit(this.SubscriptionID);
                if (item != null && item.ModuleId != this.ModuleId)
                {
                    item = null;
                }

                if (item.Delete() > 0)
                {
                    // The resource key picks the message text, and the record ID is passed as its
                    // argument.
                    this.mTips.LoadMessage("DeleteSubscriptionSuccess", EnumTips.success, this, item.ID.ToString());
                }
                else
                {
                    this.mTips.LoadMessage("DeleteSubscriptionError", EnumTips.error, this, item.ID.ToString());
                }

                Response.Redirect(this.xUrl("NewsletterList"), false);
            }
            catch (Exception ex)
            {
                this.ProcessModuleLoadException(ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     绑定页面信息
        /// </summary>
        private void BindPageItem()
        {
            // The delete button and its confirm prompt are added only when an existing record is
            // being edited.
            if (this.SubscriptionID > 0)
            {
                // The confirm text is encoded for a JavaScript string literal, so a localized
                // text that contains an apostrophe cannot end the literal early.
                this.cmdDelete.Attributes.Add(
                                              "onClick",
                                              "javascript:return confirm('" + System.Web.HttpUtility.JavaScriptStringEncode(Localization.GetString("DeleteItem"))
                                              + "');");
                this.cmdDelete.Visible = true;
            }

            //Bind RoleList
            this.divEmail.Visible = this.divRole.Visible = false;
            // Both blocks were hidden just above, so exactly one is shown: the role picker for the
            // role type, and the email box for every other type.
            if (this.SubscriptionType == (int)EnumSubscriptionType.UserRoles)
            {
                this.divRole.Visible = true;
                RoleController objRoleList = new RoleController();
                ArrayList arrayUserRole = objRoleList.GetPortalRoles(this.PortalId);
                WebHelper.BindList(this.ddlRoleList, arrayUserRole, "RoleName", "RoleID");
                // The placeholder is added after the portal roles are bound and carries an empty
                // value, so posting it gives SetDataItem no role number to read.
                WebHelper.BindItem(this.ddlRoleList, "==Please select==", "");
            }
            else
            {
                this.divEmail.Visible = true;
            }
        }

        /// <summary>
        ///     绑定订阅信息
        /// </summary>
        private void BindDataItem()
        {
            var item = this.SubscriptionItem;
            // Dates are written with the same "MM/dd/yyyy" pattern that SetDataItem parses back.
            this.txtBeginDate.Text = item.StartTime.ToString("MM/dd/yyyy");
            this.txtEndDate.Text = item.EndTime.ToString("MM/dd/yyyy");
            if (this.SubscriptionType == (int)EnumSubscriptionType.UserRoles)
            {
                // A stored role ID equal to EnumUserRoleID.AllUsers is not looked up in the list.
                if (item.SubscriptionRoleID != (int)EnumUserRoleID.AllUsers)
                {
                    WebHelper.SelectedListByValue(this.ddlRoleList, item.SubscriptionRoleID);
                }
            }
            else
            {
                this.txtUserEmail.Text = item.SubscriptionEmail;
            }
        }

        /// <summary>
        ///     方法说明：	绑定订阅实体
        /// </summary>
        private void SetDataItem()
        {
            var item = this.SubscriptionItem;
            string itemName = string.Empty;
            if (this.SubscriptionType == (int)EnumSubscriptionType.UserRoles)
            {
                // The role is read from the raw posted form under the list's UniqueID, with 0 as
                // the fallback, rather than from the control's selected value.
                item.SubscriptionRoleID = WebHelper.GetIntParam(
                                                                this.Request,
                                                                this.ddlRoleList.UniqueID,
                                                                0);
                item.SubscriptionType = (int)EnumSubscriptionType.UserRoles;
                RoleController objRoleList = new RoleController();
                // The role is looked up only to build the message text. When no role is found,
                // itemName stays empty.
                RoleInfo roleItem = objRoleList.GetRole(item.SubscriptionRoleID, this.PortalId);
                if (roleItem != null && roleItem.RoleID > 0)
                {
                    itemName = roleItem.RoleName;
                }
            }
            else
            {
                item.SubscriptionEmail = WebHelper.GetStringParam(this.Request, this.txtUserEmail.UniqueID, "", true);
                item.SubscriptionType = (int)EnumSubscriptionType.Email;
                itemName = item.SubscriptionEmail;
            }

            // curValue starts as the user's local time, so a missing begin-date field defaults to
            // the current date in MM/dd/yyyy form.
            DateTime curValue = xUserTime.LocalTime();
            string sbeginDate = WebHelper.GetStringParam(
                                                         this.Request,
                                                         this.txtBeginDate.UniqueID,
                                                         curValue.ToString("MM/dd/yyyy"),
                                                         true);

            // Parsing is fixed to month, day and four-digit year in the en-US culture. When it
            // fails, StartTime keeps the value it already had, so an edited record keeps its old
            // start date.
            if (DateTime.TryParseExact(sbeginDate, "MM/dd/yyyy", new CultureInfo("en-US", false),
                                       DateTimeStyles.AllowWhiteSpaces, out curValue))
            {
                item.StartTime = curValue;
            }

            // A missing end-date field defaults to ten years after the current local time. An
            // unparsable one leaves EndTime unchanged.
            DateTime endValue = xUserTime.LocalTime().AddYears(10);
            string sEndDate = WebHelper.GetStringParam(
                                                       this.Request, this.txtEndDate.UniqueID,
                                                       endValue.ToString("MM/dd/yyyy"), true);
            if (DateTime.TryParseExact(sEndDate, "MM/dd/yyyy", new CultureInfo("en-US", false),
                                       DateTimeStyles.AllowWhiteSpaces, out endValue))
            {
                item.EndTime = endValue;
            }

            item.LastIP = WebHelper.UserHost;
            item.LastTime = xUserTime.UtcTime();
            item.LastUser = this.UserId;
            // Owner module, portal and approved status are set only for new records, so an update
            // keeps the values already stored.
            if (item.ID <= 0)
            {
                item.ModuleId = this.ModuleId;
                item.PortalId = this.PortalId;
                item.Status = (int)EnumApprovalStatus.Approve;
            }

            int result = 0;
            if (item.ID > 0)
            {
                result = item.Update();
            }
            else
            {
                // A new email subscription first removes the address from this module's blacklist
                // before it is saved.
                if (!String.IsNullOrEmpty(item.SubscriptionEmail) && item.SubscriptionType == (int)EnumSubscriptionType.Email
                    && NorteNor_xBlog_Subscription.isBlackList(item.SubscriptionEmail, this.ModuleId))
                {
                    NorteNor_xBlog_Subscription.DeleteBlackList(item.SubscriptionEmail, this.ModuleId);
                }

                // This test uses SubscriptionType from the query, not the item's type. A
                // whitelisted address is not inserted. Instead, result is set to 999, which the
                // branch below reports with the SaveSubscriptionAlready warning rather than
                // success.
                if (this.SubscriptionType == (int)EnumSubscriptionType.Email
                    || this.SubscriptionType == (int)EnumSubscriptionType.AllUsers)
                {
                    //Check Email is In WhiteList
                    if (!NorteNor_xBlog_Subscription.isWhiteList(item.SubscriptionEmail, this.ModuleId))
                    {
                        result = item.Insert();
                    }
                    else
                    {
                        result = 999;
                    }
                }
                else
                {
                    result = item.Insert();
                }
            }

            // Any positive result counts as saved and returns to the list. Zero or less keeps the
            // user on the form with an error message.
            if (result > 0)
            {
                if (result == 999)
                {
                    this.mTips.LoadMessage("SaveSubscriptionAlready", EnumTips.warning, this, itemName);
                }
                else
                {
                    this.mTips.LoadMessage("SaveSubscriptionSuccess", EnumTips.success, this, itemName);
                }

                Response.Redirect(this.xUrl("NewsletterList"), false);
            }
            else
            {
                this.mTips.IsPostBack = false;
                this.mTips.LoadMessage("SaveSubscriptionError", EnumTips.error, this, itemName);
            }
        }

        #endregion
    }
}
