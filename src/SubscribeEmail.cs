/*
 * Builds and queues notification mail for blog articles during a page request, taking URLs, author
 * and site details from the current module through TemplateFormat. Constructing an instance calls
 * CreateEmail, which points the instance at one article and fills its link, author and image
 * fields. The caller must set the MailTemplate properties before any SendMail. The parameterless
 * and list SendMail overloads mail the module's active subscribers, while the RoleID overloads
 * mail every member of one role. Each overload picks the single-article body or a digest body
 * depending on whether a non-empty article list was given.
 */
#region Using Directives

using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;

using DotNetNuke.Common;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Security;
using DotNetNuke.Security.Roles;

#endregion

namespace NorteNor.Modules.xBlog
{

    public class SubscribeEmail
    {
        RoleController rc = new RoleController();

        public NorteNor_xBlog_Articles ArticleItem { get; set; }
        public string ThumbnailUrl { get; set; }
        public string FeaturedImageUrl { get; set; }
        public string ArticleUrl { get; set; }
        public string ArticleListUrl { get; set; }
        public string AuthorUrl { get; set; }
        public string Author { get; set; }
        public string WebSiteUrl { get; set; }
        public string WebSite { get; set; }
        public string UrlPrefix { get; set; }
        /// <summary>
        /// Template texts with placeholders. The constructor sets none of them, and the List ones
        /// are used only for digests of several articles.
        /// </summary>
        public string MailTemplate_Subject { get; set; }
        public string MailTemplate_Content { get; set; }
        public string MailTemplate_ListSubject { get; set; }
        public string MailTemplate_ListContent { get; set; }
        public string MailTemplate_ListContent_Items { get; set; }

        private List<NorteNor_xBlog_Multimedia> _AttachmentList;
        public List<NorteNor_xBlog_Multimedia> AttachmentList
        {
            get {
                // Loaded once for whatever ArticleItem is set at first read, then kept for the
                // life of the instance, even after CreateEmail switches to another article.
                if(_AttachmentList == null)
                {
                    _AttachmentList = NorteNor_xBlog_Multimedia.GetPhotosByArticle(this.ArticleItem, (int)EnumArticleFileType.Attachment);
                }
                return _AttachmentList;
            }
        }


        public basePortalModule bpm { get; set; }
        public SubscribeEmail(basePortalModule _bpm, NorteNor_xBlog_Articles _ArticleItem)
        {
            bpm = _bpm;
            // CreateEmail reads bpm, so bpm is assigned first.
            CreateEmail(_ArticleItem);
        }
        public SubscribeEmail CreateEmail(NorteNor_xBlog_Articles _ArticleItem)
        {
            // Overwrites this instance's article-dependent fields and returns the same instance
            // rather than a new one.
            ArticleItem = _ArticleItem;
            TemplateFormat userTF = new TemplateFormat(bpm);

            ArticleUrl = userTF.GoUrl(ArticleItem);
            ArticleListUrl = userTF.GoUrl();
            AuthorUrl = userTF.GoAuthorUrl(ArticleItem.CreateUser);
            Author = userTF.ViewUser(ArticleItem.CreateUser, "DisplayName");
            WebSiteUrl = bpm.PortalAlias.HTTPAlias;
            WebSite = bpm.PortalSettings.PortalName;
            UrlPrefix = string.Format("{1}://{0}", WebHelper.GetHomeUrl(), (bpm.IsSSL ? "https" : "http"));

            // With a cover picture, both image fields hold complete img tags ready to substitute.
            // Without one they are empty strings, which removes the placeholders.
            if (ArticleItem.AdditionalPicture > 0)
            {
                ThumbnailUrl = userTF.ThumbnailUrl(ArticleItem);
                FeaturedImageUrl = userTF.ViewPicture(ArticleItem, true);
                ThumbnailUrl = string.Format("<img src=\"{0}\" alt=\"\" style=\"max-width:100%;\"  />", ThumbnailUrl);
                FeaturedImageUrl = string.Format("<img src=\"{0}\" alt=\"\" style=\"max-width:100%;\" />", FeaturedImageUrl);
            }
            else
            {
                ThumbnailUrl = string.Empty;
                FeaturedImageUrl = string.Empty;
            }

            return this;
        }

