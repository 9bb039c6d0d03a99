using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace EldeTec
{
    public partial class MainForm : Form
    {
        #region hot keys

        public void HotKeysCommand()
        {
            using (HotKeyDialog dialog = new HotKeyDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    bool openChanged = false;
                    // The display text is compared as well, so a change to the label alone also
                    // re-registers the key.
                    if (App.Settings.OpenHotKeyDisplay != dialog.OpenKeyDisplay)
                    {
                        openChanged = true;
                        App.Settings.OpenHotKeyDisplay = dialog.OpenKeyDisplay;
                    }
                    if (App.Settings.OpenHotKeyCode != dialog.OpenKeycode)
                    {
                        openChanged = true;
                        App.Settings.OpenHotKeyCode = dialog.OpenKeycode;
                    }
                    if (App.Settings.OpenHotKeyMods != dialog.OpenModifiers)
                    {
                        openChanged = true;
                        App.Settings.OpenHotKeyMods = dialog.OpenModifiers;
                    }
                    if (openChanged)
                    {
                        // The old registration for this id is removed first, so the previous key
                        // combination stops firing. The return values of both calls are not
                        // checked.
                        UnregisterHotKey(this.Handle, OPEN_HOT_KEY_ID);
                        RegisterHotKey(this.Handle, OPEN_HOT_KEY_ID, dialog.OpenModifiers, dialog.OpenKeycode);
                    }

                    bool newChanged = false;
                    if (App.Settings.NewHotKeyDisplay != dialog.NewKeyDisplay)
                    {
                        newChanged = true;
                        App.Settings.NewHotKeyDisplay = dialog.NewKeyDisplay;
                    }
                    if (App.Settings.NewHotKeyCode != dialog.NewKeycode)
                    {
                        newChanged = true;
                        App.Settings.NewHotKeyCode = dialog.NewKeycode;
                    }
                    if (App.Settings.NewHotKeyMods != dialog.NewModifiers)
                    {
                        newChanged = true;
                        App.Settings.NewHotKeyMods = dialog.NewModifiers;
                    }

                    if (newChanged)
                    {
                        UnregisterHotKey(this.Handle, NEW_HOT_KEY_ID);
                        RegisterHotKey(this.Handle, NEW_HOT_KEY_ID, dialog.NewModifiers, dialog.NewKeycode);
                    }

                    // Settings are saved only when one of the two hot keys changed.
                    if (openChanged || newChanged)
                    {
                        App.Settings.Save();
                    }
                }
            }
        }

        #endregion

        #region menu events

        private void viewMenu_DropDownOpening(object sender, EventArgs e)
        {
            autoCollapseFilterGroupsToolStripMenuItem.Checked = App.Settings.AutoCollapse;
            filterSubtasksWithParentsToolStripMenuItem.Checked = App.Settings.FilterSubtasksWithParents;
            useGoalHierarchyToolStripMenuItem.Checked = App.Settings.UseGoalHierarchy;
            // The two goal menu items are always opposite states of the same setting.
            useGoalListToolStripMenuItem.Checked = !App.Settings.UseGoalHierarchy;
            if (IsVerticalLayout)
            {
                // The text offers the opposite of the current layout: a vertical split shows notes
                // to the right, so the menu offers "Below".
                notePanelToRightToolStripMenuItem.Text = "&Show Notes Below";
            }
            else
            {
                notePanelToRightToolStripMenuItem.Text = "&Show Notes to Right";
            }
        }

        private void autoCollapseFilterGroupsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            App.Settings.AutoCollapse = !App.Settings.AutoCollapse;
            filterTree.AutoCollapseCommand();
            notebookFilterView.AutoCollapseCommand();
        }

        private void newFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            filterTree.NewCustomFilterCommand();
        }

        private void editFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            filterTree.EditCustomFilterCommand();
        }

        private void deleteFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            filterTree.DeleteCustomFilterCommand();
        }

        private void newSubtaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewTaskCommand(true);  // as child of selected task
        }

        private void duplicateTaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DuplicateTaskCommand();
        }

        private void duplicateTaskToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            DuplicateTaskCommand();
        }

        private void newSubtaskToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            NewTaskCommand(true);  // as child of selected task
        }

        public void DuplicateTaskCommand()
        {
            // Returns without change when nothing is selected.
            int[] indexes = taskListView.SelectedTaskIndexes;
            if (indexes == null || indexes.Length == 0)
            {
                return;
            }
            // Sorting keeps the copies in list order, so the last copy is the lowest selected row
            // and is the one that gets selected afterwards.
            Array.Sort<int>(indexes);

            // The tasks are collected before any Add, so adding copies cannot shift the indexes
            // being read.
            List<Task> tasks = new List<Task>();
            for (int i = 0; i < indexes.Length; i++)
            {
                tasks.Add(App.Tasks[indexes[i]]);
            }
            int oldParentID = tasks[0].ParentID;

            // Starts as the first selected task's parent. It is replaced by the copy of each
            // parentless childless task, so later siblings attach to the most recent such copy.
            int topParent = oldParentID;

            Task lastDupe = null;
            foreach (Task task in tasks)
            {
                lastDupe = new Task(task);
                // Added keeps only the date, while Modified keeps the full time.
                lastDupe.Added = DateTime.Now.Date;
                lastDupe.Modified = DateTime.Now;
                App.Tasks.Add(lastDupe);
                if (task.HasSubtasks)
                {
                    // Duplicate all subtasks of this task and add them to dupe
                    for (int i = 0; i < task.Subtasks.Count; i++)
                    {
                        Task subDupe = new Task(task.Subtasks[i]);
                        subDupe.Added = DateTime.Now.Date;
                        subDupe.Modified = DateTime.Now;
                        subDupe.ParentID = lastDupe.ID;
                        App.Tasks.Add(subDupe);
                    }
                }
                else
                {
                    // Only childless copies are re-parented. A selected task with no parent
                    // becomes the new top, and each later childless task whose parent differs from
                    // the first selected task's parent is placed under that top copy. Example:
                    // select A (top level), then A1 (child of a different parent): A1's copy goes
                    // under A's copy.
                    if (task.ParentID != oldParentID)
                    {
                        // parent changed, so let tasks parent to the top one if task has no parent
                        if (task.Parent == null)
                        {
                            topParent = lastDupe.ID;
                        }
                        else
                        {
                            lastDupe.ParentID = topParent;
                        }
                    }
                    else
                    {
                        if (task.Parent == null)
                        {
                            topParent = lastDupe.ID;
                        }
                        else
                        {
                            lastDupe.ParentID = oldParentID;
                        }
                    }
                }
            }
			
			if (lastDupe != null)
			{
	            // The filter is refreshed and the list regrouped before the check below, so the
	            // test uses the list as it now stands.
	            App.Tasks.RefreshFilter(true);
	            App.Tasks.Regroup();

	            // The copy is selected only when App.Tasks.IsFiltered reports it; otherwise the
	            // selection is left unchanged.
	            if (App.Tasks.IsFiltered(lastDupe))
	            {
	                taskListView.CurrentTask = lastDupe;
	                taskListView.SelectTask(lastDupe);
	            }
            }
        }

        public void DuplicateNoteCommand()
        {
            // Indexes are sorted and the notes are collected before adding, so the copies keep
            // list order and the last one is selected.
            int[] indexes = notebookView.SelectedNoteIndexes;
            if (indexes == null || indexes.Length == 0)
            {
                return;
            }
            Array.Sort<int>(indexes);

            List<Note> notes = new List<Note>();
            for (int i = 0; i < indexes.Length; i++)
            {
                notes.Add(App.Notes[indexes[i]]);
            }

            Note lastDupe = null;
            foreach (Note note in notes)
            {
                lastDupe = new Note(note);
                lastDupe.Added = DateTime.Now.Date;
                lastDupe.Modified = DateTime.Now;
                App.Notes.Add(lastDupe);
            }
            if (lastDupe != null)
            {
                notebookView.CurrentNote = lastDupe;
                notebookView.SelectNote(lastDupe);
                notebookFilterView.RefreshNodeCounts();
            }
        }

        private void childButton_Click(object sender, EventArgs e)
        {
            if (IsNoteView)
            {
                SetTaskView();
            }
            NewTaskCommand(true);  // as child of selected task
        }

        public bool IsVerticalLayout
        {
            get
            {
                if (tabControl1.SelectedIndex == 1)
                {
                    // Vertical orientation puts the panels side by side, meaning the notes are
                    // shown to the right.
                    return (noteViewSplit.Orientation == Orientation.Vertical);
                }
                else
                {
                    return (taskViewSplit.Orientation == Orientation.Vertical);
                }
            }
        }

        private void ShowNotesToRightCommand()
        {
            if (tabControl1.SelectedIndex == 1)
            {  // note view
                // With nothing to show, the method returns before touching the buttons, the
                // setting or ignoreLayoutChanges, so the flag is never left set.
                if (App.Notes.Count == 0)
                {
                    return;
                }
                notesRightButton.CheckState = CheckState.Checked;
                notesBelowButton.CheckState = CheckState.Unchecked;
                // Raised around the orientation and splitter changes made here and cleared at the
                // end, so those changes are marked as coming from this command.
                ignoreLayoutChanges = true;
                App.Settings.NotebookLayout = 1;  // vertical
                noteViewSplit.Orientation = Orientation.Vertical;
                // The setting holds the note panel width, and the splitter distance is measured
                // from the left, so distance = width - panel width. Example: 1000 - 300 = 700 is
                // used. With a panel width of 150, 850 is not below 800, so the splitter falls
                // back to 500.
                int nbpw = noteViewSplit.Width - App.Settings.NB_NotePanelWidth;
                int w200 = (noteViewSplit.Width - 200);
                if (nbpw > 0 && nbpw < w200 && nbpw > 0 && nbpw < noteViewSplit.Width)
                {
                    noteViewSplit.SplitterDistance = nbpw;
                }
                else
                {
                    noteViewSplit.SplitterDistance = noteViewSplit.Width / 2;
                }
            }
            else
            {  // task view
                if (App.Tasks.Count == 0)
                {
                    return;
                }
                notesRightButton.CheckState = CheckState.Checked;
                notesBelowButton.CheckState = CheckState.Unchecked;
                ignoreLayoutChanges = true;
                App.Settings.TaskViewLayout = 1;  // vertical
                taskViewSplit.Orientation = Orientation.Vertical;
                // Same rule as the note view: the saved width is used only if it leaves more than
                // 200 px for the note panel; otherwise the split is halved.
                int pnw = taskViewSplit.Width - App.Settings.NotePanelWidth;
                int w200 = (taskViewSplit.Width - 200);
                if (pnw > 0 && pnw < w200 && pnw > 0 && pnw < taskViewSplit.Width)
                {
                    taskViewSplit.SplitterDistance = pnw;
                }
                else
                {
                    taskViewSplit.SplitterDistance = taskViewSplit.Width / 2;
                }
            }
            HideNotePanel(false);
            ignoreLayoutChanges = false;
        }

        private void ShowNotesBelowCommand()
        {
            if (tabControl1.SelectedIndex == 1)
            {  // note view
                if (App.Notes.Count == 0)
                {
                    return;
                }
                notesBelowButton.CheckState = CheckState.Checked;
                notesRightButton.CheckState = CheckState.Unchecked;
                ignoreLayoutChanges = true;
                App.Settings.NotebookLayout = 0;  // horizontal
                noteViewSplit.Orientation = Orientation.Horizontal;
                // Vertical counterpart of the width rule: distance = height - saved panel height.
                // Example: 800 - 250 = 550 (< 600) is kept; a panel height of 150 gives 650, so
                // the splitter falls back to 400.
                int nbpw = noteViewSplit.Height - App.Settings.NB_NotePanelHeight;
                int w200 = (noteViewSplit.Height - 200);
                if (nbpw > 0 && nbpw < w200)
                {
                    noteViewSplit.SplitterDistance = nbpw;
                }
                else
                {
                    noteViewSplit.SplitterDistance = noteViewSplit.Height / 2;
                }
            }
            else
            {  // task view
                if (App.Tasks.Count == 0)
                {
                    return;
                }
                notesBelowButton.CheckState = CheckState.Checked;
                notesRightButton.CheckState = CheckState.Unchecked;
                ignoreLayoutChanges = true;
                App.Settings.TaskViewLayout = 0;  // horizontal
                taskViewSplit.Orientation = Orientation.Horizontal;
                int pnw = taskViewSplit.Height - App.Settings.NotePanelHeight;
                int w200 = (taskViewSplit.Height - 200);
                if (pnw > 0 && pnw < w200)
                {
                    taskViewSplit.SplitterDistance = pnw;
                }
                else
                {
                    taskViewSplit.SplitterDistance = taskViewSplit.Height / 2;
                }
            }
            HideNotePanel(false);
            ignoreLayoutChanges = false;
        }

        private void filterSubtasksWithParentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            App.Settings.FilterSubtasksWithParents = !App.Settings.FilterSubtasksWithParents;
            filterTree.ApplyFilter();
        }

        private void notePanelToRightToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (IsNoteView)
            {  // note view
                // The action depends on the current menu text, which
                // notebookViewMenu_DropDownOpening sets from IsVerticalLayout. Changing the
                // wording so it no longer ends in "Right" reverses this toggle.
                if (nbNotesRightMenu.Text.EndsWith("Right"))
                {
                    ShowNotesToRightCommand();
                    nbNotesRightMenu.Text = "&Show Notes Below";
                }
                else
                {
                    ShowNotesBelowCommand();
                    nbNotesRightMenu.Text = "&Show Notes to Right";
                }
            }
            else
            {  // task view
                // Same text test as the notebook menu; viewMenu_DropDownOpening keeps this text in
                // step with the layout.
                if (notePanelToRightToolStripMenuItem.Text.EndsWith("Right"))
                {
                    ShowNotesToRightCommand();
                    notePanelToRightToolStripMenuItem.Text = "&Show Notes Below";
                }
                else
                {
                    ShowNotesBelowCommand();
                    notePanelToRightToolStripMenuItem.Text = "&Show Notes to Right";
                }
            }
        }
        #endregion

        #region component events

        private void notesBelowButton_Click(object sender, EventArgs e)
        {
            ShowNotesBelowCommand();
        }

        private void notesRightButton_Click(object sender, EventArgs e)
        {
            ShowNotesToRightCommand();
        }

        #endregion

        #region notebook events

        private void duplicateNoteMenu_Click(object sender, EventArgs e)
        {
            DuplicateNoteCommand();
        }

        private void deleteNoteMenu_Click(object sender, EventArgs e)
        {
            DeleteNoteCommand();
        }

        private void notePropertiesMenu_Click(object sender, EventArgs e)
        {
            EditNoteCommand();
        }

        private void newNoteMenu_Click(object sender, EventArgs e)
        {
            NewNoteCommand();
        }

        private void NewNoteCommand()
        {
            // No note is created when CheckOwnership fails.
            if (!CheckOwnership())
            {
                return;
            }
            using (Forms.NoteEditorForm form = new Forms.NoteEditorForm())
            {
                Note note = new Note();
                Note currentNote = notebookView.CurrentNote;
                if (currentNote != null)
                {
                    note.Project = currentNote.Project;
                }
                // A project node selected in the filter view overrides the project taken from the
                // current note. Nodes whose Tag is not a Project leave it unchanged.
                if (notebookFilterView.SelectedNode != null)
                {
                    Project project = notebookFilterView.SelectedNode.Tag as Project;
                    if (project != null && (project != note.Project))
                    {
                        note.Project = project;
                    }
                }
                form.Note = note;
                form.FormTitle = "New Note";
                if (DialogResult.OK == form.ShowDialog())
                {
                    // The scroll row is read before Add so the view can be restored. If the new
                    // note is past the visible rows, it is scrolled just enough to show it.
                    // Example: first 10 with 20 rows shown gives last 30; a new index of 35 gives
                    // first = 10 + 35 - 30 + 1 = 16.
                    int first = notebookView.FirstDisplayedScrollingRowIndex;
                    note.Added = DateTime.Now.Date;
                    note.Modified = DateTime.Now;
                    App.Notes.Add(note);
                    notebookView.CurrentNote = note;
                    int last = notebookView.DisplayedRowCount(false) + first;
                    if (last <= notebookView.CurrentNoteIndex)
                    {
                        first = first + notebookView.CurrentNoteIndex - last + 1;
                    }
                    // FirstDisplayedScrollingRowIndex throws for a row outside the grid, so
                    // out-of-range values are skipped.
                    if (first >= 0 && first < notebookView.RowCount)
                    {
                        notebookView.FirstDisplayedScrollingRowIndex = first;
                    }
                    notebookFilterView.RefreshNodeCounts();
                    App.Notes.OnNoteAdded(note);
                }
            }
        }

        private void notebookView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            EditNoteCommand();
        }

        private void EditNoteCommand()
        {
            // An open cell is closed first, so that it does not write its old text over the
            // dialog's changes.
            notebookView.EndEdit();
            Note note = notebookView.CurrentNote;
            Note[] notes = notebookView.SelectedNotes;
            // Runs when there is a current note, a selection, or both. Multiple-edit mode needs
            // more than one selected note.
            if (note == null && notes == null)
            {
                return;
            }
            using (Forms.NoteEditorForm form = new Forms.NoteEditorForm())
            {
                form.Note = note;
                form.Notes = notes;
                form.MultipleEdit = notes != null && notes.Length > 1;
                form.FormTitle = form.MultipleEdit ? "Multiple Note Properties" : "Note Properties";
                if (DialogResult.OK == form.ShowDialog())
                {
                    // Set only while the note view text is being refreshed from the edited note,
                    // and cleared straight after.
                    changingNote = true;
                    if (note != null)
                    {
                        notebookNoteView.SetTextFor(note, note.Text);  // refresh the note view
                    }
                    changingNote = false;
                    notebookFilterView.RefreshNodeCounts();
                    App.Notes.OnNoteEdited(note);
                }
            }
        }

        private void DeleteNoteCommand()
        {
            Note[] notes = notebookView.SelectedNotes;
            if (notes == null || notes.Length == 0)
            {
                return;
            }
            string arg = notes.Length > 1 ? "notes" : "note";
            string msg = "Really delete selected " + arg + "? \nThis command cannot be undone.";
            // Nothing is removed unless the user confirms with OK.
            if (DialogResult.OK == Forms.MessageForm.Show(msg, "Delete " + arg, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, false))
            {
                // The will-delete and did-delete notifications bracket the whole batch: one pair
                // per command, not one pair per note.
                App.Notes.OnNotesWillDelete(notes);
                foreach (Note note in notes)
                {
                    App.Notes.Remove(note);
                }
                App.Notes.OnNotesDidDelete();
                notebookFilterView.RefreshNodeCounts();
            }
        }

        private void newNoteButton_Click(object sender, EventArgs e)
        {
            if (!IsNoteView)
            {
                SetNoteView();
            }
            NewNoteCommand();
        }

        #endregion

        #region context menu events

        private void notebookViewMenu_DropDownOpening(object sender, EventArgs e)
        {
            if (IsVerticalLayout)
            {
                nbNotesRightMenu.Text = "&Show Notes Below";
            }
            else
            {
                nbNotesRightMenu.Text = "&Show Notes to Right";
            }
        }

        private void nbvContextMenu_Opening(object sender, CancelEventArgs e)
        {
            Note[] notes = notebookView.SelectedNotes;
            deleteNoteMenu.Enabled = notes != null && notes.Length > 0;
            notePropertiesMenu.Enabled = notebookView.CurrentNote != null;
            duplicateNoteMenu.Enabled = notes != null && notes.Length > 0;
        }

        #endregion

        #region filter events

        private void deepSearchButton_Click(object sender, EventArgs e)
        {
            SearchCommand(true);
        }

        private void showNoteListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (IsNoteView)
            {
                SetTaskView();
            }
            else
            {
                SetNoteView();
            }
        }

        private void taskListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (IsNoteView)
            {
                SetTaskView();
            }
            else
            {
                SetNoteView();
            }
        }

        #endregion

        #region goal events

        private void projectArchiveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            filterTree.ProjectArchiveCommand();
        }

        private void newGoalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            filterTree.NewGoalCommand();
        }

        private void deleteGoalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            filterTree.DeleteGoalCommand();
        }

        private void goalPropertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            filterTree.EditGoalCommand();
        }

        private void goalArchiveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            filterTree.GoalArchiveCommand();
        }

        private void renameGoalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            filterTree.RenameGoalCommand();
        }

        #endregion

        #region sync events

        private void useGoalHierarchyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UseGoalHierarchyCommand(true, true);
        }

        private void useGoalListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UseGoalHierarchyCommand(false, true);
        }

        private void instantSyncToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InstantSyncCommand();
        }

        private void autoSyncMenuItem_Click(object sender, EventArgs e)
        {
            AutoSyncCommand();
        }

        #endregion

        #region sorting events

        private void sortNotesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SortNotesCommand();
        }

        private void sortTasksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SortTasksCommand();
        }

        public string[] GetSortableTaskPropertyDisplayNames()
        {
            List<string> names = new List<string>();
            foreach (DataGridViewColumn column in taskListView.Columns)
            {
                // Columns whose property name contains "Time" are never offered for sorting.
                // GetSortableTaskPropertyNames applies the same filter, and the two arrays are
                // handed to SortDialog as parallel lists, so both loops must keep the same order
                // and filter.
                if (column.DataPropertyName.Contains("Time"))
                {
                    continue;
                }
                string prop = TaskListView.GetSortableProperty(column.DataPropertyName);
                if (prop != null)
                {
                    names.Add(column.ToolTipText);
                }
            }
            return names.ToArray();
        }

        public string[] GetSortableNotePropertyDisplayNames()
        {
            List<string> names = new List<string>();
            foreach (DataGridViewColumn column in notebookView.Columns)
            {
                string prop = NotebookView.GetSortableProperty(column.DataPropertyName);
                if (prop != null)
                {
                    names.Add(column.ToolTipText);
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// Must yield entries in the same order as GetSortableTaskPropertyDisplayNames; each name
        /// pairs with the display name at the same index.
        /// </summary>
        public string[] GetSortableTaskPropertyNames()
        {
            List<string> names = new List<string>();
            foreach (DataGridViewColumn column in taskListView.Columns)
            {
                if (column.DataPropertyName.Contains("Time"))
                {
                    continue;
                }
                string prop = TaskListView.GetSortableProperty(column.DataPropertyName);
                if (prop != null)
                {
                    names.Add(prop);
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// Pairs index-for-index with GetSortableNotePropertyDisplayNames. Unlike the task version,
        /// no columns are skipped.
        /// </summary>
        public string[] GetSortableNotePropertyNames()
        {
            List<string> names = new List<string>();
            foreach (DataGridViewColumn column in notebookView.Columns)
            {
                string prop = NotebookView.GetSortableProperty(column.DataPropertyName);
                if (prop != null)
                {
                    names.Add(prop);
                }
            }
            return names.ToArray();
        }

        public void SortNotesCommand()
        {
            using (SortDialog dialog = new SortDialog())
            {
                dialog.Text = "Sort Notes";
                dialog.SortablePropertyDisplayNames = GetSortableNotePropertyDisplayNames();
                dialog.SortablePropertyNames = GetSortableNotePropertyNames();
                // Saved multi-key sort descriptions take priority. Otherwise the current single
                // sort property seeds the dialog, and with neither the dialog keeps its own
                // defaults.
                if (App.Settings.NoteSortDescriptions != null)
                {
                    dialog.SortDescriptions = App.Settings.NoteSortDescriptions;
                }
                else if (!string.IsNullOrEmpty(App.Notes.SortProperty))
                {
                    string prop = App.Notes.SortProperty;
                    ListSortDescription ss = new ListSortDescription(TypeDescriptor.GetProperties(typeof(Note))[prop], App.Notes.SortDirection);
                    dialog.SortDescriptions = new ListSortDescriptionCollection(new ListSortDescription[] { ss });
                }
                // On cancel the method returns before saving or re-sorting, so the stored order is
                // left as it was.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                App.Settings.NoteSortDescriptions = dialog.SortDescriptions;
            }
            // The sort is applied after the dialog is disposed, from the stored setting rather
            // than the dialog.
            notebookView.Sort(App.Settings.NoteSortDescriptions);
        }

        public void SortTasksCommand()
        {
            using (SortDialog dialog = new SortDialog())
            {
                dialog.Text = "Sort Tasks";
                dialog.SortablePropertyDisplayNames = GetSortableTaskPropertyDisplayNames();
                dialog.SortablePropertyNames = GetSortableTaskPropertyNames();
                // Same precedence as for notes: stored descriptions first, then the list's current
                // sort property.
                if (App.Settings.TaskSortDescriptions != null)
                {
                    dialog.SortDescriptions = App.Settings.TaskSortDescriptions;
                }
                else
                {
                    if (!string.IsNullOrEmpty(App.Tasks.SortProperty))
                    {
                        string prop = App.Tasks.SortProperty;
                        ListSortDescription ss = new ListSortDescription(TypeDescriptor.GetProperties(typeof(Task))[prop], App.Tasks.SortDirection);
                        dialog.SortDescriptions = new ListSortDescriptionCollection(new ListSortDescription[] { ss });
                    }
                }
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                App.Settings.TaskSortDescriptions = dialog.SortDescriptions;
            }
            taskListView.Sort(App.Settings.TaskSortDescriptions);
        }

        private void sortButton_Click(object sender, EventArgs e)
        {
            if (IsNoteView)
            {
                SortNotesCommand();
            }
            else
            {
                SortTasksCommand();
            }
        }

        #endregion

        #region command handlers

        /// <summary>
        /// Always throws NullReferenceException.
        /// </summary>
        private void CrashTest()
        {
            List<string> test = null;
            test.Add("Crash");
        }

        #endregion

        #region general events

        private void useSecureConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This toggle is saved immediately, unlike the layout and view toggles in this file.
            App.Settings.AllowSSL = !App.Settings.AllowSSL;
            useSecureConnectionToolStripMenuItem.Checked = App.Settings.AllowSSL;
            App.Settings.Save();
        }

        private void syncMenu_DropDownOpening(object sender, EventArgs e)
        {
            // The option is checked only when both AllowSSL and ProAccount are set, and it is
            // hidden for non-pro accounts. The stored AllowSSL value itself is not changed here.
            useSecureConnectionToolStripMenuItem.Checked = App.Settings.AllowSSL && App.Settings.ProAccount;
            useSecureConnectionToolStripMenuItem.Visible = App.Settings.ProAccount;
        }

        private void noteBindingSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            Trace.WriteLine("NoteBindingSource list changed");
        }

        private void tablet_button_Click(object sender, EventArgs e)
        {
            SetTabletMode();
        }

        private void desktop_button_Click(object sender, EventArgs e)
        {
            SetDesktopMode();
        }

        private void SetTabletMode()
        {
            // Tablet mode hides both side panels and uses a 22-point font. Desktop mode shows both
            // panels at 11 points.
            HideFilterPanel(true);
            HideNotePanel(true);
            App.Settings.FontSize = 22f;
            SetFonts();
        }

        private void SetDesktopMode()
        {
            HideFilterPanel(false);  // show filter panel
            HideNotePanel(false);  // show note panel
            App.Settings.FontSize = 11f;
            SetFonts();
        }

        #endregion

        private void noteTextBox_Load(object sender, EventArgs e)
        {

        }

        private void showFilterPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The current ShowFilterPanel value is passed as the hide flag, so a shown panel is
            // hidden and a hidden one is shown.
            HideFilterPanel(App.Settings.ShowFilterPanel);
        }

        private void showNotePanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HideNotePanel(App.Settings.ShowNotePanel);
        }

        private void filterToolstripButton_Click(object sender, EventArgs e)
        {
            // The toggle follows the splitter's actual collapsed state, not the saved setting.
            HideFilterPanel(!verticalSplit.Panel1Collapsed);
        }

        private void hideFilterButton_Click(object sender, EventArgs e)
        {
            HideFilterPanel(true);
        }

        private void showDefaultColumnsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            taskListView.ShowDefaultColumns();
        }

        private void showDefaultColumnsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            notebookView.ShowDefaultColumns();
        }

        #region Tools Menu Events

        private void showFutureStartsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowFutureStartsCommand();
        }

        #endregion

        #region search events

        private void clearSearchButton_Click(object sender, EventArgs e)
        {
            ClearSearchCommand();
        }

        private void ClearSearchCommand()
        {
            searchText.Clear();
        }

        #endregion

        private void notifyIcon_Click(object sender, EventArgs e)
        {
            OpenFromSystemTrayCommand();
        }

        private void autoColumnWidthsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The stored setting, the menu check and the grid are updated together from the
            // toggled value.
            App.Settings.AutoWidths = !App.Settings.AutoWidths;
            autoColumnWidthsToolStripMenuItem.Checked = App.Settings.AutoWidths;
            taskListView.SetAutoWidths(App.Settings.AutoWidths);
        }
    }
}
