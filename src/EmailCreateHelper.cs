/*
 * Builds EmailInfo messages from an EmailTemplate by replacing bracketed tokens in its title and
 * body with values from a blog article or a subscription. Template and BaseModule must be set
 * before either CreateMailHtml overload is called, because both are dereferenced directly.
 * BaseModule supplies the site alias, portal name, mail settings and a TemplateFormat used for
 * URLs and display text. Each overload copies the module's settings into the message, fills the
 * subject and body, and sets the recipient. CreateSubscribeConfirmUrl produces the encrypted
 * confirmation link that the subscription mail embeds.
 */
using System;
using System.Web;

using System.Linq.Expressions;

using System.Net.Mime;
using NorteNor.Modules.xBlog;

namespace NorteNor.Modules.xBlog
{
    public class EmailCreateHelper
    {
        private EmailTemplate _Template;
        public EmailTemplate Template { get { return _Template; } set { _Template = value; } }

        private basePortalModule _BaseModule;
        public basePortalModule BaseModule
        {
            get { return _BaseModule; }
            set { _BaseModule = value; }
        }

        /// <summary>
        /// 创建发送个人的书面
        /// </summary>
        /// <param name="NameTo">要发送的姓名</param>
        /// <param name="EmailTo">要发送的Email</param>
        /// <param name="__ArticleItem">数据实体</param>
        /// <returns></returns>
        public EmailInfo CreateMailHtml(string NameTo, string EmailTo, NorteNor_xBlog_Articles __ArticleItem, bool IsHtml = true)
        {
            TemplateFormat TemplateFormat = new NorteNor.Modules.xBlog.TemplateFormat(BaseModule);

            string WebSiteUrl = BaseModule.PortalAlias.HTTPAlias;
            string webSite = BaseModule.PortalSettings.PortalName;
            // Already a full URL (TemplateFormat.ThumbnailUrl adds the site root).
            string ThumbnailUrl = TemplateFormat.ThumbnailUrl(__ArticleItem);
            // The thumbnail token becomes an img tag only when AdditionalPicture is above 0;
            // otherwise [ThumbnailUrl] is replaced with nothing.
            if (__ArticleItem.AdditionalPicture > 0)
            {
                ThumbnailUrl = string.Format("<img src=\"{0}\"/>", ThumbnailUrl);
            }
            else { ThumbnailUrl = string.Empty; }

            EmailInfo Mail = new EmailInfo();
            Mail.Settings = BaseModule.xBlog_Settings;
            Mail.PushSettings();

            Mail.Subject = NetHelper.ReplaceNoCase(Template.Title, "[Title]", Common.RestoreEscape(__ArticleItem.Title));

            // The stored body is HTML-decoded first, then the tokens are replaced one after
            // another. Text put in by an earlier replacement is searched by the later ones, so an
            // article body containing [Email] or [Name] gets those filled too.
            string Body = HttpUtility.HtmlDecode(Template.Body);
            Body = NetHelper.ReplaceNoCase(Body, "[Title]", Common.RestoreEscape(__ArticleItem.Title));
            Body = NetHelper.ReplaceNoCase(Body, "[Summary]", Common.RestoreEscape(TemplateFormat.ViewSummary(__ArticleItem, 250)));
            Body = NetHelper.ReplaceNoCase(Body, "[ContentText]", HttpUtility.HtmlDecode(__ArticleItem.ContentText));
            Body = NetHelper.ReplaceNoCase(Body, "[ArticleUrl]", TemplateFormat.GoUrl(__ArticleItem));
            Body = NetHelper.ReplaceNoCase(Body, "[EditUrl]", TemplateFormat.GoEditUrl(__ArticleItem));
            Body = NetHelper.ReplaceNoCase(Body, "[ArticleListUrl]", TemplateFormat.GoUrl());
            Body = NetHelper.ReplaceNoCase(Body, "[Email]", EmailTo);
            Body = NetHelper.ReplaceNoCase(Body, "[Name]", NameTo);
            Body = NetHelper.ReplaceNoCase(Body, "[AuthorUrl]", TemplateFormat.GoAuthorUrl(__ArticleItem.CreateUser));
            Body = NetHelper.ReplaceNoCase(Body, "[PublishTime]", __ArticleItem.PublishTime.ToString());
            Body = NetHelper.ReplaceNoCase(Body, "[Author]", TemplateFormat.ViewUser(__ArticleItem.CreateUser, "DisplayName"));
            Body = NetHelper.ReplaceNoCase(Body, "[WebSiteUrl]", WebSiteUrl);
            Body = NetHelper.ReplaceNoCase(Body, "[WebSite]", webSite);
            Body = NetHelper.ReplaceNoCase(Body, "[ThumbnailUrl]", ThumbnailUrl);
            // With IsHtml true the body is kept as the replacements produced it; with false it is
            // run through Common.ToHTML before becoming the content.
            if (IsHtml)
            {
                Mail.Content = Body;
            }
            else
            {
                Mail.Content = Common.ToHTML(Body);
            }

            Mail.MailTo = EmailTo;
            return Mail;
        }

