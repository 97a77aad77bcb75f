/*
 * One mail (EmailInfo) and the background sender that mails queued messages one after another
 * (MailScheduler).
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using DotNetNuke.Entities.Host;
using DotNetNuke.Services.Exceptions;

namespace NorteNor.Modules.xBlog
{
    public class EmailInfo
    {
        public EmailInfo() { }

        public EmailInfo(string MailTo, string Content, string Subject)
        {
            this.MailTo = MailTo;
            this.Content = Content;
            this.Subject = Subject;
        }

        public EmailInfo(string MailTo, string Content, string Subject, string MailFrom, Hashtable Settings) : this(MailTo, Content, Subject)
        {
            this.MailFrom = MailFrom;
            this.Settings = Settings;
        }

        public string MailTo { get; set; }
        public string MailFrom { get; set; }
        public string MailCC { get; set; }
        public string MailBCC { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public string Attachments { get; set; }
        public Hashtable Settings { get; set; } = new Hashtable();
        public string SMTPServer { get; set; }
        public string SMTPAuthentication { get; set; }
        public string SMTPUsername { get; set; }
        public string SMTPPassword { get; set; }

        /// <summary>
        /// SMTP server and account of the host.
        /// </summary>
        public void PushSettings()
        {
            SMTPServer = HostSettings.GetHostSetting("SMTPServer");
            SMTPAuthentication = HostSettings.GetHostSetting("SMTPAuthentication");
            SMTPUsername = HostSettings.GetHostSetting("SMTPUsername");
            SMTPPassword = HostSettings.GetHostSetting("SMTPPassword");
        }

        /// <summary>
        /// A copy to queue, so a caller may fill this one again for its next mail.
        /// </summary>
        public EmailInfo Copy()
        {
            return (EmailInfo)MemberwiseClone();
        }
    }

    public static class MailScheduler
    {
        private static readonly ConcurrentQueue<EmailInfo> queue = new ConcurrentQueue<EmailInfo>();
        private static readonly object sync = new object();
        private static Thread worker;

        /// <summary>
        /// Queue a copy of a mail for the sender thread; returns the number waiting.
        /// </summary>
        public static int AssignMessage(EmailInfo Mail)
        {
            queue.Enqueue(Mail.Copy());
            Start();
            return queue.Count;
        }

        public static void Start()
        {
            lock (sync)
            {
                if (worker != null && worker.IsAlive) return;
                worker = new Thread(Work) { IsBackground = true, Priority = ThreadPriority.BelowNormal };
                worker.Start();
            }
        }

        private static void Work()
        {
            while (true)
            {
                EmailInfo mail;
                while (queue.TryDequeue(out mail))
                {
                    try { NetHelper.SendMail(mail); }
                    catch (Exception exc) { Exceptions.LogException(exc); }
                }
                Thread.Sleep(1000);
            }
        }
    }
}
