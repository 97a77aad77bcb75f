/*
 * Scheduled job that mails subscribers about articles whose publish time has come and that were
 * not mailed yet (SendSubscribe 0), for every module with a saved mail template and subscription
 * mail switched on. The job is registered by type and assembly name.
 */
using System;
using System.Collections;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Scheduling;

namespace NorteNor.Modules.xBlog
{
    public class SubscriptionNotifyScheduler : SchedulerClient
    {
        public SubscriptionNotifyScheduler(ScheduleHistoryItem objScheduleHistoryItem) : base()
        {
            this.ScheduleHistoryItem = objScheduleHistoryItem;
        }

        public override void DoWork()
        {
            try
            {
                Progressing();
                int count = SendMails();
                ScheduleHistoryItem.Succeeded = true;
                ScheduleHistoryItem.AddLogNote(string.Format("Subscription mail sent for {0} article(s).", count));
            }
            catch (Exception exc)
            {
                ScheduleHistoryItem.Succeeded = false;
                ScheduleHistoryItem.AddLogNote("Subscription mail failed." + exc.ToString());
                Errored(ref exc);
                Exceptions.LogException(exc);
            }
        }

        /// <summary>
        /// Returns the number of articles mailed.
        /// </summary>
        public int SendMails()
        {
            int count = 0, total;
            foreach (NorteNor_xBlog_Template template in Entity<NorteNor_xBlog_Template>.FindAll(new QueryParam(), out total))
            {
                Hashtable settings = new ModuleController().GetModuleSettings(template.ModuleId);
                if (!settings.Get<bool>("xBlog_SubscribeEmail", true)) continue;

                QueryParam qp = new QueryParam();
                qp.Where.Add(new SearchParam("ModuleId", template.ModuleId, SearchType.Equal));
                qp.Where.Add(new SearchParam("Status", (int)EnumArticleStatus.Published, SearchType.Equal));
                qp.Where.Add(new SearchParam("SendSubscribe", 0, SearchType.Equal));
                qp.Where.Add(new SearchParam("PublishTime", xUserTime.UtcTime(), SearchType.LtEqual));
                foreach (NorteNor_xBlog_Articles article in Entity<NorteNor_xBlog_Articles>.FindAll(qp, out total))
                {
                    new ScheduleSubscribeEmail { ArticleItem = article, EmailTemplate = template, ModuleSettings = settings }.SendMail();
                    article.SendSubscribe = 1;
                    article.Update();
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Create the schedule item when missing, then switch it on or off.
        /// </summary>
        public static void UpdateScheduler(bool Enabled, string Name)
        {
            string type = string.Format("{0},{1}", typeof(SubscriptionNotifyScheduler).FullName, typeof(SubscriptionNotifyScheduler).Assembly.GetName().Name);
            ScheduleItem item = SchedulingProvider.Instance().GetSchedule(type, Null.NullString);
            if (item == null || item.ScheduleID <= 0)
            {
                item = new ScheduleItem
                {
                    TypeFullName = type,
                    TimeLapse = 10,
                    TimeLapseMeasurement = "m",
                    RetryTimeLapse = 30,
                    RetryTimeLapseMeasurement = "m",
                    RetainHistoryNum = 10,
                    CatchUpEnabled = false,
                    ObjectDependencies = "xBlog_" + Name
                };
                item.ScheduleID = SchedulingProvider.Instance().AddSchedule(item);
            }
            item.FriendlyName = "xBlog " + Name + " Schedule";
            item.Enabled = Enabled;
            SchedulingProvider.Instance().UpdateSchedule(item);
        }
    }
}