        #region 发布文章通知
        public int SendMail()
        {
            // Null selects the single-article body for ArticleItem.
            return SendMail(null);
        }
        public int SendMail(List<NorteNor_xBlog_Articles> Articles)
        {
            int SendMailCount = 0;

            //查询条件：选择(Status="激活")的邮件订阅者、且当前时间在(StartTime 和 EndTime)的之间
            QueryParam Params = new QueryParam();
            int SubscriptionCount = 0;
            // Recipients are chosen exactly as in ScheduleSubscribeEmail.SendMail: active
            // subscriptions of the article's module whose StartTime to EndTime window contains the
            // current UTC time.
            Params.Where.Add(new SearchParam("ModuleId", ArticleItem.ModuleId, SearchType.Equal));
            Params.Where.Add(new SearchParam("Status", 1, SearchType.Equal));
            Params.Where.Add(new SearchParam("StartTime", xUserTime.UtcTime(), SearchType.LtEqual));
            Params.Where.Add(new SearchParam("EndTime", xUserTime.UtcTime(), SearchType.GtEqual));
            var Subscriptions = Entity<NorteNor_xBlog_Subscription>.FindAll(Params, out SubscriptionCount);

            Dictionary<string, string> maiList = new Dictionary<string, string>();
            List<string> UnsubEmailList = new List<string>();

            foreach (var item in Subscriptions)
            {
                // Role subscriptions expand to the role members who have an email, and Unsubscribe
                // records are set aside. Every other type, including a Role record with a negative
                // role ID, is mailed at its own address.
                if (item.SubscriptionType == (int)EnumSubscriptionType.Role && item.SubscriptionRoleID >= 0)
                {
                    var role = rc.GetRole(item.SubscriptionRoleID, ArticleItem.PortalId);
                    if (role != null && role.RoleID > 0)
                    {
                        var users = DotNetNuke.Framework.ServiceLocator<IRoleController, RoleController>.Instance.GetUsersByRole(ArticleItem.PortalId, role.RoleName);
                        if (users != null && users.Count > 0)
                        {
                            foreach (var user in users)
                            {
                                // Email is the dictionary key, so a recipient reached through
                                // several roles or subscriptions gets one message under the first
                                // name found. Keys compare case-sensitively.
                                if (user != null && user.UserID > 0 && !string.IsNullOrEmpty(user.Email) && !maiList.ContainsKey(user.Email))
                                {
                                    maiList.Add(user.Email, user.DisplayName);
                                }
                            }
                        }
                    }
                }
                else if (item.SubscriptionType == (int)EnumSubscriptionType.Unsubscribe)
                {
                    if (!string.IsNullOrEmpty(item.SubscriptionEmail))
                    {
                        UnsubEmailList.Add(item.SubscriptionEmail);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(item.SubscriptionEmail) && !maiList.ContainsKey(item.SubscriptionEmail))
                    {
                        maiList.Add(item.SubscriptionEmail, item.SubscriptionName);
                    }
                }
            }

            //有些SubscriptionType=2 ，是先添加该角色的用户，后退订。 所以要取出退订的Email，然后排除退订的Email
            foreach (string email in UnsubEmailList)
            {
                // Removal runs after collection, so an unsubscribe record wins over role or direct
                // subscriptions whatever their order.
                if (maiList.ContainsKey(email))
                {
                    maiList.Remove(email);
                }
            }


            // Returns the number of messages queued, counted after duplicates and unsubscribed
            // addresses are removed.
            SendMailCount = maiList.Count;
            foreach (var item in maiList)
            {
                EmailInfo EmailInfoItem = new EmailInfo();
                // A non-empty list gives each recipient one digest covering all listed articles. A
                // null or empty list sends the single ArticleItem body.
                if (Articles != null && Articles.Count > 0)
                {
                    EmailInfoItem = CreateMailHtml(item.Value, item.Key, Articles);
                }
                else
                {
                    EmailInfoItem = CreateMailHtml(item.Value, item.Key, ArticleItem);
                }

                MailScheduler.AssignMessage(EmailInfoItem);
            }

            return SendMailCount;
        }



        #endregion

        #region 用户审核通过邮件

        /// <summary>
        /// Null makes each member receive the single-article body.
        /// </summary>
        public int SendMail(int RoleID)
        {
            return SendMail(RoleID, null);
        }

