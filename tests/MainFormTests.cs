/*
 * Runs the whole main window against a fresh data folder and works it as a user would. Menu and
 * toolbar items are clicked, grid cells and tree nodes are driven through their protected event
 * methods, and each modal window that opens is answered in turn by Answer or Sync. Private fields
 * of MainForm, App and the controls are reached by reflection through Get and similar lookups. The
 * filter trees count their tasks in the background, so Pick and Label pump messages and poll until
 * the counts appear before a label or the grid is read. xUnit builds one instance per test, so
 * form and server belong to a single test and Dispose closes both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EldeTec.Forms;
using EldeTec.UserControls;
using Xunit;

namespace EldeTec.Tests
{
    /// <summary>
    /// Jobs run from the main window as a user runs them: menu items, toolbar buttons and grid
    /// cells are clicked, and the windows they open are answered.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Set by Start; a test that restarts the window calls Start again and replaces it.
        /// </summary>
        MainForm form;
        /// <summary>
        /// Only the sync tests create a server; it stays null in every other test.
        /// </summary>
        SyncServer.Server server;

        public void Dispose()
        {
            // xUnit calls this after every test, whether it passed or failed; the server exists
            // only if StartOnServer ran.
            TestSupport.CloseWindow(form);
            server?.Dispose();
        }

        void Start(string home = null)
        {
            // home is passed on to StartWindow. The tests that reopen the window pass the
            // XDG_CONFIG_HOME directory, which is where the task file is written.
            form = TestSupport.StartWindow(home);
        }

        T Get<T>(string name) where T : class
        {
            // Reads a private instance field of MainForm by its exact name and casts it to T. If
            // the name does not match, GetField returns null and the call fails.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        void Click(string name)
        {
            // PerformClick runs the item's handlers, and DoEvents then lets posted follow-up work
            // and repaints finish before the test looks.
            Get<ToolStripItem>(name).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Raises a control's protected On... method as the window system would.
        /// </summary>
        static void Raise(object control, string method, EventArgs e)
        {
            // Only non-public instance methods are searched, which covers the protected On...
            // methods. Messages are pumped afterwards so the effects of the event settle.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
            Application.DoEvents();
        }

        void ClickCell(DataGridView grid, string column, int row)
        {
            // The cell is made current before the click, as a real press would, so handlers that
            // work on CurrentCell see this cell. Setting it throws when the column is hidden,
            // which is why the combo test shows each column first.
            int col = grid.Columns[column].Index;
            grid.CurrentCell = grid.Rows[row].Cells[col];
            Raise(grid, "OnCellClick", new DataGridViewCellEventArgs(col, row));
        }

        static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).First(c => c is T);
        }

        static IEnumerable<T> All<T>(Control root) where T : Control
        {
            // A lazy, depth-first enumeration. Each First, Last or ToArray walks the control tree
            // again, so controls added by an earlier step, such as new rule rows, are seen.
            return root.Controls.Cast<Control>().SelectMany(c => (c is T ? new[] { (T)c } : new T[0]).Concat(All<T>(c)));
        }

        /// <summary>
        /// Runs the job; each window it opens takes the next answer: a message box the button of
        /// that text, an editor or name box that title (then OK), null OK alone, an action does the
        /// rest. Returns the messages shown.
        /// </summary>
        static List<string> Answer(Action job, params object[] answers)
        {
            // said collects the text of each message window in the order the windows appear. next
            // is the index of the answer for the next window.
            var said = new List<string>();
            int next = 0;
            TestSupport.AnswerDialogs(job, first =>
            {
                // The window on top is the one a user answers.
                Form f = Application.OpenForms.Cast<Form>().Last(o => o.Modal && o.Visible);
                // The handler's own parameter is ignored; the window is taken from OpenForms,
                // where the last visible modal entry is the most recently opened one. Answers are
                // used strictly in order, and a window beyond the last answer throws on the index.
                object answer = answers[next++];
                MessageForm message = f as MessageForm;
                // An Action<Form> answer takes the window whatever its kind, so a test can handle
                // message windows, file windows or whole dialogs itself.
                if (answer is Action<Form>)
                    ((Action<Form>)answer)(f);
                else if (message != null)
                {
                    said.Add(message.Message);
                    // Only visible buttons count, because a message window keeps the buttons it
                    // hides. The match is on the button's text, such as OK, Yes or No.
                    All<Button>(f).First(b => b.Visible && b.Text == (string)answer).PerformClick();
                }
                else
                {
                    if (answer != null)
                    {
                        // The text box inside a TitlePropertyControl is preferred (task, note and
                        // filter editors). Name boxes without one get the window's first text box.
                        TitlePropertyControl title = All<TitlePropertyControl>(f).FirstOrDefault();
                        All<TextBox>(title ?? (Control)f).First().Text = (string)answer;
                    }
                    // Every other window closes through its AcceptButton, also when answer is null
                    // and nothing was typed.
                    f.AcceptButton.PerformClick();
                }
            });
            // Every answer must have been used, so a job that opens fewer windows than expected
            // fails here. With no answers at all, any window that opened would have found no
            // answer to take.
            Assert.Equal(answers.Length, next);
            return said;
        }

        string Titles()
        {
            // App.Tasks enumerates the tasks the grid currently shows, after filters, search and
            // sorting, while OriginalList holds all of them. The titles are joined with a comma
            // and a space, for example "alpha, later".
            return string.Join(", ", App.Tasks.Cast<Task>().Select(t => t.Title));
        }

        Task Named(string title)
        {
            // Single throws when no task or more than one task has the title, so tests keep titles
            // unique while they use this.
            return App.Tasks.OriginalList.Single(t => t.Title == title);
        }

        void Select(params string[] titles)
        {
            var grid = Get<TaskListView>("taskListView");
            // The first title becomes the current task; then the selection is cleared and each
            // named row is selected. A row is found by the task's index in App.Tasks, which
            // follows the grid's row order, so every named task must be shown by the current
            // filter.
            grid.CurrentTask = Named(titles[0]);
            grid.SelectNone();
            foreach (string title in titles)
                grid.Rows[App.Tasks.IndexOf(Named(title))].Selected = true;
        }

        TreeNode Node(FilterTreeView tree, string parent, string text)
        {
            var nodes = tree.Nodes.Cast<TreeNode>();
            // A null parent searches the top-level nodes. Otherwise the parent must exist, but a
            // missing child yields null, which tests use to check that a node is gone. Labels are
            // compared with their "(n)" count removed.
            if (parent != null)
                nodes = nodes.First(n => FilterTreeView.RemoveCountFromText(n.Text) == parent).Nodes.Cast<TreeNode>();
            return nodes.FirstOrDefault(n => FilterTreeView.RemoveCountFromText(n.Text) == text);
        }

        /// <summary>
        /// Clicks a filter node (in the task tree unless another is given) and waits for the
        /// counts; returns the titles the grid then shows.
        /// </summary>
        string Pick(string parent, string text, FilterTreeView tree = null)
        {
            tree = tree ?? Get<FilterTreeView>("filterTree");
            tree.SelectedNode = Node(tree, parent, text);
            // Runs up to 40 rounds of 50 ms, about two seconds. The first round always pumps
            // messages; later rounds continue until the selected node's label ends with ")", the
            // sign that its count has been filled in.
            for (int i = 0; i < 40 && (i == 0 || !tree.SelectedNode.Text.EndsWith(")")); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            return Titles();
        }

        /// <summary>
        /// Renames the selected filter node as a user does: the menu item, then the new label.
        /// </summary>
        void Rename(string menuItem, string label, FilterTreeView tree = null)
        {
            tree = tree ?? Get<FilterTreeView>("filterTree");
            Click(menuItem);
            // The menu item starts the label edit, and the new text arrives through
            // OnAfterLabelEdit as if it had been typed. EndEdit(true) then closes the edit box as
            // cancelled, so its own text is not applied on top.
            Raise(tree, "OnAfterLabelEdit", new NodeLabelEditEventArgs(tree.SelectedNode, label));
            tree.SelectedNode.EndEdit(true);
        }

        static int FreePort()
        {
            // Port 0 asks the system for any free loopback port. The listener is stopped at once,
            // and only the number is kept for the sync server or the HTTP listener to bind.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static void SaveHeader(Form f)
        {
            // Works like Save in DialogTests: the first image button of the first header confirms
            // the dialog.
            All<MyImageButton>(All<PropertiesFormHeader>(f).First()).First().Button.PerformClick();
        }

        Task Add(string title, Action<Task> set = null)
        {
            // Added is today's date and Modified is the current time. set runs before the task
            // joins the list, so the task enters with its values. OnTaskAdded follows the Add, and
            // the tests then expect the grid and the tree counts to include the task.
            Task task = new Task(title) { Added = DateTime.Now.Date, Modified = DateTime.Now };
            set?.Invoke(task);
            App.Tasks.Add(task);
            App.Tasks.OnTaskAdded(task);
            return task;
        }

        void PictureClick(string name)
        {
            // The search buttons are PictureBoxes, so they are clicked by raising OnClick.
            Raise(Get<PictureBox>(name), "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// Answers a file window: types the path as the file name and presses its button.
        /// </summary>
        static Action<Form> FileName(string path)
        {
            return f =>
            {
                // Takes the first combo of exactly the ComboBox type whose text holds no "*",
                // which passes over a file-type list showing patterns. The path typed there is
                // then confirmed with the Save or Open button, whichever the window has.
                All<ComboBox>(f).First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("*")).Text = path;
                All<Button>(f).First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            };
        }

        static void PressKey(Control control, Keys key)
        {
            // ProcessDialogKey is looked up on Control but invoked on the given control, so
            // reflection dispatches to its override, as Enter or Tab in a grid's editing control
            // needs.
            typeof(Control).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { key });
            Application.DoEvents();
        }

        /// <summary>
        /// Right-clicks the node and clicks the item of that text in the menu that opens; each
        /// window it opens takes the next answer as in Answer.
        /// </summary>
        void RightClick(FilterTreeView tree, TreeNode node, string item, params object[] answers)
        {
            // The press is aimed 2 pixels in from the node's left edge and at half its height, so
            // it lands on that node before the menu is shown just below it.
            Raise(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, node.Bounds.X + 2, node.Bounds.Y + node.Bounds.Height / 2, 0));
            ContextMenuStrip menu = tree.ContextMenuStrip;
            menu.Show(tree, node.Bounds.X + 2, node.Bounds.Bottom);
            // Menu texts keep their "&" mnemonic marks, so callers pass texts such as "&New
            // Filter".
            ToolStripItem clicked = menu.Items.Cast<ToolStripItem>().First(i => i.Text == item);
            Answer(() => Raise(menu, "OnItemClicked", new ToolStripItemClickedEventArgs(clicked)), answers);
            // After the command the menu must have closed, as it does after a real item click.
            Assert.False(menu.Visible);
        }

        /// <summary>
        /// Drags the data onto the node as the window system delivers a drop.
        /// </summary>
        static void Drop(FilterTreeView tree, TreeNode node, object data)
        {
            // EnsureVisible comes first so the node's Bounds lie in the visible area before they
            // are turned into screen coordinates, which is what DragEventArgs carry.
            node.EnsureVisible();
            System.Drawing.Point at = tree.PointToScreen(new System.Drawing.Point(node.Bounds.X + 2, node.Bounds.Y + node.Bounds.Height / 2));
            // DataObject wraps whatever is dragged (a task list, a note list or a tree node). Both
            // events get the same args, with Move both allowed and chosen.
            DragEventArgs e = new DragEventArgs(new DataObject(data), 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move);
            // DragEnter is raised before DragDrop, in the order a real drag delivers them.
            Raise(tree, "OnDragEnter", e);
            Raise(tree, "OnDragDrop", e);
        }

        /// <summary>
        /// Waits for the trees' background count, then returns the node's label.
        /// </summary>
        string Label(FilterTreeView tree, string parent, string text)
        {
            // _isBackgroundRunning is a private static flag of FilterTreeView, read by reflection
            // in every round.
            FieldInfo counting = typeof(FilterTreeView).GetField("_isBackgroundRunning", BindingFlags.NonPublic | BindingFlags.Static);
            // Runs up to 200 rounds of 20 ms, about four seconds. At least 10 rounds pass, so a
            // count started by the last change has time to begin. After that, polling continues
            // while the flag is set or the label has no closing ")".
            for (int i = 0; i < 200 && (i < 10 || (bool)counting.GetValue(null) || !Node(tree, parent, text).Text.EndsWith(")")); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return Node(tree, parent, text).Text;
        }

        /// <summary>
        /// Starts the stand-in sync server and the window pointed at it. The sync session lives
        /// as long as the process: it is started afresh as a new process would.
        /// </summary>
        void StartOnServer()
        {
            // The server gets a freshly probed free port and runs until Dispose.
            server = new SyncServer.Server(FreePort());
            server.Start();
            const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
            // The app ID, email, password and cache of the static session, plus the static
            // password field, are all cleared, so the next sync logs in from nothing.
            var session = (Net.Toodledo.Toodledo)typeof(Sync.ToodleSyncManager).GetField("Session", statics).GetValue(null);
            session.AppID = session.Email = session.Password = null;
            session.ClearCache();
            typeof(Sync.ToodleSyncManager).GetField("_password", statics).SetValue(null, null);
            Start();
            // The sync address is set after the window is up and points the program at this
            // server's Url.
            App.Settings.ToodledoURL = server.Url;
        }

        /// <summary>
        /// Clicks the sync item; the login window gets the account and each message is answered
        /// OK. Returns the messages shown.
        /// </summary>
        List<string> Sync(string item)
        {
            var said = new List<string>();
            TestSupport.AnswerDialogs(() => Click(item), f =>
            {
                // Unlike Answer, this has no fixed list: any number of windows may open, and a
                // window that is neither the login nor a message is accepted unchanged.
                if (f is LoginDialog login)
                    (login.Email, login.Password) = ("ann@example.com", "secret");
                if (f is MessageForm message)
                    said.Add(message.Message);
                f.AcceptButton.PerformClick();
            });
            return said;
        }

        /// <summary>
        /// Lets the program's minute timer tick now.
        /// </summary>
        void Tick()
        {
            // The timer is a Windows Forms Timer kept in App's private timer field, reached
            // through MainForm's private app field. Its ticks arrive as window messages, which is
            // why the loop below calls DoEvents.
            var timer = (Timer)typeof(App).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<App>("app"));
            bool ticked = false;
            // Event handlers run in the order they were added, so a Tick handler the program added
            // earlier runs before seen sets ticked.
            EventHandler seen = (sender, e) => ticked = true;
            timer.Tick += seen;
            // An interval of 10 ms brings the next tick almost at once; the loop waits up to 200
            // rounds of 10 ms for it.
            timer.Interval = 10;
            for (int i = 0; i < 200 && !ticked; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            // The interval goes back to 60000 ms (one minute) and the probe handler is removed
            // before the assertion, so the timer is restored even when no tick came.
            timer.Interval = 60000;
            timer.Tick -= seen;
            Assert.True(ticked);
        }

        // Tasks

        [Fact]
        public void NewTaskFromToolbarAndMenu()
        {
            Start();
            // Each Answer types the title into the new task window and accepts it; the titles come
            // back in the order they were added.
            Answer(() => Click("newTaskButton"), "Buy milk");
            Answer(() => Click("newTaskMenuItem"), "Call Bob");
            Assert.Equal("Buy milk, Call Bob", Titles());
        }

        [Fact]
        public void NewSubtaskIsTheCurrentTask()
        {
            Start();
            Add("Call Bob");
            Add("Walk dog");
            Select("Call Bob");
            // childButton adds a subtask to the current task, which Select set to the first title.
            Answer(() => Click("childButton"), "Pay");
            Assert.Same(Named("Call Bob"), Named("Pay").Parent);
            // The new subtask hangs under that task and itself becomes the current task.
            Assert.Same(Named("Pay"), Get<TaskListView>("taskListView").CurrentTask);
        }

        [Fact]
        public void TagsTypedIntoANewTaskJoinTheTagList()
        {
            Start();
            Answer(() => Click("newTaskButton"), (Action<Form>)(f =>
            {
                All<TextBox>(All<TitlePropertyControl>(f).First()).First().Text = "Shelf";
                // Tags that the tag list lacks, typed into a new task, appear as nodes under Tags
                // once the task is saved.
                All<TextBox>(All<TagsPropertyControl>(f).First()).First().Text = "diy, shop";
                f.AcceptButton.PerformClick();
            }));
            Assert.NotNull(Node(Get<FilterTreeView>("filterTree"), "Tags", "diy"));
            Assert.NotNull(Node(Get<FilterTreeView>("filterTree"), "Tags", "shop"));
        }

        [Fact]
        public void DuplicateTask()
        {
            Start();
            Add("Buy milk");
            Select("Buy milk");
            Click("duplicateTaskToolStripMenuItem");
            // A duplicate keeps its title, so it is counted here rather than looked up through
            // Named, which would throw on two matches.
            Assert.Equal(2, App.Tasks.OriginalList.Count(t => t.Title == "Buy milk"));
        }

        [Fact]
        public void TaskProperties()
        {
            Start();
            Add("Buy milk");
            var grid = Get<TaskListView>("taskListView");
            // A click on the title opens its cell; the dialog's title stands when the cell closes.
            ClickCell(grid, "Task", 0);
            // The dialog renames the task while its title cell is still open. Leaving the grid
            // then closes the cell without writing the old text back.
            Answer(() => Click("taskPropertiesMenuItem"), "Buy bread");
            Raise(grid, "OnLeave", EventArgs.Empty);
            Assert.Equal("Buy bread", Titles());
        }

        [Fact]
        public void SelectingTasksByTheirTitles()
        {
            Start();
            for (int i = 1; i <= 8; i++)
                Add("Task " + i);
            var grid = Get<TaskListView>("taskListView");
            // Row 4 holds Task 5, because rows count from 0 and titles from 1.
            ClickCell(grid, "Task", 4);
            // A shift-click on another title closes the open cell, then selects the range.
            grid.EndEdit();
            // Rows 4 to 7 are selected directly, the same range a shift-click from Task 5 to Task
            // 8 covers. The result is sorted by title before it is compared.
            for (int i = 4; i < 8; i++)
                grid.Rows[i].Selected = true;
            Application.DoEvents();
            Assert.Equal("Task 5, Task 6, Task 7, Task 8", string.Join(", ", grid.SelectedTasks.Select(t => t.Title).OrderBy(t => t)));
        }

        [Fact]
        public void TitleAndComboCellEditsEndWithEnterTabOrLeavingTheGrid()
        {
            Start();
            Add("a");
            Add("b");
            var grid = Get<TaskListView>("taskListView");
            string[] titles = { "c", "d", "e" };
            // Each title tries one way out of an open title cell: Enter for c, Tab for d and
            // leaving the grid for e. Each must commit the text to the task in row 0 and close the
            // edit.
            foreach (string title in titles)
            {
                ClickCell(grid, "Task", 0);
                Assert.True(grid.IsCurrentCellInEditMode);
                grid.EditingControl.Text = title;
                if (title == "c")
                    PressKey(grid.EditingControl, Keys.Enter);
                else if (title == "d")
                    PressKey(grid.EditingControl, Keys.Tab);
                else
                    Raise(grid, "OnLeave", EventArgs.Empty);
                Assert.False(grid.IsCurrentCellInEditMode);
                Assert.Equal(title, App.Tasks[0].Title);
            }
            // The grid's own Enter and Leave events are raised as well.
            string focus = "";
            grid.Enter += (sender, e) => focus += "enter ";
            grid.Leave += (sender, e) => focus += "leave";
            Raise(grid, "OnEnter", EventArgs.Empty);
            Raise(grid, "OnLeave", EventArgs.Empty);
            Assert.Equal("enter leave", focus);

            // A click on a combo cell and then on another row leaves the task as it was; a pick
            // is saved, the grid moves on and the tree counts follow.
            App.Projects.Add(new Project("Garden"));
            App.Contexts.Add(new Context("Home"));
            App.Goals.Add(new Goal("Get fit"));
            // Task b gets a known priority and a due date of tomorrow, so the DueTime cell has a
            // date to put a time on.
            Task task = Named("b");
            task.Priority = PriorityType.Medium;
            task.Due = DateTime.Today.AddDays(1);
            // nine is 9:00 in the short time pattern "t", the text the DueTime list shows for that
            // slot.
            string nine = DateTime.Today.AddHours(9).ToString("t");
            string[,] picks = { { "Priority", "Low" }, { "Project", "Garden" }, { "Context", "Home" }, { "Goal", "Get fit" }, { "DueTime", nine } };
            // Each column is visited twice. The first pass, with pick null, opens the cell and
            // leaves it, which must leave Modified unchanged; the second pass chooses the pick.
            for (int i = 0; i < picks.GetLength(0); i++)
                foreach (string pick in new[] { null, picks[i, 1] })
                {
                    DateTime modified = task.Modified;
                    // A hidden column can't hold the current cell, so each column is made visible
                    // before ClickCell.
                    grid.Columns[picks[i, 0]].Visible = true;
                    ClickCell(grid, picks[i, 0], App.Tasks.IndexOf(task));
                    ComboBox combo = (ComboBox)grid.EditingControl;
                    if (pick != null)
                        combo.SelectedIndex = combo.FindStringExact(pick);
                    // With two tasks, 1 minus the index is the other row (0 becomes 1 and 1
                    // becomes 0), and moving there ends the edit.
                    grid.CurrentCell = grid.Rows[1 - App.Tasks.IndexOf(task)].Cells["Task"];
                    Assert.False(grid.IsCurrentCellInEditMode);
                    Application.DoEvents();
                    if (pick == null)
                        Assert.Equal(modified, task.Modified);
                }
            var tree = Get<FilterTreeView>("filterTree");
            // Every pick went to b only, so a count of 1 on each node shows the tree followed each
            // change.
            Assert.Equal(PriorityType.Low, task.Priority);
            Assert.Equal("Garden (1)", Label(tree, "Folders", "Garden"));
            Assert.Equal("Home (1)", Label(tree, "Contexts", "Home"));
            Assert.Equal("Get fit (1)", Label(tree, "Goals", "Get fit"));
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(9), task.Due);
            // A time that the list lacks is kept.
            task.Due = DateTime.Today.AddDays(1).AddMinutes(555);
            ClickCell(grid, "DueTime", App.Tasks.IndexOf(task));
            grid.CurrentCell = grid.Rows[1 - App.Tasks.IndexOf(task)].Cells["Task"];
            Assert.Equal(DateTime.Today.AddDays(1).AddMinutes(555), task.Due);
        }

        [Fact]
        public void StarAndNextActionCells()
        {
            Start();
            Task bread = Add("Buy bread");
            var grid = Get<TaskListView>("taskListView");
            // Each click on one of these cells turns its flag on for the task in row 0.
            ClickCell(grid, "Star", 0);
            ClickCell(grid, "NextAction", 0);
            Assert.True(bread.Star && bread.IsNextAction);
        }

        [Fact]
        public void TickingDoneLeavesTheTaskThatMovesUpOpen()
        {
            Start();
            Task book = Add("Read book");
            Task car = Add("Wash car");
            var grid = Get<TaskListView>("taskListView");
            // A press on a cell begins its edit before the click.
            grid.CurrentCell = grid.Rows[0].Cells["IsCompleted"];
            grid.BeginEdit(false);
            // Ticking the box completes Read book, which then leaves the shown list, so Wash car
            // moves up to row 0.
            ClickCell(grid, "IsCompleted", 0);
            Assert.True(book.IsComplete);
            Assert.DoesNotContain(book, App.Tasks);
            // The next click in row 0 lands on Wash car. It gets its star and must not have taken
            // the completion too.
            ClickCell(grid, "Star", 0);
            Assert.True(car.Star);
            Assert.False(car.IsComplete);
        }

        [Fact]
        public void TaskNoteIsShownAndSavedWithCtrlS()
        {
            Start();
            Task call = Add("Call", t => t.Note = "<i>Call</i> Bob");
            Add("Walk dog");
            // Walk dog is selected first, so selecting Call afterwards changes the current task
            // and loads that task's note.
            Select("Walk dog");
            Select("Call");
            var view = Get<NoteView>("noteTextBox");
            // The note panel shows the note's raw markup.
            Assert.Equal("<i>Call</i> Bob", view.Text);
            view.Text = "Ring Bob";
            // Ctrl+S is raised on the NoteBox inside the view, which saves the edited text to the
            // task.
            Raise(All<NoteBox>(view).First(), "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.S));
            Assert.Equal("Ring Bob", call.Note);
        }

        [Fact]
        public void DeleteTask()
        {
            Start();
            int warned = 0;
            // warned counts TasksWillDelete events; one delete command raises it exactly once, per
            // the assertion below.
            App.Tasks.TasksWillDelete += (sender, e) => warned++;
            Add("Buy milk");
            Add("Call Bob");
            Select("Buy milk");
            // OK answers the delete confirmation.
            Answer(() => Click("deleteButton"), "OK");
            Assert.Equal("Call Bob", Titles());
            Assert.Equal(1, warned);

            // Cancel on the subtask question keeps every task, those met before the parent too.
            Add("Pay tax");
            Select("Call Bob");
            // Pay becomes a subtask of the current task.
            Answer(() => Click("childButton"), "Pay");
            Select("Call Bob", "Pay tax");
            // OK confirms the delete, and Cancel answers the question about the parent's subtask.
            // That Cancel must call off the whole delete, including the task met before the
            // parent.
            Answer(() => Click("deleteButton"), "OK", "Cancel");
            Assert.Equal("Call Bob, Pay, Pay tax", string.Join(", ", App.Tasks.OriginalList.Select(t => t.Title).OrderBy(t => t)));
            // A task whose title cell is open goes without renaming the task that takes its row.
            ClickCell(Get<TaskListView>("taskListView"), "Task", App.Tasks.IndexOf(Named("Pay")));
            Answer(() => Click("deleteButton"), "OK");
            // After the delete, the row that held Pay shows another task, and the sorted titles
            // show that none was renamed.
            Assert.Equal("Call Bob, Pay tax", string.Join(", ", App.Tasks.OriginalList.Select(t => t.Title).OrderBy(t => t)));
        }

        [Fact]
        public void DeleteAllCompletedTasks()
        {
            Start();
            Add("Buy bread", t => t.IsComplete = true);
            Add("Call Bob");
            // Two windows open: the confirmation, then the count of deleted tasks, both answered
            // OK. Their messages come back in that order.
            Assert.Equal(new[] { "Really delete all completed tasks?\nThis command cannot be undone.", "Deleted 1 completed task" },
                Answer(() => Click("deleteAllCompletedTasksToolStripMenuItem"), "OK", "OK"));
            Assert.Equal(new[] { "Call Bob" }, App.Tasks.OriginalList.Select(t => t.Title));
            // The Completed count drops to 0 once the background count has rerun.
            Assert.Equal("Completed (0)", Label(Get<FilterTreeView>("filterTree"), null, "Completed"));
        }

        [Fact]
        public void GroupAndUngroupTasks()
        {
            Start();
            Add("Call Bob");
            Add("Walk dog");
            Select("Call Bob");
            Answer(() => Click("childButton"), "Pay");
            // Selecting parent and subtask together and ungrouping detaches the subtask.
            Select("Call Bob", "Pay");
            Click("ungroupTaskContextMenuItem");
            Assert.Null(Named("Pay").Parent);
            Select("Pay", "Walk dog");
            // Pay is listed first, so Select makes it current, and it ends as the parent of the
            // other selected task.
            Click("groupTasksContextMenuItem");
            Assert.Equal(Named("Pay"), Named("Walk dog").Parent);
        }

        // The filter tree

        [Fact]
        public void NewRenameDeleteProject()
        {
            Start();
            var tree = Get<FilterTreeView>("filterTree");
            // Answer types the name into the new folder box. The task created next lands in that
            // folder, as the Pick below shows, while the task from Add has no folder.
            Answer(() => Click("newProjectMenuItem"), "Home");
            Answer(() => Click("newTaskButton"), "Fix roof");
            Add("Ring Ann");
            Assert.Equal("Fix roof", Pick("Folders", "Home"));
            // By the time Pick returns, the selected node's label carries its count.
            Assert.Equal("Home (1)", tree.SelectedNode.Text);
            Rename("renameProjectMenuItem", "House");
            Assert.Equal("House", Named("Fix roof").Project.Title);
            // Deleting the folder asks two questions: Yes deletes the folder, and No to the second
            // keeps the task, now without a folder. CountsFollowNewFiltersDeletesAndDuplicates
            // answers Yes to both, and the task goes.
            Answer(() => Click("deleteProjectMenuItem"), "Yes", "No");
            Assert.True(Named("Fix roof").Project.IsNull);
            Assert.Null(Node(tree, "Folders", "House"));
        }

        [Fact]
        public void ProjectArchive()
        {
            Start();
            var tree = Get<FilterTreeView>("filterTree");
            Answer(() => Click("newProjectMenuItem"), "Attic");
            Answer(() => Click("projectArchiveToolStripMenuItem1"), (Action<Form>)(f =>
            {
                // The archive window moves the selected in-use folder to the archived list through
                // archiveButton, and OK applies the change.
                Find<ListBox>(f, "inUseListBox").SelectedIndex = 0;
                Find<Button>(f, "archiveButton").PerformClick();
                f.AcceptButton.PerformClick();
            }));
            Assert.True(App.Projects.Find("Attic").Archived);
            // An archived folder leaves the tree, and moving it out brings it back.
            Assert.Null(Node(tree, "Folders", "Attic"));
            Answer(() => Click("projectArchiveToolStripMenuItem1"), (Action<Form>)(f =>
            {
                Find<ListBox>(f, "archivedListBox").SelectedIndex = 0;
                Find<Button>(f, "outButton").PerformClick();
                f.AcceptButton.PerformClick();
            }));
            Assert.False(App.Projects.Find("Attic").Archived);
            Assert.NotNull(Node(tree, "Folders", "Attic"));
        }

        [Fact]
        public void NewRenameDeleteContext()
        {
            Start();
            Answer(() => Click("newContextMenuItem"), "Phone");
            Answer(() => Click("newTaskButton"), "Ring Ann");
            Add("Fix roof");
            Assert.Equal("Ring Ann", Pick("Contexts", "Phone"));
            Rename("renameContextMenuItem", "Mobile");
            Assert.Equal("Mobile", Named("Ring Ann").Context.Title);
            // Deleting a context asks a single question.
            Answer(() => Click("deleteContextMenuItem"), "Yes");
            Assert.True(Named("Ring Ann").Context.IsNull);
            Assert.Null(Node(Get<FilterTreeView>("filterTree"), "Contexts", "Mobile"));
        }

        [Fact]
        public void ContextTreeStaysInStepAfterARename()
        {
            Start();
            foreach (string context in new[] { "Home", "Phone", "Work" })
                Answer(() => Click("newContextMenuItem"), context);
            Pick("Contexts", "Home");
            // Renaming Home to Zoo must move it to its sorted place after Work, with No Context
            // staying last, as the final assertion checks.
            Rename("renameContextMenuItem", "Zoo");
            Pick("Contexts", "Phone");
            Answer(() => Click("deleteContextMenuItem"), "Yes");
            var contexts = Node(Get<FilterTreeView>("filterTree"), null, "Contexts").Nodes.Cast<TreeNode>();
            Assert.Equal(new[] { "Work", "Zoo", "No Context" }, contexts.Select(n => FilterTreeView.RemoveCountFromText(n.Text)));
        }

        [Fact]
        public void NewRenameDeleteTag()
        {
            Start();
            Answer(() => Click("newTagMenuItem"), "urgent");
            Answer(() => Click("newTaskButton"), "Pay tax");
            Add("Fix roof");
            Assert.Equal("Pay tax", Pick("Tags", "urgent"));
            Rename("renameTagMenuItem", "soon");
            Assert.Equal("soon", Named("Pay tax").Tag);
            Answer(() => Click("deleteTagMenuItem"), "Yes");
            // Deleting a tag strips it from the tasks that had it, which here leaves an empty tag
            // string.
            Assert.Equal("", Named("Pay tax").Tag);
            Assert.Null(Node(Get<FilterTreeView>("filterTree"), "Tags", "soon"));
        }

        [Fact]
        public void NewRenameDeleteGoal()
        {
            Start();
            Answer(() => Click("newGoalToolStripMenuItem"), "Get fit");
            Answer(() => Click("newTaskButton"), "Run");
            Add("Fix roof");
            Assert.Equal("Run", Pick("Goals", "Get fit"));
            Rename("renameGoalToolStripMenuItem", "Be fit");
            Assert.Equal("Be fit", Named("Run").Goal.Title);
            Answer(() => Click("deleteGoalToolStripMenuItem"), "Yes");
            Assert.True(Named("Run").Goal.IsNull);
            Assert.Null(Node(Get<FilterTreeView>("filterTree"), "Goals", "Be fit"));
        }

        [Fact]
        public void GoalHierarchy()
        {
            Start();
            // The goal list shows goals under level groups such as Lifetime Goals.
            Click("useGoalListToolStripMenuItem");
            Assert.NotNull(Node(Get<FilterTreeView>("filterTree"), "Goals", "Lifetime Goals"));
            Click("useGoalHierarchyToolStripMenuItem");
            Assert.True(App.Settings.UseGoalHierarchy);
            // A new goal goes one level below the selected goal and contributes to it.
            Answer(() => Click("newGoalToolStripMenuItem"), "Health");
            // Run 5k is made while Health is selected, so it is placed under Health: it is
            // long-term and carries Health's ID as the goal it contributes to.
            Answer(() => Click("newGoalToolStripMenuItem"), "Run 5k");
            Goal run = App.Goals.Find("Run 5k");
            Assert.Equal(new object[] { GoalType.LongTerm, App.Goals.Find("Health").ID }, new object[] { run.Level, run.ContributesID });
            // After the goal dialog has been used, its rectangle in the settings is no longer
            // empty.
            Assert.False(App.Settings.GoalDialogRect.IsEmpty);
            // Back in the goal list, the level groups count their tasks.
            var tree = Get<FilterTreeView>("filterTree");
            Add("Jog", t => t.Goal = run);
            // The counts are waited for here, before the view switch, so the switch starts from a
            // settled tree.
            Label(tree, null, "All Tasks");
            Click("useGoalListToolStripMenuItem");
            Assert.Equal("Long-term Goals (1)", Label(tree, "Goals", "Long-term Goals"));
        }

        [Fact]
        public void GoalArchive()
        {
            Start();
            Answer(() => Click("newGoalToolStripMenuItem"), "Get fit");
            // Run keeps its goal while the goal is archived, so the count comes back as 1 after
            // unarchiving.
            Add("Run", t => t.Goal = App.Goals.Find("Get fit"));
            Answer(() => Click("goalArchiveToolStripMenuItem"), (Action<Form>)(f =>
            {
                Find<ListBox>(f, "inUseListBox").SelectedIndex = 0;
                Find<Button>(f, "archiveButton").PerformClick();
                f.AcceptButton.PerformClick();
            }));
            Assert.True(App.Goals.Find("Get fit").Archived);
            Assert.Null(Node(Get<FilterTreeView>("filterTree"), "Goals", "Get fit"));
            Answer(() => Click("goalArchiveToolStripMenuItem"), (Action<Form>)(f =>
            {
                Find<ListBox>(f, "archivedListBox").SelectedIndex = 0;
                Find<Button>(f, "outButton").PerformClick();
                f.AcceptButton.PerformClick();
            }));
            Assert.Equal("Get fit (1)", Label(Get<FilterTreeView>("filterTree"), "Goals", "Get fit"));
        }

        [Fact]
        public void NewEditDeleteCustomFilter()
        {
            Start();
            Answer(() => Click("newContextMenuItem"), "Home");
            Context home = App.Contexts.Find("Home");
            // Five tasks, each matching a different mix of the rules built below.
            Add("high at home", t => (t.Priority, t.Context) = (PriorityType.High, home));
            Add("high", t => t.Priority = PriorityType.High);
            Add("starred", t => t.Star = true);
            Add("starred done", t => (t.Star, t.IsComplete) = (true, true));
            Add("top", t => t.Priority = PriorityType.Top);
            Answer(() => Click("newFilterToolStripMenuItem"), (Action<Form>)(f =>
            {
                All<TextBox>(All<TitlePropertyControl>(f).First()).First().Text = "Mine";
                // Each Add Rule press adds a rule row after the one the dialog starts with, so
                // three presses give the four terms set below.
                Button add = All<Button>(f).First(b => b.Text == "Add Rule...");
                add.PerformClick();
                add.PerformClick();
                add.PerformClick();
                var terms = All<CustomFilterTermControl>(f).ToArray();
                terms[0].SelectedProperty = "Priority";
                terms[0].SelectedValue = PriorityType.High;
                terms[1].SelectedProperty = "Context";
                terms[1].SelectedValue = home;
                terms[2].SelectedProperty = "Starred";
                terms[3].SelectedProperty = "Not Completed";
                // Of the three operators joining the four rules, the middle one becomes Or and the
                // other two stay And.
                All<CustomFilterOpControl>(f).ElementAt(1).SelectedOperator = "Or";
                f.AcceptButton.PerformClick();
            }));
            // The rules read Priority High And Context Home Or Starred And Not Completed. "high"
            // lacks the context, "top" is not High and "starred done" is completed, which leaves
            // the two titles asserted.
            Assert.Equal("high at home, starred", Pick("My Filters", "Mine"));

            // The stored filter text is kept so that reopening and accepting without changes can
            // be shown to save it identically.
            string saved = App.CustomFilters.Find("Mine").Filter;
            Answer(() => Click("editFilterToolStripMenuItem"), (Action<Form>)(f =>
            {
                Assert.Equal(new[] { "Priority", "Context", "Starred", "Not Completed" }, All<CustomFilterTermControl>(f).Select(t => t.SelectedProperty));
                Assert.Equal(new[] { "And", "Or", "And" }, All<CustomFilterOpControl>(f).Select(o => o.SelectedOperator));
                f.AcceptButton.PerformClick();
            }));
            Assert.Equal(saved, App.CustomFilters.Find("Mine").Filter);
            Answer(() => Click("deleteFilterToolStripMenuItem"), "Yes");
            Assert.Empty(App.CustomFilters);

            // After a middle rule is removed and a rule added, Remove takes away the added rule.
            string[] kept = null;
            Answer(() => Click("newFilterToolStripMenuItem"), (Action<Form>)(f =>
            {
                Button add = All<Button>(f).First(b => b.Text == "Add Rule...");
                // Two presses give three rules. The first operator's trash button removes the rule
                // after it, the middle one. The next press adds a rule, and the last operator's
                // trash button removes that one. A new rule starts with Priority, which is why the
                // first rule reads Priority.
                add.PerformClick();
                add.PerformClick();
                All<CustomFilterTermControl>(f).Last().SelectedProperty = "Starred";
                Find<Button>(All<CustomFilterOpControl>(f).First(), "trashButton").PerformClick();
                add.PerformClick();
                Find<Button>(All<CustomFilterOpControl>(f).Last(), "trashButton").PerformClick();
                kept = All<CustomFilterTermControl>(f).Select(t => t.SelectedProperty).ToArray();
                // Cancel discards this filter.
                f.CancelButton.PerformClick();
            }));
            Assert.Equal(new[] { "Priority", "Starred" }, kept);
        }

        [Fact]
        public void DueDateAndStatusFilters()
        {
            Start();
            Add("Fix roof");
            Add("Run", t => t.Due = DateTime.Today.AddDays(1));
            Add("Pay tax", t => t.Status = StatusType.Active);
            // Due by Tomorrow holds the one task due tomorrow; Undated holds the two without a due
            // date; No Status holds the two whose status was never set.
            Assert.Equal("Run", Pick("Due by", "Tomorrow"));
            Assert.Equal("Fix roof, Pay tax", Pick("Due by", "Undated"));
            Assert.Equal("Fix roof, Run", Pick("Status", "No Status"));
            // The label is read straight from the node, because the Picks above already waited for
            // the counts.
            Assert.Equal("All Tasks (3)", Node(Get<FilterTreeView>("filterTree"), null, "All Tasks").Text);
        }

        [Fact]
        public void RightClickMenusOfBothTreesRunTheirCommands()
        {
            Start();
            var tree = Get<FilterTreeView>("filterTree");
            // The menu opens over My Filters, so New Filter there creates a custom filter.
            RightClick(tree, Node(tree, null, "My Filters"), "&New Filter", (Action<Form>)(f =>
            {
                All<TextBox>(All<TitlePropertyControl>(f).First()).First().Text = "Stars";
                f.AcceptButton.PerformClick();
            }));
            Assert.Equal("Stars", App.CustomFilters.Single().Name);
            // The notebook has its own tree with its own menu; a new folder named Ideas appears
            // under its Folders.
            Click("showNoteListToolStripMenuItem");
            var notebook = Get<FilterTreeView>("notebookFilterView");
            RightClick(notebook, Node(notebook, null, "Folders"), "&New Folder", "Ideas");
            Assert.NotNull(Node(notebook, "Folders", "Ideas"));
        }

        [Fact]
        public void DroppingTasksAndNotesOnTheFilterTreesChangesThem()
        {
            Start();
            Add("Shelf", t => t.Tag = "diy");
            Task paint = Add("Paint", t => t.Status = StatusType.Active);
            var tree = Get<FilterTreeView>("filterTree");
            // The same list object is dropped on several nodes, and each drop applies that node's
            // property to the task in the list.
            var dragged = new List<Task> { paint };
            // The count is waited for before the drop, so the later "(2)" reflects the drop
            // itself.
            Assert.Equal("diy (1)", Label(tree, "Tags", "diy"));
            Drop(tree, Node(tree, "Tags", "diy"), dragged);
            Assert.Equal("diy", paint.Tag);
            Assert.Equal("diy (2)", Label(tree, "Tags", "diy"));
            Drop(tree, Node(tree, null, "Starred"), dragged);
            Assert.True(paint.Star);
            Assert.Equal("Starred (1)", Label(tree, null, "Starred"));
            Drop(tree, Node(tree, null, "Next Action"), dragged);
            Assert.Equal(StatusType.NextAction, paint.Status);
            Drop(tree, Node(tree, "Status", "No Status"), dragged);
            Assert.Equal(StatusType.None, paint.Status);
            // A goal dropped on the Goals root contributes to none, and keeps its count.
            Answer(() => Click("newGoalToolStripMenuItem"), "Get fit");
            paint.Goal = App.Goals.Find("Get fit");
            // Here the dragged data is the goal's tree node, dropped on the Goals root.
            Drop(tree, Node(tree, null, "Goals"), Node(tree, "Goals", "Get fit"));
            Assert.Equal("Get fit (1)", Label(tree, "Goals", "Get fit"));
            // In the goal list, a goal dropped on a level group takes that level.
            Click("useGoalListToolStripMenuItem");
            Label(tree, "Goals", "Short-term Goals");
            // In the goal list, the new goal sits alone under Lifetime Goals; Single fails if it
            // does not.
            TreeNode fit = Node(tree, "Goals", "Lifetime Goals").Nodes.Cast<TreeNode>().Single();
            Drop(tree, Node(tree, "Goals", "Short-term Goals"), fit);
            Assert.Equal(GoalType.ShortTerm, App.Goals.Find("Get fit").Level);

            Click("showNoteListToolStripMenuItem");
            Answer(() => Click("nbNewProjectMenu"), "Ideas");
            Note note = new Note("Garden");
            App.Notes.Add(note);
            var notebook = Get<FilterTreeView>("notebookFilterView");
            // Notes travel as a List<Note>; dropping one on a notebook folder moves the note
            // there.
            Drop(notebook, Node(notebook, "Folders", "Ideas"), new List<Note> { note });
            Assert.Equal("Ideas", note.Project.Title);
            Assert.Equal("Ideas (1)", Label(notebook, "Folders", "Ideas"));
        }

        [Fact]
        public void CountsFollowNewFiltersDeletesAndDuplicates()
        {
            Start();
            var tree = Get<FilterTreeView>("filterTree");
            Add("a", t => t.Star = true);
            Add("b");
            Answer(() => Click("newFilterToolStripMenuItem"), (Action<Form>)(f =>
            {
                All<TextBox>(All<TitlePropertyControl>(f).First()).First().Text = "Stars";
                All<CustomFilterTermControl>(f).First().SelectedProperty = "Starred";
                f.AcceptButton.PerformClick();
            }));
            Assert.Equal("Stars (1)", Label(tree, "My Filters", "Stars"));

            Answer(() => Click("newProjectMenuItem"), "Home");
            Answer(() => Click("newContextMenuItem"), "Phone");
            Add("c", t => t.Project = App.Projects.Find("Home"));
            Add("d", t => t.Context = App.Contexts.Find("Phone"));
            // Four tasks are counted: a, b and the tasks in Home and Phone.
            Assert.Equal("All Tasks (4)", Label(tree, null, "All Tasks"));
            Pick("Folders", "Home");
            // Yes to both folder questions deletes task c along with the folder, so All Tasks
            // drops to 3.
            Answer(() => Click("deleteProjectMenuItem"), "Yes", "Yes");
            Assert.Equal("All Tasks (3)", Label(tree, null, "All Tasks"));
            Pick("Contexts", "Phone");
            Answer(() => Click("deleteContextMenuItem"), "Yes");
            // With Phone gone, a, b and d all have no context, which gives 3.
            Assert.Equal("No Context (3)", Label(tree, "Contexts", "No Context"));

            Click("showNoteListToolStripMenuItem");
            Answer(() => Click("newNoteButton"), "Garden");
            var notebook = Get<FilterTreeView>("notebookFilterView");
            // The new note is selected before it is duplicated; both copies sit in Inbox, where
            // the new note was placed.
            Get<NotebookView>("notebookView").SelectNote(App.Notes[0]);
            Click("duplicateNoteMenu");
            Assert.Equal("Inbox (2)", Label(notebook, "Folders", "Inbox"));
        }

        // The notebook

        [Fact]
        public void NewNoteFromToolbarAndMenu()
        {
            Start();
            Click("showNoteListToolStripMenuItem");
            // IsNoteView reports that the notebook has replaced the task list.
            Assert.True(form.IsNoteView);
            Answer(() => Click("nbNewProjectMenu"), "Ideas");
            // A note made while Ideas is selected lands in Ideas, and the note panel opens for it.
            Answer(() => Click("newNoteButton"), "Garden plan");
            Assert.Equal("Ideas", App.Notes[0].Project.Title);
            Assert.False(Get<SplitContainer>("noteViewSplit").Panel2Collapsed);
            Answer(() => Click("nbNewNoteMenu"), "Seeds");
            // All Notes shows both notes, one per grid row.
            Pick(null, "All Notes", Get<FilterTreeView>("notebookFilterView"));
            Assert.Equal(2, Get<NotebookView>("notebookView").Rows.Count);
        }

        [Fact]
        public void DuplicateNote()
        {
            Start();
            Click("showNoteListToolStripMenuItem");
            Answer(() => Click("newNoteButton"), "Garden plan");
            // Raising OnOpening lets the menu enable its items for the current note before
            // Duplicate is clicked.
            Raise(Get<ContextMenuStrip>("nbvContextMenu"), "OnOpening", new System.ComponentModel.CancelEventArgs());
            Assert.True(Get<ToolStripItem>("deleteNoteMenu").Enabled && Get<ToolStripItem>("duplicateNoteMenu").Enabled);
            Click("duplicateNoteMenu");
            Assert.Equal(new[] { "Garden plan", "Garden plan" }, App.Notes.Select(n => n.Title));
        }

        [Fact]
        public void NoteProperties()
        {
            Start();
            Click("showNoteListToolStripMenuItem");
            Answer(() => Click("newNoteButton"), "Garden plan");
            var notes = Get<NotebookView>("notebookView");
            // The newest note is current; SelectNote selects its row before its title cell is
            // opened.
            notes.SelectNote(notes.CurrentNote);
            ClickCell(notes, "NoteTitle", 0);
            Answer(() => Click("notePropertiesMenu"), "Shed plan");
            Raise(notes, "OnLeave", EventArgs.Empty);
            Assert.Equal("Shed plan", App.Notes.Single().Title);
        }

        [Fact]
        public void DeleteNote()
        {
            Start();
            Click("showNoteListToolStripMenuItem");
            Answer(() => Click("newNoteButton"), "Garden plan");
            Answer(() => Click("newNoteButton"), "Shed plan");
            var notes = Get<NotebookView>("notebookView");
            // After two creations the current note is Shed plan, the newest, and that is the one
            // deleted.
            notes.SelectNote(notes.CurrentNote);
            Answer(() => Click("nbDeleteNoteMenu"), "OK");
            Assert.Equal("Garden plan", App.Notes.Single().Title);
        }

        [Fact]
        public void NoteTitleAndFolderCellEditsEndWhenTheGridIsLeft()
        {
            Start();
            Click("showNoteListToolStripMenuItem");
            Answer(() => Click("newNoteButton"), "Garden");
            var notes = Get<NotebookView>("notebookView");
            ClickCell(notes, "NoteTitle", 0);
            notes.EditingControl.Text = "Garden plan";
            Raise(notes, "OnLeave", EventArgs.Empty);
            Assert.Equal("Garden plan", App.Notes[0].Title);

            // A folder added to App.Projects shows up as an item in the NoteProject combo.
            App.Projects.Add(new Project("House"));
            ClickCell(notes, "NoteProject", 0);
            ComboBox combo = (ComboBox)notes.EditingControl;
            combo.SelectedIndex = combo.FindStringExact("House");
            Raise(notes, "OnLeave", EventArgs.Empty);
            Assert.False(notes.IsCurrentCellInEditMode);
            Assert.Equal("House", App.Notes[0].Project.Title);
            Assert.Equal("House (1)", Label(Get<FilterTreeView>("notebookFilterView"), "Folders", "House"));
        }

        [Fact]
        public void NotePanelAndFilterPanelLayout()
        {
            Start();
            Click("showNoteListToolStripMenuItem");
            // The layout commands need something to show.
            Answer(() => Click("newNoteButton"), "Garden plan");
            var split = Get<SplitContainer>("noteViewSplit");
            // Notes below lays the split out horizontally and notes right makes it vertical. Each
            // show item then toggles its panel off and back on.
            Click("notesBelowButton");
            Assert.Equal(Orientation.Horizontal, split.Orientation);
            Click("nbNotesRightMenu");
            Assert.Equal(Orientation.Vertical, split.Orientation);
            Click("nbShowNotePanelToolStripMenuItem");
            Assert.True(split.Panel2Collapsed);
            Click("nbShowNotePanelToolStripMenuItem");
            Assert.False(split.Panel2Collapsed);
            Click("nbShowFilterPanelToolStripMenuItem1");
            Assert.True(Get<SplitContainer>("verticalSplit").Panel1Collapsed);
            Click("filterToolstripButton");
            Assert.False(Get<SplitContainer>("verticalSplit").Panel1Collapsed);
        }

        [Fact]
        public void SortNotes()
        {
            Start();
            Click("showNoteListToolStripMenuItem");
            foreach (string title in new[] { "y", "x" })
                Answer(() => Click("newNoteButton"), title);
            Answer(() => Click("sortNotesToolStripMenuItem"), (Action<Form>)(f =>
            {
                Find<ComboBox>(f, "comboBox1").SelectedItem = "Title";
                f.AcceptButton.PerformClick();
            }));
            Assert.Equal(new[] { "x", "y" }, App.Notes.Select(n => n.Title));
        }

        [Fact]
        public void NoteTextIsShownWithItsLinksAndLists()
        {
            Start();
            Click("showNoteListToolStripMenuItem");
            Answer(() => Click("newNoteButton"), "Garden");
            Answer(() => Click("newNoteButton"), "Shed");
            // The anchor's closing tag is upper case and the list items are unclosed. The panel
            // shows the link as its address, a blank line before the list and each item as an
            // indented bullet.
            App.Notes[0].Text = "<a href=\"http://x.org\">site</A> and <ul><li>peas<li>beans</ul>done";
            // An anchor that is never closed shows its address alone.
            App.Notes[1].Text = "<a href=\"http://y.org\">site";
            var notes = Get<NotebookView>("notebookView");
            NoteBox box = All<NoteBox>(Get<NoteView>("notebookNoteView")).First();
            notes.CurrentNote = App.Notes[0];
            Assert.Equal(new[] { "http://x.org and ", "", "    • peas", "    • beans", "done" }, box.Lines);
            notes.CurrentNote = App.Notes[1];
            Assert.Equal("http://y.org", box.Lines.Single());
        }

        [Fact]
        public void NotePanelTurnsBulletsIntoNumbers()
        {
            Start();
            Click("showNoteListToolStripMenuItem");
            Answer(() => Click("newNoteButton"), "Packing");
            var view = Get<NoteView>("notebookNoteView");
            NoteBox box = All<NoteBox>(view).First();
            Action<string> press = button =>
            {
                box.SelectAll();
                All<ToolStrip>(view).SelectMany(s => s.Items.Cast<ToolStripItem>()).First(b => b.Name == button).PerformClick();
            };
            // Bullets of different indents, then a bullet list with a plain line under it.
            box.Text = "      boots\r\nx";
            // Every line is selected before each button press, and bullets followed by numbers
            // turn both lines into a numbered list. The lines are trimmed and blank ones dropped
            // before comparing.
            press("bulletButton");
            press("numberButton");
            Assert.Equal(new[] { "1. boots", "2. x" }, box.Lines.Where(l => l != "").Select(l => l.Trim()));
            // An existing bullet line with a plain line under it is numbered the same way.
            box.Text = "    • boots\r\nx";
            press("numberButton");
            Assert.Equal(new[] { "1. boots", "2. x" }, box.Lines.Where(l => l != "").Select(l => l.Trim()));
        }

        [Fact]
        public void TheNoteIconColumnStaysNarrowWhereverItIsShown()
        {
            Start();
            // The column order is set in the settings before the notebook first shows. Entering
            // the grid then sizes the columns, and the column at index 0 must come out narrower
            // than the one at index 1.
            App.Settings.NoteColumnIndexes = new[] { 1, 0, 2, 3, 4 };
            Click("showNoteListToolStripMenuItem");
            var notes = Get<NotebookView>("notebookView");
            Raise(notes, "OnEnter", EventArgs.Empty);
            Assert.True(notes.Columns[1].Width > notes.Columns[0].Width);
        }

        // View options

        [Fact]
        public void ShowHideColumns()
        {
            Start();
            var grid = Get<TaskListView>("taskListView");
            Click("showHideColumnsToolStripMenuItem");
            // The column menu is a private field of TaskListView. Clicking its Due Date item hides
            // that column, and Close then shuts the menu.
            var columns = (ContextMenuStrip)typeof(TaskListView).GetField("headerContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
            Raise(columns, "OnItemClicked", new ToolStripItemClickedEventArgs(columns.Items.Cast<ToolStripItem>().First(i => i.Text == "Due Date")));
            columns.Close();
            Assert.False(grid.Columns["DueDate"].Visible);
            // The default column set shows Due Date again.
            Click("showDefaultColumnsToolStripMenuItem");
            Assert.True(grid.Columns["DueDate"].Visible);
        }

        [Fact]
        public void AutoColumnWidths()
        {
            Start();
            var grid = Get<TaskListView>("taskListView");
            bool auto = App.Settings.AutoWidths;
            Click("autoColumnWidthsToolStripMenuItem");
            // Each click flips AutoWidths, seen as the grid switching into or out of Fill mode
            // relative to the starting setting.
            Assert.Equal(!auto, grid.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill);
            Click("autoColumnWidthsToolStripMenuItem");
            Assert.Equal(auto, grid.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill);
        }

        [Fact]
        public void UseProjectsOrFolders()
        {
            Start();
            var grid = Get<TaskListView>("taskListView");
            Click("useProjectsToolStripMenuItem");
            // For projects, the Project column and the tree root are relabeled; Folder returns
            // with folders.
            Assert.Equal("Project", grid.Columns["Project"].HeaderText);
            Assert.NotNull(Node(Get<FilterTreeView>("filterTree"), null, "Projects"));
            Click("useFoldersToolStripMenuItem");
            Assert.Equal("Folder", grid.Columns["Project"].HeaderText);
        }

        [Fact]
        public void Font()
        {
            Start();
            Add("a");
            var grid = Get<TaskListView>("taskListView");
            object[] sample = null;
            Answer(() => Click("fontMenuItem"), (Action<Form>)(f =>
            {
                var lists = All<PropertyControl>(f);
                // The Size and Style rows are found by their Title. The sample box shows the
                // chosen font before the header's button saves it.
                Find<ComboBox>(lists.First(l => l.Title == "Size"), "comboBox").SelectedItem = 14f;
                Find<ComboBox>(lists.First(l => l.Title == "Style"), "comboBox").SelectedItem = System.Drawing.FontStyle.Bold;
                var font = All<TextBox>(All<FontSampleControl>(f).First()).First().Font;
                sample = new object[] { font.SizeInPoints, font.Bold };
                SaveHeader(f);
            }));
            Assert.Equal(new object[] { 14f, true }, sample);
            Assert.Equal(14f, App.Settings.FontSize);
            Assert.Equal(14f, grid.Font.SizeInPoints);
            Assert.True(grid.Font.Bold);
            // The cell's inherited style carries the new size too, not only the grid itself.
            Assert.Equal(14f, grid.Rows[0].Cells["Task"].InheritedStyle.Font.SizeInPoints);
        }

        [Fact]
        public void HotKeys()
        {
            Start();
            string shown = null;
            Answer(() => Click("hotKeysToolStripMenuItem"), (Action<Form>)(f =>
            {
                // Ctrl+Alt+Y is set for the open key and Shift+minus for the new key. The key code
                // is stored apart from its modifiers, which are kept as the int of the
                // HotKeyModifiers flags.
                Raise(Find<TextBox>(f, "openKeyTextbox"), "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Y | Keys.Control | Keys.Alt));
                Raise(Find<TextBox>(f, "newKeyTextbox"), "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.OemMinus | Keys.Shift));
                shown = Find<TextBox>(f, "newKeyTextbox").Text;
                f.AcceptButton.PerformClick();
            }));
            var settings = App.Settings;
            Assert.Equal(new object[] { Keys.Y, "Y", (int)(HotKeyDialog.HotKeyModifiers.Control | HotKeyDialog.HotKeyModifiers.Alt) },
                new object[] { settings.OpenHotKeyCode, settings.OpenHotKeyDisplay, settings.OpenHotKeyMods });
            Assert.Equal(new object[] { Keys.OemMinus, (int)HotKeyDialog.HotKeyModifiers.Shift }, new object[] { settings.NewHotKeyCode, settings.NewHotKeyMods });
            Assert.Equal("Shift+" + settings.NewHotKeyDisplay, shown);
        }

        [Fact]
        public void SortTasks()
        {
            Start();
            Add("b", t => t.Priority = PriorityType.Low);
            Add("a", t => t.Priority = PriorityType.Low);
            Add("c", t => t.Priority = PriorityType.Top);
            Answer(() => Click("sortTasksToolStripMenuItem"), (Action<Form>)(f =>
            {
                // Priority descending comes first, then title, so the Top task c leads and the two
                // Low tasks follow in title order, a then b.
                Find<ComboBox>(f, "comboBox1").SelectedItem = "Priority";
                Find<RadioButton>(f, "descending1").Checked = true;
                Find<ComboBox>(f, "comboBox2").SelectedItem = "Task";
                f.AcceptButton.PerformClick();
            }));
            Assert.Equal("c, a, b", Titles());
        }

        // Search and show options

        [Fact]
        public void ShowCompletedFutureAndNegativePriorityTasks()
        {
            Start();
            Add("alpha");
            Add("beta", t => t.Priority = PriorityType.Negative);
            Add("gamma", t => t.IsComplete = true);
            Add("later", t => t.Start = DateTime.Today.AddDays(5));
            // At first All Tasks hides the negative-priority and completed tasks but shows the
            // task with a future start.
            Assert.Equal("alpha, later", Pick(null, "All Tasks"));
            // The future-start item toggles "later" out and the negative-priority item toggles
            // "beta" in; the check box then adds "gamma".
            Click("showFutureStartsToolStripMenuItem");
            Click("showNegativePriorityToolStripMenuItem");
            Get<CheckBox>("showCompleted").Checked = true;
            Assert.Equal("alpha, beta, gamma", Titles());
            // The menu item toggles the same setting the check box turned on, so ShowComplete ends
            // false.
            Click("showCompletedMenuItem");
            Assert.False(App.Settings.ShowComplete);
        }

        [Fact]
        public void FilterSubtasksWithParents()
        {
            Start();
            Task alpha = Add("alpha");
            // kid is starred and moved under alpha, and alpha is then reported as edited before
            // any filter is picked.
            Add("kid", t => t.Star = true).MoveIntoGroup(alpha);
            App.Tasks.OnTaskEdited(alpha);
            Assert.Equal("kid", Pick(null, "Starred"));
            // With this option on, the starred kid no longer shows and nothing is listed.
            Click("filterSubtasksWithParentsToolStripMenuItem");
            Assert.Equal("", Titles());
        }

        [Fact]
        public void Search()
        {
            Start();
            Add("alpha");
            Add("beta");
            var search = Get<TextBox>("searchText");
            // A search for "alp" finds the one title containing it, and the clear button empties
            // the box.
            search.Text = "alp";
            PictureClick("searchButton");
            Assert.Equal("alpha", Titles());
            PictureClick("clearSearchButton");
            Assert.Equal("", search.Text);
        }

        [Fact]
        public void DeepSearch()
        {
            Start();
            Add("alpha", t => t.Note = "zeta");
            Add("beta");
            Get<TextBox>("searchText").Text = "zeta";
            PictureClick("searchButton");
            // A plain search looks only at titles, so the note text finds nothing; the deep search
            // reaches the note.
            Assert.Equal("", Titles());
            PictureClick("deepSearchButton");
            Assert.Equal("alpha", Titles());
        }

        // The task file

        [Fact]
        public void SaveAndSaveAs()
        {
            Start();
            // This is the program's data folder under XDG_CONFIG_HOME, and Tasks.xml there is the
            // default task file.
            string home = Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "EldeTec");
            string other = Path.Combine(home, "Other.xml");
            Add("keep");
            Click("saveMenuItem");
            Assert.Contains("keep", File.ReadAllText(Path.Combine(home, "Tasks.xml")));
            // FileName types the path into the save window, and the window title then names the
            // file in use.
            Answer(() => Click("saveAsToolStripMenuItem"), FileName(other));
            Assert.Equal("EldeTec - " + other, form.Text);
            Assert.Contains("keep", File.ReadAllText(other));
        }

        [Fact]
        public void UseDefaultTaskFile()
        {
            Start();
            string other = Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "EldeTec", "Other.xml");
            Add("keep");
            Click("saveMenuItem");
            Answer(() => Click("saveAsToolStripMenuItem"), FileName(other));
            // "more" is unsaved when switching back. Yes to the save question writes it into
            // Other.xml, and the default file, saved with "keep" alone, is loaded.
            Add("more");
            Assert.Equal(new[] { "Do you want to save the current task file before opening another one?" },
                Answer(() => Click("useDefaultTaskFileToolStripMenuItem"), "Yes"));
            Assert.Equal("EldeTec", form.Text);
            Assert.Equal("keep", string.Join(", ", App.Tasks.OriginalList.Select(t => t.Title)));
            Assert.Contains("more", File.ReadAllText(other));

            // A default file that is not there leaves the open file in use.
            string second = Path.Combine(Path.GetDirectoryName(other), "Second.xml");
            Answer(() => Click("saveAsToolStripMenuItem"), FileName(second));
            // Settings.DefaultTaskFile is deleted while Second.xml is open, so the command keeps
            // Second.xml as the task file and in the title.
            File.Delete(Settings.DefaultTaskFile);
            Click("useDefaultTaskFileToolStripMenuItem");
            Assert.Equal(second, App.Settings.TaskFileName);
            Assert.Equal("EldeTec - " + second, form.Text);
        }

        [Fact]
        public void OpenFile()
        {
            Start();
            string home = Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "EldeTec");
            string other = Path.Combine(home, "Other.xml");
            Add("keep");
            Click("saveMenuItem");
            // Other.xml is a copy holding only "keep"; "more" is added after the copy is made.
            File.Copy(Path.Combine(home, "Tasks.xml"), other);
            Add("more");
            // No declines saving "more", and then FileName answers the open window.
            Answer(() => Click("openToolStripMenuItem1"), "No", FileName(other));
            Assert.Equal("keep", string.Join(", ", App.Tasks.OriginalList.Select(t => t.Title)));
            Assert.Equal(other, App.Settings.TaskFileName);
        }

        [Fact]
        public void AutoSave()
        {
            Start();
            string file = Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "EldeTec", "Tasks.xml");
            Click("autoSaveMenuItem");
            Assert.False(App.Settings.AutoSave);
            Click("autoSaveMenuItem");
            Assert.True(App.Settings.AutoSave);
            Add("last");
            // With no answers, closing must open no window, and AutoSave writes the file on the
            // way out.
            Assert.Empty(Answer(() => form.Close()));
            Assert.Contains("last", File.ReadAllText(file));
        }

        [Fact]
        public void ADamagedTaskFileFallsBackToItsBackupAndKeepsWorking()
        {
            // The app is built without a window and saved twice: first with "kept", then with
            // "kept" and "lost". The file is then damaged by a non-numeric ID inside the "kept"
            // task.
            App app = TestSupport.NewApp();
            string home = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string file = Path.Combine(home, "EldeTec", "Tasks.xml");
            App.Tasks.Add(new Task("kept"));
            app.Save();
            App.Tasks.Add(new Task("lost"));
            app.Save();
            File.WriteAllText(file, File.ReadAllText(file).Replace("<Title>kept</Title>", "<Title>kept</Title><ID>x</ID>"));

            // Opening reports that the file can't be read and carries on with "kept" alone, the
            // content of the earlier save.
            Assert.StartsWith("Unable to read the task file", Answer(() => Start(home), "OK").Single());
            Assert.Equal("kept", Titles());
            Answer(() => Click("newTaskButton"), "new");
            // The new task joins the recovered list, giving two rows.
            Assert.Equal(2, Get<TaskListView>("taskListView").Rows.Count);
            Assert.Empty(Answer(() => form.Close()));
            // Closing asks nothing and writes the new task to the same file.
            Assert.Contains("new", File.ReadAllText(file));
        }

        // Help, licence and restart

        [Fact]
        public void HelpAndEldeTecOnlineShowTheirAddressesWithoutABrowser()
        {
            Start();
            // With no browser to open, each item shows its address in a message instead.
            Assert.StartsWith("Unable to link to www.eldetec.example/help.", Answer(() => Click("helpMenuItem"), "OK").Single());
            Assert.StartsWith("Unable to link to www.eldetec.example.", Answer(() => Click("eldeTecOnlineMenuItem"), "OK").Single());
        }

        [Fact]
        public void CheckForUpdates()
        {
            Start();
            // The version file is served here as the update server would.
            var listener = new System.Net.HttpListener();
            int port = FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string version = null;
            AsyncCallback serve = null;
            // The callback answers each request with whatever version holds at that moment and
            // then re-arms itself, so one listener serves every check below.
            listener.BeginGetContext(serve = r =>
            {
                var context = listener.EndGetContext(r);
                byte[] body = System.Text.Encoding.UTF8.GetBytes(version);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                listener.BeginGetContext(serve, null);
            }, null);
            App.Settings.UpdateURL = "http://127.0.0.1:" + port + "/version.xml";
            // A version above the running one offers the update, and Yes leads to the
            // download-page message.
            version = "<Update App=\"EldeTec\"><Version>9.9</Version><Build>99999</Build><Message_1.0>Get 9.9</Message_1.0><URL_1.0>http://127.0.0.1:1/dl</URL_1.0></Update>";
            // Yes opens the download page; with no browser here its address is shown.
            Assert.Equal(new[] { "Get 9.9", "Please visit our download page at http://127.0.0.1:1/dl" },
                Answer(() => Click("checkForUpdateMenuItem"), "Yes", "OK"));
            // A lower version reports that the latest is installed.
            version = "<Update App=\"EldeTec\"><Version>1.0</Version><Build>0</Build></Update>";
            Assert.Equal(new[] { "You have the latest version. Thank you for checking." }, Answer(() => Click("checkForUpdateMenuItem"), "OK"));
            listener.Stop();
            // With the listener stopped and port 1 as the address, the check reports the
            // information as unavailable.
            App.Settings.UpdateURL = "http://127.0.0.1:1/version.xml";
            Assert.Equal(new[] { "Update information is not currently available. Please try later" }, Answer(() => Click("checkForUpdateMenuItem"), "OK"));
        }

        [Fact]
        public void RegisterRefusesAKeyWithTheLicenceMessage()
        {
            Start();
            // The register window is answered by typing a key and posting its OK click. This
            // answer therefore returns before the error message opens, and that message takes the
            // next answer, OK. The third answer cancels the register window, which is still open.
            Assert.Equal(new[] { "Error: the license key is invalid" }, Answer(() => Click("registerEldeTecMenuItem"), (Action<Form>)(f =>
            {
                All<TextBox>(f).First().Text = "ABCD-1234";
                f.BeginInvoke((Action)f.AcceptButton.PerformClick);
            }), "OK", (Action<Form>)(f => f.CancelButton.PerformClick())));
            // A refused key is not stored.
            Assert.True(string.IsNullOrEmpty(App.Settings.LicenseKey));
        }

        [Fact]
        public void AboutShowsTheTrialDaysLeftAndOffersRegistration()
        {
            Start();
            string licence = null;
            // About reads the trial line, then its register button opens the register window,
            // which the second answer cancels.
            Answer(() => Click("aboutTaskAngeMenuItem"), (Action<Form>)(f =>
            {
                licence = Find<Label>(f, "licenceLabel").Text;
                Find<Button>(f, "registerButton").PerformClick();
            }), (Action<Form>)(f => f.CancelButton.PerformClick()));
            Assert.Equal("Trial version: 30 days left", licence);
        }

        [Fact]
        public void RestartRestoresTheWindow()
        {
            Start();
            string home = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Add("a");
            form.Size = new System.Drawing.Size(900, 640);
            // OnResizeEnd is raised so the new size is recorded, as after a resize by the user.
            Raise(form, "OnResizeEnd", EventArgs.Empty);
            Get<SplitContainer>("verticalSplit").SplitterDistance = 300;
            Click("notesRightButton");
            Pick(null, "Starred");
            Click("showNoteListToolStripMenuItem");
            Pick("Folders", "Inbox", Get<FilterTreeView>("notebookFilterView"));
            // Closing saves the window's state, and Start(home) then reopens the window with the
            // same folder.
            form.Close();

            Start(home);
            // The notebook tree, which was showing at close, comes back with Inbox selected;
            // switching to the task list shows Starred selected there.
            Assert.Equal("Inbox", FilterTreeView.RemoveCountFromText(Get<FilterTreeView>("notebookFilterView").SelectedNode.Text));
            Click("taskListToolStripMenuItem");
            Assert.Equal("Starred", FilterTreeView.RemoveCountFromText(Get<FilterTreeView>("filterTree").SelectedNode.Text));
            Assert.Equal(new System.Drawing.Size(900, 640), form.Size);
            Assert.Equal(300, Get<SplitContainer>("verticalSplit").SplitterDistance);
            Assert.Equal(Orientation.Vertical, Get<SplitContainer>("taskViewSplit").Orientation);
        }

        [Fact]
        public void TrialEndStopsNewWork()
        {
            Start();
            string home = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // An installation date 31 days back is past the 30 days the About test shows for a
            // fresh install; closing saves the date for the restart.
            App.Settings.InstallationDate = DateTime.Today.AddDays(-31);
            form.Close();

            Start(home);
            Assert.Equal(new[] { "To continue using EldeTec, you must purchase it. \nPlease visit www.eldetec.example" },
                Answer(() => Click("newTaskButton"), "OK"));
            // The refused command adds no task.
            Assert.Empty(App.Tasks.OriginalList);
        }

        // Sync

        [Fact]
        public void SyncCreatesTheAccountOnTheFirstSync()
        {
            StartOnServer();
            Task task = Add("Sync me");
            // The first sync asks to create an account and then reports it was created, two
            // messages in all. The task then holds a server ID above 0.
            List<string> said = Sync("syncMenuItem");
            Assert.Equal(2, said.Count);
            Assert.Contains("create an account", said[0]);
            Assert.Contains("created your account", said[1]);
            Assert.True(task.ID > 0);
            Assert.StartsWith("Sync completed", Get<ToolStripStatusLabel>("leftStatus").Text);
            Assert.Equal("ann@example.com", Get<ToolStripMenuItem>("usernameToolStripMenuItem").Text);
            Assert.Equal("ann@example.com", App.Settings.ToodledoUsername);
        }

        [Fact]
        public void RenewSync()
        {
            StartOnServer();
            Task task = Add("Sync me");
            Sync("syncMenuItem");
            // The title change is reported through OnTaskEdited so the next sync sends it.
            // Renewing then reloads from the server, and the single task keeps the new title.
            task.Title = "Synced";
            App.Tasks.OnTaskEdited(task);
            Sync("syncButton");
            Sync("renewSyncMenuItem");
            Assert.Equal("Synced", App.Tasks.OriginalList.Single().Title);
        }

        [Fact]
        public void AutoAndInstantSync()
        {
            StartOnServer();
            Sync("syncMenuItem");
            Click("autoSyncMenuItem");
            // Turning auto sync off also disables instant sync.
            Assert.False(App.Settings.AutoSync || Get<ToolStripItem>("instantSyncToolStripMenuItem").Enabled);
            Click("autoSyncMenuItem");
            // Without instant sync a change waits for the half-hourly sync.
            Task task = Add("Soon");
            Tick();
            // Without instant sync, a tick leaves the new task with its negative ID, not yet
            // synced.
            Assert.True(task.ID < 0);
            Click("instantSyncToolStripMenuItem");
            Assert.True(App.Settings.AutoSync && App.Settings.InstantSync);
            task.Title = "Now";
            App.Tasks.OnTaskEdited(task);
            // With instant sync on, the edit is synced on the next tick and the task gets a
            // positive ID.
            Tick();
            Assert.True(task.ID > 0);
        }

        [Fact]
        public void ProxySettingsAndInformation()
        {
            Start();
            Answer(() => Click("proxySettingsToolStripMenuItem"), (Action<Form>)(f =>
            {
                // The proxy is turned on, the default proxy off, and an address with a port is
                // typed in.
                Find<CheckBox>(f, "useProxyBox").Checked = true;
                Find<CheckBox>(f, "useDefaultBox").Checked = false;
                Find<TextBox>(f, "addressBox").Text = "proxy.example:3128";
                f.AcceptButton.PerformClick();
            }));
            Assert.True(App.Settings.UseProxy);
            // The proxy is described for a service that is not on this machine.
            App.Settings.ToodledoURL = "http://sync.example";
            Assert.StartsWith("The proxy http://proxy.example:3128/ is used to reach http://sync.example/", Answer(() => Click("getProxyInfoToolStripMenuItem"), "OK").Single());
        }
    }
}
