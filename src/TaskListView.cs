using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using EldeTec.Forms;
using PopupControl;
using EldeTec.Properties;
using System.Reflection;
using System.Diagnostics;
using EldeTec.Sync;

namespace EldeTec
{
	public class TaskListView : DataGridView
	{
		#region Public Fields and Properties
		// Set by MainForm
		public ImageList HeaderImages { get; set; }
		public bool IsCellEditing { get; set; }


		/// <summary>
		/// A row index is used directly as an index into App.Tasks, so grid rows and App.Tasks must
		/// stay in the same order.
		/// </summary>
		public Task CurrentTask
		{
			get
			{
				if (CurrentRow == null)
					return null;

				if (CurrentRow.Index >= 0 && CurrentRow.Index < App.Tasks.Count)
					return App.Tasks[CurrentRow.Index];
				return null;
			}

			set
			{
				// The open edit is committed before the current cell moves to another row.
				if (IsCurrentCellInEditMode)
					EndEdit();

				if (value == null)
				{
					CurrentCell = null;
					return;
				}

				int ind = App.Tasks.IndexOf(value);
				if (ind >= 0 && ind < Rows.Count)
                {
					// The current cell is set to the first visible cell of the row, because
					// DataGridView does not accept a hidden cell as CurrentCell.
					for (int i = 0; i < Columns.Count; i++)
						if (Rows[ind].Cells[i].Visible)
						{
							CurrentCell = Rows[ind].Cells[i];
							break;
						}
				}
			}
		}

		public int CurrentTaskIndex
		{
			// -2 indicates no selection; -1 is used to highlight for drag/drop.
			get { return (CurrentRow == null) ? -2 : CurrentRow.Index; }
		}



		public int[] SelectedTaskIndexes
		{
			get
			{
				DataGridViewSelectedRowCollection sel = SelectedRows;
				if (sel == null || sel.Count == 0)
					return null;

				int[] inds = new int[sel.Count];
				for (int i = 0; i < sel.Count; i++)
					inds[i] = sel[i].Index;
				return inds;
			}
		}

	    /// <summary>
	    /// The loop runs backwards because deselecting a row removes it from SelectedRows while the
	    /// loop is running.
	    /// </summary>
	    public void SelectNone()
	    {
            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                for (int i = SelectedRows.Count - 1; i >= 0; i--)
                    SelectedRows[i].Selected = false;
            }
	    }


		public Task[] SelectedTasks
		{
			get
			{
				DataGridViewSelectedRowCollection sel = SelectedRows;
				if (sel == null || sel.Count == 0)
					return null;

				if (App.Tasks == null)
					return null;

				Task[] vals = new Task[sel.Count];
				for (int i = 0; i < sel.Count; i++)
				{
					int index = sel[i].Index;
					if (index >= App.Tasks.Count || index < 0)
						break;
					vals[i] = App.Tasks[index];
				}
				return vals;
			}

			// Setting this property clears the current selection first. Tasks not found in
			// App.Tasks, or beyond the row count, are skipped. A null value leaves nothing
			// selected.
			set
			{
				foreach (DataGridViewRow row in SelectedRows)
					row.Selected = false;
				if (value != null)
				{
					foreach (Task task in value)
					{
						// Sanity check: ensure that
						// the task being selected is a task in this list.
						int ind = App.Tasks.IndexOf(task);
						if (ind >= 0 && ind < Rows.Count)
							Rows[ind].Selected = true;
					}
				}
			}
		}

		public void SelectTask(Task t)
        {
			SelectNone();
			int ind = App.Tasks.IndexOf(t);
			if (ind >= 0 && ind < RowCount)
				Rows[ind].Selected = true;
		}

		/// <summary>
		/// The view scrolls only downward, and only when the task lies below the displayed rows.
		/// </summary>
		public void ScrollTaskIntoView(Task t)
        {
			if (App.Tasks.Count == 0 || RowCount == 0)
				return;
			int t_index = App.Tasks.IndexOf(t);
			if (t_index < 0)
				return;
			int first_visible = FirstDisplayedScrollingRowIndex;
			int last_visible = DisplayedRowCount(false) + first_visible;
			// For example, first visible row 10 with 20 rows displayed gives last 30. A task at
			// row 35 moves the top row by 35 - 30 + 1 = 6, to 16.
			if (last_visible <= t_index)
				first_visible += t_index - last_visible + 1;
			if (first_visible >= 0 && first_visible < RowCount)
				FirstDisplayedScrollingRowIndex = first_visible;
		}
		#endregion


