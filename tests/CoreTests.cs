/*
 * Each test starts with TestSupport.NewApp and then works on the static App lists, acting as the
 * program would and checking the outcome. Static counters such as Task.maxOwnID and
 * Context.maxOwnID are set by hand where a test imitates a fresh start of the program. Small
 * helpers add tasks to App.Tasks and read titles back from its current view. The tests cover
 * completion and repeats, subtask order, renames and renumbering, hidden tasks, notes, saving and
 * reopening the task file, settings, and a reminder that must appear on time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EldeTec.Sync;
using Xunit;

namespace EldeTec.Tests
{
    /// <summary>
    /// The data core's jobs, through App and its lists as the program joins them.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Adds the task to App.Tasks, so it joins the lists the other checks read, and returns it
        /// so the caller can go on setting fields.
        /// </summary>
        static Task AddTask(string title)
        {
            Task t = new Task(title);
            App.Tasks.Add(t);
            return t;
        }

        /// <summary>
        /// Reads App.Tasks as it is enumerated, which is the filtered and sorted view, not
        /// OriginalList, so hidden tasks are missing from the result.
        /// </summary>
        static List<string> Titles()
        {
            return App.Tasks.Cast<Task>().Select(t => t.Title).ToList();
        }

        /// <summary>
        /// Joins the texts of all labels on the form, one per line, so a dialog's message can be
        /// searched for a task title.
        /// </summary>
        static string LabelsOf(Form form)
        {
            return string.Join("\n", form.Controls.OfType<Label>().Select(l => l.Text));
        }

        [Fact]
        public void TaskIsAddedEditedCompletedAndRepeats()
        {
            TestSupport.NewApp();
            Task t = AddTask("Pay rent");
            t.Priority = PriorityType.High;
            t.Due = new DateTime(2026, 3, 31);
            t.Frequency = FrequencyType.Monthly;

            t.IsComplete = true;

            Assert.NotEqual(DateTime.MinValue, t.Completed);
            // Exactly one other task must exist in the unfiltered list: completing the repeating
            // task keeps it and adds one new copy.
            Task next = App.Tasks.OriginalList.Single(x => x != t);
            Assert.Equal("Pay rent", next.Title);
            Assert.Equal(PriorityType.High, next.Priority);
            Assert.False(next.IsComplete);
            // The copy is due one month after 31 March. April has no 31st, so the expected date is
            // 30 April.
            Assert.Equal(new DateTime(2026, 4, 30), next.Due);
        }

        [Fact]
        public void SubtaskStaysUnderItsParentWhenSorted()
        {
            TestSupport.NewApp();
            Task parent = AddTask("Move house");
            AddTask("Zebra");
            Task child = AddTask("Book van");
            child.Parent = parent;
            // The parent is opened so that its subtask is shown in the list under it.
            parent.IsOpen = true;

            // By title alone the order would be Book van, Move house, Zebra. After Regroup, the
            // child must follow its parent directly, giving Move house, Book van, Zebra.
            App.Tasks.ApplySort("Title", ListSortDirection.Ascending);
            App.Tasks.Regroup();

            Assert.Equal(new[] { "Move house", "Book van", "Zebra" }, Titles());
            Assert.Same(child, parent.Subtasks[0]);
        }

        [Fact]
        public void TasksFollowRenamedAndRenumberedProjectsContextsGoalsAndTags()
        {
            TestSupport.NewApp();
            Project project = new Project("Home");
            Context context = new Context("Phone");
            Goal lifetime = new Goal("Health") { Level = GoalType.Lifetime };
            App.Projects.Add(project);
            App.Contexts.Add(context);
            App.Goals.Add(lifetime);
            Goal shortTerm = new Goal("Run 5k") { Level = GoalType.ShortTerm, ContributesID = lifetime.ID };
            App.Goals.Add(shortTerm);
            Task t = AddTask("Call plumber");
            t.Project = project;
            t.Context = context;
            t.Goal = shortTerm;
            t.Tag = "home, urgent";
            // Brings the tag manager up to date with the tags just set, so the rename and delete
            // below find "home" and "urgent".
            App.TagManager.ResetTags(true);

            project.Title = "House";
            context.ID = 17;
            // The lifetime goal is renumbered after shortTerm took its old ID as ContributesID.
            // The hierarchy and Contributors checks below require that link to follow the new ID.
            lifetime.ID = 23;
            App.TagManager.RenameTag("urgent", "asap");
            App.TagManager.DeleteTag("home");

            Assert.Equal("House", t.ProjectTitleString);
            Assert.Equal(17, t.ContextID);
            Assert.Equal("Phone", t.ContextTitleString);
            // The goal's own title comes first, then the goal it contributes to, joined by a comma
            // with no space.
            Assert.Equal("Run 5k,Health", t.GoalHierarchy);
            Assert.Equal(new List<Goal> { shortTerm }, App.Goals.Contributors(lifetime));
            // "home, urgent" loses "home" and has "urgent" renamed, which leaves only "asap".
            Assert.Equal("asap", t.Tag);
            Assert.Equal(new[] { "asap" }, App.TagManager.Tags.ToArray());
            // A tag renamed to a known name merges into it, in the list and in each task.
            Task pots = AddTask("Buy pots");
            pots.Tag = "asap, garden";
            App.TagManager.ResetTags(true);
            App.TagManager.RenameTag("garden", "asap");
            // Renaming garden to asap must not leave "asap, asap": the duplicate collapses into
            // one tag.
            Assert.Equal("asap", pots.Tag);
            Assert.Equal(new[] { "asap" }, App.TagManager.Tags.ToArray());

            App.Projects.Remove(project);
            Assert.Null(App.Projects.Find("House"));
        }

        [Fact]
        public void HiddenTasksAreCompletedRemovedAndCounted()
        {
            TestSupport.NewApp();
            Task done = AddTask("Old");
            done.IsComplete = true;
            AddTask("Open");
            // Even with an empty filter, the completed task stays out of the view.
            App.Tasks.Filter = "";
            Assert.Equal(new[] { "Open" }, Titles());

            List<int> removing = new List<int>();
            // The handler reads the task at e.NewIndex, so Removing must be raised while that
            // index still reaches the hidden task being removed.
            App.Tasks.Removing += (sender, e) => removing.Add(App.Tasks[e.NewIndex].ID);
            Assert.True(App.Tasks.Remove(done));

            Assert.Equal(new[] { done.ID }, removing);
            Assert.Single(App.Tasks.OriginalList);
            Assert.Equal(new[] { "Open" }, Titles());
        }

        [Fact]
        public void NoteIsAddedToAProjectAndEdited()
        {
            TestSupport.NewApp();
            Project work = new Project("Work");
            App.Projects.Add(work);
            Note note = new Note("Meeting");
            App.Notes.Add(note);
            note.Project = work;
            note.Text = "Agenda";

            note.Title = "Team meeting";
            // Matches on the note's project title, and is set after the title edit, so the edited
            // note must still be found in the filtered list.
            App.Notes.Filter = "ProjectTitleString = Work";

            Assert.Same(note, App.Notes.Single());
            Assert.Equal("Team meeting", App.Notes[0].Title);
            Assert.Equal("Work", note.ProjectTitleString);
        }

        [Fact]
        public void TaskFileComesBackWhole()
        {
            App app = TestSupport.NewApp();
            Project home = new Project("Home") { Archived = true };
            Context phone = new Context("Phone");
            Goal goal = new Goal("Health") { Level = GoalType.Lifetime };
            App.Projects.Add(home);
            App.Contexts.Add(phone);
            App.Goals.Add(goal);
            Task parent = AddTask("Move");
            parent.Project = home;
            parent.Context = phone;
            parent.Goal = goal;
            parent.Tag = "boxes";
            parent.Due = new DateTime(2026, 5, 1, 9, 30, 0);
            parent.Frequency = FrequencyType.Weekly;
            parent.Reminder = ReminderType.Hours1;
            Task child = AddTask("Pack");
            child.Parent = parent;
            App.TagManager.ResetTags(true);
            App.Notes.Add(new Note("Addresses") { Text = "12 High St", Project = home });
            App.CustomFilters.Add(new CustomFilter("Starred", "Star = true"));
            // The IDs of tasks not yet synced are taken before saving, to check that this list
            // comes back from the file.
            int[] unsynced = App.SyncManager.AddedTasks.ToArray();

            app.Save();
            // A save must clear the unsaved-changes flag before the same file is opened again.
            Assert.False(app.Dirty);
            Assert.True(app.OpenFile(App.Settings.TaskFileName));

            // Looked up by ID among all tasks, so no filter can hide it after reopening.
            Task p = App.Tasks.FindUnfiltered(parent.ID);
            Assert.Equal("Move", p.Title);
            Assert.True(App.Projects.Find(home.ID).Archived);
            Assert.Equal(new[] { "Home", "Phone", "Health", "boxes" }, new[] { p.ProjectTitleString, p.ContextTitleString, p.GoalTitleString, p.Tag });
            Assert.Equal(new DateTime(2026, 5, 1, 9, 30, 0), p.Due);
            Assert.Equal(FrequencyType.Weekly, p.Frequency);
            Assert.Equal(ReminderType.Hours1, p.Reminder);
            Assert.Equal(child.ID, p.Subtasks.Single().ID);
            Assert.Equal("12 High St", App.Notes.Single().Text);
            Assert.Equal("Home", App.Notes.Single().ProjectTitleString);
            Assert.Equal("Star = true", App.CustomFilters.Find("Starred").Filter);
            Assert.Equal(new[] { "boxes" }, App.TagManager.Tags.ToArray());
            Assert.Equal(unsynced, App.SyncManager.AddedTasks);

            // Contexts that a filter hides are saved too; after a new start, new contexts are
            // numbered below the loaded ones, also where a removed context left a gap.
            App.Contexts.Clear();
            // Setting the counter to zero imitates a new start. "Old" is added and removed to
            // leave a gap in the IDs before "Desk" is numbered.
            Context.maxOwnID = 0;
            App.Contexts.Remove(App.Contexts.Add("Old"));
            Context desk = App.Contexts.Add("Desk");
            // The filter matches no context, so Desk is saved while hidden from the view.
            App.Contexts.Filter = "Title = Nothing";
            app.Save();
            App.Contexts.Filter = "";
            Context.maxOwnID = 0;
            // With the counter at zero again, loading the file must raise it past Desk's ID, or
            // Work would take that same ID.
            Assert.True(app.OpenFile(App.Settings.TaskFileName));
            Context work = App.Contexts.Add("Work");
            Assert.Equal(new[] { "Desk", "Work" }, App.Contexts.OriginalList.Select(c => c.Title));
            Assert.NotEqual(desk.ID, work.ID);

            // Filters of a file before version 2 keep their tag inclusions and exclusions.
            AddTask("Crate").Tag = "boxes";
            AddTask("Shoes").Tag = "shoeboxes";
            App.CustomFilters.Add(new CustomFilter("In boxes", "TagString INCLUDES boxes"));
            App.CustomFilters.Add(new CustomFilter("Not in boxes", "TagString NOT INCLUDES boxes"));
            app.Save();
            // Changing the version attribute from 2 to 1 makes the file read as the older format,
            // whose filters must keep working.
            File.WriteAllText(App.Settings.TaskFileName, File.ReadAllText(App.Settings.TaskFileName).Replace("Version=\"2\"", "Version=\"1\""));
            Assert.True(app.OpenFile(App.Settings.TaskFileName));
            // Keeps the unfiltered tasks for which IsFiltered is true under the named filter,
            // parsed by SimpleParseFilterString, sorted by title.
            Func<string, string[]> selected = name => App.Tasks.OriginalList
                .Where(x => App.Tasks.IsFiltered(x, FilteredBindingList<Task>.SimpleParseFilterString(App.CustomFilters.Find(name).Filter)))
                .Select(x => x.Title).OrderBy(x => x).ToArray();
            Assert.Equal(new[] { "Crate" }, selected("In boxes"));
            // Shoes carries "shoeboxes", which holds "boxes" as text. INCLUDES must match whole
            // tags, so Shoes falls only under the NOT INCLUDES filter.
            Assert.Equal(new[] { "Pack", "Shoes" }, selected("Not in boxes"));

            // So are new tasks, in a data set started afresh.
            app = TestSupport.NewApp();
            // This repeats the context case for tasks: one task is added and removed to leave a
            // gap, one is saved, and after the counter is zeroed again, Rope must not reuse Tape's
            // ID.
            Task.maxOwnID = 0;
            App.Tasks.Remove(AddTask("Old"));
            Task tape = AddTask("Tape");
            app.Save();
            Task.maxOwnID = 0;
            Assert.True(app.OpenFile(App.Settings.TaskFileName));
            Assert.NotEqual(tape.ID, AddTask("Rope").ID);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            TestSupport.NewApp();
            App.Settings.UseGoalHierarchy = false;
            App.Settings.UseProjects = true;
            App.Settings.ShowComplete = true;
            App.Settings.ToodledoURL = "http://127.0.0.1:8123";
            // The password is stored only in its encrypted form. The checks below require that it
            // reads back as different from the plain text and decrypts to the original.
            App.Settings.ToodledoPassword = ToodleSyncManager.Encrypt("s3cret");
            App.Settings.Save();

            Settings read = Settings.Read();

            // Once settings have been saved and read back, they no longer count as a first
            // installation.
            Assert.False(read.FirstInstallation);
            Assert.False(read.UseGoalHierarchy);
            Assert.True(read.UseProjects);
            Assert.True(read.ShowComplete);
            Assert.Equal("http://127.0.0.1:8123", read.ToodledoURL);
            Assert.Equal("s3cret", ToodleSyncManager.Decrypt(read.ToodledoPassword));
            Assert.NotEqual("s3cret", read.ToodledoPassword);
        }

        [Fact]
        public void ReminderFallsDueAtTheTaskReminderTime()
        {
            TestSupport.NewApp();
            Task t = AddTask("Call dentist");
            // Due 62 seconds from now with a one-minute reminder, so the reminder falls due about
            // 2 seconds from now, well inside the 90 seconds the loop waits.
            DateTime due = DateTime.Now.AddSeconds(62);
            t.Due = due;
            t.Reminder = ReminderType.Mins1;
            ReminderManager reminders = new ReminderManager { Icon = new NotifyIcon() };
            reminders.Initialise();

            string message = null;
            DateTime shown = DateTime.MinValue;
            Stopwatch clock = Stopwatch.StartNew();
            TestSupport.AnswerDialogs(() =>
            {
                while (message == null && clock.Elapsed < TimeSpan.FromSeconds(90))
                {
                    // Processes waiting window messages so the reminder's form can open on this
                    // thread while the test waits. The short sleeps keep the loop from spinning.
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
            }, form => { message = LabelsOf(form); shown = DateTime.Now; form.Close(); });

            Assert.Contains("Call dentist", message);
            // The reminder must not appear before its reminder time, which is one minute before
            // the due time.
            Assert.True(shown >= due.AddMinutes(-1), "shown before its time");
        }
    }
}
