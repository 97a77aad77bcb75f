/*
 * Sends notification emails through the platform's Mail service, filling in the sender and
 * delivery settings. The two convenience overloads wrap their arguments in an EmailInfo and pass
 * it to SendMail(EmailInfo). That method resolves the sender, then picks one of four platform
 * SendMail calls based on the host SSL flag and whether attachments are present. A
 * case-insensitive string replace helper sits alongside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text;
using DotNetNuke.Entities.Host;
using DotNetNuke.Services.Mail;

namespace NorteNor.Modules.xBlog
{
    public class NetHelper
    {

        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="content"></param>
        /// <param name="toemail"></param>
        /// <param name="mailFrom"></param>
        /// <returns></returns>
        public static string SendMail(string subject, string content, string toemail, string mailFrom, Hashtable settings)
        {
            // Only packs the arguments into an EmailInfo; sender resolution and sending happen in
            // SendMail(EmailInfo).
            EmailInfo mailInfo = new EmailInfo(toemail, content, subject, mailFrom, settings);
            return SendMail(mailInfo);
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="content"></param>
        /// <param name="toemail"></param>
        /// <returns></returns>
        public static string SendMail(string subject, string content, string toemail)
        {
            EmailInfo mailInfo = new EmailInfo(toemail, content, subject);
            return SendMail(mailInfo);
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="mailInfo"></param>
        /// <returns></returns>
        public static string SendMail(EmailInfo mailInfo)
        {
            Hashtable settings = mailInfo.Settings;
            // The value comes from the host's SMTP SSL setting. It decides which pair of platform
            // overloads is used, and in that pair it is passed as the last argument.
            bool bUseEmailDigest = Host.EnableSMTPSSL;
            String blogSenderEmail = null;
            // The module's xBlog_SenderEmail setting is used when present and non-blank; otherwise
            // the host email is the sender.
            if ((settings["xBlog_SenderEmail"] != null) && (!string.IsNullOrEmpty(settings["xBlog_SenderEmail"].ToString())))
            {
                blogSenderEmail = Convert.ToString(settings["xBlog_SenderEmail"]);
            }
            else
            {
                blogSenderEmail = Host.HostEmail;
            }

            List<Attachment> attachmentList = new List<Attachment>();

            // A MailFrom set on the EmailInfo overrides both the module setting and the host
            // email.
            var sMailFrom = string.IsNullOrEmpty(mailInfo.MailFrom) ? blogSenderEmail : mailInfo.MailFrom;
            string strResult = null;
            // With no recipient, nothing is sent and null is returned.
            if (!string.IsNullOrEmpty(mailInfo.MailTo))
            {
                if (bUseEmailDigest)
                {
                    // An attachments string is passed through as given, while the no-attachment
                    // branch passes an empty attachment list and an extra empty string.
                    if (!string.IsNullOrEmpty(mailInfo.Attachments))
                    {
                        strResult = DotNetNuke.Services.Mail.Mail.SendMail(
                            sMailFrom,
                            mailInfo.MailTo,
                            mailInfo.MailCC,
                            mailInfo.MailBCC,
                            DotNetNuke.Services.Mail.MailPriority.Normal,
                            mailInfo.Subject,
                            MailFormat.Html,
                            Encoding.UTF8,
                            mailInfo.Content,
                            mailInfo.Attachments,
                            mailInfo.SMTPServer,
                            mailInfo.SMTPAuthentication,
                            mailInfo.SMTPUsername,
                            mailInfo.SMTPPassword,
                            bUseEmailDigest);
                    }
                    else
                    {
                        strResult = DotNetNuke.Services.Mail.Mail.SendMail(
                            sMailFrom,
                            mailInfo.MailTo,
                            mailInfo.MailCC,
                            mailInfo.MailBCC,
                            "",
                            DotNetNuke.Services.Mail.MailPriority.Normal,
                            mailInfo.Subject,
                            MailFormat.Html,
                            Encoding.UTF8,
                            mailInfo.Content,
                            new List<Attachment>(),
                            mailInfo.SMTPServer,
                            mailInfo.SMTPAuthentication,
                            mailInfo.SMTPUsername,
                            mailInfo.SMTPPassword,
                            bUseEmailDigest);
                    }
                }
                else
                {
                    // These calls use the same overload as above, with the SSL flag false.
                    if (!string.IsNullOrEmpty(mailInfo.Attachments))
                    {
                        strResult = DotNetNuke.Services.Mail.Mail.SendMail(
                            sMailFrom,
                            mailInfo.MailTo,
                            mailInfo.MailCC,
                            mailInfo.MailBCC,
                            DotNetNuke.Services.Mail.MailPriority.Normal,
                            mailInfo.Subject,
                            MailFormat.Html,
                            Encoding.UTF8,
                            mailInfo.Content,
                            mailInfo.Attachments, //attachments
                            mailInfo.SMTPServer,
                            mailInfo.SMTPAuthentication,
                            mailInfo.SMTPUsername,
                            mailInfo.SMTPPassword,
                            bUseEmailDigest);
                    }
                    else
                    {
                        strResult = DotNetNuke.Services.Mail.Mail.SendMail(
                            sMailFrom,
                            mailInfo.MailTo,
                            mailInfo.MailCC,
                            mailInfo.MailBCC,
                            DotNetNuke.Services.Mail.MailPriority.Normal,
                            mailInfo.Subject,
                            MailFormat.Html,
                            Encoding.UTF8,
                            mailInfo.Content,
                            "", //attachments
                            mailInfo.SMTPServer,
                            mailInfo.SMTPAuthentication,
                            mailInfo.SMTPUsername,
                            mailInfo.SMTPPassword,
                            bUseEmailDigest);
                    }
                }
            }
            // 返回出错信息
            return strResult;
        }

        /// <summary>
        /// inline if
        /// </summary>
        public static string IIF(bool Condition, string TrueValue, string FalseValue)
        {
            return Condition ? TrueValue : FalseValue;
        }

        /// <summary>
        /// 不区分大小写的替换
        /// </summary>
        /// <param name="realaceValue"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public static string ReplaceNoCase(string realaceValue, string oldValue, string newValue)
        {
            // Replaces every match, counting from character 1 with no limit (-1), and compares as
            // text so case is ignored; e.g. ("Hello HELLO", "hello", "Hi") gives "Hi Hi".
            return Microsoft.VisualBasic.Strings.Replace(realaceValue, oldValue, newValue, 1, -1, Microsoft.VisualBasic.CompareMethod.Text);
        }
    }
}