		/// <summary>
		/// Is it meaningful to group the selection? i.e. is there more than one
		/// task selected and are none of them already in a group?
		/// </summary>
		public bool CanGroup
		{
			// Grouping needs at least two selected tasks, none of which is a subtask or a parent
			// of subtasks.
			get
			{
				Task[] tasks = SelectedTasks;
				if (tasks != null && tasks.Length > 1)
				{
					foreach (Task t in tasks)
						if (t.IsSubtask || t.HasSubtasks)
							return false;
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Is there anything to ungroup in the selection? i.e. does the selection
		/// contain any subtask or parents of subtasks?
		/// </summary>
		public bool CanUngroup
		{
			get
			{
				Task[] tasks = SelectedTasks;
				if (tasks != null && tasks.Length > 0)
					foreach (Task t in tasks)
						if (t.IsSubtask || t.HasSubtasks)
							return true;
				return false;
			}
		}

		#region Fields
		private bool ignoreEvents = true;
		private ProjectList projectValues;
		private ContextList contextValues;
		private GoalList goalValues;
		ContextMenuStrip headerContextMenu;
		DataGridViewColumn sortedImageColumn;
		private DatePicker datePicker;
		private TagPickerPopup tagPicker;
		private TimePickerPopup timePicker;
		private Popup datePopup;
		private Popup tagPopup;
		private Popup timePopup;

		public static string[] TimePickerStrings;

		/// <summary>
		/// Entry i is the column index shown at display position i when every column is visible.
		/// SuggestDisplayIndex and the header menu both read it, so its length and order must match
		/// the grid's columns.
		/// </summary>
		public readonly int[] DefaultColumnOrder = new int[] {
			16, 0, 1, 2, 3, 4, 5, 22, 6, 21, 7, 17, 8, 18, 19, 20, 9, 10, 11, 12, 13, 14, 15
		};
		Dictionary<int, DataGridViewColumn> visibleColumnsByDisplayIndex;
		int lastVisibleColumnDisplayIndex;

		private Task repeatingTask;
		private int repeatScrollIndex = 0;

		int iconSize;
		#endregion
		#region Constructor
		public TaskListView()
		{
			projectValues = new ProjectList();
			contextValues = new ContextList();
			goalValues = new GoalList();

			datePicker = new DatePicker();
			tagPicker = new TagPickerPopup();
			timePicker = new TimePickerPopup();

			DataGridViewCellStyle headerCellStyle = this.ColumnHeadersDefaultCellStyle;
			headerCellStyle.Font = new Font(headerCellStyle.Font, FontStyle.Bold);

			headerContextMenu = new ContextMenuStrip();
		}
		#endregion

		private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			// Hook it to the event manually because the designer sets up a different event handler for some reason
			this.ContextMenuStrip.Font = this.Font;
			this.ContextMenuStrip.ImageScalingSize = App.IconSize;
		}

		

		#region Initialisation
		/// <summary>
		/// Combo sources are set before the saved sort is applied, and fill modes before the column
		/// layout. Settings-driven event handlers stay suppressed until ignoreEvents is cleared
		/// near the end.
		/// </summary>
		public void Initialise()
		{
			ignoreEvents = true;
			this.DoubleBuffered = true;

			this.SuspendLayout();

			// Setup the project/context/goal/status ect. combos
			SetProjectCombo(App.Projects);
			SetContextCombo(App.Contexts);
			SetGoalCombo(App.Goals);
			SetFrequencyCombo();
			SetPriorityCombo();
			SetStatusCombo();
			SetReminderCombo();
			SetDueTimeCombo();
			SetStartTimeCombo();

			// Load column settings
			ApplySortSettings();

			// event handlers
			headerContextMenu.Opening += (object sender, CancelEventArgs args) =>
				{
					// Sync with the DGV font:
					this.headerContextMenu.Font = this.Font;
					this.headerContextMenu.ImageScalingSize = App.IconSize;
				};
			headerContextMenu.ItemClicked += headerContextMenu_ItemClicked;

			datePicker.DateSelected += datePicker_DateSelected;
			timePicker.TimePicked += timePicker_TimePicked;
			timePicker.Cancelled += timePicker_Cancelled;
			tagPicker.TagPicked += tagPicker_TagPicked;
			tagPicker.Cancelled += tagPicker_Cancelled;
			tagPicker.PropertyChanged += tagPicker_PropertyChanged;
			timePicker.PropertyChanged += timePicker_PropertyChanged;
			App.Projects.ListChanged += Projects_ListChanged;
			App.Contexts.ListChanged += Contexts_ListChanged;
			App.Goals.ListChanged += Goals_ListChanged;
						
			ToodleSyncManager.SyncStarting += ToodleSyncManager_SyncStarting;
						
			datePicker.VisibleChanged += picker_VisibleChanged;
			timePicker.VisibleChanged += picker_VisibleChanged;
			tagPicker.VisibleChanged += picker_VisibleChanged;

			Task.StartRepeat += Task_StartRepeat;
			Task.EndRepeat += Task_EndRepeat;

			// Set column fill modes
			SetAutoFillModes();

			// Set the icon size for the TaskIcon column
			SetIconSize();

			// Size and order the columns
			SetColumnLayout();
			// Saved fill weights are used in auto-width mode and saved pixel widths otherwise.
			// Only one of the two applies at a time.
			if (App.Settings.AutoWidths)
			{
				SetMinimumWidths();
				LoadColumnFillWeights();
			}
			else
				LoadColumnWidths();

			// Set up the context menu that appears when the user right clicks on a column header.
			SetColumnHeaderContextMenu();

			this.ResumeLayout();

			// FindForm requires the grid to be placed on a form before Initialise is called.
			var form = this.FindForm();
			form.ResizeBegin += MyForm_ResizeBegin;
			form.ResizeEnd += MyForm_ResizeEnd;
			this.RowsAdded += TaskListView_RowsAdded;
			this.FontChanged += TaskListView_FontChanged;
			this.ContextMenuStrip.Opening += ContextMenuStrip_Opening;

			ignoreEvents = false;

			// The popups wrap the picker controls after the pickers' events have been hooked.
			timePopup = new Popup(this.timePicker);
			datePopup = new Popup(this.datePicker);
			tagPopup = new Popup(this.tagPicker);


			Trace.WriteLine("TaskListView Initialised");
		}

		private TaskList getTaskListFromDataSource()
		{
			return (TaskList)((BindingSource)this.DataSource).DataSource;
		}


		/// <summary>
		/// The icon size follows the font. For example, FontHeight 15 gives 15*120/100 = 18, and
		/// 18*80/100 = 14 px.
		/// </summary>
		void SetIconSize()
		{
			// Grab a copy of the font height
			int fontHeight = this.FontHeight;

			// Workout the icon size based on the font
			int size = (fontHeight * 120) / 100;

			// Set the icon size
			iconSize = (size * 80) / 100;
		}

		/// <summary>
		/// In both modes, icon columns get a fixed, non-resizable width. Other columns take either
		/// their saved fill weight or their saved pixel width, read by column index.
		/// </summary>
		void SetAutoFillModes()
		{
			// Use the ColumnIndexes to determine which fill weight to use
			this.SuspendLayout();

			if (App.Settings.AutoWidths)
			{
				this.Dock = DockStyle.Fill;
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

				// With fewer than two columns the method returns before any per-column setup, and
				// the minimum widths are not applied.
				if (ColumnCount < 2)
					return;

				for (int i = 0; i < ColumnCount; i++)
				{
					DataGridViewColumn col = this.Columns[i];

					if (isColumnAnIcon(col))
					{
						// The columns that have an icon for a header will have a specific Mode
						col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
						col.Resizable = DataGridViewTriState.False;
					}
					else
					{
						col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
						col.FillWeight = App.Settings.ColumnFillWeights[i];
						col.Resizable = DataGridViewTriState.True;
					}
				}
			}
			else
			{
				this.Dock = DockStyle.Fill;
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

				if (ColumnCount < 2)
					return;

				for (int i = 0; i < ColumnCount; i++)
				{
					DataGridViewColumn col = this.Columns[i];

					if (isColumnAnIcon(col))
					{
						// The columns that have an icon for a header will have a specific Mode
						col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
						col.Resizable = DataGridViewTriState.False;
					}
					else
					{
						col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
						// Mono throws below MinimumWidth, where .NET widens to it.
						col.Width = Math.Max(App.Settings.ColumnWidths[i], col.MinimumWidth);
						col.Resizable = DataGridViewTriState.True;
					}
				}
			}

			SetMinimumWidths();

			this.ResumeLayout();
		}

		/// <summary>
		/// Minimum widths depend on the mode. In auto-width mode, text columns are at least the
		/// width of a sample date, and the "Task" column twice that. In fixed-width mode, every
		/// column may shrink to 10 px.
		/// </summary>
		void SetMinimumWidths()
		{
			/* If autowidth is off then the columns hug whatever width they want 
			 * > need them to be wide enough to see the toolbar buttons even when the header text is small.
			 * So the minimum width will be about 30
			 * 
			 * But if autowidths are on, then the columns fill out the available space.
			 * The problem is that the header text may not be displayed in an annoying situation when there... 
			 * soo ... 
			 */
			int width = TextRenderer.MeasureText("x25/12/2017", this.Font).Width;

			for (int i = 0; i < ColumnCount; i++)
			{
				var col = this.Columns[i];
				if (App.Settings.AutoWidths)
				{
					// the icon columns need a special mode
					if (!isColumnAnIcon(col))
					{
						// the task column should be especially wide so that we can see both side by side
						if (col.HeaderText == "Task")
							col.MinimumWidth = width * 2;
						else
							col.MinimumWidth = width;
					}
				}
				else
				{
					// ok, the width can shrink a bit because everything has its own particular width and they will snuggle together:
					col.MinimumWidth = 10;
				}
			}
		}

		void MyForm_ResizeBegin(object sender, EventArgs e)
		{
		}

		void MyForm_ResizeEnd(object sender, EventArgs e)
		{
			if (this.Width > 0 && this.Height > 0)
				SetColumnLayout();
		}

		/// <summary>
		/// After a font change, row heights, icon size, minimum widths and layout are all
		/// recomputed, because each of them is derived from the font.
		/// </summary>
		void TaskListView_FontChanged(object sender, EventArgs e)
		{
			// It is measuring this. There are many scenarios, but only one that is confusing to the user. One measure should be good enough:
			int newFontWidth = TextRenderer.MeasureText("This is a text string which we use to measure the width of the font as it changes", this.Font).Width;
			this.SetRowHeights();

			this.lastFontWidth = newFontWidth;
			this.SetIconSize();
			this.SetMinimumWidths();
			this.SetColumnLayout();
			this.headerContextMenu.Font = this.Font;
		}

		void TaskListView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			SetRowHeights();
		}

		void TaskListView_SizeChanged(object sender, EventArgs e)
		{
			if (this.Width > 0 && this.Height > 0)
				SetColumnLayout();
		}
		#endregion


		/// <summary>
		/// Make the selection jump back to the original repeater we found (if it is still there)
		/// </summary>
		void Task_EndRepeat(object sender, RepeatEventArgs ev)
		{
			// EndRepeat from any other task is ignored. The saved scroll position is restored,
			// then the new task from the event is selected.
			if (repeatingTask == (Task)sender)
			{
				repeatingTask = null;
				FirstDisplayedScrollingRowIndex = repeatScrollIndex;
                CurrentTask = ev.NewTask;
				SelectTask(CurrentTask);
			}
		}

		/// Cache the initial location before we navigate up to the parent to enable making the selection jump back there after we leave it.
		void Task_StartRepeat(object sender, RepeatEventArgs ev)
		{
			if (repeatingTask == null)
			{
				repeatingTask = (Task)sender;
				repeatScrollIndex = this.FirstDisplayedScrollingRowIndex;
			}
		}

		
		void Goals_ListChanged(object sender, ListChangedEventArgs e)
		{
			SetGoalCombo(App.Goals);
		}
		
		void tagPicker_Cancelled(object sender, EventArgs e)
		{
			Task t = getTaskListFromDataSource()[this.CurrentRow.Index];

			// On cancel, the tag is restored to the text the picker opened with.
			t.Tag = this.tagPicker.InitialText;
			tagPopup.Hide();
		}
		void tagPicker_TagPicked(object sender, EventArgs e)
		{
			tagPopup.Hide();
		}
		void timePicker_Cancelled(object sender, EventArgs e)
		{
			timePopup.Hide();
		}
		void timePicker_TimePicked(object sender, EventArgs e)
		{
			timePopup.Hide();
		}
		void datePicker_Cancelled(object sender, EventArgs e)
		{
			datePopup.Hide();
		}
		void picker_VisibleChanged(object sender, EventArgs e)
		{
			// When picker becomes invisible, return focus so key events
			// still get fired.
			if (!(sender as Control).Visible)
				this.Focus();
		}

		/// <summary>
		/// The edited column decides whether StartTime or DueTime is set. Empty or unparsable text
		/// becomes TimeSpan zero, which the formatting code shows as no time.
		/// </summary>
		void timePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Task t = getTaskListFromDataSource()[this.CurrentRow.Index];
			DataGridViewColumn c = this.Columns[this.CurrentCell.ColumnIndex];
			if (c.Name == "StartTime")
			{
				if (string.IsNullOrEmpty(timePicker.DisplayText))
				{
					t.StartTime = new TimeSpan(0);
					return;
				}

				DateTime time;
				if (!DateTime.TryParse(timePicker.DisplayText, out time))
					t.StartTime = new TimeSpan(0);
				else
					t.StartTime = time.TimeOfDay;
			}
			else if (c.Name == "DueTime")
			{
				if (string.IsNullOrEmpty(timePicker.DisplayText))
				{
					t.DueTime = new TimeSpan(0);
					return;
				}

				DateTime time;
				if (!DateTime.TryParse(timePicker.DisplayText, out time))
					t.DueTime = new TimeSpan(0);
				else
					t.DueTime = time.TimeOfDay;
			}
		}

