/*
 * A modal dialog that edits one task, or several tasks at once, through a vertical stack of
 * property controls inside a scrolling panel. The constructor creates the controls, then reorders
 * and trims them using the property order in App.Settings.TaskProperties. OnLoad sets which
 * controls are visible from App.Settings.TaskPropertiesShowing, then fills them from the task, or
 * from a merged view of all selected tasks. Saving writes back only the fields whose controls
 * report a change. Layout is done by hand: DoLayout sizes the form and panel, and DoLayoutFor
 * stacks the visible children top to bottom and numbers their tab order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using EldeTec.UserControls;

namespace EldeTec.Forms
{
	public class TaskEditorForm : Form
	{
		public Task Task { get; set; }
		/// <summary>
		/// When true, Populate and Save work on Tasks, which must hold at least one task; otherwise
		/// they use Task.
		/// </summary>
		public bool MultipleEdit { get; set; }
		public Task[] Tasks { get; set; }

		private PropertiesFormHeader _header;
		private PropertyControl _folderProperty;
		private TitlePropertyControl _titleProperty;
		private StatusFlagsControl _flags;
		private DatePropertyControl _dueDateProperty;
		private PropertyControl _reminderProperty;
		private PropertyControl _repeatProperty;
		private PropertyControl _priorityProperty;
		private DatePropertyControl _startDateProperty;
		private PropertyControl _statusProperty;
		private PropertyControl _contextProperty;
		private PropertyControl _goalProperty;
		private TagsPropertyControl _tagsProperty;
		private NotePropertyControl _noteProperty;
		private Button _showFieldsButton;
		private bool _showingMore;
		private Panel _contentPanel;
		/// <summary>
		/// True from the start of a drag resize until OnResizeEnd has run its layout, so OnLayout
		/// and DoLayout leave the height alone meanwhile.
		/// </summary>
		private bool _isResizing;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Must be set before the form loads: OnLoad calls StartsWith on it and Populate shows it
		/// in the header.
		/// </summary>
		public string FormTitle { get; set; }

		public TaskEditorForm()
		{
			// The layout stays suspended from here until the ResumeLayout(false) at the end of
			// OnLoad.
			InitializeComponent();
			SuspendLayout();
			AddControls();
			ArrangeProperties();
			ActiveControl = _titleProperty;
		}

		/// <summary>
		/// The Name given to each control must match the entries in App.Settings.TaskProperties,
		/// because ArrangeProperties and ShowProperties look controls up by that name.
		/// </summary>
		void AddControls()
		{
			// create them all in the order that we want to show them
			_header = new PropertiesFormHeader();
			Controls.Add(_header);

			_contentPanel = new Panel();
			
			SetDoubleBufferedControl(_contentPanel);
			// The horizontal scroll settings are applied while AutoScroll is off, and AutoScroll
			// is switched back on afterwards, so the panel only scrolls vertically.
			_contentPanel.HorizontalScroll.Maximum = 0;
			_contentPanel.AutoScroll = false;
			_contentPanel.HorizontalScroll.Visible = false;
			_contentPanel.AutoScroll = true;
			
			_titleProperty = new TitlePropertyControl {LabelText = "Title", Name="Title"};
			_contentPanel.Controls.Add(_titleProperty);

			_flags = new StatusFlagsControl();
			_contentPanel.Controls.Add(_flags);

			_folderProperty = new PropertyControl{Title = App.Settings.UseProjects ? "Project" : "Folder", 
				DefaultItem = Project.NullProject, Items = App.ActiveProjects, Name="Folder"};
			_contentPanel.Controls.Add(_folderProperty);

			_dueDateProperty = new DatePropertyControl{ Title = "Due", Name="Due" };
			_contentPanel.Controls.Add(_dueDateProperty);

			_reminderProperty = new PropertyControl{Title = "Reminder", DefaultItem = ReminderType.None,
							DataSource = Enum.GetValues(typeof (ReminderType)), Name="Reminder"};
			_contentPanel.Controls.Add(_reminderProperty);

			_repeatProperty = new PropertyControl{Title = "Repeat", DefaultItem = FrequencyType.None,
							DataSource = Task.FrequencyList, Name="Repeat"};
			_contentPanel.Controls.Add(_repeatProperty);

			_priorityProperty = new PropertyControl{Title = "Priority", Items = TaskListView.priorityValues, 
							DefaultItem = PriorityType.Low, Name="Priority"};
			_contentPanel.Controls.Add(_priorityProperty);

			_startDateProperty = new DatePropertyControl{Title = "Start", Name="Start"};
			_contentPanel.Controls.Add(_startDateProperty);

			 _statusProperty = new PropertyControl{Title = "Status", DefaultItem = StatusType.None,
							DataSource = Enum.GetValues(typeof (StatusType)), Name="Status"};
			_contentPanel.Controls.Add(_statusProperty);

			 _contextProperty = new PropertyControl{Title = "Context", DefaultItem = Context.NullContext, 
							Items = App.Contexts, Name="Context"};
			_contentPanel.Controls.Add(_contextProperty);

			 _goalProperty = new PropertyControl{Title = "Goal", DefaultItem = Goal.NullGoal, Items = App.ActiveGoals, Name="Goal"};
			_contentPanel.Controls.Add(_goalProperty);

			 _tagsProperty = new TagsPropertyControl() {Name="Tags"};
			_contentPanel.Controls.Add(_tagsProperty);
		
			 _noteProperty = new NotePropertyControl {Name="Note"};
			_contentPanel.Controls.Add(_noteProperty);
			
			_showFieldsButton = new Button();
			_showFieldsButton.FlatStyle = FlatStyle.Flat;
			_showFieldsButton.FlatAppearance.BorderSize = 0;
		    _showFieldsButton.Left = 5;
			_showFieldsButton.Text = "Show Properties...";
			_showFieldsButton.Margin = new Padding(10,10,10,10);
			_showFieldsButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			_showFieldsButton.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			_showFieldsButton.Tag = "ShowFields";
			_contentPanel.Controls.Add(_showFieldsButton);
			_showFieldsButton.Click += ShowFieldsButtonClick;

			Label spcr = new Label();
			spcr.Height = 10;
			_contentPanel.Controls.Add(spcr);

			Controls.Add(_contentPanel);

			_contentPanel.ClientSizeChanged += ContentPanelOnClientSizeChanged;
		}

		/// <summary>
		/// When the panel's client area changes, for example when a scroll bar appears, the
		/// children are restacked to the new width.
		/// </summary>
		void ContentPanelOnClientSizeChanged(object sender, EventArgs eventArgs)
		{
			DoLayoutFor(_contentPanel);
		}

		/// <summary>
		/// Rebuilds the panel's child list as title, flags, the named properties from
		/// TaskProperties, the show-fields button, then the note. Any control whose name is not
		/// found in the scanned range is removed from the panel.
		/// </summary>
		void ArrangeProperties()
		{
			var contents = _contentPanel.Controls;

			List<Control> controls = new List<Control>();

			string[] props = App.Settings.TaskProperties;

			// first three are always there
			controls.Add(_titleProperty);
			controls.Add(_flags);

			// Scans from entry 3 up to, but not including, the last entry, and stops early once
			// the index reaches the panel's current child count; names with no matching control
			// are skipped.
			for (int index = 3; index < props.Length - 1 && index < contents.Count; index++)
			{
				string prop = props[index];
				var found = contents.Find(prop, false);
				if (found.Length > 0)
				{
					var c = found[0];
					controls.Add(c);
				}
			}
			controls.Add(_showFieldsButton);
			controls.Add(_noteProperty);
			contents.Clear();
			contents.AddRange(controls.ToArray());
		}

		/// <summary>
		/// Entries in TaskPropertiesShowing line up by index with TaskProperties; each control
		/// found by name gets its flag as Visible. Entries below index 3 are not touched.
		/// </summary>
		void ShowProperties()
		{
			var contents = _contentPanel.Controls;

			string[] props = App.Settings.TaskProperties;
			bool[] showing = App.Settings.TaskPropertiesShowing;

			for (int index = 3; index < props.Length && index < contents.Count; index++)
			{
				string prop = props[index];
				var found = contents.Find(prop, false);
				if (found.Length > 0)
				{
					var c = found[0];
					c.Visible = showing[index];
				}
			}
		}

		/// <summary>
		/// After the picker is confirmed, the controls are reordered, their visibility is set again
		/// and they are refilled, so fields that have just become visible get their values.
		/// </summary>
		void ShowFieldsButtonClick(object sender, EventArgs e)
		{
			using (PropertiesPickerForm form = new PropertiesPickerForm())
			{
				if (DialogResult.OK == form.ShowDialog())
				{
					ArrangeProperties();
					ShowProperties();
					Populate();
				}
			}
			DoLayout();
			// Scrolling back to the top changes AutoScrollPosition, so the panel is laid out again
			// to match the new offset.
			_contentPanel.ScrollControlIntoView(_titleProperty);
			DoLayoutFor(_contentPanel);
			_titleProperty.Focus();
		}

		protected override void OnLoad(EventArgs e)
		{
			// Populate fills only visible fields, so visibility has to be set first. The fonts
			// come before it: a new font on the note box drops the note's bold and italic.
			App.SetFontsIn(this, App.Font, _header);
			ShowProperties();
			Populate();
			base.OnLoad(e);

			_header.Font = App.Font;
			
			// Enter and Esc map to the header's buttons, except while the note has focus.
			AcceptButton = _header.AcceptButton;
			CancelButton = _header.CancelButton;

			_noteProperty.Enter += _noteProperty_Enter;
			_noteProperty.Leave += _noteProperty_Leave;
			_flags.NextChanged += _flags_NextChanged;
			_statusProperty.SelectedValueChanged += _statusProperty_SelectedValueChanged;
			_dueDateProperty.SelectedDateChanged += _dueDateProperty_SelectedDateChanged;

			// A task whose title starts with "New" cannot be marked complete from this dialog.
			if (FormTitle.StartsWith("New"))
			{
				_flags.CanComplete = false;
			}

			ResumeLayout(false);
			_titleProperty.Focus();
		}

		/// <summary>
		/// DateTime.MinValue stands for "no date" here, as it does in MakeCommonTask and
		/// SaveToTask.
		/// </summary>
		void _dueDateProperty_SelectedDateChanged(object sender, EventArgs e)
		{
			// if we delete the due date, delete the reminder too
			if (_dueDateProperty.SelectedDate == DateTime.MinValue)
			{
				_reminderProperty.SelectedItem = ReminderType.None;
			}
		}

		void _statusProperty_SelectedValueChanged(object sender, EventArgs e)
		{
			// Keeps the Next flag in step with the status choice; the handler below keeps the
			// status in step with the flag.
			_flags.Next = (StatusType)_statusProperty.SelectedItem == StatusType.NextAction;
		}

		void _flags_NextChanged(object sender, EventArgs e)
		{
			_statusProperty.SelectedItem = _flags.Next ? StatusType.NextAction : StatusType.None;
		}

		void _noteProperty_Leave(object sender, EventArgs e)
		{
			AcceptButton = _header.AcceptButton;
			CancelButton = _header.CancelButton;
		}

		/// <summary>
		/// Clearing both buttons lets the note box keep Enter and Esc; Leave puts them back.
		/// </summary>
		void _noteProperty_Enter(object sender, EventArgs e)
		{
			// for some reason the Esc key on the Note field doesn't cancel the Note editing -> task editing :(
			AcceptButton = null;
			CancelButton = null;
		}

		void _header_Cancel(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Setting DialogResult closes the modal dialog and returns OK to the caller.
		/// </summary>
		void _header_Save(object sender, EventArgs e)
		{
			if (MultipleEdit)
			{
				SaveToMultipleTasks();
			}
			else
			{
				SaveToTask(Task);
			}
			DialogResult = DialogResult.OK;
		}

		protected override void OnResizeBegin(EventArgs e)
		{
			Trace.WriteLine("OnResizeBegin, autoscroll position is " + _contentPanel.AutoScrollPosition);
			base.OnResizeBegin(e);
			_isResizing = true;
			Trace.WriteLine("OnResizeBegin (2), autoscroll position is " + _contentPanel.AutoScrollPosition);
		}

		/// <summary>
		/// DoLayout runs while _isResizing is still true, so the height the user dragged to is kept
		/// rather than reset to the default height.
		/// </summary>
		protected override void OnResizeEnd(EventArgs e)
		{
			base.OnResizeEnd(e);
			Trace.WriteLine("OnResizeEnd, autoscroll position is " + _contentPanel.AutoScrollPosition);

			DoLayout();

			_isResizing = false;
		}

		void DoLayout()
		{
			// Layout can be triggered before AddControls has created the controls; this guard
			// skips it until then.
			if (_showFieldsButton == null) return;
			Trace.WriteLine("DoLayout, autoscroll position is " + _contentPanel.AutoScrollPosition);
			SuspendLayout();
			// Outside a drag resize, the height snaps to three quarters of the screen: on a screen
			// 1080 pixels high that is 810.
			if (!_isResizing)
			{
				// take three quarters of the height of the screen the form is on
				int ideal = Screen.FromControl(this).Bounds.Height * 3 / 4;
				if (Height != ideal)
				{
					Height = ideal;
				}
			}
			_showFieldsButton.Height = FontHeight + 10;

			// Laying out the form itself stacks the header and then the panel.
			DoLayoutFor(this);

			int headerheight = _header.Height + _header.Margin.Vertical;

			// The panel takes whatever height the header leaves: for example, a client height of
			// 810 and a header of 60 with 6 pixels of vertical margin leave 744.
			int contentHeight = ClientSize.Height - headerheight;
			int contentWidth = ClientSize.Width - _contentPanel.Margin.Horizontal- Padding.Horizontal ;

			_contentPanel.ClientSize = new System.Drawing.Size(contentWidth, contentHeight);

			DoLayoutFor(_contentPanel);
			ResumeLayout();
		}

		void DoLayoutFor(ScrollableControl control)
		{
			if (control.Controls.Count == 0) return;
			int index = 0;
			// this adjusts for the position of the viewport due to scrolling
			Trace.WriteLine("DoLayoutFor, autoscroll position is " + _contentPanel.AutoScrollPosition);
			// AutoScrollPosition.Y is zero or negative, so when the content is scrolled 120 pixels
			// down the first child is placed at -120 plus its margin, which keeps positions
			// relative to the visible area.
			int top = control.AutoScrollPosition.Y;
			// For the form the client width is used; for the panel the outer width is used, minus
			// the scroll bar width when the vertical bar is showing.
			int width = control is Form ? control.ClientSize.Width : control.Width;
			if (control.VerticalScroll.Visible)
			{
				width -= SystemInformation.VerticalScrollBarWidth;
			}
			control.SuspendLayout();
			for (int i = 0; i < control.Controls.Count; i++)
			{
				Control c = control.Controls[i];
				// Hidden controls take no space and get no tab index, so the tab order follows the
				// visible stacking order.
				if (c.Visible)
				{
					c.Left = control.Padding.Left + c.Margin.Left;
					c.Width = width - control.Padding.Horizontal - c.Margin.Horizontal;
					c.Top = top + c.Margin.Top;
					c.TabStop = true;
					c.TabIndex = index++;
					top += c.Height + c.Margin.Vertical;
					string title = "Control";
					if (c is PropertyControl)
					{
						title = (c as PropertyControl).Title;
					}
					else if (c is DatePropertyControl)
					{
						title = (c as DatePropertyControl).Title;
					}
					Trace.WriteLine("TaskEditorForm DoLayoutFor " + title + ", height = " + c.Height);
				}
			}
			control.ResumeLayout();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			if (!_isResizing)
			{
				DoLayout();
			}
		}


		/// <summary>
		/// Title, folder and flags are always filled; the other fields are filled only when
		/// visible, which is why OnLoad sets visibility first.
		/// </summary>
		void Populate()
		{
			_header.Title = FormTitle;
			_header.Save += _header_Save;
			_header.Cancel += _header_Cancel;

			Task samp = MultipleEdit ? MakeCommonTask() : Task;

			_titleProperty.Title = samp.Title;
			_folderProperty.SelectedItem = samp.Project;
			_flags.Completed = samp.IsComplete;
			_flags.Star = samp.Star;
			_flags.Next = samp.IsNextAction;
			if (_reminderProperty.Visible)
			{
				_reminderProperty.SelectedItem = samp.Reminder;
			}
			if (_repeatProperty.Visible)
			{
				_repeatProperty.SelectedItem = samp.Frequency;
			}
			if (_priorityProperty.Visible)
			{
				_priorityProperty.SelectedItem = samp.Priority;
			}
			if (_dueDateProperty.Visible)
			{
				_dueDateProperty.SelectedDate = samp.Due;
			}
			if (_startDateProperty.Visible)
			{
				_startDateProperty.SelectedDate = samp.Start;
			}
			if (_statusProperty.Visible)
			{
				_statusProperty.SelectedItem = samp.Status;
			}
			if (_contextProperty.Visible)
			{
				_contextProperty.SelectedItem = samp.Context;
			}
			if (_goalProperty.Visible)
			{
				_goalProperty.SelectedItem = samp.Goal;
			}
			if (_tagsProperty.Visible)
			{
				_tagsProperty.SelectedTags = samp.Tag;
			}
			if (_noteProperty.Visible)
			{
				_noteProperty.NoteText = samp.Note;
			}
		}

		/// <summary>
		/// Starts from a copy of the first task. For each further task, any field that differs is
		/// reset to its empty or default value. For example, priorities High and Low give Low, and
		/// titles "A" and "B" give an empty title. Once a field has been reset, a later task has to
		/// match the reset value or the field stays reset.
		/// </summary>
		Task MakeCommonTask()
		{
			Task common = new Task(Tasks[0]);
			if (Tasks.Length > 1)
			{
				for (int i = 1; i < Tasks.Length; i++)
				{
					Task actual = Tasks[i];
					if (actual.Project != common.Project)
					{
						common.Project = Project.NullProject;
					}
					if (actual.Title != common.Title)
					{
						common.Title = "";
					}
					if (actual.IsComplete != common.IsComplete)
					{
						common.IsComplete = false;
					}
					if (actual.Star != common.Star)
					{
						common.Star = false;
					}
					if (actual.Status != common.Status)
					{
						common.Status = StatusType.None;
					}
					if (actual.Reminder != common.Reminder)
					{
						common.Reminder = ReminderType.None;
					}
					if (actual.Frequency != common.Frequency)
					{
						common.Frequency = FrequencyType.None;
					}
					if (actual.Priority != common.Priority)
					{
						common.Priority = PriorityType.Low;
					}
					if (actual.Start != common.Start)
					{
						common.Start = DateTime.MinValue;
					}
					if (actual.Due != common.Due)
					{
						common.Due = DateTime.MinValue;
					}
					if (actual.Context != common.Context)
					{
						common.Context = Context.NullContext;
					}
					if (actual.Goal != common.Goal)
					{
						common.Goal = Goal.NullGoal;
					}
					if (actual.Tag != common.Tag)
					{
						common.Tag = "";
					}
					if (actual.Note != common.Note)
					{
						common.Note = "";
					}
				}
			}
			return common;
		}

		/// <summary>
		/// Only fields whose control reports HasChanged are written, so in a multi-edit each task
		/// keeps its own values for fields the user did not touch.
		/// </summary>
		void SaveToTask(Task task)
		{
			if (_titleProperty.HasChanged)
			{
				task.Title = _titleProperty.Title;
			}
			if (_dueDateProperty.HasChanged)
			{
				task.Due = _dueDateProperty.SelectedDate;
				if (!task.HasDueDate)
				{
					task.Reminder = ReminderType.None;
				}
			}
			if (_folderProperty.HasChanged)
			{
				task.Project = (Project) _folderProperty.SelectedItem;
			}
			if (_flags.HasCompletedChanged)
			{
				task.IsComplete = _flags.Completed;
			}
			if (_flags.HasStarChanged)
			{
				task.Star = _flags.Star;
			}
			if (_statusProperty.HasChanged)
			{
				task.Status = (StatusType) _statusProperty.SelectedItem;
			}
			// HasDueDate already reflects any due date set just above, because the due date block
			// runs first.
			if (_reminderProperty.HasChanged && task.HasDueDate)
				// a deleted Due Date results in no reminder
			{
				task.Reminder = (ReminderType)_reminderProperty.SelectedItem;
			}
			if (_repeatProperty.HasChanged)
			{
				task.Frequency = (FrequencyType) _repeatProperty.SelectedItem;
			}
			if (_priorityProperty.HasChanged)
			{
				task.Priority = (PriorityType) _priorityProperty.SelectedItem;
			}
			if (_startDateProperty.HasChanged)
			{
				task.Start = _startDateProperty.SelectedDate;
			}
			if (_contextProperty.HasChanged)
			{
				task.Context = (Context) _contextProperty.SelectedItem;
			}
			if (_goalProperty.HasChanged)
			{
				task.Goal = (Goal)_goalProperty.SelectedItem;
			}
			if (_tagsProperty.HasChanged)
			{
				task.Tag = _tagsProperty.SelectedTags;
			}
			if (_noteProperty.HasChanged)
			{
				task.Note = _noteProperty.NoteText;
			}
		}

		/// <summary>
		/// Applies the same edits to every task in Tasks, one at a time.
		/// </summary>
		void SaveToMultipleTasks()
		{
			foreach (Task task in Tasks)
			{
				SaveToTask(task);
			}
		}

		/// <summary>
		/// DoubleBuffered is protected on Control, so it is set through reflection; this is skipped
		/// in a terminal server session.
		/// </summary>
		void SetDoubleBufferedControl(Control c)
		{
			if (SystemInformation.TerminalServerSession)
				return;

			System.Reflection.PropertyInfo aProp =
				typeof (Control).GetProperty(
					"DoubleBuffered",
					System.Reflection.BindingFlags.NonPublic |
					System.Reflection.BindingFlags.Instance);

			aProp.SetValue(c, true, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Basic window setup. The 1000 by 1000 client size is only a starting value, because
		/// DoLayout later sets the height from the screen size.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(1000, 1000);
			this.ControlBox = false;
			this.Padding = new System.Windows.Forms.Padding(0);
			this.Name = "TaskEditorForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Task";
			this.ResumeLayout(false);

		}
	}
}
