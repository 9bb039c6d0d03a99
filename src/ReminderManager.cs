/*
 * Keeps a single Windows Forms timer aimed at the earlier of two moments: when the nearest open
 * task becomes overdue, and when the nearest pending reminder falls due. Initialise subscribes to
 * sync completion and task-list events, scans the tasks with SetWatchers, then creates and arms
 * the timer through ResetTimer. Edits to a task's Due or Reminder update the cached targets
 * without a full scan when possible, and a rescan runs when the watched task itself changes or is
 * removed. On each tick, reminders that have come due are shown in a message box, the targets are
 * recomputed and the timer is re-armed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using EldeTec.Forms;

namespace EldeTec
{
    public class ReminderManager
    {
        /// <summary>
        /// The timer is disabled at the start of every tick and re-armed by ResetTimer, so each
        /// interval covers exactly one wait.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Holds the number of incomplete, dated tasks found overdue at the last scan; it changes
        /// only when a scan runs.
        /// </summary>
        public int overdueCount;
        Task nextDue;
        Task nextReminder;
        /// <summary>
        /// DateTime.MinValue here means no reminder is pending.
        /// </summary>
        DateTime nextRemindTime;

        public NotifyIcon Icon { get; set; }
        public int OverdueCount { get { return overdueCount; } }

        /// <summary>
        /// Icon must be set before this call, because SetWatchers writes Icon.Text. The timer must
        /// exist before ResetTimer runs.
        /// </summary>
        public void Initialise()
        {
            Sync.ToodleSyncManager.SyncComplete += new Sync.ToodleSyncManager.SyncCompleteHandler(ToodleSyncManager_SyncComplete);

            App.Tasks.Removing += new ListChangedEventHandler(Tasks_Removing);
            App.Tasks.ListChanged += new ListChangedEventHandler(Tasks_ListChanged);

            SetWatchers();

            timer = new Timer();
            timer.Tick += new EventHandler(timer_Tick);

            ResetTimer();
        }

        private void Tasks_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                if (e.NewIndex < 0 || e.NewIndex >= App.Tasks.Count) return;
                Task task = App.Tasks[e.NewIndex];
                if (task == null) return;

                bool reset = false;

                // When the watched task's own due date moves, its new position is unknown, so the
                // overdue watcher rescans every task (null skips none).
                if (e.PropertyDescriptor.DisplayName == "Due")
                {
                    if (task == nextDue)
                    {
                        SetOverdueWatcher(null);
                        reset = true;
                    }
                    else if (task.Due != DateTime.MinValue)
                    {
                        // Another task replaces nextDue only if it becomes overdue sooner and that
                        // moment is still in the future. A later time cannot change which task is
                        // nearest.
                        if (nextDue == null || task.BecomesOverdue < nextDue.BecomesOverdue)
                        {
                            if (task.BecomesOverdue > DateTime.Now)
                            {
                                nextDue = task;
                                reset = true;
                            }
                        }
                    }
                }

                // A Due change also moves the reminder, because the reminder time is derived from
                // the due date.
                if (e.PropertyDescriptor.DisplayName == "Reminder" || e.PropertyDescriptor.DisplayName == "Due")
                {
                    if (task == nextReminder)
                    {
                        SetReminderWatcher(null);
                        reset = true;
                    }
                    else
                    {
                        DateTime time = task.ReminderTime;
                        if (time != DateTime.MinValue && time >= DateTime.Now)
                        {
                            // The first test covers both the MinValue "none" state and a cached
                            // reminder that has already passed.
                            if (nextRemindTime < DateTime.Now || time < nextRemindTime)
                            {
                                nextReminder = task;
                                nextRemindTime = time;
                                reset = true;
                            }
                        }
                    }
                }

                if (reset)
                {
                    ResetTimer();
                }
            }
        }

        /// <summary>
        /// Runs before the task leaves the list, so the index still finds it. When the task is a
        /// watched target, the rescan skips it so that no watcher points at a deleted task.
        /// </summary>
        private void Tasks_Removing(object sender, ListChangedEventArgs e)
        {
            Task task = App.Tasks[e.NewIndex];
            if (task == nextDue)
            {
                SetOverdueWatcher(task);
            }
            if (task == nextReminder)
            {
                SetReminderWatcher(task);
            }
        }

        private void ToodleSyncManager_SyncComplete(object sender, EventArgs e)
        {
            // May have deleted a task thus requiring a full reset.
            timer.Enabled = false;
            SetWatchers();
            ResetTimer();
        }

        /// <summary>
        /// Picks the earlier of the reminder time and nextDue's overdue time, ignoring any
        /// MinValue. Example: a reminder in 30 s and an overdue time in 10 min give 30000 ms, which
        /// is raised to 60000. With no reminder and the overdue time in 10 min, the interval is
        /// 600000.
        /// </summary>
        private void ResetTimer()
        {
            timer.Enabled = false;

            DateTime time = nextRemindTime;
            if (nextDue != null)
            {
                DateTime t = nextDue.BecomesOverdue;
                if (t != DateTime.MinValue)
                {
                    if (time == DateTime.MinValue || t < time)
                    {
                        time = t;
                    }
                }
            }

            if (time != DateTime.MinValue)
            {
                // If setting the interval throws any exception, the timer stays off.
                try
                {
                    TimeSpan ts = time - DateTime.Now;
                    int ms = (int)ts.TotalMilliseconds;
                    // Targets in the past or less than a minute away all wait the one-minute
                    // floor, so the timer never polls faster than once a minute.
                    if (ms > 60000)
                    {
                        timer.Interval = ms;
                    }
                    else
                    {
                        timer.Interval = 60000;
                    }
                    timer.Enabled = true;
                }
                catch
                {
                    timer.Enabled = false;
                }
            }
            else
            {
                timer.Enabled = false;
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            bool reset = false;

            // Disabled first so it cannot fire again before ResetTimer re-arms it.
            timer.Enabled = false;

            if (nextRemindTime != DateTime.MinValue && DateTime.Now >= nextRemindTime)
            {
                reset = true;
                ShowReminders();
            }

            // Once the watched task has crossed into overdue, the count changes and a new nearest
            // task is needed, so a rescan is requested.
            if (nextDue != null && nextDue.IsOverdue)
            {
                reset = true;
            }

            if (reset)
            {
                SetWatchers();
            }

            ResetTimer();
        }

        /// <summary>
        /// Collects every task whose reminder time lies between the cached nextRemindTime and now.
        /// Reminders that fall due within the same one-minute wait are therefore shown together in
        /// one box. Tasks whose DueTime is zero are skipped.
        /// </summary>
        private void ShowReminders()
        {
            List<Task> reminding = new List<Task>();

            // Find all matching tasks
            foreach (Task task in App.Tasks.OriginalList)
            {
                if (!task.IsComplete && task.HasDueDate && task.Reminder != ReminderType.None && task.DueTime != TimeSpan.Zero)
                {
                    DateTime reminder = task.ReminderTime;
                    // Reminders earlier than nextRemindTime are excluded, because a previous tick
                    // has already covered them.
                    if (reminder >= nextRemindTime && reminder <= DateTime.Now)
                    {
                        reminding.Add(task);
                    }
                }
            }

            if (reminding.Count > 0)
            {
                StringBuilder text = new StringBuilder();
                for (int i = 0; i < reminding.Count; i++)
                {
                    if (i > 0)
                    {
                        text.AppendLine();
                    }
                    text.Append(reminding[i].Title);
                    text.AppendLine();
                    text.Append("- due on ");
                    text.Append(reminding[i].Due.ToShortDateString());
                    text.Append(" at ");
                    text.Append(reminding[i].Due.ToShortTimeString());
                }
                MessageForm.Show(text.ToString(), "EldeTec Reminder", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, true);

                reminding.Clear();
            }
        }

        /// <summary>
        /// Recomputes only the overdue count and the nearest not-yet-overdue task by Due, skipping
        /// the given task. The tooltip text is not updated here.
        /// </summary>
        public void SetOverdueWatcher(Task ignore)
        {
            overdueCount = 0;
            nextDue = null;
            foreach (Task task in App.Tasks.OriginalList)
            {
                if (task != ignore && !task.IsComplete && task.HasDueDate)
                {
                    if (task.IsOverdue)
                    {
                        overdueCount += 1;
                    }
                    else if (nextDue == null || task.Due < nextDue.Due)
                    {
                        nextDue = task;
                    }
                }
            }
        }

        public void SetReminderWatcher(Task ignore)
        {
            nextRemindTime = DateTime.MinValue;
            nextReminder = null;
            foreach (Task task in App.Tasks.OriginalList)
            {
                if (task != ignore && !task.IsComplete && task.HasDueDate && task.Reminder != ReminderType.None)
                {
                    // The Reminder value is used as minutes before Due. For example, a value of 15
                    // with Due at 10:00 gives a reminder at 09:45.
                    int r = (int)task.Reminder;
                    TimeSpan ts = new TimeSpan(0, r, 0);
                    DateTime time = task.Due - ts;
                    // Only future reminders are candidates, so a reminder that has passed is never
                    // selected again.
                    if (time > DateTime.Now)
                    {
                        // Only interested in nearest reminders
                        if (nextRemindTime == DateTime.MinValue || time < nextRemindTime)
                        {
                            nextRemindTime = time;
                            nextReminder = task;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs both scans in a single pass without skipping any task, then refreshes the tray
        /// tooltip from the new overdue count.
        /// </summary>
        public void SetWatchers()
        {
            overdueCount = 0;
            nextDue = null;

            nextRemindTime = DateTime.MinValue;
            nextReminder = null;

            foreach (Task task in App.Tasks.OriginalList)
            {
                if (!task.IsComplete && task.HasDueDate)
                {
                    if (task.IsOverdue)
                    {
                        overdueCount += 1;
                    }
                    else if (nextDue == null || task.Due < nextDue.Due)
                    {
                        nextDue = task;
                    }

                    if (task.Reminder != ReminderType.None)
                    {
                        int r = (int)task.Reminder;
                        TimeSpan ts = new TimeSpan(0, r, 0);
                        DateTime time = task.Due - ts;
                        if (time > DateTime.Now)
                        {
                            // Only interested in nearest reminders
                            if (nextRemindTime == DateTime.MinValue || time < nextRemindTime)
                            {
                                nextRemindTime = time;
                                nextReminder = task;
                            }
                        }
                    }
                }
            }

            // The tooltip wording changes for zero, one and several overdue tasks.
            if (overdueCount == 0)
            {
                Icon.Text = "EldeTec: No overdue tasks";
            }
            else if (overdueCount == 1)
            {
                Icon.Text = "EldeTec: 1 overdue task";
            }
            else
            {
                Icon.Text = "EldeTec: " + overdueCount.ToString() + " overdue tasks";
            }
        }
    }
}