		void tagPicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			TaskList tasks = getTaskListFromDataSource();
			if (CurrentRow != null && CurrentRow.Index < tasks.Count)
			{
				Task t = tasks[this.CurrentRow.Index];
				// The "None" entry is stored as an empty tag.
				t.Tag = (tagPicker.DisplayText == "None") ? "" : tagPicker.DisplayText;
				tasks.OnTaskEdited(t);
			}
		}
		/// <summary>
		/// Menu items follow the DefaultColumnOrder sequence. Each item's Tag holds its column,
		/// which headerContextMenu_ItemClicked reads back.
		/// </summary>
		public void SetColumnHeaderContextMenu()
		{
			// Pre-populate the column set menu based on the current settings:
			headerContextMenu.Items.Clear();
			for (int i = 0; i < this.Columns.Count; i++)
			{
				if (i < this.DefaultColumnOrder.Length)
				{
					// set up the columns context menu - need to know the original order
					int order = this.DefaultColumnOrder[i];
					if (this.Columns.Count > order)
					{
						var col = this.Columns[order];
						col.HeaderCell.ContextMenuStrip = this.headerContextMenu;
						var item = new CheckedToolStripMenuItem()
						{
							Text = col.ToolTipText,
							Checked = col.Visible,
							Tag = col
						};
						this.headerContextMenu.Items.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// The result is the column's slot in DefaultColumnOrder. A column that is not listed goes
		/// to the last slot.
		/// </summary>
		public int SuggestDisplayIndex(DataGridViewColumn col)
		{
			// Work out where it would be if they where all visible. The hidden ones don't count:
			// > decode the DisplayIndex :
			for (int i = 0; i < this.DefaultColumnOrder.Length; i++)
				if (this.DefaultColumnOrder[i] == col.Index)
					return i;
			// Otherwise it will get assigned later anyway. Does not matter that hidden columns are not at their intended DisplayIndex
			return this.Columns.Count - 1;
		}

		void ToodleSyncManager_SyncStarting(object sender, EventArgs e)
		{
			// A dirty cell is committed before a sync starts, so the value being edited is
			// included.
			if (IsCurrentCellDirty)
			{
				if (this.CurrentCell.ColumnIndex < Columns.Count)
					CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		void Contexts_ListChanged(object sender, ListChangedEventArgs e)
		{
			SetContextCombo(App.Contexts);
		}

		void Projects_ListChanged(object sender, ListChangedEventArgs e)
		{
			SetProjectCombo(App.Projects);
		}

		# region PopUp Events
		void datePicker_DateSelected(object sender, DateRangeEventArgs e)
		{
			datePopup.Hide();
			TaskList tasks = getTaskListFromDataSource();
			if (CurrentRow != null && CurrentRow.Index < tasks.Count)
			{
				Task t = tasks[this.CurrentRow.Index];
				DataGridViewColumn c = this.Columns[this.CurrentCell.ColumnIndex];
				switch (c.Name)
				{
					case "StartDate":
						// A start date takes the start of the picked range, while due and
						// completed dates take its end. Clearing a due date also clears its
						// reminder.
						t.StartDate = e.Start.Date;
						break;
					case "DueDate":
						t.DueDate = e.End.Date;
						if (!t.HasDueDate)
							t.Reminder = ReminderType.None;
						break;
					case "Completed":
						t.Completed = e.End.Date;
						break;
				}
			}
		}		
		#endregion

		void headerContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			CheckedToolStripMenuItem item = e.ClickedItem as CheckedToolStripMenuItem;
			DataGridViewColumn col = item.Tag as DataGridViewColumn;
			// ignoreEvents keeps the display-index changes below from rewriting ColumnIndexes. The
			// visibility setting is updated here but not saved.
			this.ignoreEvents = true;
			col.Visible = !col.Visible;
			item.Checked = col.Visible;
			// A column made visible again returns to its default slot.
			if (col.Visible)
				col.DisplayIndex = SuggestDisplayIndex(col);

			PutHiddenColumnsAtEnd();
			UpdateVisibleColumnsByDisplayIndex();

			int index = col.Index;
			if (index < App.Settings.ColumnVisibilities.Length && App.Settings.ColumnVisibilities[index] != col.Visible)
			{
				// The settings are not saved here, only updated.
				App.Settings.ColumnVisibilities[index] = col.Visible;
			}

			this.ignoreEvents = false;
		}


		/// <summary>
		/// Rows and the header share one height so that header icons line up with row icons. For
		/// example, FontHeight 15 gives 15*120/100 + 5 = 23 px.
		/// </summary>
		void SetRowHeights()
		{
			int crop = 120;
			int height = ((this.FontHeight * crop) / 100) + 5/*pic*/;

			foreach (DataGridViewRow row in this.Rows)
				row.Height = height;

			// And repeat here for the header so that the icons align nicely
			lastRowHeight = height;
			ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
			ColumnHeadersHeight = height;
		}







		/// <summary>
		/// Saved widths are scaled and truncated. For example, 100 * 1.25 = 125, and 75 * 1.1 = 82.
		/// </summary>
		void ZoomColumnWidthSettings(double multiplier)
		{
			for (int i = 0; i < this.Columns.Count; i++)
				if (i < App.Settings.ColumnWidths.Length)
					App.Settings.ColumnWidths[i] = (int)(App.Settings.ColumnWidths[i] * multiplier);
		}



		/// <summary>
		/// Only Fill-mode columns are saved. Weights are truncated to int, and the settings are
		/// written only when a value actually changed.
		/// </summary>
		void SaveColumnFillWeights()
		{
			bool saveNeeded = false;
			for (int i = 0; i < ColumnCount; i++)
			{
				DataGridViewColumn col = Columns[i];
				if (col.InheritedAutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
				{
					int width = (int)col.FillWeight;
					if (i < App.Settings.ColumnFillWeights.Length && App.Settings.ColumnFillWeights[i] != width)
					{
						App.Settings.ColumnFillWeights[i] = width;
						saveNeeded = true;
					}
				}
			}
			if (saveNeeded)
				App.Settings.Save();
		}

		void LoadColumnFillWeights()
		{
			for (int i = 0; i < ColumnCount; i++)
			{
				if (i < App.Settings.ColumnFillWeights.Length)
				{
					DataGridViewColumn col = this.Columns[i];
					if (col.InheritedAutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
					{
						int widthSetting = App.Settings.ColumnFillWeights[i];
						if ((int)col.FillWeight != widthSetting)
							col.FillWeight = widthSetting;
					}
				}
			}
		}



		/// <summary>
		/// Only columns with sizing mode None are saved. The settings file is written only when a
		/// width changed.
		/// </summary>
		void SaveColumnWidths()
		{
			bool saveNeeded = false;
			for (int i = 0; i < ColumnCount; i++)
			{
				DataGridViewColumn col = Columns[i];
				if (col.InheritedAutoSizeMode == DataGridViewAutoSizeColumnMode.None)
				{
					int width = col.Width;
					if (i < App.Settings.ColumnWidths.Length && App.Settings.ColumnWidths[i] != width)
					{
						App.Settings.ColumnWidths[i] = width;
						saveNeeded = true;
					}
				}
			}
			if (saveNeeded)
				App.Settings.Save();
		}
		
		void LoadColumnWidths()
		{
			for (int i = 0; i < ColumnCount; i++)
			{
				if (i < App.Settings.ColumnWidths.Length)
				{
					DataGridViewColumn col = Columns[i];
					if (col.InheritedAutoSizeMode == DataGridViewAutoSizeColumnMode.None)
					{
						int widthSetting = App.Settings.ColumnWidths[i];
						if (col.Width != widthSetting)
							col.Width = widthSetting;
					}
				}
			}
		}


		void SetColumnLayout()
		{
			// ignoreEvents stops the DisplayIndex and width changes made here from being written
			// back into the settings while the layout is half applied.
			ignoreEvents = true;
			SuspendLayout();
			try
			{
				// We need to flip the columnIndexes around to get the displayIndex ordering
				int[] displayIndexes = new int[Columns.Count];
				// ColumnIndexes[i] holds the display position of column i, so it is inverted here
				// into "display position → column". For example, ColumnIndexes {2, 0, 1} becomes
				// displayIndexes {1, 2, 0}.
				for (int i = this.Columns.Count - 1; i >= 0; i--)
				{
					if (i < App.Settings.ColumnIndexes.Length)
						displayIndexes[App.Settings.ColumnIndexes[i]] = i;
				}
				// Display positions are assigned in ascending order so that each column lands at
				// its final slot. Visibility is applied after the order is set.
				for (int i = 0; i < Columns.Count; i++)
				{
					if (i < displayIndexes.Length && i < App.Settings.ColumnVisibilities.Length)
					{
						int index = displayIndexes[i];
						Columns[index].DisplayIndex = i;
						// Icon columns keep a fixed width of the icon size plus 4 px padding,
						// whatever the saved widths say.
						if (isColumnAnIcon(i))
						{
							Columns[i].Width = iconSize + 4;// manual padding
						}
						Columns[i].Visible = App.Settings.ColumnVisibilities[i];
					}
				}
				// Hidden columns are moved behind the visible ones so the visible order stays
				// contiguous.
				PutHiddenColumnsAtEnd();

				// Update the cached records
				UpdateVisibleColumnsByDisplayIndex();

				// Reinforce the minimum widths that are required.
				SetMinimumWidths();
			}
			catch
			{
				// if something went wrong then let's just go back to default:
				for (int i = 0; i < Settings.COLUMN_COUNT; i++)
					if (i < this.Columns.Count && i < Settings.DefaultDisplayIndexes.Length)
						Columns[i].DisplayIndex = Settings.DefaultDisplayIndexes[i];
			}
			ResumeLayout();
			ignoreEvents = false;
		}

		private void UpdateVisibleColumnsByDisplayIndex()
		{
			int maxIndex = 0;
			if (visibleColumnsByDisplayIndex == null)
				visibleColumnsByDisplayIndex = new Dictionary<int, DataGridViewColumn>();
			else
				visibleColumnsByDisplayIndex.Clear();
			foreach (DataGridViewColumn column in this.Columns)
			{
				if (column.Visible)
				{
					visibleColumnsByDisplayIndex[column.DisplayIndex] = column;
					if (column.DisplayIndex > maxIndex)
						maxIndex = column.DisplayIndex;
				}
			}
			// Cache the last visible column
			this.lastVisibleColumnDisplayIndex = maxIndex;
		}

		/// <summary>
		/// Visible columns keep their positions. Hidden columns are packed into the last display
		/// slots, in their existing relative order.
		/// </summary>
		private void PutHiddenColumnsAtEnd()
		{
			List<DataGridViewColumn> visibleColumns = new List<DataGridViewColumn>();
			List<DataGridViewColumn> hiddenColumns = new List<DataGridViewColumn>();
			// remove hidden but keep order
			for (int i = 0; i < this.Columns.Count; i++)
			{
				if (Columns[i].Visible)
					visibleColumns.Add(Columns[i]);
				else
					hiddenColumns.Add(Columns[i]);
			}
			if (hiddenColumns.Count > 0)
			{
				// Hidden columns are sorted by their current DisplayIndex and then filled from the
				// last slot backwards, so their relative order survives the move.
				hiddenColumns.Sort(CompareColumnDisplayIndexes);
				// Assign indexes after the visible columns
				int nextIndex = this.Columns.Count - 1;
				for (int i = hiddenColumns.Count - 1; i >= 0; i--)
					hiddenColumns[i].DisplayIndex = nextIndex--;
			}
		}

		/// <summary>
		/// Nulls sort first. Otherwise columns are ordered by DisplayIndex.
		/// </summary>
		private static int CompareColumnDisplayIndexes(DataGridViewColumn x, DataGridViewColumn y)
		{
			if (x == null)
			{
				if (y == null)
					return 0;
				else
					return -1;
			}
			else // if x is not null
			{
				if (y == null)
					return 1;
				else
					return x.DisplayIndex.CompareTo(y.DisplayIndex);
			}
		}







		/// <summary>
		/// The base handler runs first. Width changes made while ignoreEvents is set are neither
		/// corrected nor saved.
		/// </summary>
		protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
		{
			base.OnColumnWidthChanged(e);

			// Save the column settings
			if (!this.ignoreEvents)
			{
				// The icon columns always keep their fixed width.
				int columnIndex = e.Column.Index;
				if (this.isColumnAnIcon(columnIndex))
				{
					// Icon columns are snapped back to their fixed width. ignoreEvents stops that
					// reset from re-entering this handler.
					this.ignoreEvents = true;
					e.Column.Width = this.iconSize + 4; // manual padding. Easier than changing the default cell style padding.
					this.ignoreEvents = false;
				}

				// Only the measure that matches the current sizing mode is saved: fill weights in
				// auto-width mode, pixel widths otherwise.
				if (App.Settings.AutoWidths)
					SaveColumnFillWeights();
				else
					SaveColumnWidths();
			}
		}




		// Combo box value setting
		public void SetProjectCombo(ProjectList projects)
		{
			DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)FindColumn("Project");

			projectValues.Clear();
			projectValues.Add(Project.NullProject);
			foreach (Project p in projects) if (!p.Archived) projectValues.Add(p);

            col.DataSource = projectValues; 

			AdjustDropDownWidth(col);
		}

		public void SetGoalCombo(GoalList goals)
		{
			DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)FindColumn("Goal");

			goalValues.Clear();
			goalValues.Add(Goal.NullGoal);
			foreach (Goal g in goals) if (!g.Archived) goalValues.Add(g);

            col.DataSource = goalValues;

			AdjustDropDownWidth(col);
		}


		public void SetContextCombo(ContextList contexts)
		{
			DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)FindColumn("Context");

			contextValues.Clear();

            // The context still doesn't display when it is Null and there are no other
            // Contexts so I need to add it here.
			contextValues.Add(Context.NullContext);

			foreach (Context c in contexts)
				if (!c.IsNull)
					contextValues.Add(c);

			col.DataSource = contextValues;

			AdjustDropDownWidth(col);
		}


		public void SetFrequencyCombo()
		{
			DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)FindColumn("Frequency");
			col.DataSource = Task.FrequencyList;
			AdjustDropDownWidth(col);
		}

		public static PriorityType[] priorityValues = new PriorityType[] {
			PriorityType.Top,
			PriorityType.High,
			PriorityType.Medium,
			PriorityType.Low,
			PriorityType.Negative
		};

		public void SetPriorityCombo()
		{
			DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)FindColumn("Priority");
			col.DataSource = priorityValues;
			AdjustDropDownWidth(col);
		}

		public void SetDueTimeCombo()
		{
			DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)FindColumn("DueTime");
			SetTimeCombo(col);
		}

		public void SetStartTimeCombo()
		{
			DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)FindColumn("StartTime");
			SetTimeCombo(col);
		}

		public void SetTimeCombo(DataGridViewComboBoxColumn col)
		{
			// This routine sets up a time picker for both Start Time and Due Time. The only difference between the two is just where we get the
			// data from.
			if (TimePickerStrings == null)
			{
				// The list is "None" followed by 48 half-hour times from midnight, 49 entries in
				// all. Times are formatted with the short-time pattern of the culture in force on
				// first use, and the list is then cached in a static field.
				List<string> vals = new List<string>() { "None" };
				for (int min = 0; min < 1440 /* 24 hours * 60 */; min += 30)
				{
					DateTime t = DateTime.Today.AddMinutes(min);
					vals.Add(t.ToString("t"));
				}
				TimePickerStrings = vals.ToArray();
			}
			col.DataSource = TimePickerStrings;
			AdjustDropDownWidth(col);
		}

		public void SetStatusCombo()
		{
			DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)FindColumn("Status");
			col.DataSource = Enum.GetValues(typeof(StatusType));
			AdjustDropDownWidth(col);
		}

		public void SetReminderCombo()
		{
			DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)FindColumn("Reminder");
			col.DataSource = Enum.GetValues(typeof(ReminderType));
			AdjustDropDownWidth(col);
		}

		/// <summary>
		/// The drop-down is set as wide as the widest item text plus 15 px. If DisplayMember names
		/// a property the item type lacks, the width is left unchanged.
		/// </summary>
		private void AdjustDropDownWidth(DataGridViewComboBoxColumn combo)
		{
			int width = 0;
			foreach (object item in combo.Items)
			{
				string display;
				if (combo.DisplayMember.CompareTo("") == 0)
					display = item.ToString();
				else
				{
					Type type = item.GetType();
					PropertyInfo prop = type.GetProperty(combo.DisplayMember);
					if (prop == null) 
						return;
					display = prop.GetValue(item, null).ToString();
				}
     
				if (TextRenderer.MeasureText(display, this.Font).Width > width)
					width = TextRenderer.MeasureText(display, this.Font).Width;
			}
			combo.DropDownWidth = (width+15);
		}
		#region Column support

		public DataGridViewColumn FindColumn(string columnName)
		{
			foreach (DataGridViewColumn col in this.Columns)
			{
				if (col.Name == columnName)
					return col;
			}
			return null;
		}
		private SortOrder GetColumnSortOrder(int columnIndex)
		{
			DataGridViewColumn col = Columns[columnIndex];

			// When multi-column sort descriptions exist, they alone decide each column's glyph.
			// SortColumn is used only when there are none.
			if (App.Settings.TaskSortDescriptions != null)
			{
				foreach (ListSortDescription desc in App.Settings.TaskSortDescriptions)
				{
					if (GetSortableProperty(col.DataPropertyName) == desc.PropertyDescriptor.Name)
					{
						switch (desc.SortDirection)
						{
							case ListSortDirection.Ascending:
								return SortOrder.Ascending;
							case ListSortDirection.Descending:
								return SortOrder.Descending;
							default:
								return SortOrder.None;
						}
					}

				}
				return SortOrder.None;
			}
			else if (App.Settings.SortColumn == columnIndex)
			{
				return App.Settings.SortAscending ? SortOrder.Ascending : SortOrder.Descending;
			}
			
			return SortOrder.None;
		}

		/// <summary>
		/// These indexes must stay in step with the image mapping in OnCellPainting and with the
		/// order of headerIcons.
		/// </summary>
		bool isColumnAnIcon(int columnIndex)
		{
			// Columns names binned:
			// IsCompleted, Star, RightImage, Note (HasNote), Repeat, IconImage, RemindMe
			if(columnIndex < 4)
				return true;
			if(columnIndex == 9)
				return true;
			if(columnIndex == 16)
				return true;
			if(columnIndex == 19)
				return true;
			return false;
		}
		bool isColumnAnIcon(DataGridViewColumn column)
		{
			return isColumnAnIcon(column.Index);
		}
		#endregion



		// cell custom drawing
		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			if (e.ColumnIndex < 0)
				return;

			// Are we rendering the column headers?
			if (HeaderImages == null)
			{
				// No, do default rendering
				base.OnCellPainting(e);
				return;
			}

			// We are rendering the column headers, determine which image to render
			int imageIndex;
			// Icon columns 0–3, 9, 16 and 19 map to headerIcons entries 0–6 in that order. Every
			// other column gets -1, which means a text header.
			if (e.ColumnIndex < 4)
				imageIndex = e.ColumnIndex;
			else if (e.ColumnIndex == 9)
				imageIndex = 4;
			else if (e.ColumnIndex == 16)
				imageIndex = 5;
			else if (e.ColumnIndex == 19)
				imageIndex = 6;
			else
				imageIndex = -1;

			// A row index inside the task list means a data cell. Only icon columns are custom
			// drawn there, and other cells fall through to default painting.
			if (e.RowIndex >= 0 && e.RowIndex < App.Tasks.Count && e.ColumnIndex < Columns.Count)
			{
				// Draw a blank cell as a background
				if (imageIndex >= 0)
				{
					e.PaintBackground(e.ClipBounds, false);

					// room for a generic icon:

					Point imageLocation = e.CellBounds.Location;
					// We might not always want the icon cell to have a fixed width:
					int imageWidth = this.iconSize;
					int imageHeight = this.iconSize;

					// The icon is centred in the cell. For example, a 20 px wide cell with a 14 px
					// icon gives an x offset of 3.
					int x = (e.CellBounds.Width - imageWidth) / 2;
					int y = (e.CellBounds.Height - imageHeight) / 2;
					imageLocation.X += x;
					imageLocation.Y += y;

					// Find the image for the task
					Task t = App.Tasks[e.RowIndex];
					string prop = Columns[e.ColumnIndex].DataPropertyName;
					Bitmap image = null;
					// a switch works for strings now.
					switch (prop)
					{
						case "IconImage":
							image = t.IconImage;
							break;
						case "IsComplete":
							image = t.CompleteImage;
							break;
						case "StarImage":
							image = t.StarImage;
							break;
						case "RightImage":
							image = t.RightImage;
							break;
						case "DocImage":
							image = t.DocImage;
							break;
						case "RepeatImage":
							image = t.RepeatImage;
							break;
						case "ReminderImage":
							image = t.ReminderImage;
							break;
					}
					if (image != null)
					{
						Size imgSize = new Size(imageWidth, imageHeight);
						Rectangle rec = new Rectangle(imageLocation, imgSize);
						e.Graphics.DrawImage(image, rec);
						// Handled is set only when an image was drawn, so icon cells without an
						// image still get default painting.
						e.Handled = true;
					}
				}
				return;
			}

			// It must be a COLUMN HEADER showing:
			e.PaintBackground(e.ClipBounds, false);

			if (imageIndex >= 0 && imageIndex < headerIcons.Length)
			{
				// This cell shows an icon as the column header
				Point imageLocation = e.CellBounds.Location;
				// We might not always want the icon cell to have a fixed width:
				int imageWidth = this.iconSize;
				int imageHeight = this.iconSize;

				int x = (e.CellBounds.Width - imageWidth) / 2;
				int y = (e.CellBounds.Height - imageHeight) / 2;
				imageLocation.X += x;
				imageLocation.Y += y;

				Bitmap image = headerIcons[imageIndex];

				Size size = new Size(imageWidth, imageHeight);
				Rectangle rec = new Rectangle(imageLocation, size);
				e.Graphics.DrawImage(image, rec);
			}
			// Or ... text.
			else
			{
				// This cell shows text as the column header
				Font ofnt = new Font(this.Font, FontStyle.Bold);// Yes, every time...
				Point textLocation = e.CellBounds.Location;

				//ensure that the text is centered in the cell  
				int lengthFromBottom = (e.CellBounds.Height - ofnt.Height) / 2;//2 is min padding
				int lengthFromLeft = 2;

				//Draw column header text on reassigned location  
				textLocation.Y += lengthFromBottom;
				textLocation.X += lengthFromLeft;
				// Display cell contents and perform default cell painting tasks  
				e.Graphics.DrawString((String) e.Value, ofnt, new SolidBrush(e.CellStyle.ForeColor), textLocation);
			}

			SortOrder sortOrder = GetColumnSortOrder(e.ColumnIndex);

			if (sortOrder != SortOrder.None)
			{
				// Set up an area for the glyph with a little padding around the small image
				Bitmap img = sortOrder == SortOrder.Ascending ? Resources.Glyph16Ascending : Resources.Glyph16Descending;
				Point loc = e.CellBounds.Location;
				// The sort glyph sits 17 px in from the right edge of the header cell.
				loc.X += (e.CellBounds.Width - 17); // padding.
				loc.Y -= 2; // sit the glyph correct.
				e.Graphics.DrawImage(img, loc);
			}

			// The header has been fully drawn here, so the grid's default header painting is
			// skipped.
			e.Handled = true;
		}




		/// <summary>
		/// Data errors are swallowed so that no error dialog is shown for each row.
		/// </summary>
		protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
		{
			// Don't do anything, most likely caused by date columns when they're
			// empty. Means that we don't get a message dialog for each row.
		}
		
		/// <summary>
		/// Empty text and "None" both become TimeSpan.Zero. A value that fails to parse leaves
		/// ParsingApplied false, so the grid's own parsing runs.
		/// </summary>
		protected override void OnCellParsing(DataGridViewCellParsingEventArgs e)
		{
			// Ignore any events outside the expected range.
			if (e.ColumnIndex < 0 || e.ColumnIndex >= Columns.Count)
				return;

			if (Columns[e.ColumnIndex].Name == "DueTime" ||
				Columns[e.ColumnIndex].Name == "StartTime")
			{
				string val = e.Value as string;
				if (string.IsNullOrEmpty(val) || val == "None")
				{
					// Set them both to 0
					e.Value = TimeSpan.Zero;
					e.ParsingApplied = true;
				}
				else
				{
					if (e.Value != null)
					{
						try
						{
							DateTime dt = DateTime.Parse (e.Value.ToString ());
							e.Value = dt.TimeOfDay;
							e.ParsingApplied = true;
						}
						catch (FormatException)
						{
							e.ParsingApplied = false;
						}

					}
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// On a parent task, Left collapses it and Right expands it. Handled stops the grid
			// from also moving the current cell.
			if (CurrentTask != null && CurrentTask.HasSubtasks)
			{
				switch (e.KeyCode)
				{
					case Keys.Left:
						if (CurrentTask.IsOpen)
						{
							ToggleTaskOpen(CurrentTask);
							/* Refresh the task item, on the off chance that the
							 * user has unexpanded a previously-expanded parent 
							 * task, which needs redrawing to update the icon.
							 */
							App.Tasks.OnTaskEdited(CurrentTask);
							e.Handled = true;
						}
						break;

					case Keys.Right:
						if (!CurrentTask.IsOpen)
						{
							ToggleTaskOpen(CurrentTask);
							App.Tasks.OnTaskEdited(CurrentTask);
							e.Handled = true;
						}
						break;
				}
			}

			base.OnKeyDown(e);
		}

		/// <summary>
		/// Row indexes shift when subtasks are shown or hidden, so the task is found again by
		/// reference and the old top row is restored.
		/// </summary>
		private void ToggleTaskOpen(Task t)
		{
			int oldTopRow = FirstDisplayedScrollingRowIndex;
			t.IsOpen = !t.IsOpen;
			// Find the current task again after things have shifted
			SelectTask(t);
			CurrentTask = t;
			// Try to stop the display from over-scrolling
			FirstDisplayedScrollingRowIndex = oldTopRow;
		}

		protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
			// Ignore header clicking, they're picked up on OnMouseClick.
			if (e.RowIndex >= 0 && e.RowIndex < Rows.Count && e.ColumnIndex >= 0 && e.ColumnIndex < Columns.Count)
			{
				// Select the row when the user right clicks on the task,
				// which happens before a context menu opens on the item in 
				// OnCellClick.
				if (e.Button == MouseButtons.Right &&
					ModifierKeys != Keys.Shift &&
					ModifierKeys != Keys.Control)
				{
					SelectNone();
					Rows[e.RowIndex].Selected = true;
					if(e.RowIndex < App.Tasks.Count)
						CurrentTask = App.Tasks[e.RowIndex];
				}
				// The row pressed is remembered so that a drop back onto it can be treated as a
				// click.
				mouseDownIndex = e.RowIndex;
				dropped = false;

				if (Columns[e.ColumnIndex].Name == "TaskIcon")
				{
					// Drag the selected task.
					if (e.Button == MouseButtons.Left &&
						ModifierKeys != Keys.Shift)
					{
						if (ModifierKeys != Keys.Control)
						{
							SelectNone();
							CurrentCell = Rows[e.RowIndex].Cells[e.ColumnIndex];
						}

						Rows[e.RowIndex].Selected = true;
						Task[] tasks = SelectedTasks;
						if (tasks != null && tasks.Length > 0)
						{
							List<Task> list = new List<Task>(tasks);
							dropped = DoDragDrop(list, DragDropEffects.Move) != DragDropEffects.None;
						}
						return;
					}
				}
			}
			// Only header row -1 and valid rows reach the base handler.
			if((e.RowIndex >= -1 && e.RowIndex < this.RowCount))
				base.OnCellMouseDown(e);
		}

		/// <summary>
		/// Redraw the cells in the selected rows to ensure they are
		/// set to the right colours, etc.
		/// </summary>
		private void RedrawSelectedRows()
		{
			if (this.SelectedRows.Count > 0)
			{
				foreach (DataGridViewRow row in SelectedRows)
				{
					// But only the ones actually being displayed
					if (row.Displayed)
					{
						for (int col = 0; col < this.Columns.Count; col++)
							if (this.Columns[col].Displayed && row.Index < Rows.Count)
								// Update only the cell value, that's all that needed.
								UpdateCellValue(col, row.Index);
					}
				}
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			RedrawSelectedRows();
			base.OnLostFocus(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			RedrawSelectedRows();
			base.OnGotFocus(e);
		}

		protected override void OnEnter(EventArgs e)
		{
			// The selection colour is the system highlight while the grid has focus and slate grey
			// when it does not, and selected rows are redrawn to show the change.
			DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
			SetColumnLayout();
			
			RedrawSelectedRows();
			base.OnEnter(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			DefaultCellStyle.SelectionBackColor = System.Drawing.Color.SlateGray;
			RedrawSelectedRows();
			base.OnLeave(e);
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			// Only a List<Task> drag is accepted, and hover tracking is reset at the start of each
			// drag.
			if (e.Data.GetDataPresent(typeof(List<Task>)))
			{
				e.Effect = DragDropEffects.Move;
				lastHoverIndex = -1;
				hoverIndex = -1;
			}
			else
				e.Effect = DragDropEffects.None;

			base.OnDragEnter(e);
		}
		int lastRowHeight;
		int lastFontWidth;
		protected override void OnDragOver(DragEventArgs e)
		{
			Point p = PointToClient(new Point(e.X, e.Y));
			HitTestInfo info = HitTest(p.X, p.Y);

			int taskIconColIndex = FindColumn("TaskIcon").Index;

			int newRowIndex = info.RowIndex;
			// Nothing is done while the pointer stays on the same row or on the row where the drag
			// began. As a result, the edge scrolling below happens only when the pointer reaches a
			// new row.
			if (newRowIndex == hoverIndex)
				return;

			if(newRowIndex == mouseDownIndex)
				return;

            if(newRowIndex >= 0)
            {
                lastHoverIndex = hoverIndex;
                hoverIndex = newRowIndex;
            }
            
			// Refresh cells of last and current hovered rows
			if (taskIconColIndex < Columns.Count)
			{
				if (lastHoverIndex >= 0 && lastHoverIndex < Rows.Count)
					UpdateCellValue(taskIconColIndex, lastHoverIndex);
				if (newRowIndex >= 0 && newRowIndex < Rows.Count)
					UpdateCellValue(taskIconColIndex, newRowIndex);
            }

			// scroll the TLV up or down if it is dragged into the "hot" zones.
			if (e.Y <= (PointToScreen(Location).Y + 40))
			{
				if (this.FirstDisplayedScrollingRowIndex > 0)
					--FirstDisplayedScrollingRowIndex;
			}

			if (e.Y >= PointToScreen(new Point(Location.X + Width, Location.Y + Height)).Y - 10)
			{
				if (this.FirstDisplayedScrollingRowIndex < this.Rows.Count - 1)
					++FirstDisplayedScrollingRowIndex;
			}
			
			base.OnDragOver(e);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			int taskColIndex = FindColumn("Task").Index;

			lastHoverIndex = hoverIndex;
			hoverIndex = -1;

			if (taskColIndex >= 0 && taskColIndex < Columns.Count && lastHoverIndex >= 0 && lastHoverIndex < Rows.Count)
				UpdateCellValue(taskColIndex, lastHoverIndex);
			lastHoverIndex = -1;
			base.OnDragLeave(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			int taskColIndex = FindColumn("Task").Index;

			lastHoverIndex = hoverIndex;
			hoverIndex = -1;

			if (taskColIndex >= 0 && taskColIndex < Columns.Count && lastHoverIndex >= 0 && lastHoverIndex < Rows.Count)
				UpdateCellValue(taskColIndex, lastHoverIndex);
			lastHoverIndex = -1;

			List<Task> tasksChanged = new List<Task>();

			Point p = PointToClient(new Point(e.X, e.Y));
			HitTestInfo info = HitTest(p.X, p.Y);

			int dropIndex = info.RowIndex;
			// Dropping on the starting row becomes a click on that cell instead of a move.
			if (dropIndex == mouseDownIndex)
			{
				// Dropped back where the drag started: re-generate a click on that cell.
				EndEdit();
				OnCellClick(new DataGridViewCellEventArgs(info.ColumnIndex, info.RowIndex));
			}
			else if (dropIndex >= 0)
			{
				int oldTopRow = FirstDisplayedScrollingRowIndex;

				Task t = App.Tasks[dropIndex];
				List<Task> selected = (List<Task>)e.Data.GetData(typeof(List<Task>));
				if (selected == null || selected.Count == 0)
					return;

				for (int i = 0; i < selected.Count; i++)
				{
					// Tasks that have subtasks are not moved into the target group.
					if (!selected[i].HasSubtasks)
					{
						Task[] modifiedTasks = selected[i].MoveIntoGroup(t);
						tasksChanged.AddRange(modifiedTasks);
					}
				}
				
				// The target is expanded so the moved tasks are visible, and the scroll position
				// is put back afterwards.
				if (t.HasSubtasks)
					t.IsOpen = true;
				if (tasksChanged.Count > 0)
					App.Tasks.OnTasksEdited(tasksChanged.ToArray());

				// Restore the scroll position.
				if (oldTopRow < Rows.Count)
					FirstDisplayedScrollingRowIndex = oldTopRow;

				SelectTask(selected[0]);
			}

			base.OnDragDrop(e);
		}

		int mouseDownIndex = -1;
		// Set when a drag ends in a drop, so that the click Mono raises on the pressed cell afterwards
		// is not taken as a second click.
		bool dropped;
		int lastHoverIndex = -1;
		int hoverIndex = -1;

		protected override void OnMouseClick(MouseEventArgs e)
		{
			DataGridView.HitTestInfo hits = this.HitTest(e.X, e.Y);
			if (hits.ColumnIndex < 0)
			{
				this.datePopup.Hide();
				this.timePopup.Hide();
				this.tagPopup.Hide();
				EndEdit();
			}

			base.OnMouseClick(e);
		}
		
		protected override void OnCellClick(DataGridViewCellEventArgs e)
		{
			if (dropped)
			{
				dropped = false;
				return;
			}
			base.OnCellClick(e);

			// Hide any popups
			this.datePopup.Hide();
			this.timePopup.Hide();
			this.tagPopup.Hide();

			TaskList tasks = (TaskList)((BindingSource)this.DataSource).DataSource;
			if (e.RowIndex < 0 || e.RowIndex >= RowCount)
				return;
			if (e.ColumnIndex < 0 || e.ColumnIndex >= ColumnCount)
				return;

			if (e.RowIndex >= tasks.Count)
				return;

			Task t = tasks[e.RowIndex];
			string colName = this.Columns[e.ColumnIndex].Name;

			const string startDateColName = "StartDate";
			const string dueDateColName = "DueDate";
			const string dueTimeColName = "DueTime";
			const string startTimeColName = "StartTime";
			const string isCompletedColName = "IsCompleted";
			const string statusColName = "Status";
			const string completedColName = "Completed";
			const string projectColName = "Project";
			const string goalColName = "Goal";
			const string priorityColName = "Priority";
			const string contextColName = "Context";
			const string frequencyColName = "Frequency";
			const string tagColName = "TaskTag";
			const string reminderColName = "Reminder";
			const string titleColName = "Task";
			const string iconColName = "TaskIcon";
			const string starColName = "Star";
			const string nextActionColName = "NextAction";
			const string repeatColName = "Repeat";
			const string remindMeColName = "RemindMe";

			#region switch statement for column colName
			switch (colName)
			{
				case startDateColName:
				case dueDateColName:
					// End Edit and show date picker popups
					ShowDatePicker (e.ColumnIndex, e.RowIndex);
					break;

				case tagColName:
					ShowTagPicker(e.ColumnIndex, e.RowIndex);
					break;

				case completedColName:
					// End edit and show date picker popup for complete date
					ShowDatePicker(e.ColumnIndex, e.RowIndex);
					break;
				case isCompletedColName:
					// Toggle the IsCompleted setting of the task and update the cells.
					List<Task> editedTasks = new List<Task>();
					editedTasks.Add(t);
					bool appRefreshDone = false;
					// Completing a parent that has incomplete subtasks asks first. Yes completes
					// the subtasks too, No completes only the parent, and Cancel returns with
					// nothing changed.
					if (!t.IsComplete)
					{
						
						// Does the task have subtasks that are not complete?
						if (t.HasSubtasks)
						{
							List<Task> incompleteSubtasks = new List<Task>();
							foreach (Task st in t.Subtasks)
								if (!st.IsComplete)
									incompleteSubtasks.Add(st);

							int count = incompleteSubtasks.Count;
							if (count > 0)
							{
								string msg;
								if (count == 1)
									msg = "This task has an incomplete subtask.\nDo you want to complete it too?";
								else
									msg = "This task has " + count + " incomplete subtasks.\nDo you want to complete them too?";

								switch (MessageForm.Show(msg, "Task", MessageBoxButtons.YesNoCancel, 
									MessageBoxIcon.Exclamation, false))
								{
									case DialogResult.Yes:
										// Set all the subtasks to complete
										t.SetComplete(true, true, true);
										editedTasks.AddRange(incompleteSubtasks);
										appRefreshDone = true;
										break;
									case DialogResult.No:
										t.SetComplete(true, true, false);
										break;
									default:
										return;
								}
							}
							else
								t.SetComplete(true, true, false);
						}
						else
							t.SetComplete(true, true, false);
					}
					else
						t.SetComplete(false, false, false);

					// Only set the cell value for this cell
					if (e.RowIndex < Rows.Count && e.ColumnIndex < Columns.Count)
						UpdateCellValue(e.ColumnIndex, e.RowIndex);

					// A full filter refresh is done only when subtasks were also completed and the
					// parent is open. Otherwise only this task is refreshed.
					if (!appRefreshDone || !t.IsOpen)
					{
						if (!tasks.IsFiltered(t))
						{
							// CurrentCell is cleared before the refresh, because the refresh may
							// remove the current row.
							CurrentCell = null;
							App.Tasks.RefreshFilter(t);
						}
					}
					else
					{
						if (!tasks.IsFiltered(t))
							CurrentCell = null;

						// Full app refresh because subtasks are now hidden/shown
						App.Tasks.RefreshFilter();
					}

					// If the task list currently has a filter applied, we may
					// need to hide the current task
					App.Tasks.OnTaskCompleted(t);
					App.Tasks.OnTasksEdited(editedTasks.ToArray());
					break;
				
				case nextActionColName:
					// Toggle the NextAction setting
					t.IsNextAction = !t.IsNextAction;
					// Only set the cell value for this cell
					if (e.RowIndex < Rows.Count && e.ColumnIndex < Columns.Count)
						UpdateCellValue(e.ColumnIndex, e.RowIndex);
					// Refresh the filtering
					if (!tasks.IsFiltered(t))
					{
						CurrentCell = null;
						EndEdit();
						App.Tasks.RefreshFilter(t);
					}
					App.Tasks.OnTaskEdited(t);
					break;
				case starColName:
					// Toggle the Star setting
					t.Star = !t.Star;
					// Only set the cell value for this cell
					if (e.RowIndex < Rows.Count && e.ColumnIndex < Columns.Count)
						UpdateCellValue(e.ColumnIndex, e.RowIndex);
					// Refresh the filtering
					if (!tasks.IsFiltered(t))
					{
						CurrentCell = null;
						EndEdit();
						App.Tasks.RefreshFilter(t);
					}
					App.Tasks.OnTaskEdited(t);
					break;
				case iconColName:
					// We're clicking on the first column to expand/
					// contact a parent task.
					if (ModifierKeys != Keys.Control && t.HasSubtasks)
					{
						// Reset CurrentCell, to stop the highlighting disappearing/reappearing.
						CurrentCell = null;
						// Halt edit (also to stop highlighting problems).
						EndEdit();
						// Set the task open/close state.
						ToggleTaskOpen(t);
						// We need a full refresh so the parent doesn't remain in bold font.
						App.Tasks.RefreshFilter(true);
						// We also need to regenerate the project/folder and
						// goal groupings.
						App.Tasks.Regroup();
						// Update the task item (and icon).
						App.Tasks.OnTaskEdited(t);
					}
					break;
				case repeatColName:
					// Cycle the repeat icon between none, regular and regular from completion
					t.RepeatType = t.RepeatType == RepeatType.None ? RepeatType.Regular :
							(t.RepeatType == RepeatType.Regular ? RepeatType.Completable : RepeatType.None);

					if (e.RowIndex < Rows.Count && e.ColumnIndex < Columns.Count)
						UpdateCellValue(e.ColumnIndex, e.RowIndex);
					App.Tasks.OnTaskEdited(t);
					break;
					// Update the remind me icon
				case remindMeColName:
					
					// Toggle ReminderType between None and one hour
					if (t.Reminder == ReminderType.None)
						t.Reminder = ReminderType.Hours1;
					else
						t.Reminder = ReminderType.None;

					if (e.RowIndex < Rows.Count && e.ColumnIndex < Columns.Count)
						UpdateCellValue(e.ColumnIndex, e.RowIndex);
					App.Tasks.OnTaskEdited(t);
					break;
				case reminderColName:
				case priorityColName:
				case goalColName:
				case contextColName:
				case projectColName:
				case statusColName:
				case frequencyColName:
				case titleColName:
				case startTimeColName:
				case dueTimeColName:
					// End Edit and show combo box
					BeginEdit (false);
					break;
			}
			#endregion
		}

		protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
		{
            if (e.Control is DataGridViewTextBoxEditingControl)
            {
                new ContextMenuWrapper((TextBox)e.Control);
            }
            else
            {
                e.Control.ContextMenuStrip = ContextMenuStrip;
            }
			SelectCellValue(e.Control as ComboBox, CurrentCell);
			base.OnEditingControlShowing(e);
		}


		/// <summary>
		/// Opens a combo editor on the cell's own value; under Mono it opens on the list's current
		/// item, and ending the edit saves what it shows. A time that the list lacks is kept as the
		/// editor's text.
		/// </summary>
		public static void SelectCellValue(ComboBox combo, DataGridViewCell cell)
		{
			if (combo == null)
				return;
			string text = Convert.ToString(cell.FormattedValue);
			int index = combo.FindStringExact(text);
			combo.SelectedIndex = index;
			if (index < 0 && text != "")
			{
				combo.DropDownStyle = ComboBoxStyle.DropDown;
				combo.Text = text;
			}
		}


		// The value of the cell being edited, as it was when the edit began.
		object editValue;

		protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
		{
			base.OnCellEndEdit(e);

			if (e.RowIndex < 0)
				return;

			// IsCellEditing is set only after an edit actually began, so the task is reported as
			// edited once per real edit: one that changed the cell's value.
			if (IsCellEditing)
			{
				IsCellEditing = false;
				TaskList tasks = (TaskList)((BindingSource)this.DataSource).DataSource;
				if (e.RowIndex < tasks.Count && !Equals(editValue, this[e.ColumnIndex, e.RowIndex].Value))
				{
					Task t = tasks[e.RowIndex];
					// Reported once the grid has moved to the next cell, as the report rebuilds the rows.
					BeginInvoke((MethodInvoker)delegate { App.Tasks.OnTaskEdited(t); });
				}
			}
		}


		protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
		{
			if (e.RowIndex < 0)
				return;

			TaskList tasks = (TaskList)((BindingSource)this.DataSource).DataSource;
			if (e.RowIndex >= tasks.Count)
				return;

			Task t = tasks[e.RowIndex];

			switch (Columns[e.ColumnIndex].Name)
			{
				// These columns toggle on click and never open an editor.
				case "IsCompleted":
				case "NextAction":
				case "Star":
					// Prevent editing of the cells that aren't editable
					e.Cancel = true;
					return;

				case "Context":
					// Special handling to set context to Null if it was originally empty
					// because we used ValueMember and DisplayMember to set the context combo
					// its value can either be a Context or Null.
					if (t.Context == null)
					{
						// Assign a null Context to the combo and update the cells.
						DataGridViewComboBoxCell comboCell = CurrentCell as DataGridViewComboBoxCell;
						if (comboCell != null)
						{
							comboCell.Value = Context.NullContext;
							if (e.RowIndex < Rows.Count && e.ColumnIndex < Columns.Count)
								UpdateCellValue(e.ColumnIndex, e.RowIndex);
						}
					}
					break;
			}
			base.OnCellBeginEdit(e);
			IsCellEditing = true;
			editValue = this[e.ColumnIndex, e.RowIndex].Value;
		}

		protected override void OnCurrentCellChanged(EventArgs e)
		{
			if (datePopup != null)
			{
				datePopup.Hide();
				timePopup.Hide();
				tagPopup.Hide();
			}

			base.OnCurrentCellChanged(e);
		}

		private void ShowDatePicker(int col, int row)
		{
			if (col >= Columns.Count || row >= Rows.Count)
				return;

			// The date is written back and reported as edited only when the dialog returns OK.
			using (CalendarPopup picker = new CalendarPopup())
			{
				picker.Font = this.Font;

				Rectangle cellRect = GetCellDisplayRectangle (col, row, true);
				picker.Location = cellRect.Location;

				TaskList tasks = getTaskListFromDataSource();
				if (row >= tasks.Count)
					return;
				Task t = tasks[row];
				DataGridViewColumn c = this.Columns[col];
				switch (c.Name)
				{
					case "StartDate":
						picker.SelectedDate = t.StartDate;
						break;
					case "DueDate":
						picker.SelectedDate = t.DueDate;
						break;
					case "Completed":
						picker.SelectedDate = t.Completed;
						break;
				}
				if (picker.ShowDialog() == DialogResult.OK)
				{
					switch (c.Name)
					{
						case "StartDate":
							t.StartDate = picker.SelectedDate;
							break;
						case "DueDate":
							t.DueDate = picker.SelectedDate;
							break;
						case "Completed":
							t.Completed = picker.SelectedDate;
							break;
					}
					App.Tasks.OnTaskEdited(t);
				}
			}
		}

		private void ShowTagPicker(int col, int row)
		{
			using (TagPickerForm picker = new TagPickerForm())
			{
				picker.Font = this.Font;

				Rectangle cellRect = GetCellDisplayRectangle(col, row, true);
				picker.Location = cellRect.Location;

				TaskList tasks = getTaskListFromDataSource();
				Task t = tasks[row];
				picker.SelectedTags = t.Tag;
				if (picker.ShowDialog() == DialogResult.OK)
				{
					t.Tag = picker.SelectedTags;
					App.Tasks.OnTaskEdited(t);
				}
			}
		}

		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			DataGridViewColumn col = this.Columns[e.ColumnIndex];

			// Columns whose property maps to null, such as the task icon, are not sortable.
			string property = GetSortableProperty(col.DataPropertyName);
			if (property != null)
			{
				TaskList selectedList = getTaskListFromDataSource();
				Sort(col, property);
			}
			base.OnColumnHeaderMouseClick(e);
		}

		/// <summary>
		/// Column property names are mapped to task property names for sorting. Unmapped names pass
		/// through unchanged.
		/// </summary>
		public static string GetSortableProperty(string prop)
		{
			// Maps column property names to sortable task property names.
			switch (prop)
			{
				case "Task":
					return "Title";
				case "IsCompleted":
					return "IsComplete";
				case "Note":
					return "HasNote";
				case "Repeat":
					return "RepeatType";
				case "IconImage":
					return null;
				case "StarImage":
					return "Star";
				case "RightImage":
					return "IsNextAction";
				case "DocImage":
					return "HasNote";
				case "ReminderImage":
					return "RemindMe";
				case "RepeatImage":
					return "RepeatType";
				default:
					return prop;
			}
		}

		protected override void OnColumnDisplayIndexChanged(DataGridViewColumnEventArgs e)
		{
			if (!this.ignoreEvents)
				UpdateColumnOrderSettings();

			base.OnColumnDisplayIndexChanged(e);
		}

		/// <summary>
		/// ColumnIndexes[i] stores the display position of column i. SetColumnLayout reads it back
		/// in this same form.
		/// </summary>
		private void UpdateColumnOrderSettings()
		{
			for (int i = 0; i < this.Columns.Count; i++)
			{
				if (i < App.Settings.ColumnIndexes.Length)
					App.Settings.ColumnIndexes[i] = this.Columns[i].DisplayIndex;
			}
		}

		public void ApplySortSettings()
		{
			if (App.Settings.TaskSortDescriptions == null)
			{
				if (App.Settings.SortColumn >= 0 && App.Settings.SortColumn < Columns.Count)
				{
					DataGridViewColumn col = Columns[App.Settings.SortColumn];
					string colProp = col.DataPropertyName;
					TaskList selectedList = getTaskListFromDataSource();
					string prop = GetSortableProperty(colProp);
					if (prop != null)
					{
						ListSortDirection direction = App.Settings.SortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
						App.Tasks.ApplySort(prop, direction);
						sortedImageColumn = col;
					}
				}
			}
			else
			{
				App.Tasks.ApplySort(App.Settings.TaskSortDescriptions);
			}
		}

		private void Sort(DataGridViewColumn column)
		{
			Sort(column, column.DataPropertyName);
		}
		private void Sort(DataGridViewColumn column, string property)
		{
			if (column == null)
				return;

			switch (property)
			{
				case "DueDate":
				case "DueTime":
				case "DueTimeString":
					property = "Due";
					break;
				case "StartDate":
				case "StartTime":
				case "StartTimeString":
					property = "Start";
					break;
			}

			DataGridViewColumn prevSortedColumn = SortedColumn == null ? this.sortedImageColumn : SortedColumn;
			ListSortDirection newSortDirection;
			// Clicking the column that is already sorted ascending switches it to descending. Any
			// other click sorts ascending. Choosing a single column also discards multi-column
			// sort descriptions.
			if (prevSortedColumn != null && App.Settings.TaskSortDescriptions == null)
			{
				SortOrder oldSort = GetColumnSortOrder(prevSortedColumn.Index) == SortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending;
				if (prevSortedColumn == column && oldSort == SortOrder.Ascending)
					newSortDirection = ListSortDirection.Descending;
				else
					newSortDirection = ListSortDirection.Ascending;
			}
			else
				newSortDirection = ListSortDirection.Ascending;
			
			TaskList tasks = getTaskListFromDataSource();

            this.sortedImageColumn = column;
			tasks.ApplySort(property, newSortDirection);
			App.Settings.SortColumn = column.Index;
			App.Settings.SortAscending = (newSortDirection == ListSortDirection.Ascending);
			App.Settings.TaskSortDescriptions = null;
			App.Tasks.Regroup();
			this.Refresh();
		}



		public void Sort(ListSortDescriptionCollection sorts)
		{
			if (sorts == null || sorts.Count == 0)
				return;

			TaskList tasks = getTaskListFromDataSource();
			tasks.ApplySort(sorts);
			tasks.Regroup();
			this.Refresh();
		}

		protected override void OnSorted(EventArgs e)
		{
			// This runs after the grid's own sort and records it as the saved single-column sort.
			if (SortedColumn == null)
				return;

            this.sortedImageColumn = null;
			App.Settings.SortColumn = SortedColumn.Index;
			App.Settings.SortAscending = (SortOrder == SortOrder.Ascending);
			// Regroup because we've changed the sort order
			App.Tasks.Regroup();
		}

		protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
		{
			// Checkbox edits are committed immediately so the change takes effect without leaving
			// the cell.
			if (IsCurrentCellDirty)
			{
				if (this.CurrentCell.ColumnIndex < ColumnCount)
				{
					DataGridViewColumn col = this.Columns[this.CurrentCell.ColumnIndex];
					if (col is DataGridViewCheckBoxColumn)
						CommitEdit(DataGridViewDataErrorContexts.Commit);
				}
			}

			base.OnCurrentCellDirtyStateChanged(e);
		}

		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			base.OnCellFormatting(e);

			// Ensure that the row and column indices are in the correct range
			if (e.RowIndex < 0)
				return;
			if (e.RowIndex >= App.Tasks.Count)
				return;
			if (e.ColumnIndex < 0)
				return;
			if (e.ColumnIndex >= Columns.Count)
				return;

			DataGridViewColumn col = Columns[e.ColumnIndex];
			Task t = App.Tasks[e.RowIndex];
			string colName = col.Name;

			switch (colName)
			{
				case "DueDate":
					// Set the text colour based on the due date and completed status.
					if (!t.IsComplete)
					{
						// If the due date has passed, we need to put it in red.
						if (t.Due.Date < DateTime.Today)
							e.CellStyle.ForeColor = Color.Red;
						else
						{
							if (t.Due.Date == DateTime.Today)
							{
								if (t.Due.TimeOfDay > TimeSpan.Zero && t.Due < DateTime.Now)
									e.CellStyle.ForeColor = Color.Red;
								else
									e.CellStyle.ForeColor = Color.Green;
							}
						}
					}
					break;
				case "DueTime":
					// We need to push the due time to the right hand side of the cell
					if (col.DefaultCellStyle.Alignment != DataGridViewContentAlignment.MiddleRight)
						col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

					// A zero DueTime means "no time" and is shown as blank text.
					if (t.DueTime != TimeSpan.Zero)
					{
						// Set the text colour based on the due date and completed status.
						if (!t.IsComplete)
						{
							// If it's overdue, put it in red
							if (t.Due.Date < DateTime.Today)
								e.CellStyle.ForeColor = Color.Red;
							else if (t.Due.Date == DateTime.Today)
							{
								// If it's the day it's due, we need to check if the time is overdue to colour it red.
								if (t.Due < DateTime.Now)
									e.CellStyle.ForeColor = Color.Red;
								else
									e.CellStyle.ForeColor = Color.Green; // Should match the due date colour if the task is not complete.
							}
						}

						// Use this just for display:
						e.Value = t.Due.ToString("t");
					}
					else
					{
						// Otherwise show nothing
						e.Value = "";
					}
					break;
				case "StartTime":
					// We need to push the start time to the right hand side of the cell
					if (col.DefaultCellStyle.Alignment != DataGridViewContentAlignment.MiddleRight)
						col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

					if (t.StartTime != TimeSpan.Zero)
						// Use this just for display:
						e.Value = t.Start.ToString("t");
					else
						e.Value = "";
					break;
				case "Task":
					// Indent subtasks whose parent is shown
					t = App.Tasks[e.RowIndex];
					// Subtasks are indented 20 px only when their parent passes the filter.
					if (t.IsSubtask && App.Tasks.IsFiltered(t.Parent))
                    {
                        e.CellStyle.Padding = new Padding(20, 0, 0, 0);
					}
					break;
				case "Project":
				case "Folder":
				{
					t = App.Tasks[e.RowIndex];
					// A missing or null project is shown as "Inbox".
					if (t.Project == null || t.Project.IsNull)
						e.Value = "Inbox";
					else
						e.Value = t.Project.Title;

					break;
				}
				case "Goal":
					t = App.Tasks[e.RowIndex];
					if (t.Goal == null || t.Goal.IsNull)
						e.Value = "None";
					else
						e.Value = t.Goal.Title;
					break;
			}
		}

		/// <summary>
		/// Group selected tasks together into a new top-level task.
		/// Tasks that are already subtasks or top-level tasks that
		/// have subtasks will not be added.
		/// </summary>
		public void GroupSelected()
		{
			List<Task> updatedTasks = new List<Task>();

			int[] indices = SelectedTaskIndexes;
			if (indices != null && indices.Length > 1)
			{

				// The topmost selected row becomes the parent. New subtask orders continue from
				// one past the highest existing order.
				Array.Sort(indices);
				// Topmost selection becomes the parent task
				if (indices[0] < App.Tasks.Count)
				{
					Task parent = App.Tasks[indices[0]];
					parent.IsOpen = true;
					updatedTasks.Add(parent);

					// Find the next available order of any existing
					// subtasks
					int nextOrder = 0;
					if (parent.HasSubtasks)
					{
						foreach (Task t in parent.Subtasks)
							if (t.Order >= nextOrder)
								nextOrder = t.Order + 1;
					}

					// Rest of selection become subtasks.
					// Note that the original topmost task is in the selection, so we
					// skip it.
					for (int i = 1; i < indices.Length; i++)
					{
						if (indices[i] < App.Tasks.Count)
						{
							Task t = App.Tasks[indices[i]];
							if (!t.IsSubtask && !t.HasSubtasks)
							{
								t.Parent = parent;
								updatedTasks.Add(t);
							}
							// If it's a task that already has a definite ordering,
							// leave it alone, otherwise we'll mess up the user's ordering
							if (t.Order == 0)
							{
								// Otherwise if there's no order for this subtask
								// set one.
								t.Order = nextOrder++;
								if (!updatedTasks.Contains(t))
									updatedTasks.Add(t);
							}
						}
					}
					// Set the changed ordering on all the tasks at once instead
					// of sorting repeatedly inside the loop above
					App.Tasks.ReSort();

					if (updatedTasks.Count > 0)
						App.Tasks.OnTasksEdited(updatedTasks.ToArray());

					// Make the parent the current task.
					CurrentTask = parent;
				}
			}
		}

		/// <summary>
		/// Break the task/subtask relationship for all selected tasks.
		/// Subtasks will become top-level tasks. The parent tasks of
		/// those subtasks will no longer be grouped.
		/// </summary>
		public void UngroupSelected()
		{
			List<Task> updates = new List<Task>();

			Task[] selected = SelectedTasks;
			if (selected != null && selected.Length > 0)
			{
				for (int i = 0; i < selected.Length; i++)
				{
					Task t = selected[i];

					// If this is a subtask, remove the parent/subtask relationship
					if (t.IsSubtask)
					{
						// Mark the parent as changed so it draws/updates properly
						updates.Add(t);
						updates.Add(t.Parent);
						t.Order = 0;
						t.Parent = null;
					}

					// If this task has subtasks, remove the parent/subtask relationship
					if (t.HasSubtasks)
					{
						// Mark this parent task and the subtask as changed so they refresh properly
						updates.Add(t);
						updates.AddRange(t.Subtasks);
						// Reset the subtasks' parent then clear the subtask list
						// Don't use reassign for this because we are actually clearing, not
						// about to assign a new set.
						for (int s = t.Subtasks.Count - 1; s >= 0; s--)
						{
							// Reset ordering
							t.Subtasks[s].Order = 0;
							t.Subtasks[s].ParentID = 0;
						}
						// Clear the subtasks on the parent
						t.Subtasks = null;
					}
				}
				// Changing the parents may have changed the ordering
				App.Tasks.ReSort();
				App.Tasks.OnTasksEdited(updates.ToArray());
				// Restore the selection
				SelectedTasks = selected;
			}
		}

		public void ShowColumnHeaderContextMenu()
		{
			// Show the header context menu at mouse location 
			Point pt = PointToScreen(Location);
			headerContextMenu.Show(pt);
		}

		/// <summary>
		/// A fixed set of columns is shown and moved to its default slots. All other columns are
		/// hidden and moved to the end. Visibility settings are updated to match.
		/// </summary>
		public void ShowDefaultColumns()
		{
			for (int i = 0; i < ColumnCount; i++)
			{
				DataGridViewColumn col = this.Columns[i];
				string name = col.Name;
				switch (name)
				{
					case "TaskIcon":
					case "IsCompleted":
					case "Star":
					case "Task":
					case "Note":
					case "DueDate":
					case "Priority":
					case "NextAction":
					case "RemindMe":
					case "Repeat":
					case "Project":
						col.Visible = true;
						break;
					default:
						col.Visible = false;
						break;
				}
				// Reset the columns back up near the beginning (visible
				// columns only)
				if (col.Visible)
					col.DisplayIndex = SuggestDisplayIndex(col);

				if (i < App.Settings.ColumnVisibilities.Length && App.Settings.ColumnVisibilities[i] != col.Visible)
					App.Settings.ColumnVisibilities[i] = col.Visible;
			}
			PutHiddenColumnsAtEnd ();
			
			// Update the cached records
			UpdateVisibleColumnsByDisplayIndex();

			// Update the column context menu to show the visible columns
			SetColumnHeaderContextMenu();
		}






		/// <summary>
		/// The order here must match the image indexes chosen in OnCellPainting.
		/// </summary>
		public static Bitmap[] headerIcons = new Bitmap[] { 
			Resources.Unchecked_Checkbox_256,
			Resources.Star_Grey_256,
			Resources.Arrow_Grey_256,
			Resources.Note_Gray_256,
			Resources.Repeat_Grey_256,
			Resources.Bullet_Gray_Normal_256,
			Resources.Bell_Grey_256
		};
		
		/// <summary>
		/// Enable/disable column auto-sizing for filling width.
		/// </summary>
		/// <param name="auto"></param>
		public void SetAutoWidths(bool auto)
		{
			// The auto-width mode is read from App.Settings.AutoWidths. The argument is not used.
			SetAutoFillModes();
		}
	}
}
