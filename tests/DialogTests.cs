/*
 * Opens each editor dialog and picker control of the program on a live form, works it through its
 * own child controls as a user would, then checks what ends up on the Task, Note or settings. Open
 * shows a form and pumps messages once. Find, All and Raise reach nested controls and their
 * protected event methods. Choose and Save build on those to pick a combo item and to press the
 * header button. Every test first calls SomeLists, which gives a fresh application with known
 * lists and tags, so the combos have items to pick and each test starts from the same state.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EldeTec.Forms;
using EldeTec.UserControls;
using Xunit;

namespace EldeTec.Tests
{
    /// <summary>
    /// Each dialog is opened, filled in and confirmed as a user would; the results are read from
    /// the data core.
    /// </summary>
    public class DialogTests
    {
        /// <summary>
        /// Shows the form modelessly and pumps the message queue once, so Load handlers and layout
        /// have run before the test reads or sets controls. The same form is returned, so a test
        /// can open it inside a using statement.
        /// </summary>
        static T Open<T>(T form) where T : Form
        {
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Searches every descendant of root by Name (Controls.Find with searchAllChildren true)
        /// and returns the first match that is a T, so a control of another type with the same name
        /// is skipped. Throws when nothing matches.
        /// </summary>
        static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).First(c => c is T);
        }

        /// <summary>
        /// Collects every descendant of type T depth-first: each child comes before its own
        /// descendants, and children keep their Controls order. Index [0] on the result is
        /// therefore the outermost, first-added control of that type, and several tests rely on
        /// that.
        /// </summary>
        static T[] All<T>(Control root) where T : Control
        {
            return root.Controls.Cast<Control>().SelectMany(c => (c is T ? new[] { (T)c } : new T[0]).Concat(All<T>(c))).ToArray();
        }

        /// <summary>
        /// Raises a control's protected event method, e.g. OnKeyDown, as the window system would.
        /// </summary>
        static void Raise(Control control, string method, EventArgs e)
        {
            // Looks up the method whose single parameter has the runtime type of e, so the args
            // pick the overload (KeyEventArgs for OnKeyDown). Invoking it through reflection still
            // dispatches virtually, so the control's overrides run.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Sets SelectedItem on the ComboBox named comboBox inside the PropertyControl whose name
        /// is property. ComboBox matches the item against its Items with Equals, so item must be
        /// one of them or equal to one, such as the Project returned by SomeLists.
        /// </summary>
        static void Choose(Control root, string property, object item)
        {
            Find<ComboBox>(Find<PropertyControl>(root, property), "comboBox").SelectedItem = item;
        }

        static void Save(Control form)
        {
            // Presses the inner Button of the first MyImageButton in the form's first
            // PropertiesFormHeader. For the editors here, that button confirms, as the OK
            // DialogResult checked after it shows.
            All<MyImageButton>(All<PropertiesFormHeader>(form)[0])[0].Button.PerformClick();
        }

        static (Project, Context, Goal) SomeLists()
        {
            // The lists, tags and font below are set on the application that NewApp creates, so
            // NewApp must run first.
            TestSupport.NewApp();
            // As the main window sets it: every dialog takes this font when it loads.
            App.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 9);
            // One project, one context and one goal are returned to the caller, so the assertions
            // can compare a task's fields against these exact objects.
            Project work = new Project("Work");
            Context home = new Context("Home");
            Goal fit = new Goal("Get fit");
            App.Projects.Add(work);
            App.Contexts.Add(home);
            App.Goals.Add(fit);
            // Two tags give the tag picker in PicksADateATimeAndTags one tag to add beyond the one
            // already set.
            App.TagManager.AddTag("home");
            App.TagManager.AddTag("urgent");
            return (work, home, fit);
        }

        [Fact]
        public void TaskEditorFillsANewTask()
        {
            var (work, home, fit) = SomeLists();
            Task task = new Task();
            // The object initializer sets Task and FormTitle before Open shows the form.
            using (TaskEditorForm form = Open(new TaskEditorForm { Task = task, FormTitle = "New Task" }))
            {
                // The title row keeps its TextBox inside the TitlePropertyControl; [0] is the
                // first text box found under it.
                All<TextBox>(Find<TitlePropertyControl>(form, "Title"))[0].Text = "Plan the trip";
                Choose(form, "Folder", work);
                Choose(form, "Context", home);
                Choose(form, "Goal", fit);
                Choose(form, "Priority", PriorityType.High);
                Choose(form, "Status", StatusType.Active);
                Choose(form, "Repeat", FrequencyType.Weekly);
                DatePropertyControl due = Find<DatePropertyControl>(form, "Due");
                // One Down key in the empty date box, followed by time slot 20, ends as today at
                // 10:00, as the Due assertion shows. Slot 21 gives 10:30 in
                // PicksADateATimeAndTags, so the slots step by half an hour.
                Raise(Find<TextBox>(due, "textBox"), "OnKeyDown", new KeyEventArgs(Keys.Down));
                Find<ComboBox>(due, "timeCombo").SelectedIndex = 20;
                Choose(form, "Reminder", ReminderType.Mins15);
                DatePropertyControl start = Find<DatePropertyControl>(form, "Start");
                // Two Up keys on the empty start box leave the start at yesterday, per the
                // assertion on task.Start.
                Raise(Find<TextBox>(start, "textBox"), "OnKeyDown", new KeyEventArgs(Keys.Up));
                Raise(Find<TextBox>(start, "textBox"), "OnKeyDown", new KeyEventArgs(Keys.Up));
                // Tags are typed as one comma-separated string and stored on the task exactly as
                // typed.
                All<TextBox>(Find<TagsPropertyControl>(form, "Tags"))[0].Text = "home, urgent";
                All<NoteBox>(form)[0].AppendText("Book the hotel");
                // The star is one of the image buttons in StatusFlagsControl, found by its name;
                // one press sets Star.
                All<MyImageButton>(All<StatusFlagsControl>(form)[0]).First(b => b.Name == "starButton").Button.PerformClick();
                // The wheel turned over the title box is left to it, not taken by a list's filter.
                Message wheel = Message.Create(All<TextBox>(Find<TitlePropertyControl>(form, "Title"))[0].Handle, 522, IntPtr.Zero, IntPtr.Zero);
                // A PreFilterMessage result of false means the filter leaves the message to its
                // target window instead of consuming it.
                Assert.False(((IMessageFilter)Find<PropertyControl>(form, "Folder")).PreFilterMessage(ref wheel));
                Save(form);
                // The checks below run after the using block has disposed the form, so by then the
                // task must already hold every field.
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Assert.Equal("Plan the trip", task.Title);
            Assert.Equal(work, task.Project);
            Assert.Equal(home, task.Context);
            Assert.Equal(fit, task.Goal);
            Assert.Equal(PriorityType.High, task.Priority);
            Assert.Equal(StatusType.Active, task.Status);
            Assert.Equal(FrequencyType.Weekly, task.Frequency);
            Assert.Equal(DateTime.Today.AddHours(10), task.Due);
            Assert.Equal(ReminderType.Mins15, task.Reminder);
            Assert.Equal(DateTime.Today.AddDays(-1), task.Start);
            Assert.Equal("home, urgent", task.Tag);
            Assert.Equal("Book the hotel", task.Note);
            Assert.True(task.Star);
        }

        [Fact]
        public void TaskEditorChangesOnlyWhatTheUserChangedInSeveralTasks()
        {
            var (work, home, _) = SomeLists();
            // The two tasks differ in title and priority and share one note. The editor therefore
            // has a mixed title and a common note to show.
            Task a = new Task("A") { Priority = PriorityType.High, Note = "<b>Call</b> Bob" };
            Task b = new Task("B") { Priority = PriorityType.Low, Project = work, Note = a.Note };
            using (TaskEditorForm form = Open(new TaskEditorForm { Tasks = new[] { a, b }, MultipleEdit = true, FormTitle = "Edit Tasks" }))
            {
                // With titles that differ, the multi-edit title box starts empty, and the shared
                // note is shown as its raw markup.
                Assert.Equal("", All<TextBox>(Find<TitlePropertyControl>(form, "Title"))[0].Text);
                Assert.Equal("<b>Call</b> Bob", All<NotePropertyControl>(form)[0].NoteText);
                // Only the context is changed. The assertions below check that each task keeps its
                // untouched title, priority, folder and note after the save.
                Choose(form, "Context", home);
                Save(form);
            }
            Assert.Equal(new[] { "A", "B" }, new[] { a.Title, b.Title });
            Assert.Equal(new[] { PriorityType.High, PriorityType.Low }, new[] { a.Priority, b.Priority });
            Assert.Equal(new[] { home, home }, new[] { a.Context, b.Context });
            Assert.Equal(work, b.Project);
            Assert.Equal("<b>Call</b> Bob", a.Note);
        }

        [Fact]
        public void PropertyPickerHidesAndShowsTaskEditorRows()
        {
            SomeLists();
            using (TaskEditorForm form = Open(new TaskEditorForm { Task = new Task(), FormTitle = "New Task" }))
            {
                // The ShowFields button is found by its Tag, not its Name. AnswerDialogs runs the
                // click and hands the picker window that opens to the handler.
                TestSupport.AnswerDialogs(() => All<Button>(form).First(b => (string)b.Tag == "ShowFields").PerformClick(), picker =>
                {
                    ListView list = All<ListView>(picker)[0];
                    // Unchecking a row's box is what hides the matching editor row once the picker
                    // is saved.
                    list.Items.Cast<ListViewItem>().First(i => i.Text == "Goal").Checked = false;
                    // Pressed on the empty space below the rows and released over the first row:
                    // no row moves.
                    System.Drawing.Rectangle last = list.Items[list.Items.Count - 1].Bounds, first = list.Items[0].Bounds;
                    // The press is 10 pixels below the bottom of the last row and the release 2
                    // pixels into the first row. Both are 5 pixels right of the first row's left
                    // edge.
                    Raise(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, first.X + 5, last.Bottom + 10, 0));
                    Raise(list, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, first.X + 5, first.Y + 2, 0));
                    // The first row still reads Folder, so a drag that began on no row reordered
                    // nothing.
                    Assert.Equal("Folder", list.Items[0].Text);
                    Save(picker);
                });
                Assert.False(Find<PropertyControl>(form, "Goal").Visible);
                Assert.True(Find<PropertyControl>(form, "Context").Visible);
            }
            // TaskProperties and TaskPropertiesShowing are parallel arrays: the flag for Goal sits
            // at Goal's index in the name array.
            Assert.False(App.Settings.TaskPropertiesShowing[Array.IndexOf(App.Settings.TaskProperties, "Goal")]);
        }

        [Fact]
        public void NoteEditorEditsOneNoteOrSeveral()
        {
            var (work, _, _) = SomeLists();
            Note note = new Note();
            using (NoteEditorForm form = Open(new NoteEditorForm { Note = note, FormTitle = "New Note" }))
            {
                All<TextBox>(All<TitlePropertyControl>(form)[0])[0].Text = "Packing list";
                // The first PropertyControl in the note editor is its folder row, and the project
                // is picked directly on its combo.
                Find<ComboBox>(All<PropertyControl>(form)[0], "comboBox").SelectedItem = work;
                All<NoteBox>(form)[0].AppendText("boots");
                Save(form);
            }
            // AppendText into the empty note box gives exactly the note's text.
            Assert.Equal(new object[] { "Packing list", work, "boots" }, new object[] { note.Title, note.Project, note.Text });

            Note other = new Note { Title = "Other" };
            // Both notes are edited at once. Their titles differ, so the title box starts empty,
            // and only the folder is set.
            using (NoteEditorForm form = Open(new NoteEditorForm { Notes = new[] { note, other }, MultipleEdit = true, FormTitle = "Edit Notes" }))
            {
                Assert.Equal("", All<TextBox>(All<TitlePropertyControl>(form)[0])[0].Text);
                Find<ComboBox>(All<PropertyControl>(form)[0], "comboBox").SelectedItem = work;
                Save(form);
            }
            Assert.Equal(new[] { "Packing list", "Other" }, new[] { note.Title, other.Title });
            Assert.Equal(new[] { work, work }, new[] { note.Project, other.Project });
            // The first note keeps the text typed earlier, because the note box was not touched in
            // the multi-edit.
            Assert.Equal("boots", note.Text);
        }

        [Fact]
        public void MessageAsksAbortRetryOrIgnore()
        {
            SomeLists();
            // Each tuple names the button to press and the result Show must return. With
            // AbortRetryIgnore, the three buttons carry Abort, Retry and Ignore in that order.
            foreach (var (button, answer) in new[] { ("okButton", DialogResult.Abort), ("cancelButton", DialogResult.Retry), ("cancelButton2", DialogResult.Ignore) })
            {
                DialogResult result = DialogResult.None;
                string[] labels = null;
                // result is assigned inside the job once the modal Show returns. Meanwhile the
                // handler reads the labels of the visible buttons and presses one.
                TestSupport.AnswerDialogs(() => result = MessageForm.Show("Disk not ready", "EldeTec", MessageBoxButtons.AbortRetryIgnore), message =>
                {
                    labels = new[] { "okButton", "cancelButton", "cancelButton2" }.Select(name => Find<Button>(message, name)).Where(b => b.Visible).Select(b => b.Text).ToArray();
                    Find<Button>(message, button).PerformClick();
                });
                Assert.Equal(new[] { "Abort", "Retry", "Ignore" }, labels);
                Assert.Equal(answer, result);
            }
        }

        [Fact]
        public void PicksADateATimeAndTags()
        {
            SomeLists();
            // A bare form hosts the four controls, stacked 50 pixels apart so none of them covers
            // another.
            using (Form form = new Form())
            {
                DatePicker datePicker = new DatePicker();
                TimePicker timePicker = new TimePicker { Top = 50 };
                TagsPropertyControl tags = new TagsPropertyControl { Top = 100, Width = 300 };
                Calendar calendar = new Calendar { Top = 150 };
                form.Controls.AddRange(new Control[] { datePicker, timePicker, tags, calendar });
                Open(form);

                // A day clicked in a calendar that has not been moved is a day of this month.
                DataGridView days = Find<DataGridView>(calendar, "monthGridView");
                // This is column 3, row 2 of the month grid; the cell's text is parsed as the day
                // number of the expected date.
                Raise(days, "OnCellClick", new DataGridViewCellEventArgs(3, 2));
                Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, int.Parse((string)days[3, 2].Value)), calendar.SelectedDate);

                DateTime picked = DateTime.MinValue;
                // F4 in the date box opens the calendar popup as its own window. The handler
                // inspects the popup and answers it by clicking a day.
                TestSupport.AnswerDialogs(() => Raise(Find<TextBox>(datePicker, "textBox"), "OnKeyDown", new KeyEventArgs(Keys.F4)), popup =>
                {
                    DataGridView month = Find<DataGridView>(popup, "monthGridView");
                    Assert.True(month.Width > 100);
                    // The calendar fits inside the popup's client area with its margin.
                    Control shown = All<Calendar>(popup)[0];
                    Assert.True(popup.ClientSize.Width >= shown.Right + 10 && popup.ClientSize.Height >= shown.Bottom + 10);
                    picked = new DateTime(DateTime.Today.Year, DateTime.Today.Month, int.Parse((string)month[3, 2].Value));
                    Raise(month, "OnCellClick", new DataGridViewCellEventArgs(3, 2));
                });
                // The click in the popup both picks the date and marks the picker as changed.
                Assert.Equal(picked, datePicker.SelectedDate);
                Assert.True(datePicker.HasChanged);

                // Clicking the picture opens the time list in Content, and its ListView is the
                // first one under it.
                Raise(timePicker.Picture, "OnClick", EventArgs.Empty);
                ListView times = All<ListView>(timePicker.Content)[0];
                // Return with no time selected picks nothing.
                Raise(times, "OnKeyDown", new KeyEventArgs(Keys.Return));
                // Item 21 reads 10:30. The expected text is built with ToShortTimeString, so it
                // uses the same current-culture pattern as the picker's text.
                times.Items[21].Selected = true;
                Raise(times, "OnClick", EventArgs.Empty);
                Assert.Equal(new DateTime(1, 1, 1, 10, 30, 0).ToShortTimeString(), timePicker.SelectedText);
                // Typed digits that are no HHMM time become "None".
                foreach (string typed in new[] { "1275", "2400" })
                {
                    // 1275 has minute 75 and 2400 has hour 24, so both are out of range, and
                    // validating turns either into None.
                    timePicker.TextBox.Text = typed;
                    Raise(timePicker.TextBox, "OnValidating", new System.ComponentModel.CancelEventArgs());
                    Assert.Equal("None", timePicker.SelectedText);
                }

                // Starting from home, the picker adds urgent. The result lists the tag that was
                // already set first, joined by a comma and a space.
                tags.SelectedTags = "home";
                TestSupport.AnswerDialogs(() => Find<Button>(tags, "pickButton").PerformClick(), picker =>
                {
                    All<ListView>(picker)[0].Items.Cast<ListViewItem>().First(i => i.Text == "urgent").Checked = true;
                    All<MyImageButton>(picker).First(b => b.Name == "okButton").Button.PerformClick();
                });
                Assert.Equal("home, urgent", tags.SelectedTags);
                Assert.True(tags.HasChanged);
            }
        }
    }
}
