using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;

using DotNetNuke.Entities.Users;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// Sends the review notice for an article to every user and role listed in the manager setting,
    /// as comma-separated entries such as user:ID or role:Name.
    /// </summary>
    public class ReviewNotificationEamil
    {
        private EmailTemplate _Template;
        public EmailTemplate Template { get { return _Template; } set { _Template = value; } }

        private basePortalModule _BaseModule;
        public basePortalModule BaseModule
        {
            get { return _BaseModule; }
            set { _BaseModule = value; }
        }

        private NorteNor_xBlog_Articles _Article;
        public NorteNor_xBlog_Articles Article
        {
            get { return _Article; }
            set { _Article = value; }
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        public void SendMail()
        {
            //创建邮件
            EmailCreateHelper byHelper = new EmailCreateHelper();
            byHelper.Template = Template;
            byHelper.BaseModule = BaseModule;

            //为了防止重复发送到相同的邮件地址
            List<string> _CheckEmail = new List<string>();
            // With no managers configured, no mail is sent.
            string xBlog_ManagerModuleAdmin = BaseModule.xBlog_ManagerModuleAdmin;
            if (!string.IsNullOrEmpty(xBlog_ManagerModuleAdmin))
            {
                List<string> MyList = WebHelper.GetList(xBlog_ManagerModuleAdmin, ",");
                if (MyList != null && MyList.Count > 0)
                {
                    foreach (string _Item in MyList)
                    {
                        if (!string.IsNullOrEmpty(_Item))
                        {
                            // Each entry is checked for both prefixes, so one entry can match both
                            // a user and a role.
                            string _Item1 = _Item.Trim(',');
                            //检测用户
                            if (_Item1.IndexOf("user:", StringComparison.CurrentCultureIgnoreCase) >= 0)
                            {
                                List<string> userNames = WebHelper.GetList(_Item1, ":");
                                int _uId = 0;
                                // The part after the colon must be a numeric user ID; other values
                                // are skipped.
                                if (userNames != null && userNames.Count > 1 && int.TryParse(userNames[1], out _uId))
                                {
                                    UserInfo ui = DotNetNuke.Entities.Users.UserController.GetUserById(BaseModule.PortalId, _uId);
                                    if (ui != null && ui.UserID > 0)
                                    {
                                        // An address gets at most one mail even when it is listed
                                        // both directly and through a role.
                                        if (!_CheckEmail.Contains(ui.Email))
                                        {
                                            EmailInfo _Mail = byHelper.CreateMailHtml(ui.Username, ui.Email, Article,Template.IsHtml);
                                            // Mail is queued rather than sent here.
                                            MailScheduler.AssignMessage(_Mail);
                                            _CheckEmail.Add(ui.Email);
                                        }
                                    }
                                }
                            }
                            //检测角色
                            if (_Item1.IndexOf("role:", StringComparison.CurrentCultureIgnoreCase) >= 0)
                            {
                                List<string> roleNames = WebHelper.GetList(_Item1, ":");
                                string _RoleName = roleNames != null && roleNames.Count > 1 ? roleNames[1] : string.Empty;
                                // An empty role name is skipped.
                                if (roleNames != null && roleNames.Count >= 1 && !string.IsNullOrEmpty(_RoleName))
                                {
                                    DotNetNuke.Security.Roles.RoleInfo ri = new DotNetNuke.Security.Roles.RoleController().GetRoleByName(BaseModule.PortalId, _RoleName);
                                    if (ri != null && ri.RoleID >= 0)
                                    {
                                        ArrayList users = new DotNetNuke.Security.Roles.RoleController().GetUsersByRoleName(BaseModule.PortalId, ri.RoleName);
                                        if (users != null && users.Count > 0)
                                        {
                                            foreach (UserInfo ui in users)
                                            {
                                                // Users with no e-mail address are skipped.
                                                if (ui != null && ui.UserID > 0 && !String.IsNullOrEmpty(ui.Email))
                                                {
                                                    if (!_CheckEmail.Contains(ui.Email))
                                                    {
                                                        EmailInfo _Mail = byHelper.CreateMailHtml(ui.Username, ui.Email, Article,Template.IsHtml);
                                                        MailScheduler.AssignMessage(_Mail);
                                                        _CheckEmail.Add(ui.Email);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

}
