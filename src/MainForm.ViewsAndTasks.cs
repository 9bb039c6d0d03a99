/*
 * Runs the main window's task and notebook views: it switches between the two tabs, shows or hides
 * the filter and note panels, and keeps panel sizes, toggles and window placement in App.Settings.
 * Edits typed into the task note box or the notebook note view are tracked with the noteboxDirty
 * and notebook_NoteDirty flags. changingNote stops text loaded by code from counting as an edit,
 * and SaveCurrentNoteChanges writes pending text back before a save or a Toodledo sync.
 * ignoreLayoutChanges and loaded stop the splitter positions set in OnLoad from being written back
 * as user choices. Task commands (new, edit, delete, search, show toggles) and window closing lead
 * into App.Tasks, App.Notes and the sync manager.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using EldeTec.Forms;
using EldeTec.Sync;

namespace EldeTec
{
    public partial class MainForm : Form
	{
        /// <summary>
        /// Redraws the button's current image into a new square bitmap of height by height pixels
        /// with bicubic scaling, then puts that bitmap on the button. A 32-pixel image with height
        /// 16 becomes a 16 by 16 image.
        /// </summary>
        private void ChangeToolStripButtonIconSize(ToolStripButton button, int height)
        {
            Bitmap resizedButtonImage = new Bitmap(height, height);          
            Graphics resizedButtonImageGraphic = System.Drawing.Graphics.FromImage(resizedButtonImage);          
            resizedButtonImageGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            resizedButtonImageGraphic.DrawImage(button.Image, 0, 0, height, height);
            resizedButtonImageGraphic.Dispose();
            // set the button image to the resized icon
            button.Image = resizedButtonImage;
        }
        /// <summary>
        /// Collapses or restores the left filter panel, then saves the choice. Both filter views
        /// ignore selection events while this runs, so refreshing them or changing their visibility
        /// does not raise filter changes.
        /// </summary>
        void HideFilterPanel(bool hide)
        {
            filterTree.IgnoreSelectionEvents = true;
            notebookFilterView.IgnoreSelectionEvents = true;

            // Panel1 of verticalSplit is the filter side, so collapsing it hides both filter views
            // at once.
            verticalSplit.Panel1Collapsed = hide;
            filterToolstripButton.CheckState = (hide) ? CheckState.Unchecked : CheckState.Checked;
            // When the panel is shown, only the filter view that matches the current tab is made
            // visible.
            if (!hide)
            {
                filterTree.Refresh();
                filterTree.Visible = !IsNoteView;
                notebookFilterView.Refresh();
                notebookFilterView.Visible = IsNoteView;
            }
            // The setting and both menu check marks, in the task menu and the notebook menu, are
            // kept in step before the settings are saved.
            App.Settings.ShowFilterPanel = !hide;
            showFilterPanelToolStripMenuItem.Checked = !hide;
            nbShowFilterPanelToolStripMenuItem1.Checked = !hide;
            App.Settings.Save();

            filterTree.IgnoreSelectionEvents = false;
            notebookFilterView.IgnoreSelectionEvents = false;
        }

        /// <summary>
        /// Hides or shows the note panel in both the notebook split and the task split together, so
        /// one setting covers both tabs.
        /// </summary>
        void HideNotePanel(bool hide)
        {
            noteViewSplit.Panel2Collapsed = hide;
            taskViewSplit.Panel2Collapsed = hide;
            // Once hidden, neither the notes-below button nor the notes-right button is checked.
            // The buttons are not set again when the panel is shown;
            // tabControl1_SelectedIndexChanged sets them.
            if (hide)
            {
                notesBelowButton.CheckState = CheckState.Unchecked;
                notesRightButton.CheckState = CheckState.Unchecked;
            }
            else
            {
                // As when the filter panel is shown, only the editor for the current tab is made
                // visible.
                noteTextBox.ShowCloseButton = true;
                noteTextBox.Visible = !IsNoteView;
                notebookNoteView.ShowCloseButton = true;
                notebookNoteView.Visible = IsNoteView;
            }
            App.Settings.ShowNotePanel = !hide;
            showNotePanelToolStripMenuItem.Checked = !hide;
            nbShowNotePanelToolStripMenuItem.Checked = !hide;
            App.Settings.Save();

        }

        /// <summary>
        /// Follows changes in the notes list to trace them, to collapse or restore the notebook's
        /// note panel, and to refresh the status counts after every change.
        /// </summary>
        void Notes_ListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemChanged:
                    Trace.WriteLine("Mainform: Note List item changed: Property " + e.PropertyDescriptor.DisplayName);
                    break;
                case ListChangedType.ItemAdded:
                    Trace.WriteLine("Mainform: Note List item added");
                    // The first note brings back the note panel that an empty list hid.
                    noteViewSplit.Panel2Collapsed = !App.Settings.ShowNotePanel;
                    break;
                case ListChangedType.Reset:
                    // After a reset, an empty list always collapses the note panel whatever the
                    // setting says. A non-empty list follows ShowNotePanel.
                    if (App.Notes.Count == 0)
                        noteViewSplit.Panel2Collapsed = true;
                    else
                        noteViewSplit.Panel2Collapsed = !App.Settings.ShowNotePanel;
                    break;
            }
            UpdateCounts();
        }

        /// <summary>
        /// Applies a filter chosen in the notebook filter view to App.Notes while keeping the
        /// current note where it can.
        /// </summary>
        void notebookFilterView_FilterChanged(object sender, FilterChangedEventArgs e)
        {
            // Greying the search box shows that its text is no longer the active filter.
            searchText.ForeColor = System.Drawing.Color.Gray;
            CurrentFilter = e.Filter;
            // The current note is read before the filter changes, because filtering can remove its
            // row.
            Note ci = notebookView.CurrentNote;

            // An open cell is committed first so that its edit is not lost when the rows are
            // rebuilt.
            notebookView.EndEdit();
            App.Notes.Filter = e.Filter;
            UpdateFilterDisplay();

            // The note is selected again only when App.Notes.IsFiltered accepts it under the new
            // filter.
            if (ci != null && App.Notes.IsFiltered(ci))
                notebookView.CurrentNote = ci;
        }

        /// <summary>
        /// Switches the window to the notebook tab (index 1), showing the notebook filter view and
        /// notebook menus in place of the task ones. The Show completed button is disabled here
        /// because it applies only to tasks.
        /// </summary>
        void SetNoteView()
        {
            // Setting SelectedIndex raises tabControl1_SelectedIndexChanged, which calls this
            // method again. On that nested call the index already matches, so nothing loops; the
            // view setup simply runs twice.
            if (tabControl1.SelectedIndex != 1)
                tabControl1.SelectedIndex = 1;
            notebookFilterView.Visible = true;
            filterTree.Visible = false;
            notebookEditMenu.Visible = true;
            editMenu.Visible = false;
            notebookViewMenu.Visible = true;
            viewMenu.Visible = false;
            showCompleted.Enabled = false;
            deleteButton.ToolTipText = "Delete Note";

            // The chosen tab is stored so that OnLoad and OnActivated can focus the same view
            // later.
            App.Settings.ShowNotebook = true;

            UpdateCounts();
            UpdateFilterDisplay();
            notebookView.Focus();
        }

        /// <summary>
        /// Switches to the task tab (index 0) and shows the task filter tree and task menus. It
        /// mirrors SetNoteView, including the guarded index change.
        /// </summary>
        void SetTaskView()
        {
            if (tabControl1.SelectedIndex != 0)
                tabControl1.SelectedIndex = 0;
            filterTree.Visible = true;
            notebookFilterView.Visible = false;
            notebookEditMenu.Visible = false;
            editMenu.Visible = true;
            notebookViewMenu.Visible = false;
            viewMenu.Visible = true;
            showCompleted.Enabled = true;
            deleteButton.ToolTipText = "Delete Task";

            App.Settings.ShowNotebook = false;

            UpdateCounts();
            UpdateFilterDisplay();
            taskListView.Focus();
        }

        /// <summary>
        /// Sets the two layout buttons from IsVerticalLayout: a vertical layout checks notes-right,
        /// any other layout checks notes-below. It then runs the view setup for the newly selected
        /// tab; other indexes are ignored.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            notesBelowButton.CheckState = (IsVerticalLayout) ? CheckState.Unchecked : CheckState.Checked;
            notesRightButton.CheckState = (IsVerticalLayout) ? CheckState.Checked : CheckState.Unchecked;

            switch (tabControl1.SelectedIndex)
            {
                case 0:
                    SetTaskView();
                    break;
                case 1:
                    SetNoteView();
                    break;
            }
        }

        /// <summary>
        /// The note editor is shown only when no selection collection exists or exactly one row is
        /// selected. Selecting several notes hides it, because one text box cannot show more than
        /// one note.
        /// </summary>
        private void notebookView_SelectionChanged(object sender, EventArgs e)
        {
            notebookNoteView.Visible = (notebookView.SelectedRows == null)
                || (notebookView.SelectedRows.Count == 1);
        }

        /// <summary>
        /// Loads the text of the newly current note into the note view. changingNote stays true
        /// around the load so the TextChanged handler does not mark this load as a user edit, and
        /// the dirty flag is cleared afterwards.
        /// </summary>
        private void notebookView_CurrentCellChanged(object sender, EventArgs e)
        {
            Note n = notebookView.CurrentNote;
            if (n != null)
            {
                changingNote = true;
                notebookNoteView.SetTextFor(n, n.Text);
                notebook_NoteDirty = false;
                changingNote = false;
            }
        }

        /// <summary>
        /// F6 moves focus from the notebook editor to the filter tree.
        /// </summary>
        private void notebookNoteView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F6)
                filterTree.Focus();
        }

        /// <summary>
        /// When focus leaves the notebook editor with unsaved typing, the text is written to the
        /// object the editor holds (CurrentObject, used only when it is a Note). App.Notes is then
        /// told it was edited. The flag is cleared first, so a second Leave does not write it
        /// again.
        /// </summary>
        private void notebookNoteView_Leave(object sender, EventArgs e)
        {
            if (this.notebook_NoteDirty)
            {
                this.notebook_NoteDirty = false;
                Note n = notebookNoteView.CurrentObject as Note;
                if (n != null)
                {
                    n.Text = notebookNoteView.Text;
                    App.Notes.OnNoteEdited(n);
                }
            }
        }

        /// <summary>
        /// Any change not made by code while changingNote is set marks the notebook note as dirty.
        /// </summary>
        private void notebookNoteView_TextChanged(object sender, EventArgs e)
        {
            if (changingNote)
                return;
            this.notebook_NoteDirty = true;
        }

        /// <summary>
        /// Stores the size of the note panel, not the splitter distance: the container size minus
        /// distance minus splitter width. A width of 1000, distance 600 and splitter 4 stores 396.
        /// Moves during OnLoad, or before loading finishes, are ignored so that positioning by code
        /// is not saved as a user choice.
        /// </summary>
        private void noteViewSplit_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (!this.ignoreLayoutChanges && loaded)
            {
                if (IsVerticalLayout)
                    App.Settings.NB_NotePanelWidth = this.noteViewSplit.Width - this.noteViewSplit.SplitterDistance - this.noteViewSplit.SplitterWidth;
                else
                    App.Settings.NB_NotePanelHeight = this.noteViewSplit.Height - this.noteViewSplit.SplitterDistance - noteViewSplit.SplitterWidth;
            }
        }


        /// <summary>
        /// Pending note edits from either editor are written into their objects before App starts
        /// saving, so the save includes them.
        /// </summary>
        void App_SaveStarting(object sender, EventArgs e)
        {
            if (this.noteboxDirty || this.notebook_NoteDirty)
                SaveCurrentNoteChanges();
        }

        /// <summary>
        /// Task version of notebookNoteView_Leave: it copies the note box text into the Task the
        /// box holds and reports the edit through App.Tasks.OnTaskEdited.
        /// </summary>
        private void noteTextBox_Leave(object sender, EventArgs e)
        {
            if (this.noteboxDirty)
            {
                this.noteboxDirty = false;
                Task task = noteTextBox.CurrentObject as Task;
                if (task != null)
                {
                    task.Note = noteTextBox.Text;
                    App.Tasks.OnTaskEdited(task);
                }
            }
        }


        /// <summary>
        /// Only while IsActive is false, activation puts focus on the view that matches the saved
        /// tab, then sets IsActive so that later activations leave focus alone.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (!IsActive)
            {
                if (App.Settings.ShowNotebook)
                    notebookView.Focus();
                else 
                    taskListView.Focus();
                IsActive = true;
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
        }


        /// <summary>
        /// After App finishes reading data, both filter views apply their filters again and the
        /// task list is regrouped and repainted. The sync time and counts in the status bar are
        /// then updated.
        /// </summary>
        void App_ReadCompleted(object sender, EventArgs e)
        {
            filterTree.ApplyFilter();
            notebookFilterView.ApplyFilter();
            App.Tasks.Regroup();
            taskListView.Refresh();
            UpdateSyncStatus();
            UpdateCounts();
        }


        #region Toodledo Sync

        /// <summary>
        /// Before a sync, unsaved note text is committed and the current task and note selections
        /// are kept, so ToodleSyncManager_SyncComplete can restore them after the lists are
        /// rebuilt. The wait cursor stays until that handler runs.
        /// </summary>
        void ToodleSyncManager_SyncStarting(object sender, EventArgs e)
        {
            if (noteboxDirty || notebook_NoteDirty)
                SaveCurrentNoteChanges();
            savedSelectedTasks = taskListView.SelectedTasks;
            savedSelectedNotes = notebookView.SelectedNotes;
            this.Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// Task tab version of noteViewSplit_SplitterMoved, storing into NotePanelWidth or
        /// NotePanelHeight in place of the NB_ settings.
        /// </summary>
        private void taskViewSplit_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (!this.ignoreLayoutChanges && loaded)
            {
                if (IsVerticalLayout)
                    App.Settings.NotePanelWidth = this.taskViewSplit.Width - this.taskViewSplit.SplitterDistance - this.taskViewSplit.SplitterWidth;
                else
                    App.Settings.NotePanelHeight = this.taskViewSplit.Height - this.taskViewSplit.SplitterDistance - this.taskViewSplit.SplitterWidth;
            }
        }


        /// <summary>
        /// Panel1 holds the filter views, so the splitter distance is the filter panel width
        /// itself. Unlike the note splits, this one does not check loaded.
        /// </summary>
        private void verticalSplit_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (!this.ignoreLayoutChanges)
            {
                Trace.Write("FilterPanelWidth from " + App.Settings.FilterPanelWidth.ToString());
                App.Settings.FilterPanelWidth = this.verticalSplit.SplitterDistance;
                Trace.WriteLine(" to "+App.Settings.FilterPanelWidth.ToString());
            }
        }

        /// <summary>
        /// Rebuilds both lists and the node counts only when the sync changed local data, then
        /// restores the selections saved in ToodleSyncManager_SyncStarting. The username and cursor
        /// are updated on every completion.
        /// </summary>
        void ToodleSyncManager_SyncComplete(object sender, SyncEventArgs e)
        {
            if (e.HasChangedLocalData)
            {
                App.Tasks.RefreshFilter(true);
                App.Tasks.Regroup();
                App.Tasks.ResetBindings();
                taskListView.Refresh();
                taskListView.SelectedTasks = savedSelectedTasks;
                App.Notes.RefreshFilter(true);
                notebookView.Refresh();
                notebookView.SelectedNotes = savedSelectedNotes;
                filterTree.RefreshNodeCounts();
                notebookFilterView.RefreshNodeCounts();
            }
            // Update username
            if (!String.IsNullOrEmpty(ToodleSyncManager.Username))
            {
                userName.Text = ToodleSyncManager.Username;
                usernameToolStripMenuItem.Text = ToodleSyncManager.Username;
                usernameToolStripMenuItem.Visible = true;
            }
            else
            {
                usernameToolStripMenuItem.Visible = false;
            }
            this.Cursor = Cursors.Default;
        }

        #endregion

        /// <summary>
        /// Task list version of Notes_ListChanged. On a reset, an empty task list collapses the
        /// task note panel; otherwise ShowNotePanel decides. Additions do not restore the panel
        /// here.
        /// </summary>
        void Tasks_ListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemChanged:
                    Trace.WriteLine("Mainform: Task List changed: Property " + e.PropertyDescriptor.DisplayName);
                    Trace.WriteLine("Scroll = " + taskListView.FirstDisplayedScrollingRowIndex);
                    break;
                case ListChangedType.ItemAdded:
                    Trace.WriteLine("Mainform: Task List added");
                    Trace.WriteLine("Scroll = " + taskListView.FirstDisplayedScrollingRowIndex);
                    break;
                case ListChangedType.Reset:
                    if (App.Tasks.Count == 0)
                        taskViewSplit.Panel2Collapsed = true;
                    else
                        taskViewSplit.Panel2Collapsed = !App.Settings.ShowNotePanel;
                    break;
            }
            UpdateCounts();
        }

        /// <summary>
        /// Sync progress events only refresh the status text; the percentage is passed through but
        /// ShowSyncProgress does not use it.
        /// </summary>
        void ToodleSyncManager_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            ShowSyncProgress(e.ProgressPercentage);
        }

        /// <summary>
        /// Shows the filtered count against OriginalList's count for the current view, for example
        /// "Showing 5 of 12 tasks in 3 projects". UseProjects switches the last word between
        /// projects and folders.
        /// </summary>
        void UpdateCounts()
        {
            if (IsNoteView)
                this.rightStatus.Text = "Showing " + App.Notes.Count.ToString() + " of " + App.Notes.OriginalList.Count + " notes in " + App.Projects.Count.ToString() + ((App.Settings.UseProjects) ? " projects" : " folders");
            else
                this.rightStatus.Text = "Showing " + App.Tasks.Count.ToString() + " of " + App.Tasks.OriginalList.Count + " tasks in " + App.Projects.Count.ToString() + ((App.Settings.UseProjects) ? " projects" : " folders");
        }

        void UpdateSyncStatus()
        {
            // DateTime.MinValue marks a sync that has never happened, and then the left status is
            // left as it is. Otherwise the stored time is converted to local time for display.
            if (App.SyncManager.LastSync != DateTime.MinValue)
            {
                this.leftStatus.Text = "Last sync " + App.SyncManager.LastSync.ToLocalTime().ToString();
            }
        }

        /// <summary>
        /// Builds the middle status text from the search text and the active filter view's
        /// description. With search text "milk", filter "Home", and filterTree not active, it shows
        /// 'milk', Home. — a trailing period is added whenever the text is not empty.
        /// </summary>
        void UpdateFilterDisplay()
        {
            string searchDisplay = searchText.Text.Trim();
            // Each & is doubled so that it shows as a literal ampersand rather than being read as
            // a mnemonic prefix in the status label.
            string filterDisplay = ((IsNoteView) ? this.notebookFilterView.FilterDisplayString : filterTree.FilterDisplayString).Replace("&", "&&");
            StringBuilder sb;

            // The search text is shown only while filterTree is inactive; searchText_Enter makes
            // it inactive. Otherwise only the filter description appears.
            if ((!filterTree.IsActive) && (!String.IsNullOrEmpty(searchDisplay)))
            {
                sb = new StringBuilder();
                sb.Append('\'');
                sb.Append(searchDisplay);
                sb.Append('\'');
                if (!String.IsNullOrEmpty(filterDisplay))
                {
                    sb.Append(", ");
                    sb.Append(filterDisplay);
                }
            }
            else
            {
                sb = new StringBuilder(filterDisplay);
            }
            if (sb.Length>0)
                sb.Append('.');
            this.midStatus.Text = sb.ToString();
        }
        /// <summary>
        /// Shows the sync manager's status text and repaints the status strip at once, so the text
        /// updates even while the sync keeps the UI thread busy.
        /// </summary>
        public void ShowSyncProgress(int progressPercentage)
        {
            this.leftStatus.Text = ToodleSyncManager.Status;
            this.statusStrip.Refresh();
        }

        /// <summary>
        /// Creates the PrintManager using the screen DPI read from a Graphics on the window handle,
        /// which is disposed straight after. It then applies fonts, focus and the three saved
        /// splitter positions.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            using (Graphics display = Graphics.FromHwnd(this.Handle))
            {
                printManager = new PrintManager(this, taskListView, filterTree, notebookView, notebookFilterView, display.DpiX, this.printBox);
            }

            base.OnLoad(e);
            // ignoreLayoutChanges is set while the splitters are positioned, so their
            // SplitterMoved handlers do not write the positions back to the settings.
            this.ignoreLayoutChanges = true;

            this.SetFonts();

            if (App.Settings.ShowNotebook)
                notebookView.Focus();
            else
                taskListView.Focus();

            this.SetFilterSplitPosition();
            this.SetNotePanelSplitPosition(this.taskViewSplit);
            this.SetNotePanelSplitPosition(this.noteViewSplit);

            this.ignoreLayoutChanges = false;
            // loaded is set last, so that SaveWindowPosition and the note splitter handlers start
            // recording only after all startup layout has finished.
            this.loaded = true;
            Trace.WriteLine("Mainform Loaded");
        }

        /// <summary>
        /// Records the window state and, only in Normal state, the bounds. Bounds taken while
        /// maximized or minimized are not the size to restore. Nothing is saved before OnLoad
        /// finishes.
        /// </summary>
        void SaveWindowPosition()
        {
            if (this.loaded)
            {
                App.Settings.MainWindowState = this.WindowState;
                if (this.WindowState == FormWindowState.Normal)
                    App.Settings.MainWindowPosition = this.Bounds;
            }
        }

        /// <summary>
        /// Applies the stored filter panel width only when it lies strictly between Panel1MinSize
        /// and the width left after Panel2MinSize. A value of zero or one out of range leaves the
        /// designer's position.
        /// </summary>
        private void SetFilterSplitPosition()
        {
            if (this.verticalSplit == null)
                return;
            int targetWidth = App.Settings.FilterPanelWidth;
            if (targetWidth > this.verticalSplit.Panel1MinSize && targetWidth < this.verticalSplit.Width - this.verticalSplit.Panel2MinSize)
            {
                if (this.verticalSplit.SplitterDistance != targetWidth)
                    this.verticalSplit.SplitterDistance = targetWidth;
            }
        }

       /// <summary>
       /// Turns the stored note panel size for the given container into a splitter distance. The
       /// taskViewSplit uses the NotePanel settings and any other container uses the NB_ settings;
       /// Orientation picks height or width.
       /// </summary>
       private void SetNotePanelSplitPosition(SplitContainer container)
        {
            string prefix;

            if (container == this.taskViewSplit)
                prefix = "Setting TaskView split position. App.Settings.NotePanelHeight=" + App.Settings.NotePanelHeight + ", App.Settings.NotePanelWidth = " + App.Settings.NotePanelWidth + ", ";
            else
                prefix = "Setting NoteView split position. App.Settings.NB_NotePanelHeight=" + App.Settings.NB_NotePanelHeight + ", App.Settings.NB_NotePanelWidth = " + App.Settings.NB_NotePanelWidth + ", ";

            if (container.Orientation == Orientation.Horizontal)
            {
                int targetHeight = (container == this.taskViewSplit) ? App.Settings.NotePanelHeight : App.Settings.NB_NotePanelHeight;
                // A zero or negative stored size means none has been saved yet, and the note panel
                // then gets about half. With a height of 600 and a splitter of 4, the target is
                // 296 and the distance 600 − 4 − 296 = 300.
                if (targetHeight<=0)
                    targetHeight = container.Height / 2 - container.SplitterWidth;
                int newDistance = container.Height - container.SplitterWidth - targetHeight;
                // A distance outside the container, as when the stored size exceeds the current
                // height, is not applied, and the splitter keeps its position.
                if (newDistance > 0 && newDistance < container.Height - container.SplitterWidth)
                {
                    container.SplitterDistance = newDistance;
                }
                prefix += " horizontal: targetHeight=" + targetHeight + ", splitterDistance=" + newDistance;
            }
            else
            {
                // Same calculation along the width for side-by-side layout.
                int targetWidth = (container == this.taskViewSplit) ? App.Settings.NotePanelWidth : App.Settings.NB_NotePanelWidth;
                if (targetWidth <= 0)
                    targetWidth = container.Width / 2 - container.SplitterWidth;
                int newDistance = container.Width - container.SplitterWidth - targetWidth;
                if (newDistance > 0 && newDistance < container.Width - container.SplitterWidth)
                {
                    container.SplitterDistance = newDistance;
                }
                prefix += " vertical: targetWidth=" + targetWidth + ", splitterDistance=" + newDistance;
            }
        }

        /// <summary>
        /// Layout is suspended while the user drags the window edge, and OnResizeEnd resumes it.
        /// </summary>
        protected override void OnResizeBegin(EventArgs e)
        {
            this.SuspendLayout();
            base.OnResizeBegin(e);
        }

        /// <summary>
        /// Resumes layout and saves the final window bounds once the drag ends.
        /// </summary>
        protected override void OnResizeEnd(EventArgs e)
        {
            this.ResumeLayout();
            this.SaveWindowPosition();
            base.OnResizeEnd(e);
        }

        /// <summary>
        /// Task version of notebookView_SelectionChanged: the note box is hidden when several tasks
        /// are selected.
        /// </summary>
        private void taskListView_SelectionChanged(object sender, EventArgs e)
        {
            noteTextBox.Visible = (taskListView.SelectedRows == null)
                || (taskListView.SelectedRows.Count == 1);
        }

        /// <summary>
        /// Marks the task note as dirty unless the text was set by code under changingNote.
        /// </summary>
        private void noteTextBox_TextChanged(object sender, EventArgs e)
        {
            if (changingNote)
                return;

            noteboxDirty = true;
        }

        /// <summary>
        /// Loads the newly current task's note into the note box without marking it dirty, as
        /// notebookView_CurrentCellChanged does for notes.
        /// </summary>
        private void taskListView_CurrentCellChanged(object sender, EventArgs e)
        {
            Task t = taskListView.CurrentTask;
            if (t != null)
            {
                changingNote = true;
                noteTextBox.SetTextFor(t, t.Note);
                noteboxDirty = false;
                changingNote = false;
            }
        }

        /// <summary>
        /// Commits pending text from both editors to the current task and current note. This is
        /// called before saving and syncing. A property is assigned only when the text differs, so
        /// unchanged text raises no edit. changingNote is held during the write.
        /// </summary>
        public void SaveCurrentNoteChanges()
        {
            if (this.noteboxDirty)
            {
                Task t = taskListView.CurrentTask;
                // With no current task, the dirty flag stays set and the text is not written.
                if (t != null)
                {
                    changingNote = true;
                    string newNote = noteTextBox.Text;
                    if (t.Note != newNote)
                    {
                        t.Note = newNote; // Note: setter calls App.Tasks.OnTaskEdited for us
                    }
                    noteboxDirty = false;
                    changingNote = false;
                }
            }
            if (this.notebook_NoteDirty)
            {
                Note n = notebookView.CurrentNote;
                if (n != null)
                {
                    changingNote = true;
                    string newText = notebookNoteView.Text;
                    if (n.Text != newText)
                    {
                        n.Text = newText;
                    }
                    notebook_NoteDirty = false;
                    changingNote = false;
                }
            }
        }

        /// <summary>
        /// Task tree version of notebookFilterView_FilterChanged. It also regroups the tasks after
        /// the filter changes, so subtasks are placed again under the new filter.
        /// </summary>
        private void filterTree_FilterChanged(object sender, FilterChangedEventArgs e)
        {
            searchText.ForeColor = System.Drawing.Color.Gray;
            CurrentFilter = e.Filter;
            Task ci = taskListView.CurrentTask;

            taskListView.EndEdit();
            App.Tasks.Filter = e.Filter;
            App.Tasks.Regroup();

            UpdateFilterDisplay();
            if (ci != null && App.Tasks.IsFiltered(ci))
                taskListView.CurrentTask = ci;
        }

        private void splitContainer_Panel1_Layout(object sender, LayoutEventArgs e)
        {
        }
 
        #region Events

        /// <summary>
        /// showCompleteChanging is true while ShowCompletedCommand sets the button itself, so that
        /// change does not run the command again and flip the setting back.
        /// </summary>
        private void showCompleted_CheckedChanged(object sender, EventArgs e)
        {
            if (!showCompleteChanging)
                ShowCompletedCommand();
        }

        /// <summary>
        /// Flips ShowComplete in the settings and copies the new value to the menu item, the
        /// toolbar button and the filter tree. It then refreshes the counts and the list. An active
        /// search is applied again so the list stays narrowed to the search text.
        /// </summary>
        void ShowCompletedCommand()
        {
            showCompleteChanging = true;
            this.showCompletedMenuItem.Checked = App.Settings.ShowComplete = !App.Settings.ShowComplete;
            this.showCompleted.Checked = this.filterTree.ShowComplete = App.Settings.ShowComplete;
            this.showCompleteChanging = false;
            this.filterTree.RefreshNodeCounts();
            RefreshTaskList(null);

            if (App.Tasks.IsSearching)
                this.SearchCommand(false);
        }

        /// <summary>
        /// Rebuilds the task list from its filter, regroups it and resets bindings before
        /// repainting. A task passed in is scrolled into view and selected; null leaves selection
        /// handling to the grid.
        /// </summary>
        void RefreshTaskList(Task selectedTask = null)
        {
            App.Tasks.RefreshFilter(true);
            App.Tasks.Regroup();
            App.Tasks.ResetBindings(); 
            taskListView.Refresh();
            if (selectedTask != null)
            {
                this.taskListView.ScrollTaskIntoView(selectedTask);
                this.taskListView.SelectTask(selectedTask);
            }
        }

        /// <summary>
        /// Toggles based on filterTree.ShowNegative rather than the setting, then writes the new
        /// value to the tree, the setting and the menu check mark in one chained assignment.
        /// </summary>
        void ShowNegativeCommand()
        {
            this.showNegativePriorityToolStripMenuItem.Checked = filterTree.ShowNegative = App.Settings.ShowNegative = !this.filterTree.ShowNegative;
            filterTree.RefreshNodeCounts();
            RefreshTaskList(null);

            if (App.Tasks.IsSearching)
                this.SearchCommand(false);
        }

        /// <summary>
        /// Toggles based on the menu item's check mark and copies the result to the setting and the
        /// filter tree.
        /// </summary>
        void ShowFutureStartsCommand()
        {
            showFutureStartsToolStripMenuItem.Checked = App.Settings.ShowFutureStarts = !showFutureStartsToolStripMenuItem.Checked;
            filterTree.ShowFutureStarts = showFutureStartsToolStripMenuItem.Checked;
            filterTree.RefreshNodeCounts();
            RefreshTaskList(null);

            if (App.Tasks.IsSearching)
                SearchCommand(false);
        }

        /// <summary>
        /// Turning auto sync off also turns instant sync off and disables its menu item, so instant
        /// sync is never left on without auto sync. Turning it back on only enables the item;
        /// instant sync stays off until chosen again.
        /// </summary>
        void AutoSyncCommand()
        {
            this.autoSyncMenuItem.Checked = (App.Settings.AutoSync = !App.Settings.AutoSync);

            if (!App.Settings.AutoSync)
            {
                this.instantSyncToolStripMenuItem.Checked = this.instantSyncToolStripMenuItem.Enabled = App.Settings.InstantSync = false;
            }
            else
            {
                this.instantSyncToolStripMenuItem.Enabled = true;
            }
            App.Settings.Save();
        }

        void InstantSyncCommand()
        {
            instantSyncToolStripMenuItem.Checked = App.Settings.InstantSync = !App.Settings.InstantSync;
            App.Settings.Save();
        }

        private void syncButton_Click(object sender, EventArgs e)
        {
            SyncCommand();
        }

        private void syncMenuItem_Click(object sender, EventArgs e)
        {
            SyncCommand();
        }

        private void renewMenuItem_Click(object sender, EventArgs e)
        {
            RenewSyncCommand();
        }

        /// <summary>
        /// Both sync commands do nothing when CheckOwnership returns false.
        /// </summary>
        void SyncCommand()
        {
            if (!CheckOwnership()) return;
            App.ToodledoSync();
        }
        void RenewSyncCommand()
        {
            if (!CheckOwnership()) return;
            App.ToodledoResync();
        }

        #endregion Events

        /// <summary>
        /// A new task made from the notebook tab switches to the task tab first, so the new row is
        /// visible.
        /// </summary>
        private void newTaskButton_Click(object sender, EventArgs e)
        {
            if (IsNoteView)
                this.SetTaskView();

            NewTaskCommand(false);
        }

        /// <summary>
        /// Opens the task editor for a new Task with Medium priority and adds it only if the dialog
        /// returns OK; cancelling leaves the lists unchanged. A subtask needs a current task, and
        /// without one a warning is shown and nothing is created.
        /// </summary>
        void NewTaskCommand(bool subtask)
        {
            if (!CheckOwnership()) return;

            using (TaskEditorForm editform = new TaskEditorForm())
            {
                Task t = new Task();
                editform.FormTitle = subtask ? "New Subtask" : "New Task";
                Task originalTask = taskListView.CurrentTask;
                if ((originalTask==null)&&subtask)
                {
                    MessageForm.Show("Please choose a parent task", "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Warning, false);
                    return;
                }

                // For a subtask the values below are copied from the current task. Frequency and
                // Regenerate are copied only when that task is itself a subtask.
                if (subtask)
                {
                    // Copy some values from the selected parent task, if there is one:
                    t.Project = originalTask.Project;
                    t.Context = originalTask.Context;
                    t.Parent = originalTask.Parent;
                    t.Goal = originalTask.Goal;
                    t.Tag = originalTask.Tag;
                    if (originalTask.IsSubtask)
                    {
                        t.Frequency = originalTask.Frequency;
                        t.Regenerate = originalTask.Regenerate;
                    }
                }

                // The node selected in the filter tree fills in one more field, checked in this
                // order: Project, then Context, then Goal, then a tag node. It overrides any value
                // copied above.
                if (filterTree.SelectedNode != null)
                {
                    Project project = filterTree.SelectedNode.Tag as Project;
                    if (project != null)
                        t.Project = project;
                    else
                    {
                        Context c = filterTree.SelectedNode.Tag as Context;
                        if (c != null)
                            t.Context = c;
                        else
                        {
                            Goal g = filterTree.SelectedNode.Tag as Goal;
                            if (g != null)
                                t.Goal = g;
                            else
                            {
                                // A tag node is recognised by the string "Tag" in its Tag
                                // property. Its display text has the item count removed before it
                                // becomes the task's tag.
                                if (filterTree.SelectedNode.Tag as string == "Tag")
                                {
                                    string text = filterTree.SelectedNode.Text;
                                    text = FilterTreeView.RemoveCountFromText(text);
                                    t.Tag = text;
                                }
                            }
                        }
                    }
                }

                t.Priority = PriorityType.Medium;
                editform.Task = t;
                if (System.Windows.Forms.DialogResult.OK == editform.ShowDialog())
                {
                    // Added keeps only the date, while Modified keeps the full time.
                    t.Added = DateTime.Now.Date;
                    t.Modified = DateTime.Now;
                    App.Tasks.Add(t);
                    // When the new task is a subtask, or was created beside a subtask, it is moved
                    // into the current task's group. The current task is opened if it has
                    // subtasks, and the list is regrouped before the new task is selected.
                    if ((originalTask != null) && (subtask || originalTask.IsSubtask))
                    {
                        t.MoveIntoGroup(originalTask);
                        if (originalTask.HasSubtasks)
                            originalTask.IsOpen = true;
                        App.Tasks.Regroup();
                    }
                    taskListView.CurrentTask = t;
                    App.Tasks.OnTaskAdded(t);
                }
            }
        }

        #region Editing Tasks and Notes

        private void taskListView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            EditTaskCommand();
        }

        void EditTaskCommand()
        {
            // An open cell is closed first, so that it does not write its old text over the
            // dialog's changes.
            taskListView.EndEdit();
            Task task = taskListView.CurrentTask;
            // The dialog gets both the current task and the selection, and it edits several tasks
            // when more than one is selected. Nothing happens when neither exists.
            Task[] tasks = taskListView.SelectedTasks;
            if ((task == null) && (tasks == null))
                return;

            using (TaskEditorForm editform = new TaskEditorForm())
            {
                editform.Task = task;
                editform.Tasks = tasks;
                editform.MultipleEdit = (tasks != null) && (tasks.Length > 1);
                editform.FormTitle = editform.MultipleEdit ? "Multiple Task Properties" : "Task Properties";

                if (System.Windows.Forms.DialogResult.OK == editform.ShowDialog())
                {
                    // The dialog may have changed the note, so the note box is reloaded under
                    // changingNote. The reload is not taken as typing.
                    this.changingNote = true;
                    if (task != null)
                        noteTextBox.SetTextFor(task, task.Note);
                    this.changingNote = false;
                    filterTree.RefreshNodeCounts();
                    // One OnTasksEdited call covers a multiple edit, and a single edit uses
                    // OnTaskEdited.
                    if ((tasks != null) && (tasks.Length > 1))
                        App.Tasks.OnTasksEdited(tasks);
                    else
                        App.Tasks.OnTaskEdited(task);
                }
            }
        }

        #endregion

        #region Delete Task

        /// <summary>
        /// The one Delete button deletes notes or tasks depending on the tab in view.
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (IsNoteView)
                DeleteNoteCommand();
            else
                DeleteTaskCommand();
        }

        void DeleteTaskCommand()
        {
            // An open cell is closed first, so that it does not write its text into the row that
            // takes the deleted task's place.
            taskListView.EndEdit();
            Task[] dtask = taskListView.SelectedTasks;
            if (dtask == null)
                return;

            List<Task> tasksToDelete = new List<Task>();
            bool DeleteSubtasks = false;
            bool AskedAboutSubtasks = false;

            // The confirmation text uses "task" or "tasks" to match the number of selected rows.
            string pluralWord = (dtask.Length > 1) ? "tasks" : "task";
            string message = "Really delete selected " + pluralWord + "? \nThis command cannot be undone.";
            if (System.Windows.Forms.DialogResult.OK == MessageForm.Show(message, "Delete " + pluralWord, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, false))
            {
                tasksToDelete.AddRange(dtask);
                // The subtask question is asked, and the tasks to delete are gathered, before
                // anything is removed, so that Cancel leaves every task in place.
                foreach (Task task in dtask)
                {
                    if (task.HasSubtasks)
                    {
                        // The subtask question is asked at most once, and its answer applies to
                        // every selected parent.
                        if (!AskedAboutSubtasks)
                        {
                            AskedAboutSubtasks = true;
                            DialogResult result = MessageForm.Show("Delete subtasks?", "Delete " + pluralWord, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, false);
                            switch (result)
                            {
                                case DialogResult.Yes:
                                    DeleteSubtasks = true;
                                    break;
                                case DialogResult.No:
                                    DeleteSubtasks = false;
                                    break;
                                case DialogResult.Cancel:
                                    // Cancel aborts before anything is removed.
                                    return;
                            }
                        }
                        if (DeleteSubtasks)
                            tasksToDelete.AddRange(task.Subtasks);
                    }
                }
                // Listeners hear about the pending deletion once, before any subtask is detached
                // or removed, so they still see the parent–child links intact.
                App.Tasks.OnTasksWillDelete(tasksToDelete.ToArray());
                foreach (Task task in dtask)
                {
                    if (task.HasSubtasks)
                    {
                        // Walks the subtasks from the end so the remaining indexes stay valid if
                        // an entry leaves the Subtasks list during the loop. Subtasks are removed
                        // when the user chose Yes; otherwise they are detached and stay as
                        // top-level tasks.
                        for (int i = task.Subtasks.Count - 1; i >= 0; i--)
                        {
                            Task st = task.Subtasks[i];
                            if (DeleteSubtasks)
                                App.Tasks.Remove(st);
                            else
                                st.Parent = null;
                        }
                    }
                    // A selected task that is itself a subtask is taken out of its parent's
                    // Subtasks list before it leaves App.Tasks.
                    if (task.Parent != null)
                        task.Parent.Subtasks.Remove(task);
                    App.Tasks.Remove(task);
                }
                // Listeners are told once, after all removals, that the deletion is finished.
                App.Tasks.OnTasksDidDelete();
            }
        }

        #endregion Task Editing

        #region Search

        private void searchButton_Click(object sender, EventArgs e)
        {
            SearchCommand(false);
        }

        /// <summary>
        /// Filters the current view by its title, or by all text when full is true (Shift+Enter),
        /// using a filter such as Title&gt;'milk'. Empty search text does nothing. The filter node
        /// is deselected so the search replaces any tree filter, and the current item stays
        /// selected only if it still passes.
        /// </summary>
        void SearchCommand(bool full)
        {
            string searchStr = searchText.Text.Trim();
            if (string.IsNullOrEmpty(searchStr))
                return;

            if (IsNoteView)
            {
                // In the notebook the search text is joined to the AND marker before the prefix
                // check below.
                notebookFilterView.SelectedNode = null;
                StringBuilder sb = new StringBuilder();
                sb.Append(FilteredBindingList<Task>.AND);
                if (full)
                    sb.Append("AllText>'");
                else
                    sb.Append("Title>'");
                sb.Append(searchStr);
                sb.Append("'");
                string searchFilter = sb.ToString();
                if (searchFilter.StartsWith(FilteredBindingList<Task>.AND))
                    searchFilter = searchFilter.Substring(7);
                CurrentFilter = searchFilter;
                Note ci = notebookView.CurrentNote;

                App.Notes.Filter = CurrentFilter;
                UpdateFilterDisplay();

                if (ci != null && App.Notes.IsFiltered(ci))
                    notebookView.CurrentNote = ci;
                UpdateCounts();
            }
            else
            {
                filterTree.SelectedNode = null;
                StringBuilder sb = new StringBuilder();
                if (full)
                    sb.Append("AllText>'");
                else
                    sb.Append("Title>'");
                sb.Append(searchStr);
                sb.Append("'");
                string searchFilter = sb.ToString();
                if (searchFilter.StartsWith(FilteredBindingList<Task>.AND))
                    searchFilter = searchFilter.Substring(7);
                CurrentFilter = searchFilter;
                Task ci = taskListView.CurrentTask;

                App.Tasks.Filter = CurrentFilter;
                // Tasks are regrouped after the new filter, as in filterTree_FilterChanged.
                App.Tasks.Regroup();
                UpdateFilterDisplay();
                if (ci != null && App.Tasks.IsFiltered(ci))
                    taskListView.CurrentTask = ci;
                UpdateCounts();
            }
        }

        /// <summary>
        /// Entering the search box restores its normal text colour and makes both filter views
        /// inactive. UpdateFilterDisplay then shows the search text.
        /// </summary>
        private void searchText_Enter(object sender, EventArgs e)
        {
            searchText.ForeColor = SystemColors.WindowText;
            filterTree.IsActive = false;
            notebookFilterView.IsActive = false;
        }

        private void searchText_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter runs the search and Shift+Enter searches all text. Marking the key as handled
            // keeps the carriage return from reaching the text box.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                bool full = (ModifierKeys & Keys.Shift) != 0;
                SearchCommand(full);
            }
        }

        #endregion Search

        #region Fonts

        private void fontMenuItem_Click(object sender, EventArgs e)
        {
            FontCommand();
        }

        /// <summary>
        /// Stores the chosen font's family, size in points and style in the settings and applies
        /// them with SetFonts. Any exception from the dialog or the font shows a message and leaves
        /// the current fonts as they were.
        /// </summary>
        void FontCommand()
        {
            try
            {
                using (FontForm form = new FontForm())
                {
                    form.SelectedFont = this.Font;
                    if (System.Windows.Forms.DialogResult.OK == form.ShowDialog())
                    {
                        Font font = form.SelectedFont;
                        App.Settings.FontFamily = font.FontFamily.Name;
                        App.Settings.FontSize = font.SizeInPoints;
                        App.Settings.FontStyle1 = font.Style;
                        SetFonts();
                     }
                }
            }
            catch (System.Exception)
            {
                MessageForm.Show("There is a problem with that font. Please try a different font.", "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.None, false);
            }
        }

        #endregion Fonts

        #region Form Closing and Exit

        /// <summary>
        /// When the tray option is on and the user closes the window, it goes to the system tray
        /// and the close is cancelled. forceExit, or any other close reason such as a system
        /// shutdown, closes for real. A real close is cancelled when app.OnExit returns false.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if ((!forceExit)&&(App.Settings.UseSystemTray)&&(e.CloseReason == CloseReason.UserClosing))
            {
                GoToSystemTray();
                e.Cancel = true;
            }
            else
            {
                if (!app.OnExit())
                {
                    e.Cancel = true;
                    return;
                }
                base.OnFormClosing(e);
            }
        }

        /// <summary>
        /// Hides the tray icon so it is removed from the notification area at once, unregisters
        /// both global hot keys registered on this window's handle, and ends the application.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            this.notifyIcon.Visible = false;

            UnregisterHotKey(this.Handle, MainForm.OPEN_HOT_KEY_ID);
            UnregisterHotKey(this.Handle, MainForm.NEW_HOT_KEY_ID);

            Application.Exit();
         }

        #endregion Form Closing and Exit
    }
}
