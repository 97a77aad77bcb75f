/*
 * Runs the RSS feed import as a DotNetNuke scheduled task and manages the schedule entry that
 * triggers it. The scheduler calls DoWork, which reports progress, hands the task to
 * RssFeeds.ImportRssFeedToDB, and records success or failure in the history item. UpdateScheduler
 * finds the entry by this class's type name and assembly name, creates it with AddScheduler when
 * it is absent, and then writes the given interval, retry, history and enabled values through
 * UpdateSchedule.
 */
using System;
using System.Data.SqlClient;

using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Scheduling;

using DotNetNuke.Common.Utilities;
using DotNetNuke.Instrumentation;

namespace NorteNor.Modules.xBlog
{
    public class RSSFeedSchedule : SchedulerClient
    {
        public RSSFeedSchedule()
            : base()
        {
        }

        /// <summary>
        /// This constructor stores the history item that DoWork later writes its result and notes
        /// into.
        /// </summary>
        public RSSFeedSchedule(ScheduleHistoryItem objScheduleHistoryItem)
            : base()
        {
            this.ScheduleHistoryItem = objScheduleHistoryItem;
        }

        public override void DoWork()
        {
            try
            {
                //notification that the event is progressing (write to log)
                Progressing();
                //update of Get RSS Feed
                GetRssFeeds();

                // Success is recorded only after the import returns without throwing.
                ScheduleHistoryItem.Succeeded = true; //REQUIRED
                ScheduleHistoryItem.AddLogNote("RSSFeed Get completed.");

            }
            catch (Exception exc) //REQUIRED
            {
                // An exception from the import marks the run as failed, adds the exception text to
                // the history note, reports through Errored and is logged, but it is not rethrown.
                ScheduleHistoryItem.Succeeded = false; //REQUIRED
                ScheduleHistoryItem.AddLogNote("RSSFeed Get failed." + exc.ToString());//OPTIONAL
                Errored(ref exc);  //REQUIRED
                Exceptions.LogException(exc); //OPTIONAL
            }
        }

        /// <summary>
        /// 取链接更新
        /// </summary>
        private void GetRssFeeds()
        {
            RssFeeds rssFeeds = new RssFeeds();

            // Status is set before and after the import, and an exception skips the second
            // message.
            this.Status = "Import rss to DB Starting.";

            rssFeeds.ImportRssFeedToDB(this);

            this.Status = "Import rss to DB Successfully.";

            ScheduleHistoryItem.Succeeded = true;
        }


        #region Schedule Provider
        /// <summary>
        /// 检查计划服务,不存在时创建,然后更新
        /// </summary>       
        public void UpdateScheduler(bool Schedule_Enabled, int Schedule_TimeLapse, int Schedule_RetryFrequency, int Schedule_History, basePortalModule bpm)
        {
            // The lookup key must equal the TypeFullName that AddScheduler and UpdateSchedule
            // write, or each call would add another schedule entry.
            ScheduleItem item = SchedulingProvider.Instance().GetSchedule(string.Format("{0},{1}", "NorteNor.Modules.xBlog.RSSFeedSchedule", this.GetType().Assembly.GetName().Name), Null.NullString);
            if (item == null || item.ScheduleID <= 0)
            {
                //创建计划服务
                int _schedID = AddScheduler(Schedule_Enabled, Schedule_TimeLapse, Schedule_RetryFrequency, Schedule_History);

                // Reloads the new entry by its ID so the update below runs on the stored item,
                // which means a freshly created entry is written twice.
                item = SchedulingProvider.Instance().GetSchedule(_schedID);
            }

            if (item != null && item.ScheduleID > 0)
            {
                UpdateSchedule(item, Schedule_Enabled, Schedule_TimeLapse, Schedule_RetryFrequency, Schedule_History);
            }
        }

        public int AddScheduler(bool Schedule_Enabled, int Schedule_TimeLapse, int Schedule_RetryFrequency, int Schedule_History)
        {
            ScheduleItem item = new ScheduleItem();
            item.FriendlyName = "xBlog RSSFeed Schedule";
            item.TypeFullName = string.Format("{0},{1}", "NorteNor.Modules.xBlog.RSSFeedSchedule", this.GetType().Assembly.GetName().Name);
            item.TimeLapse = Schedule_TimeLapse;
            // TimeLapse is in hours and RetryTimeLapse is in minutes. For example, TimeLapse 6
            // with RetryFrequency 15 runs every 6 hours and retries 15 minutes after a failure.
            // With CatchUpEnabled false, missed runs are not repeated.
            item.TimeLapseMeasurement = "h";
            item.RetryTimeLapse = Schedule_RetryFrequency;
            item.RetryTimeLapseMeasurement = "m";
            item.RetainHistoryNum = Schedule_History;
            item.CatchUpEnabled = false;
            item.Enabled = Schedule_Enabled;
            item.ObjectDependencies = "xBlog_RSSFeedSchedule";



            return AddScheduler(item);
        }

        public int AddScheduler(ScheduleItem item)
        {
            return SchedulingProvider.Instance().AddSchedule(item);
        }

        /// <summary>
        /// An updated existing scheduler
        /// </summary>
        /// <param name="item"></param>
        public void UpdateSchedule(ScheduleItem item, bool Schedule_Enabled, int Schedule_TimeLapse, int Schedule_RetryFrequency, int Schedule_History)
        {
            // Overwrites the same fields AddScheduler sets, so values changed elsewhere are
            // replaced by the arguments.
            item.TypeFullName = string.Format("{0},{1}", "NorteNor.Modules.xBlog.RSSFeedSchedule", this.GetType().Assembly.GetName().Name);
            item.FriendlyName = "xBlog RSSFeed Schedule";
            item.TimeLapse = Schedule_TimeLapse;
            item.TimeLapseMeasurement = "h";
            item.RetryTimeLapse = Schedule_RetryFrequency;
            item.RetryTimeLapseMeasurement = "m";
            item.RetainHistoryNum = Schedule_History;
            item.CatchUpEnabled = false;
            item.Enabled = Schedule_Enabled;
            item.ObjectDependencies = "xBlog_RSSFeedSchedule";
            UpdateSchedule(item);
        }

        /// <summary>
        /// An updated existing scheduler
        /// </summary>
        /// <param name="item"></param>
        public void UpdateSchedule(ScheduleItem item)
        {
            SchedulingProvider.Instance().UpdateSchedule(item);
        }
        #endregion
    }
}
