// Stand-in for the DotNetNuke host API: the scheduler (schedules and their run history in the database).
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using DotNetNuke.Data;

namespace DotNetNuke.Services.Scheduling
{
    public class ScheduleItem
    {
        public int ScheduleID { get; set; } = -1;
        public string TypeFullName { get; set; }
        public string FriendlyName { get; set; }
        public int TimeLapse { get; set; }
        public string TimeLapseMeasurement { get; set; }
        public int RetryTimeLapse { get; set; }
        public string RetryTimeLapseMeasurement { get; set; }
        public int RetainHistoryNum { get; set; }
        public bool CatchUpEnabled { get; set; }
        public bool Enabled { get; set; }
        public string ObjectDependencies { get; set; }
        public string Servers { get; set; }
    }

    public class ScheduleHistoryItem : ScheduleItem
    {
        private readonly StringBuilder notes = new StringBuilder();

        public ScheduleHistoryItem(ScheduleItem item)
        {
            foreach (var p in typeof(ScheduleItem).GetProperties()) p.SetValue(this, p.GetValue(item));
        }

        public int ScheduleHistoryID { get; set; } = -1;
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool Succeeded { get; set; }
        public string LogNotes { get { return notes.ToString(); } }

        public void AddLogNote(string notes) { this.notes.Append(notes).Append(Environment.NewLine); }
    }

    public abstract class SchedulerClient
    {
        public ScheduleHistoryItem ScheduleHistoryItem { get; set; }

        public string Status { get; set; }

        public abstract void DoWork();

        public virtual void Progressing() { }

        public virtual void Errored(ref Exception objException)
        {
            ScheduleHistoryItem.Succeeded = false;
            ScheduleHistoryItem.AddLogNote("Error: " + objException?.Message);
        }
    }

    public abstract class SchedulingProvider
    {
        private static readonly SchedulingProvider instance = new DatabaseSchedulingProvider();

        public static SchedulingProvider Instance() { return instance; }

        public abstract int AddSchedule(ScheduleItem scheduleItem);
        public abstract ScheduleItem GetSchedule(int scheduleID);
        public abstract ScheduleItem GetSchedule(string typeFullName, string server);
        public abstract void UpdateSchedule(ScheduleItem scheduleItem);
        public abstract ScheduleHistoryItem RunScheduleItemNow(ScheduleItem scheduleItem);
        public abstract void Start();
    }

    internal class DatabaseSchedulingProvider : SchedulingProvider
    {
        private const string Select = "SELECT ScheduleID, TypeFullName, FriendlyName, TimeLapse, TimeLapseMeasurement, RetryTimeLapse, RetryTimeLapseMeasurement, RetainHistoryNum, CatchUpEnabled, Enabled, ObjectDependencies, Servers FROM {o}Schedule ";
        private Timer timer;
        private int running;

        private static ScheduleItem Map(IDataRecord r)
        {
            return new ScheduleItem
            {
                ScheduleID = HostDb.Int(r, "ScheduleID"), TypeFullName = HostDb.Str(r, "TypeFullName"), FriendlyName = HostDb.Str(r, "FriendlyName"), TimeLapse = HostDb.Int(r, "TimeLapse"),
                TimeLapseMeasurement = HostDb.Str(r, "TimeLapseMeasurement"), RetryTimeLapse = HostDb.Int(r, "RetryTimeLapse"), RetryTimeLapseMeasurement = HostDb.Str(r, "RetryTimeLapseMeasurement"),
                RetainHistoryNum = HostDb.Int(r, "RetainHistoryNum"), CatchUpEnabled = HostDb.Bool(r, "CatchUpEnabled"), Enabled = HostDb.Bool(r, "Enabled"),
                ObjectDependencies = HostDb.Str(r, "ObjectDependencies"), Servers = HostDb.Str(r, "Servers")
            };
        }

