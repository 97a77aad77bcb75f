/*
 * Previews and sends a newsletter email built from one article or from a list of articles, either
 * to a chosen portal role or, via the -999 entry, without a role. The Type, ArticleID and
 * ArticleIDs request values are read when the control is built, and the ArticleItem and
 * ArticleList properties load articles lazily. On first load the role list and a preview are
 * bound. cmdSend_Click repeats the same template choice, sends the mail and reports the count
 * through MessageTips.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;

namespace NorteNor.Modules.xBlog
{
    public partial class Resource_Newsletter1 : basePortalModule
    {
        /// <summary>
        /// page type:list ,edit
        /// </summary>
        public string NewsletterType = WebHelper.GetStringParam(HttpContext.Current.Request, "Type", "", true);
        /// <summary>
        /// Current Edit ArticleID
        /// </summary>
        public int ArticleID = WebHelper.GetIntParam(HttpContext.Current.Request, "ArticleID", 0);

        /// <summary>
        /// list of ArticleID,delimiter by ','
        /// </summary>
        public string ArticleIDs = WebHelper.GetStringParam(HttpContext.Current.Request, "ArticleIDs", "", true);
        NorteNor_xBlog_Articles _ArticleItem = null;
        /// <summary>
        /// Current ArticleItem
        /// </summary>
        public NorteNor_xBlog_Articles ArticleItem
        {
            get
            {
                // The article is cached only once it has a positive ID; otherwise the lookup or
                // constructor call is repeated on each read.
                if (_ArticleItem == null || _ArticleItem.ID <= 0)
                {
                    if (ArticleID > 0)
                        _ArticleItem = Entity<NorteNor_xBlog_Articles>.FindByKeyForEdit(ArticleID);
                    else
                        _ArticleItem = new NorteNor_xBlog_Articles();
                }
                return _ArticleItem;
            }
        }
        List<NorteNor_xBlog_Articles> _ArticleList = new List<NorteNor_xBlog_Articles>();
        /// <summary>
        /// Article List
        /// </summary>
        public List<NorteNor_xBlog_Articles> ArticleList
        {
            get
            {
                // Re-queried while the list is empty. ArticleIDs is trimmed of outer commas, so
                // ",3,5," becomes "3,5" for the IN filter, and only Status 1 articles come back.
                // An ID list that matches nothing gives an empty list.
                if ((_ArticleList == null || _ArticleList.Count == 0)
                    && !string.IsNullOrEmpty(ArticleIDs))
                {
                    QueryParam qp = new QueryParam();
                    int totalRows = 0;
                    qp.Where.Add(new SearchParam("ID", ArticleIDs.Trim(','), SearchType.In));
                    qp.Where.Add(new SearchParam("Status", 1, SearchType.Equal));
                    _ArticleList = Entity<NorteNor_xBlog_Articles>.FindAll(qp, out totalRows);
                }
                return _ArticleList;
            }

        }

        MessageTips mTips = new MessageTips();

        #region Private Function

        /// <summary>
        /// Fills ddlRoles once, when it has no items. The administrators role is removed for users
        /// who are not in it, and an "[All Newsletters]" entry with RoleID -999 is put first;
        /// cmdSend_Click treats -999 as sending without a role.
        /// </summary>
        private void BindRoleData()
        {
            DotNetNuke.Security.Roles.RoleController objRole = new DotNetNuke.Security.Roles.RoleController();
            if (ddlRoles.Items.Count == 0)
            {
                System.Collections.ArrayList arrRoles = objRole.GetPortalRoles(PortalId);
                // rm stays at Null.NullInteger unless the admin role must be removed; the loop
                // stops at the admin role either way.
                int rm = DotNetNuke.Common.Utilities.Null.NullInteger;
                foreach (DotNetNuke.Security.Roles.RoleInfo rlItem in arrRoles)
                {
                    if (rlItem.RoleName == PortalSettings.AdministratorRoleName)
                    {
                        if (!DotNetNuke.Security.PortalSecurity.IsInRole(PortalSettings.AdministratorRoleName))
                        {
                            rm = arrRoles.IndexOf(rlItem);
                        }
                        break;
                    }
                }
                if (rm > DotNetNuke.Common.Utilities.Null.NullInteger) { arrRoles.RemoveAt(rm); }

                DotNetNuke.Security.Roles.RoleInfo objRoleInfo = new DotNetNuke.Security.Roles.RoleInfo();
                objRoleInfo.RoleID = -999;
                objRoleInfo.RoleName = "[All Newsletters]";
                arrRoles.Insert(0, objRoleInfo);

                ddlRoles.DataSource = arrRoles;
                ddlRoles.DataBind();
            }
        }

        public void BindMailTemplate()
        {
            // List mode needs Type "all", a non-empty ArticleIDs and at least one published match.
            // In that mode the first article seeds the template and all the articles go to
            // CreateMailHtml; otherwise the single ArticleItem is used.
            if (!string.IsNullOrEmpty(NewsletterType)
                                        && NewsletterType == "all"
                                        && !string.IsNullOrEmpty(ArticleIDs)
                                        && ArticleList.Count > 0)
            {
                //Default Email Template
                SubscribeEmail eItem = new SubscribeEmail(this, ArticleList[0]);
                //Load Template
                NorteNor_xBlog_Template.LoadTemplate<SubscribeEmail>(ref eItem, this);
                //Generate Mail
                EmailInfo eMail = eItem.CreateMailHtml("Preview users", "preview@mail.example", ArticleList);

                // The subject and body of the rendered preview go into the two literals as markup.
                lbShowTitle.Text = eMail.Subject;
                lbShowContent.Text = eMail.Content;
            }
            else
            {
                //Default Email Template
                SubscribeEmail eItem = new SubscribeEmail(this, ArticleItem);
                //Load Template
                NorteNor_xBlog_Template.LoadTemplate<SubscribeEmail>(ref eItem, this);
                //Generate Mail
                EmailInfo eMail = eItem.CreateMailHtml("Preview users", "preview@mail.example", ArticleItem);

                lbShowTitle.Text = eMail.Subject;
                lbShowContent.Text = eMail.Content;
            }

        }
        #endregion
        #region  Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    BindRoleData();

                    BindMailTemplate();

                }
            }
            catch (Exception ex)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, ex);
            }
        }

        protected void cmdSend_Click(object sender, EventArgs e)
        {
            try
            {
                // The role is read from the posted form value under the dropdown's UniqueID, with
                // 0 as the fallback.
                int roleId = WebHelper.GetIntParam(Request, ddlRoles.UniqueID, 0);
                int totalSent = 0;

                // This is the same mode choice as BindMailTemplate, so the mail sent uses the same
                // source articles as the preview.
                if (!string.IsNullOrEmpty(NewsletterType)
                    && NewsletterType == "all"
                    && !string.IsNullOrEmpty(ArticleIDs)
                    && ArticleList.Count > 0)
                {
                    //Default Email Template
                    SubscribeEmail eItem = new SubscribeEmail(this, ArticleList[0]);
                    //Load Template
                    NorteNor_xBlog_Template.LoadTemplate<SubscribeEmail>(ref eItem, this);
                    //Send Email
                    if (roleId == -999)
                    {
                        totalSent = eItem.SendMail(ArticleList);
                    }
                    else
                    {
                        totalSent = eItem.SendMail(roleId, ArticleList);
                    }
                }
                else
                {
                    //Default Email Template
                    SubscribeEmail eItem = new SubscribeEmail(this, ArticleItem);
                    //Load Template
                    NorteNor_xBlog_Template.LoadTemplate<SubscribeEmail>(ref eItem, this);
                    //Send Email
                    if (roleId == -999)
                    {
                        totalSent = eItem.SendMail();
                    }
                    else
                    {
                        totalSent = eItem.SendMail(roleId);
                    }
                }

                // totalSent is passed as the message argument to the SendMailSuccess tip.
                mTips.IsPostBack = true;
                mTips.LoadMessage("SendMailSuccess", EnumTips.Success, this, totalSent.ToString());

            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {


            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion
    }
}
