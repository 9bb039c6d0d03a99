/*
 * Runs the program's sync jobs against a local sync server that each test starts on its own
 * loopback port, with each data set being a settings folder chosen through XDG_CONFIG_HOME. Open
 * resets the sync manager's static login state and starts the data core on a new or reused folder.
 * Run then drives a sync job, with TestSupport.AnswerDialogs filling the login window and
 * answering message windows. The messages list and the remember flag are shared by every Run in a
 * test. Tests reopen earlier folders with Open(home) to check what a restart keeps, reading Home
 * before the next Open replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using EldeTec.Forms;
using EldeTec.Sync;
using Xunit;

namespace EldeTec.Tests
{
    /// <summary>
    /// Sync jobs against the stand-in server (stubs/SyncServer), started for each test on a free
    /// loopback port. Each data set is the program started in its own settings folder.
    /// </summary>
    public class SyncTests : IDisposable
    {
        /// <summary>
        /// Both values go into a new data set's settings and into every login window. A data set
        /// opened with a different stored password is still answered with this one when it asks.
        /// </summary>
        const string Email = "ann@example.com", Password = "secret";
        readonly SyncServer.Server server;
        /// <summary>
        /// Collects the text of every message window answered during a test's Run calls. The counts
        /// asserted in the tests cover the whole test unless the list is cleared first.
        /// </summary>
        readonly List<string> messages = new List<string>();
        /// <summary>
        /// Passed to the login window's Remember box. It stays true until a test changes it.
        /// </summary>
        bool remember = true;

        public SyncTests()
        {
            // Port 0 makes the system choose a free port. The probe is stopped so the server can
            // bind that same number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new SyncServer.Server(port);
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Starts the program on a data set, new or (home given) again, as a new process would:
        /// the sync manager's session and password, statics that live as long as the process,
        /// are started afresh.
        /// </summary>
        App Open(string home = null, string password = Password)
        {
            const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
            // The session object outlives any App. Its AppID, credentials and cache are cleared so
            // a reopened data set does not sign in with the previous data set's session.
            var session = (Net.Toodledo.Toodledo)typeof(ToodleSyncManager).GetField("Session", statics).GetValue(null);
            session.AppID = session.Email = session.Password = null;
            session.ClearCache();
            // The stored password and the remember flag are also static. They are reset so each
            // Open starts as a new process would.
            typeof(ToodleSyncManager).GetField("_password", statics).SetValue(null, null);
            typeof(ToodleSyncManager).GetField("_rememberPassword", statics).SetValue(null, true);

            // NewApp points XDG_CONFIG_HOME at the folder before Startup, so the settings and
            // lists read come from that folder.
            App app = TestSupport.NewApp(home);
            // Only a new data set is given the server URL and account. A reopened folder relies on
            // the settings it saved earlier.
            if (home == null)
            {
                App.Settings.ToodledoURL = server.Url;
                App.Settings.ToodledoUsername = Email;
                // The password is stored encrypted. Passing "" stores an empty password, which is
                // what the final step of the wrong-password test gives.
                App.Settings.ToodledoPassword = ToodleSyncManager.Encrypt(password);
            }
            return app;
        }

        static string Home
        {
            // This reads back whatever folder the last Open chose, so a test must read it before
            // calling Open again.
            get { return Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"); }
        }

        /// <summary>
        /// Runs the job; the login window gets the account, a message is recorded and answered
        /// OK/Yes, or Cancel when it contains cancelOn.
        /// </summary>
        void Run(Action job, string cancelOn = null)
        {
            TestSupport.AnswerDialogs(job, form =>
            {
                // A login window is always filled from the constants and then accepted, even when
                // cancelOn is given.
                LoginDialog login = form as LoginDialog;
                if (login != null)
                {
                    login.Email = Email;
                    login.Password = Password;
                    login.Remember = remember;
                }
                MessageForm message = form as MessageForm;
                if (message != null)
                    messages.Add(message.Message);
                // Only a message whose text contains cancelOn is cancelled. Every other window is
                // answered with its accept button.
                bool cancel = message != null && cancelOn != null && message.Message.Contains(cancelOn);
                (cancel ? form.CancelButton : form.AcceptButton).PerformClick();
            });
        }

        /// <summary>
        /// Adds a project, context and goal, a task with a subtask in them and a note, as the
        /// main window does.
        /// </summary>
        static void AddData()
        {
            Project project = new Project("Home");
            App.Projects.Add(project);
            Context context = new Context("Phone");
            App.Contexts.Add(context);
            Goal goal = new Goal("Fit");
            App.Goals.Add(goal);
            Task parent = AddTask("Parent");
            parent.Project = project;
            parent.Context = context;
            parent.Goal = goal;
            Task child = new Task("Child");
            App.Tasks.Add(child);
            // The child is in the task list before MoveIntoGroup links it under the parent, and
            // only then is OnTaskAdded raised.
            child.MoveIntoGroup(parent);
            App.Tasks.OnTaskAdded(child);
            // A note refers to its project by ID, so the project must already hold its ID here.
            Note note = new Note("Idea") { ProjectID = project.ID, Added = DateTime.Now.Date, Modified = DateTime.Now };
            App.Notes.Add(note);
            App.Notes.OnNoteAdded(note);
        }

        static Task AddTask(string title)
        {
            // Added holds the date only, while Modified keeps the full current time.
            Task task = new Task(title) { Added = DateTime.Now.Date, Modified = DateTime.Now };
            App.Tasks.Add(task);
            App.Tasks.OnTaskAdded(task);
            return task;
        }

        static Task TaskNamed(string title)
        {
            // Single throws when no task or more than one task has the title, so each lookup also
            // checks there is no duplicate.
            return App.Tasks.OriginalList.Single(t => t.Title == title);
        }

        [Fact]
        public void SyncGivesServerIDsThatReachTheTaskFile()
        {
            App app = Open();
            AddData();
            Run(App.ToodledoSync);

            Task parent = TaskNamed("Parent"), child = TaskNamed("Child");
            int[] ids = { parent.ID, child.ID, App.Notes.OriginalList.Single().ID, App.Projects.OriginalList.Single().ID, App.Contexts.OriginalList.Single().ID, App.Goals.OriginalList.Single().ID };
            // After a sync every item must have a positive ID. The wrong-password test shows an
            // unsynced task keeps a negative one.
            Assert.All(ids, id => Assert.True(id > 0));
            Assert.Equal(parent.ID, child.ParentID);
            // ids[3] is the project's ID.
            Assert.Equal(ids[3], parent.ProjectID);

            // The IDs a sync gives after a save reach the task file: no second copy after a restart.
            AddTask("Later");
            // Saving happens before the second sync. The IDs that sync gives must still reach the
            // task file, or the reopened data set would upload Later a second time.
            app.Save();
            Run(App.ToodledoSync);
            string home = Home;
            app.OnExit();
            Open(home);
            Assert.True(TaskNamed("Later").ID > 0);
            // Three tasks means Parent, Child and Later, with no copy of Later.
            Assert.Equal(3, App.Tasks.OriginalList.Count);
        }

        [Fact]
        public void SecondDataSetReceivesTheDataAndChangesReachTheOther()
        {
            App a = Open();
            AddData();
            Run(App.ToodledoSync);
            string homeA = Home;
            a.OnExit();

            // A new folder starts empty, so everything B holds comes from its first sync.
            App b = Open();
            Run(App.ToodledoSync);
            Task parent = TaskNamed("Parent"), child = TaskNamed("Child");
            Assert.Same(parent, child.Parent);
            Assert.Equal(new[] { "Home", "Phone", "Fit" }, new[] { parent.Project.Title, parent.Context.Title, parent.Goal.Title });
            Note note = App.Notes.OriginalList.Single();
            Assert.Equal("Idea", note.Title);
            parent.Title = "Parent 2";
            App.Tasks.OnTaskEdited(parent);
            child.SetComplete(true, true, false);
            App.Tasks.OnTaskCompleted(child);
            // A deletion follows the window's order: the will-delete event, then removal, then the
            // did-delete event.
            App.Notes.OnNotesWillDelete(new[] { note });
            App.Notes.Remove(note);
            App.Notes.OnNotesDidDelete();
            Run(App.ToodledoSync);
            string homeB = Home;
            b.OnExit();

            // A's next start syncs (auto sync) and brings B's changes; A's changes go back to B.
            a = Open(homeA);
            parent = TaskNamed("Parent 2");
            Assert.True(TaskNamed("Child").IsComplete);
            Assert.Empty(App.Notes.OriginalList);
            parent.Project.Title = "House";
            parent.SetComplete(true, true, false);
            App.Tasks.OnTaskCompleted(parent);
            child = TaskNamed("Child");
            App.Tasks.OnTasksWillDelete(new[] { child });
            // A subtask is taken out of its parent's Subtasks as well as out of the list.
            parent.Subtasks.Remove(child);
            App.Tasks.Remove(child);
            App.Tasks.OnTasksDidDelete();
            Run(App.ToodledoSync);
            a.OnExit();

            Open(homeB);
            Assert.True(TaskNamed("Parent 2").IsComplete);
            Assert.Equal("House", TaskNamed("Parent 2").Project.Title);
            Assert.Single(App.Tasks.OriginalList);
            // This counts messages answered across all of this test's Run calls.
            Assert.Equal(2, messages.Count);
        }

        [Fact]
        public void RenewSyncMergesADataSetChangedOffline()
        {
            Open();
            AddData();
            Run(App.ToodledoSync);

            // This second data set starts in a new folder. Its URL is then pointed at port 1 on
            // loopback, so its sync cannot connect.
            Open();
            string url = App.Settings.ToodledoURL;
            App.Settings.ToodledoURL = "http://127.0.0.1:1";
            Context phone = new Context("Phone");
            App.Contexts.Add(phone);
            AddTask("Offline").Context = phone;
            Run(App.ToodledoSync);
            // The last recorded message is the connection failure.
            Assert.Contains("Unable to connect", messages.Last());
            App.Settings.ToodledoURL = url;
            // A resync runs after the URL is restored, merging the offline task and context with
            // the server's data.
            Run(App.ToodledoResync);

            string[] all = { "Child", "Offline", "Parent" };
            Assert.Equal(all, App.Tasks.OriginalList.Select(t => t.Title).OrderBy(t => t));
            Assert.All(App.Tasks.OriginalList, t => Assert.True(t.ID > 0));
            // The offline "Phone" context is matched to the server's context of the same name
            // rather than kept as a second one.
            Assert.Equal(TaskNamed("Parent").ContextID, TaskNamed("Offline").ContextID);
            Open();
            Run(App.ToodledoSync);
            Assert.Equal(all, App.Tasks.OriginalList.Select(t => t.Title).OrderBy(t => t));
            // A third fresh data set sees one context, so the merge sent no duplicate to the
            // server.
            Assert.Single(App.Contexts.OriginalList);
        }

        [Fact]
        public void WrongPasswordIsReportedAndChangesNothing()
        {
            Open();
            AddTask("Ann's");
            Run(App.ToodledoSync);
            // Cleared so the counts below cover only the wrong-password data set.
            messages.Clear();

            // The stored password is wrong, but the login window that follows is answered with the
            // right one.
            Open(password: "wrong");
            Task mine = AddTask("Mine");
            Run(App.ToodledoSync, cancelOn: "already in use");
            Assert.Equal(2, messages.Count);
            Assert.Contains("did not recognise", messages[0]);
            Assert.Contains("already in use", messages[1]);
            // The task keeps its negative local ID because nothing was uploaded.
            Assert.True(mine.ID < 0);
            Assert.Equal("", App.Settings.ToodledoUserID);

            Open();
            Run(App.ToodledoSync);
            Assert.Equal("Ann's", App.Tasks.OriginalList.Single().Title);

            // Signed in with Remember unticked, the sync keeps no password.
            Open(password: "");
            remember = false;
            Run(App.ToodledoSync);
            Assert.Equal("Ann's", App.Tasks.OriginalList.Single().Title);
            Assert.Equal("", App.Settings.ToodledoPassword);
        }

        [Fact]
        public void TheLaterOfTwoEditsWinsWhereTheClockIsAheadOfUtc()
        {
            string zone = Environment.GetEnvironmentVariable("TZ");
            // The local clock is set nine hours ahead of UTC. ClearCachedData makes
            // TimeZoneInfo.Local read TZ again.
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // Renames Child's parent and the single note to the same title.
                Action<string> edit = title =>
                {
                    Task parent = TaskNamed("Child").Parent;
                    parent.Title = title;
                    App.Tasks.OnTaskEdited(parent);
                    Note note = App.Notes.OriginalList.Single();
                    note.Title = title;
                    App.Notes.OnNoteEdited(note);
                };
                App a = Open();
                AddData();
                Run(App.ToodledoSync);
                string homeA = Home;
                a.OnExit();
                App b = Open();
                Run(App.ToodledoSync);
                string homeB = Home;
                b.OnExit();

                a = Open(homeA);
                edit("A's");
                // A exits without syncing, so its edit is still unsent while B makes the later
                // edit and syncs.
                a.OnExit();
                b = Open(homeB);
                edit("B's");
                Run(App.ToodledoSync);
                b.OnExit();
                Open(homeA); // its start-up sync meets B's later edits
                Assert.Equal(new[] { "B's", "B's" }, new[] { TaskNamed("Child").Parent.Title, App.Notes.OriginalList.Single().Title });
            }
            finally
            {
                // The zone is restored even if an assert fails. A null value removes TZ if it was
                // unset before.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
