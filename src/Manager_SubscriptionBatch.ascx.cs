/*
 * Adds newsletter subscriptions in bulk from a pasted list with one "email;name" entry per line,
 * valid between the start and end dates in the form. Each nonblank line is counted. Lines whose
 * first field is a valid address that is not yet subscribed in this module and portal are inserted
 * as active entries. Any insert leads to a message and a redirect to NewsletterList; otherwise an
 * error message stays on the form.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Users;
using DotNetNuke.Framework;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Services.FileSystem;
using NorteNor.Modules.xBlog;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_SubscriptionBatch : basePortalModule
    {
        MessageTips mTips = new MessageTips();

        #region 事件
        /// <summary>
        /// Page_Load
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The default dates are filled only on the first request, so posted values survive a
            // postback.
            if (!IsPostBack)
            {
                BindPageItem();
                BindDataItem();
            }
        }
        /// <summary>
        /// cmdUpdate_Click
        /// </summary>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                SetDataItem();
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        /// <summary>
        /// cmdCancel_Click
        /// </summary>
        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("NewsletterList"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        #endregion
        #region 方法
        private void BindPageItem()
        {
        }
        private void BindDataItem()
        {
            // The start date defaults to the user's local date and the end date to ten years
            // later, both in MM/dd/yyyy form.
            txtBeginDate.Text = xUserTime.LocalTime().ToString("MM/dd/yyyy");
            txtEndDate.Text = xUserTime.LocalTime().AddYears(10).ToString("MM/dd/yyyy");
        }

        private void SetDataItem()
        {
            int successCount = 0;//成功条数
            int totalCount = 0;//记录总数

            // The list is read from the raw request by the text box's UniqueID rather than from
            // txtEamils.Text.
            string emails = WebHelper.GetStringParam(Request, txtEamils.UniqueID, "", true);

            if (!string.IsNullOrEmpty(emails))
            {
                // Windows line breaks are turned into "\n" first, so a single "\n" split also
                // handles pasted CRLF text.
                emails = emails.Replace("\r\n", "\n");
                List<string> rows = WebHelper.GetList(emails, "\n");
                if (rows != null && rows.Count > 0)
                {
                    foreach (string item in rows)
                    {
                        // Blank lines are not counted. Every other line counts toward totalCount,
                        // including ones that are later rejected.
                        if (!string.IsNullOrEmpty(item))
                        {
                            totalCount++;
                            List<string> colls = WebHelper.GetList(item, ";");
                            if (colls != null && colls.Count > 0)
                            {
                                NorteNor_xBlog_Subscription model = new NorteNor_xBlog_Subscription();
                                //email

                                model.SubscriptionEmail = colls[0];
                                // An invalid address leaves the line counted but not inserted.
                                if (DotNetNuke.Services.Mail.Mail.IsValidEmailAddress(model.SubscriptionEmail, Null.NullInteger))
                                {
                                    //name
                                    if (colls.Count > 1)
                                    {
                                        model.SubscriptionName = colls[1];
                                    }
                                    model.ModuleId = ModuleId;
                                    model.PortalId = PortalId;
                                    // The posted dates are parsed again for each line. When
                                    // parsing fails they fall back to the local time now and ten
                                    // years ahead.
                                    model.StartTime = WebHelper.GetDateTimeParam(Request, txtBeginDate.UniqueID, xUserTime.LocalTime());
                                    model.EndTime = WebHelper.GetDateTimeParam(Request, txtEndDate.UniqueID, xUserTime.LocalTime().AddYears(10));
                                    model.LastIP = WebHelper.UserHost;
                                    model.LastTime = xUserTime.UtcTime();
                                    model.LastUser = UserId;
                                    model.Status = 1;
                                    model.SubscriptionType = 0;
                                    QueryParam qp = new QueryParam();
                                    qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
                                    qp.Where.Add(new SearchParam("PortalId", PortalId, SearchType.Equal));
                                    qp.Where.Add(new SearchParam("SubscriptionEmail", model.SubscriptionEmail, SearchType.Equal));
                                    // The && means Insert runs only when no row for this module,
                                    // portal and address exists. Duplicates count toward the total
                                    // but not toward successes.
                                    if (Entity<NorteNor_xBlog_Subscription>.FindCount(qp) == 0 && model.Insert() > 0)
                                    {
                                        successCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Example: three nonblank lines with one invalid and one duplicate give total 3 and
            // success 1, which shows BatchSubscriptionAlready with (3, 1) and then redirects. Zero
            // successes shows BatchSubscriptionError.
            if (totalCount > 0 && successCount > 0)
            {
                if (successCount < totalCount)
                {
                    this.mTips.LoadMessage("BatchSubscriptionAlready", EnumTips.Alert, this, totalCount, successCount);
                }
                else
                {
                    this.mTips.LoadMessage("BatchSubscriptionSuccess", EnumTips.Success, this, totalCount, successCount);
                }
                Response.Redirect(xUrl("NewsletterList"), false);
            }
            else
            {
                // The error path stays on the page without redirecting.
                mTips.IsPostBack = true;
                this.mTips.LoadMessage("BatchSubscriptionError", EnumTips.Error, this, "");
            }
        }
        #endregion
    }
}