        /// <summary>
        /// 用户审核通过邮件
        /// </summary>
        /// <param name="RoleID">代表只有这个角色的用户才发送邮件</param>
        /// <returns></returns>
        public int SendMail(int RoleID, List<NorteNor_xBlog_Articles> Articles)
        {
            // Unlike the subscriber overloads, this path reads no subscriptions and applies no
            // unsubscribe records. It also accepts any role the lookup returns without checking
            // RoleID.
            int SendMailCount = 0;

            Dictionary<string, string> maiList = new Dictionary<string, string>();

            RoleInfo role = rc.GetRole(RoleID, ArticleItem.PortalId);
            // An unknown role sends nothing and returns 0.
            if (role != null)
            {
                var users = DotNetNuke.Framework.ServiceLocator<IRoleController, RoleController>.Instance.GetUsersByRole(ArticleItem.PortalId, role.RoleName);
                if (users != null && users.Count > 0)
                {
                    foreach (var user in users)
                    {
                        // The dictionary only serves to skip repeated addresses. Each message is
                        // queued as soon as its address is first seen.
                        if (user != null && user.UserID > 0 && !string.IsNullOrEmpty(user.Email) && !maiList.ContainsKey(user.Email))
                        {
                            maiList.Add(user.Email, user.DisplayName);
                            EmailInfo EmailInfoItem = new EmailInfo();
                            if (Articles != null && Articles.Count > 0)
                            {
                                EmailInfoItem = CreateMailHtml(user.DisplayName, user.Email, Articles);
                            }
                            else
                            {
                                EmailInfoItem = CreateMailHtml(user.DisplayName, user.Email, ArticleItem);
                            }

                            MailScheduler.AssignMessage(EmailInfoItem);
                        }
                    }
                }
                // The count equals the number of distinct addresses mailed.
                SendMailCount = maiList.Count;
            }

            return SendMailCount;
        }


        #endregion



