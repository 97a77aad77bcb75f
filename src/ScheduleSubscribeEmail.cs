/*
 * Sends the new-article notice to every active subscriber of an article's module, taking the
 * template and URLs from stored module settings rather than a page. SendMail queries the
 * subscriptions whose time window contains the current UTC time and expands role subscriptions
 * into member addresses. It then removes unsubscribed addresses and hands one message per
 * remaining address to MailScheduler. CreateMailHtml fills the subject and body placeholders for
 * one recipient, using CreateUnsubscribeUrl, CreateThumbnailUrl and ViewSummary. ArticleItem,
 * EmailTemplate and ModuleSettings must all be set before SendMail is called.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;

using DotNetNuke.Framework;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Security;
using DotNetNuke.Security.Roles;

#endregion

namespace NorteNor.Modules.xBlog
{
    public class ScheduleSubscribeEmail
    {
        RoleController rc = new RoleController();

        protected NorteNor_xBlog_Articles _ArticleItem;
        protected NorteNor_xBlog_Template _EmailTemplate;
        /// <summary>
        /// Each key is read through Get&lt;string&gt; with an empty-string default. The same table
        /// is also passed to each outgoing message as its Settings.
        /// </summary>
        protected Hashtable _ModuleSettings;

        /// <summary>
        /// 文章信息
        /// </summary>
        public NorteNor_xBlog_Articles ArticleItem
        {
            get { return _ArticleItem; }
            set { _ArticleItem = value; }
        }
 
        /// <summary>
        /// 邮件模板
        /// </summary>
        public NorteNor_xBlog_Template EmailTemplate
        {
            get { return _EmailTemplate; }
            set { _EmailTemplate = value; }
        }

        /// <summary>
        /// 模块参数
        /// </summary>
        public Hashtable ModuleSettings
        {
            get { return _ModuleSettings; }
            set { _ModuleSettings = value; }
        }



        public int SendMail()
        {
            int SendMailCount = 0;

            //查询条件：选择(Status="激活")的邮件订阅者、且当前时间在(StartTime 和 EndTime)的之间
            QueryParam Params = new QueryParam();
            int SubscriptionCount = 0;
            // The query is limited by four conditions: the article's module, Status 1, StartTime
            // at or before now, and EndTime at or after now. Both times are compared with the UTC
            // time from xUserTime.
            Params.Where.Add(new SearchParam("ModuleId", ArticleItem.ModuleId, SearchType.Equal));
            Params.Where.Add(new SearchParam("Status", 1, SearchType.Equal));
            Params.Where.Add(new SearchParam("StartTime", xUserTime.UtcTime(), SearchType.LtEqual));
            Params.Where.Add(new SearchParam("EndTime", xUserTime.UtcTime(), SearchType.GtEqual));
            var Subscriptions = Entity<NorteNor_xBlog_Subscription>.FindAll(Params, out SubscriptionCount);

            Dictionary<string, string> maiList = new Dictionary<string, string>();
            List<string> UnsubEmailList = new List<string>();

            foreach(var item in Subscriptions)
            {
                // A Role subscription with a negative role ID matches neither this branch nor the
                // Unsubscribe one. It falls to the else branch and is treated as a direct address
                // subscription.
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
                                // Addresses are dictionary keys, so each is mailed once and the
                                // first name seen for it is kept. The default comparer is
                                // case-sensitive, so addresses differing only in letter case count
                                // as different recipients.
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
                // This runs after the whole loop, so an unsubscribe record removes an address
                // whatever order the records arrived in. The match is exact, including letter
                // case.
                if(maiList.ContainsKey(email))
                {
                    maiList.Remove(email);
                }
            }


            // The returned count is the number of messages queued, taken after duplicates and
            // unsubscribed addresses are removed. It is zero when nobody qualifies.
            SendMailCount = maiList.Count;
            foreach (var item in maiList)
            {
                EmailInfo EmailInfoItem = new EmailInfo();
                EmailInfoItem = CreateMailHtml(item.Value, item.Key);

                MailScheduler.AssignMessage(EmailInfoItem);
            }

            return SendMailCount;
        }

        #region 创建邮件的标题和内容


        /// <summary>
        /// 创建邮件的标题和内容
        /// </summary>
        /// <param name="NameTo">用户('订阅者'、‘角色用户’、'第一次发送角色用户'、'后来者加入的新角色用户')的 名称</param>
        /// <param name="EmailTo">用户('订阅者'、‘角色用户’、'第一次发送角色用户'、'后来者加入的新角色用户')的 邮箱</param>
        /// <returns></returns>
        public EmailInfo CreateMailHtml(string NameTo, string EmailTo)
        {
            EmailInfo emailInfoItem = new EmailInfo();
            emailInfoItem.Settings = ModuleSettings;
            emailInfoItem.PushSettings();

            // Every setting defaults to an empty string. An empty or whitespace
            // RedirectArticleService leaves the article link empty.
            string RedirectArticleService = ModuleSettings.Get<string>("RedirectArticleService", "");
            string Author = UserController.GetUserById(ArticleItem.PortalId, ArticleItem.CreateUser)?.DisplayName;
            string WebSiteName = ModuleSettings.Get<string>("WebSiteName", "");
            string WebSiteUrl = ModuleSettings.Get<string>("WebSiteUrl", "");

            string ArticleListUrl = (!RedirectArticleService.IsNullOrWhiteSpace()) ? RedirectArticleService + "0" : "";
            // The article link is the service text with the article ID appended directly; for
            // service text S and ID 42 it is S42.
            string ArticleUrl = (!RedirectArticleService.IsNullOrWhiteSpace()) ? RedirectArticleService + "" + ArticleItem.ID : "";

            // No author link is built here, so any [AuthorUrl] placeholder is replaced with an
            // empty string.
            string AuthorUrl = string.Empty;

            //邮件标题
            emailInfoItem.Subject = EmailTemplate.SubscriptionSubject.ReplaceNoCase("[Title]", Common.RestoreEscape(ArticleItem.Title));
            emailInfoItem.Subject = emailInfoItem.Subject.ReplaceNoCase("[Author]", Author);
            emailInfoItem.Subject = emailInfoItem.Subject.ReplaceNoCase("[Name]", NameTo);

            //邮件内容
            string HtmlBody = HttpUtility.HtmlDecode(EmailTemplate.SubscriptionTemplate);
            // Replacements run in sequence, so inserted text can itself be substituted later. For
            // example, a title or content containing [Email] or [Name] is replaced by a later
            // step.
            HtmlBody = HtmlBody.ReplaceNoCase("[Title]", Common.RestoreEscape(ArticleItem.Title));
            // Passes length 250, an empty suffix and isLostHTML false. Any HTML in a stored
            // Summary is therefore kept, while text taken from ContentText is stripped.
            HtmlBody = HtmlBody.ReplaceNoCase("[Summary]", Common.RestoreEscape(ViewSummary(ArticleItem, 250, "", false)));
            // Content is HTML-decoded before insertion, as the template itself is.
            HtmlBody = HtmlBody.ReplaceNoCase("[ContentText]", HttpUtility.HtmlDecode(ArticleItem.ContentText));
            HtmlBody = HtmlBody.ReplaceNoCase("[ArticleUrl]", ArticleUrl);
            HtmlBody = HtmlBody.ReplaceNoCase("[Email]", EmailTo);
            HtmlBody = HtmlBody.ReplaceNoCase("[Name]", NameTo);
            HtmlBody = HtmlBody.ReplaceNoCase("[AuthorUrl]", AuthorUrl);
            HtmlBody = HtmlBody.ReplaceNoCase("[PublishTime]", ArticleItem.PublishTime.ToString());
            HtmlBody = HtmlBody.ReplaceNoCase("[Author]", Author);
            HtmlBody = HtmlBody.ReplaceNoCase("[WebSiteUrl]", WebSiteUrl);
            HtmlBody = HtmlBody.ReplaceNoCase("[WebSite]", WebSiteName);
            // Each recipient gets an unsubscribe link built from their own address, which is why
            // the body is created per recipient rather than once.
            HtmlBody = HtmlBody.ReplaceNoCase("[Unsubscribe]", CreateUnsubscribeUrl(EmailTo));


            // A positive AdditionalPicture is treated as a picture ID. Otherwise both image
            // placeholders are replaced with empty strings.
            if (ArticleItem.AdditionalPicture > 0)
            {
                // Both images use the same picture ID and differ only in the requested size: 200
                // by 200 for the thumbnail, 500 by 500 for the featured image.
                HtmlBody = HtmlBody.ReplaceNoCase("[ThumbnailUrl]", "<img src=\"" + CreateThumbnailUrl(ArticleItem, 200, 200, "AUTO") + "\" alt=\"\" style=\"max-width:100%;\"  />");
                HtmlBody = HtmlBody.ReplaceNoCase("[FeaturedImageUrl]", "<img src=\"" + CreateThumbnailUrl(ArticleItem, 500, 500, "AUTO") + "\" alt=\"\" style=\"max-width:100%;\"  />");
            }
            else
            {
                HtmlBody = HtmlBody.ReplaceNoCase("[ThumbnailUrl]", "");
                HtmlBody = HtmlBody.ReplaceNoCase("[FeaturedImageUrl]", "");
            }

            emailInfoItem.Content = HtmlBody;
            emailInfoItem.MailTo = EmailTo;

            return emailInfoItem;
        }


        #endregion

        #region 退订URL
        public string CreateUnsubscribeUrl(string _Email)
        {
            // The unsubscribe token is the address encrypted with a key made secret by the
            // installation's GUID, then URL-encoded. The receiving page must decrypt it with the
            // same key, so the key must not change on its own.
            return ModuleSettings.Get<string>("RedirectUnsubscribeService", "") + HttpUtility.UrlEncode(CryptionHelper.EncryptString1(_Email, "xBlog#Unsubscribe123" + DotNetNuke.Entities.Host.Host.GUID));
        }

        #endregion

        #region 缩略图URL操作

       
        /// <summary>
        /// 创建缩略图
        /// </summary>
        /// <param name="DataItem"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public string CreateThumbnailUrl(NorteNor_xBlog_Articles DataItem, int width = 200, int height = 200, string mode = "AUTO")
        {
            // The parameters are appended with a leading ampersand, so the configured
            // ThumbnailUrlService must already end inside a query string. With service text S and
            // picture 7, the default call gives S&mode=AUTO&ID=7&width=200&height=200.
            return string.Format("{0}&mode={1}&ID={2}&width={3}&height={4}"
                    , ModuleSettings.Get<string>("ThumbnailUrlService", "")
                    , mode
                    , DataItem.AdditionalPicture
                    , width
                    , height
                    );
        }


        /// <summary>
        /// Same URL shape as the article overload, but the ID is the multimedia item's own ID
        /// rather than an article's cover reference.
        /// </summary>
        public string CreateThumbnailUrl(NorteNor_xBlog_Multimedia PhotoItem, int width = 200, int height = 200, string mode = "AUTO")
        {
            return string.Format("{0}&mode={1}&ID={2}&width={3}&height={4}"
                    , ModuleSettings.Get<string>("ThumbnailUrlService", "")
                    , mode
                    , PhotoItem.ID
                    , width
                    , height
                    );
        }


        #endregion

        #region 摘要

        public string ViewSummary(NorteNor_xBlog_Articles DataItem, int Length, string Suffix, bool isLostHTML = true)
        {
            string strResult = string.Empty;
            // A Length of zero or less returns an empty string without reading the article.
            if (Length > 0)
            {

                // Summary takes priority, and its HTML is stripped only when isLostHTML is true.
                // ContentText is used only when Summary is empty, and its HTML is always stripped.
                if (!string.IsNullOrEmpty(DataItem.Summary))
                {
                    strResult = DataItem.Summary;

                    if (isLostHTML)
                        strResult = Common.LostHTML(DataItem.Summary);

                    strResult = WebHelper.leftx(strResult, Length, Suffix);

                }
                else if (!string.IsNullOrEmpty(DataItem.ContentText))
                {
                    strResult = Common.LostHTML(DataItem.ContentText);
                    strResult = WebHelper.leftx(strResult, Length, Suffix);

                }

            }
            // Decoding happens last, after truncation, so entities are still in encoded form while
            // leftx measures the text.
            return HttpUtility.HtmlDecode(strResult);
        }
        #endregion



    }
}
