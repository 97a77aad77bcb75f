/*
 * Sends a single notification to the address of one subscription record. SendMail passes the
 * template and module to an EmailCreateHelper and builds the message for the subscriber's name and
 * email, in HTML or plain form according to Template.IsHtml. It then queues the message with
 * MailScheduler. Template, BaseModule and Subscription must be set first.
 */
using System.Web;
using DotNetNuke.Entities.Modules;

namespace NorteNor.Modules.xBlog
{
    public class SubscribeNotificationEamil
    {
        private EmailTemplate _Template;
        private basePortalModule _BaseModule;
        private NorteNor_xBlog_Subscription _Subscription;

        #region 属性
        public EmailTemplate Template
        {
            get { return _Template; }
            set { _Template = value;  }
        }

        public basePortalModule BaseModule
        {
            get { return _BaseModule; }
            set { _BaseModule = value; }
        }

        public NorteNor_xBlog_Subscription Subscription
        {
            get { return _Subscription; }
            set { _Subscription = value; }
        }
        #endregion

        #region 发送邮件

        public void SendMail()
        {
            EmailCreateHelper sne = new EmailCreateHelper();
            sne.Template = Template;
            sne.BaseModule = BaseModule;
            EmailInfo EmailInfoItem = sne.CreateMailHtml(Subscription.SubscriptionName, Subscription.SubscriptionEmail, Subscription, Template.IsHtml);
            MailScheduler.AssignMessage(EmailInfoItem);
        }

        #endregion

    }
}