        public override int AddSchedule(ScheduleItem s)
        {
            return HostDb.Insert("INSERT INTO {o}Schedule (TypeFullName, FriendlyName, TimeLapse, TimeLapseMeasurement, RetryTimeLapse, RetryTimeLapseMeasurement, RetainHistoryNum, CatchUpEnabled, Enabled, ObjectDependencies, Servers) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                s.TypeFullName, s.FriendlyName, s.TimeLapse, s.TimeLapseMeasurement, s.RetryTimeLapse, s.RetryTimeLapseMeasurement, s.RetainHistoryNum, s.CatchUpEnabled, s.Enabled, s.ObjectDependencies ?? "", s.Servers ?? "");
        }

        public override ScheduleItem GetSchedule(int scheduleID) { return HostDb.First(Select + "WHERE ScheduleID = @p0", Map, scheduleID); }

        /// <summary>The schedule of that job type; server "" means any server.</summary>
        public override ScheduleItem GetSchedule(string typeFullName, string server)
        {
            return HostDb.Query(Select + "WHERE TypeFullName = @p0 ORDER BY ScheduleID", Map, typeFullName)
                .FirstOrDefault(s => string.IsNullOrEmpty(server) || string.IsNullOrEmpty(s.Servers) || s.Servers.Split(',').Contains(server));
        }

        public override void UpdateSchedule(ScheduleItem s)
        {
            HostDb.Execute("UPDATE {o}Schedule SET TypeFullName = @p1, FriendlyName = @p2, TimeLapse = @p3, TimeLapseMeasurement = @p4, RetryTimeLapse = @p5, RetryTimeLapseMeasurement = @p6, RetainHistoryNum = @p7, CatchUpEnabled = @p8, Enabled = @p9, ObjectDependencies = @p10, Servers = @p11 WHERE ScheduleID = @p0",
                s.ScheduleID, s.TypeFullName, s.FriendlyName, s.TimeLapse, s.TimeLapseMeasurement, s.RetryTimeLapse, s.RetryTimeLapseMeasurement, s.RetainHistoryNum, s.CatchUpEnabled, s.Enabled, s.ObjectDependencies ?? "", s.Servers ?? "");
        }

        /// <summary>Creates the job from TypeFullName, calls DoWork and records the run (start, end, outcome, notes, next start) in ScheduleHistory.</summary>
        public override ScheduleHistoryItem RunScheduleItemNow(ScheduleItem scheduleItem)
        {
            var history = new ScheduleHistoryItem(scheduleItem) { StartDate = DateTime.Now };
            history.ScheduleHistoryID = HostDb.Insert("INSERT INTO {o}ScheduleHistory (ScheduleID, StartDate) VALUES (@p0, @p1)", scheduleItem.ScheduleID, history.StartDate);
            try
            {
                var type = Type.GetType(scheduleItem.TypeFullName, true);
                var ctor = type.GetConstructor(new[] { typeof(ScheduleHistoryItem) });
                var client = (SchedulerClient)(ctor != null ? ctor.Invoke(new object[] { history }) : Activator.CreateInstance(type));
                client.ScheduleHistoryItem = history;
                client.DoWork();
            }
            catch (Exception exc)
            {
                history.Succeeded = false;
                history.AddLogNote("Error: " + exc);
                Exceptions.Exceptions.LogException(exc);
            }
            history.EndDate = DateTime.Now;
            DateTime next = history.Succeeded ? Add(history.StartDate, scheduleItem.TimeLapse, scheduleItem.TimeLapseMeasurement) : Add(history.StartDate, scheduleItem.RetryTimeLapse, scheduleItem.RetryTimeLapseMeasurement);
            HostDb.Execute("UPDATE {o}ScheduleHistory SET EndDate = @p1, Succeeded = @p2, LogNotes = @p3, NextStart = @p4 WHERE ScheduleHistoryID = @p0",
                history.ScheduleHistoryID, history.EndDate, history.Succeeded, history.LogNotes, next);
            if (scheduleItem.RetainHistoryNum > 0)
                foreach (int id in HostDb.Query("SELECT ScheduleHistoryID FROM {o}ScheduleHistory WHERE ScheduleID = @p0 ORDER BY ScheduleHistoryID DESC", r => Convert.ToInt32(r[0]), scheduleItem.ScheduleID).Skip(scheduleItem.RetainHistoryNum))
                    HostDb.Execute("DELETE FROM {o}ScheduleHistory WHERE ScheduleHistoryID = @p0", id);
            return history;
        }

        /// <summary>Checks every minute for enabled schedules whose next start has come and runs them.</summary>
        public override void Start()
        {
            if (timer == null) timer = new Timer(_ => RunDue(), null, TimeSpan.FromSeconds(30), TimeSpan.FromMinutes(1));
        }

        private void RunDue()
        {
            if (Interlocked.Exchange(ref running, 1) == 1) return;
            try
            {
                foreach (var s in HostDb.Query(Select + "WHERE Enabled = 1", Map))
                {
                    object next = HostDb.Scalar("SELECT MAX(NextStart) FROM {o}ScheduleHistory WHERE ScheduleID = @p0", s.ScheduleID);
                    if (next == null || next is DBNull || Convert.ToDateTime(next) <= DateTime.Now) RunScheduleItemNow(s);
                }
            }
            catch (Exception exc) { Exceptions.Exceptions.LogException(exc); }
            finally { running = 0; }
        }

        private static DateTime Add(DateTime start, int lapse, string measurement)
        {
            switch (measurement)
            {
                case "s": return start.AddSeconds(lapse);
                case "m": return start.AddMinutes(lapse);
                case "h": return start.AddHours(lapse);
                case "d": return start.AddDays(lapse);
                case "w": return start.AddDays(7 * lapse);
                case "mo": return start.AddMonths(lapse);
                case "y": return start.AddYears(lapse);
                default: return start.AddMinutes(Math.Max(1, lapse));
            }
        }
    }
}