        /// <summary>
        /// 创建邮件订阅对象–订阅确认
        /// </summary>
        /// <param name="NameTo"></param>
        /// <param name="EmailTo"></param>
        /// <param name="__Subscription"></param>
        /// <returns></returns>
        public EmailInfo CreateMailHtml(string NameTo, string EmailTo, NorteNor_xBlog_Subscription __Subscription, bool IsHtml = true)
        {
            TemplateFormat TemplateFormat = new NorteNor.Modules.xBlog.TemplateFormat(BaseModule);

            string WebSiteUrl = BaseModule.PortalAlias.HTTPAlias;
            string webSite = BaseModule.PortalSettings.PortalName;
            string direct = string.Format("{1}://{0}", WebHelper.GetHomeUrl(), NetHelper.IIF(BaseModule.IsSSL, "https", "http"));
            // The address used for [HostEmail] comes from the xBlog_SenderEmail module setting,
            // with the host email passed as the fallback.
            string HostEmail=BaseModule.ViewSettingT<string>("xBlog_SenderEmail",DotNetNuke.Entities.Host.Host.HostEmail);

            EmailInfo Mail = new EmailInfo();
            Mail.Settings = BaseModule.xBlog_Settings;
            Mail.PushSettings();

            Mail.Subject = NetHelper.ReplaceNoCase(Template.Title, "[Name]", NameTo);
            Mail.Subject = NetHelper.ReplaceNoCase(Mail.Subject, "[Email]", EmailTo);

            string Body = HttpUtility.HtmlDecode(Template.Body);
            Body = NetHelper.ReplaceNoCase(Body, "[Email]", EmailTo);
            Body = NetHelper.ReplaceNoCase(Body, "[Name]", NameTo);
            Body = NetHelper.ReplaceNoCase(Body, "[PageUrl]", TemplateFormat.GoUrl());
            // The confirmation link is built from the subscription ID; an ID of 0 or less yields a
            // link to the current page with no token.
            Body = NetHelper.ReplaceNoCase(Body, "[ConfirmUrl]", CreateSubscribeConfirmUrl(__Subscription.ID));
            Body = NetHelper.ReplaceNoCase(Body, "[HostEmail]", HostEmail);
            Body = NetHelper.ReplaceNoCase(Body, "[Time]", xUserTime.LocalTime(__Subscription.LastTime).ToString());
            if (IsHtml)
            {
                Mail.Content = Body;
            }
            else
            {
                Mail.Content = Common.ToHTML(Body);
            }

            Mail.MailTo = EmailTo;
            return Mail;
        }

        /// <summary>
        /// 创建订阅确认链接
        /// </summary>
        /// <param name="SubscribeID"></param>
        /// <returns></returns>
        public string CreateSubscribeConfirmUrl(int SubscribeID)
        {
            // Starts as the current page's URL, which is returned unchanged when SubscribeID is 0
            // or negative.
            string myReturn = DotNetNuke.Common.Globals.NavigateURL();
            if (SubscribeID > 0)
            {
                // The ID is encrypted with a key made of a fixed string plus the host GUID, then
                // URL-encoded so the encrypted text survives as a query value. The
                // Token=SubscribeConfirm handler must decrypt with the same key, so links already
                // sent stop working if the host GUID changes.
                myReturn = DotNetNuke.Common.Globals.NavigateURL("", "Token=SubscribeConfirm", "SubscribeID=" + HttpUtility.UrlEncode(CryptionHelper.EncryptString1(SubscribeID.ToString(), "SUBSCRIBE_KEY_PLACEHOLDER" + DotNetNuke.Entities.Host.Host.GUID)));
                if (myReturn.ToLower().IndexOf("http://") < 0 && myReturn.ToLower().IndexOf("https://") < 0)
                {
                    myReturn = string.Format("{2}://{0}{1}",WebHelper.GetHomeUrl(),myReturn,NetHelper.IIF(BaseModule.IsSSL,"https","http"));
                }
            }
            return myReturn;
        }
    }
}