        /// <summary>
        /// 创建邮件的标题和内容
        /// </summary>
        /// <param name="NameTo">用户('订阅者'、‘角色用户’、'第一次发送角色用户'、'后来者加入的新角色用户')的 名称</param>
        /// <param name="EmailTo">用户('订阅者'、‘角色用户’、'第一次发送角色用户'、'后来者加入的新角色用户')的 邮箱</param>
        /// <returns></returns>
        public EmailInfo CreateMailHtml(string NameTo, string EmailTo, NorteNor_xBlog_Articles __ArticleItem)
        {
            // xBlogEmail is this same instance, retargeted at __ArticleItem. After the call,
            // ArticleItem and the URL fields describe this article.
            SubscribeEmail xBlogEmail = CreateEmail(__ArticleItem);

            EmailInfo emailInfoItem = new EmailInfo();
            // Message settings come from the live module settings here rather than from a stored
            // table.
            emailInfoItem.Settings = bpm.Settings;
            emailInfoItem.PushSettings();

            //邮件标题
            emailInfoItem.Subject = MailTemplate_Subject.ReplaceNoCase("[Title]", Common.RestoreEscape(__ArticleItem.Title));
            emailInfoItem.Subject = emailInfoItem.Subject.ReplaceNoCase("[Author]", xBlogEmail.Author);
            emailInfoItem.Subject = emailInfoItem.Subject.ReplaceNoCase("[Name]", NameTo);

            //邮件内容
            TemplateFormat userTF = new TemplateFormat(bpm);
            // The template is HTML-decoded, then placeholders are replaced in sequence. Inserted
            // text that contains a later placeholder is therefore replaced too.
            string HtmlBody = HttpUtility.HtmlDecode(MailTemplate_Content);
            HtmlBody = HtmlBody.ReplaceNoCase("[Title]", Common.RestoreEscape(__ArticleItem.Title));
            // Passes length 250, an empty suffix and false, the same arguments
            // ScheduleSubscribeEmail gives its own ViewSummary.
            HtmlBody = HtmlBody.ReplaceNoCase("[Summary]", Common.RestoreEscape(userTF.ViewSummary(__ArticleItem, 250, "", false)));
            HtmlBody = HtmlBody.ReplaceNoCase("[ContentText]", HttpUtility.HtmlDecode(__ArticleItem.ContentText));
            HtmlBody = HtmlBody.ReplaceNoCase("[ArticleUrl]", xBlogEmail.ArticleUrl);
            HtmlBody = HtmlBody.ReplaceNoCase("[Email]", EmailTo);
            HtmlBody = HtmlBody.ReplaceNoCase("[Name]", NameTo);
            HtmlBody = HtmlBody.ReplaceNoCase("[AuthorUrl]", xBlogEmail.AuthorUrl);
            HtmlBody = HtmlBody.ReplaceNoCase("[PublishTime]", xBlogEmail.ArticleItem.PublishTime.ToString());
            HtmlBody = HtmlBody.ReplaceNoCase("[Author]", xBlogEmail.Author);
            HtmlBody = HtmlBody.ReplaceNoCase("[WebSiteUrl]", xBlogEmail.WebSiteUrl);
            HtmlBody = HtmlBody.ReplaceNoCase("[WebSite]", xBlogEmail.WebSite);
            // The unsubscribe link depends on the recipient address, which is why the body is
            // built per recipient.
            HtmlBody = HtmlBody.ReplaceNoCase("[Unsubscribe]", CreateUnsubscribeUrl(EmailTo));
            HtmlBody = HtmlBody.ReplaceNoCase("[ThumbnailUrl]", xBlogEmail.ThumbnailUrl);
            HtmlBody = HtmlBody.ReplaceNoCase("[FeaturedImageUrl]", xBlogEmail.FeaturedImageUrl);

            // The attachment list is loaded and formatted only when the body contains
            // [AttachmentList], found without regard to case.
            if (HtmlBody.IndexOf("[AttachmentList]", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                StringBuilder attSB = new StringBuilder();
                // With no attachments, the placeholder is replaced by an empty string rather than
                // an empty list element.
                if (AttachmentList != null && AttachmentList.Count > 0)
                {
                    attSB.Append("<ul>").AppendLine();
                    foreach (var att in AttachmentList)
                    {
                        // Each item links to the attachment. It shows Name.FileExtension as the
                        // text, FileName as the tooltip and LastTime in italics; for Name report
                        // and extension pdf, the link text is report.pdf.
                        attSB.AppendFormat("<li><a href=\"{0}\" target=\"_blank\" title=\"{1}\">{2}.{3}</a> <i> {4}</i></li>"
                                           , userTF.ViewAttachment(att)
                                           , att.FileName
                                           , att.Name
                                           , att.FileExtension
                                           , att.LastTime
                                          ).AppendLine();
                    }
                    attSB.Append("</ul>").AppendLine();
                }
                HtmlBody = HtmlBody.ReplaceNoCase("[AttachmentList]", attSB.ToString());
            }


            emailInfoItem.Content = HtmlBody;
            emailInfoItem.MailTo = EmailTo;
            return emailInfoItem;
        }

        /// <summary>
        /// 创建用户与动态通知邮件的标题和内容
        /// </summary>
        /// <param name="NameTo">用户('订阅者'、‘角色用户’、'第一次发送角色用户'、'后来者加入的新角色用户')的 名称</param>
        /// <param name="EmailTo">用户('订阅者'、‘角色用户’、'第一次发送角色用户'、'后来者加入的新角色用户')的 邮箱</param>
        /// <param name="Articles">文章 列表</param>
        /// <returns></returns>
        public EmailInfo CreateMailHtml(string NameTo, string EmailTo, List<NorteNor_xBlog_Articles> Articles)
        {
            // A digest has one subject, in which only [ArticleCount] is replaced by the number of
            // articles. Its body is built from a page template plus a per-article item template.
            TemplateFormat userTF = new TemplateFormat(bpm);
            EmailInfo emailInfoItem = new EmailInfo();
            emailInfoItem.Settings = bpm.Settings;
            emailInfoItem.PushSettings();

            //邮件标题
            emailInfoItem.Subject = MailTemplate_ListSubject.ReplaceNoCase("[ArticleCount]", Articles.Count.ToString());

            //邮件内容模块HTML
            string HtmlBody = HttpUtility.HtmlDecode(MailTemplate_ListContent);

            //邮件内容文章循环列表HTML
            string ItemsHtml = HttpUtility.HtmlDecode(MailTemplate_ListContent_Items);

            StringBuilder ItemSB = new StringBuilder();

            // Page-level placeholders are filled once, from the first article's data. The site,
            // the list link and this recipient's unsubscribe link are the same for every article.
            bool isFrist = false;
            foreach (NorteNor_xBlog_Articles _ArticleItem in Articles)
            {
                // A separate SubscribeEmail per article leaves this instance's fields untouched.
                // The cost is the constructor's TemplateFormat lookups for every article and every
                // recipient.
                SubscribeEmail xBlogEmail = new SubscribeEmail(bpm, _ArticleItem);

                if (!isFrist)
                {
                    HtmlBody = HtmlBody.ReplaceNoCase("[ArticleListUrl]", xBlogEmail.ArticleListUrl);
                    HtmlBody = HtmlBody.ReplaceNoCase("[WebSiteUrl]", xBlogEmail.WebSiteUrl);
                    HtmlBody = HtmlBody.ReplaceNoCase("[WebSite]", xBlogEmail.WebSite);
                    HtmlBody = HtmlBody.ReplaceNoCase("[Unsubscribe]", CreateUnsubscribeUrl(EmailTo));
                    isFrist = true;
                }

                // Each item starts from a fresh copy of the item template, so one article's values
                // never carry into the next.
                string childHtml = ItemsHtml;
                childHtml = childHtml.ReplaceNoCase("[Title]", Common.RestoreEscape(_ArticleItem.Title));
                childHtml = childHtml.ReplaceNoCase("[Summary]", Common.RestoreEscape(userTF.ViewSummary(_ArticleItem, 250, "", false)));
                childHtml = childHtml.ReplaceNoCase("[ContentText]", HttpUtility.HtmlDecode(_ArticleItem.ContentText));
                childHtml = childHtml.ReplaceNoCase("[ArticleUrl]", xBlogEmail.ArticleUrl);
                childHtml = childHtml.ReplaceNoCase("[Email]", EmailTo);
                childHtml = childHtml.ReplaceNoCase("[Name]", NameTo);
                childHtml = childHtml.ReplaceNoCase("[AuthorUrl]", xBlogEmail.AuthorUrl);
                childHtml = childHtml.ReplaceNoCase("[PublishTime]", xBlogEmail.ArticleItem.PublishTime.ToString());
                childHtml = childHtml.ReplaceNoCase("[Author]", xBlogEmail.Author);
                childHtml = childHtml.ReplaceNoCase("[ThumbnailUrl]", xBlogEmail.ThumbnailUrl);
                childHtml = childHtml.ReplaceNoCase("[FeaturedImageUrl]", xBlogEmail.FeaturedImageUrl);
                ItemSB.Append(childHtml).AppendLine();

            }

            // All items, joined by line breaks, replace [ArticleList]. With an empty list the page
            // placeholders would stay unfilled; the SendMail callers pass only non-empty lists.
            emailInfoItem.Content = HtmlBody.ReplaceNoCase("[ArticleList]", ItemSB.ToString());
            emailInfoItem.MailTo = EmailTo;

            return emailInfoItem;
        }


        /// <summary>
        /// 退订URL
        /// </summary>
        /// <param name="_Email"></param>
        /// <returns></returns>
        public string CreateUnsubscribeUrl(string _Email)
        {
            string UnsubscribeUrl = Globals.NavigateURL();
            // With no address, the link is just the current page URL without a token.
            if (!string.IsNullOrEmpty(_Email))
            {
                // The address is encrypted with the same key text and Host.GUID that
                // ScheduleSubscribeEmail uses. It is then URL-encoded and passed as Email
                // alongside Token=Unsubscribe.
                UnsubscribeUrl = Globals.NavigateURL("", "Token=Unsubscribe", "Email=" + HttpUtility.UrlEncode(CryptionHelper.EncryptString1(_Email, "xBlog#Unsubscribe123" + DotNetNuke.Entities.Host.Host.GUID)));

                if (UnsubscribeUrl.ToLower().IndexOf("http://") < 0 && UnsubscribeUrl.ToLower().IndexOf("https://") < 0)
                {
                    UnsubscribeUrl = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(), UnsubscribeUrl, this.bpm.IsSSL ? "https" : "http");
                }
            }
            return UnsubscribeUrl;
        }




    }
}
