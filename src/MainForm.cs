/*
 * Builds and wires up the main window of a task and notebook application. The constructor creates
 * the App object and the designer controls, applies saved settings to the menus, split layouts and
 * window, and binds App.Tasks and App.Notes to the task grid and the notebook grid. It then
 * subscribes to events from the views, the two note editors, the task and note lists, App and
 * ToodleSyncManager, and registers two global hot keys. Later, list events keep the filter tree
 * counts and the task list current, and each note editor writes its text back to the selected task
 * or note when it asks to be saved. SetFonts derives the icon size, toolbar image size and
 * splitter widths from the chosen font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EldeTec.Sync;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace EldeTec
{
	public partial class MainForm : Form
	{
		#region Variables
		/// <summary>
		/// Created first in the constructor with this form as its argument; its Startup call later
		/// fills App.Tasks and App.Notes, so it must exist before anything binds to those lists.
		/// </summary>
		App app;

        /// <summary>
        /// Static, so the flag is shared by every instance in the process; it starts false and the
        /// constructor does not change it.
        /// </summary>
        public static Boolean IsActive = false;
        
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        // Can NOT be made readonly
        Boolean changingNote;
		bool loaded;
		/// <summary>
		/// Set to true at the very start of the constructor, before InitializeComponent creates the
		/// controls and before the saved layout is applied.
		/// </summary>
		bool ignoreLayoutChanges;
		PrintManager printManager;
        bool showCompleteChanging;
        private bool forceExit;
        /// <summary>
        /// Dirty flag for the task note editor; NoteTextBox_SaveRequired clears it when the text is
        /// written back to the task.
        /// </summary>
        private bool noteboxDirty;
        /// <summary>
        /// Dirty flag for the notebook editor; NotebookNoteView_SaveRequired clears it when the
        /// text is written back to the note.
        /// </summary>
        private bool notebook_NoteDirty;
        private LicenseManager licenseManager;
        private ReminderManager reminderManager;

        Task[] savedSelectedTasks;
        Note[] savedSelectedNotes;
		#endregion

		#region Controls
		private MenuStrip mainMenuStrip;
		private ToolStrip mainToolStrip;
		private SplitContainer verticalSplit;
		private TaskListView taskListView;
		private BindingSource taskBindingSource;
		private ImageList completeImages;
		private ImageList headerImages;
		private BindingSource projectsBindingSource;
		private BindingSource contextsBindingSource;
		private BindingSource frequencyBindingSource;
		private ToolStripMenuItem fileMenu;
		private ToolStripMenuItem editMenu;
		private ToolStripMenuItem viewMenu;
		private ToolStripMenuItem syncMenu;
		private ToolStripMenuItem helpMenu;
		private ToolStripButton newTaskButton;
		private ToolStripButton deleteButton;
		private ToolStripButton syncButton;
		private ToolStripButton printButton;
		private ToolStripButton helpButton;
		private ToolStripLabel userName;
		private CheckBox showCompleted;
		private FilterTreeView filterTree;
		private MyTextBox searchText;
		private PictureBox searchButton;
		private SplitContainer taskViewSplit;
		private Panel notePanel;
		private StatusStrip statusStrip;
		private ToolStripStatusLabel leftStatus;
		private ToolStripStatusLabel rightStatus;
		private ToolStripStatusLabel midStatus;
		private ToolStripMenuItem syncMenuItem;
		private ToolStripMenuItem renewSyncMenuItem;
		private CheckedToolStripMenuItem autoSyncMenuItem;
		private FontDialog fontDialog;
		private ToolStripMenuItem saveMenuItem;
		private ToolStripSeparator toolStripMenuItem6;
		private ToolStripMenuItem pageSetupMenuItem;
		private ToolStripMenuItem printMenuItem;
		private ToolStripSeparator toolStripMenuItem7;
		private ToolStripMenuItem exitMenuItem;
		private ToolStripMenuItem newTaskMenuItem;
		private ToolStripMenuItem deleteTaskMenuItem;
		private ToolStripMenuItem taskPropertiesMenuItem;
		private ToolStripSeparator toolStripMenuItem8;
		private ToolStripMenuItem helpMenuItem;
		private ToolStripMenuItem eldeTecOnlineMenuItem;
		private ToolStripSeparator toolStripMenuItem10;
		private ToolStripMenuItem checkForUpdateMenuItem;
		private ToolStripMenuItem registerEldeTecMenuItem;
		private ToolStripSeparator toolStripMenuItem11;
		private ToolStripMenuItem aboutTaskAngeMenuItem;
		private ToolStripButton fontToolStripButton;
		private ContextMenuStrip tlvContextMenu;
		private ToolStripMenuItem newTaskContextMenuItem;
		private ToolStripMenuItem deleteTaskContextMenuItem;
		private ToolStripMenuItem taskPropertiesContextMenuItem;
		private ToolStripMenuItem printPreviewMenuItem;
		private ToolStripMenuItem projectMenuItem;
		private ToolStripMenuItem newProjectMenuItem;
		private ToolStripMenuItem deleteProjectMenuItem;
		private ToolStripMenuItem renameProjectMenuItem;
		private ToolStripMenuItem contextMenuItem;
		private ToolStripMenuItem newContextMenuItem;
		private ToolStripMenuItem deleteContextMenuItem;
		private ToolStripMenuItem renameContextMenuItem;
		private ToolStripProgressBar progressBar;
		private CheckedToolStripMenuItem autoSaveMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem getProxyInfoToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem groupTasksContextMenuItem;
		private ToolStripMenuItem ungroupTaskContextMenuItem;
		private ToolStripMenuItem proxySettingsToolStripMenuItem;
		private NotifyIcon notifyIcon;
		private ContextMenuStrip notifyContextMenu;
		private ToolStripMenuItem openToolStripMenuItem;
		private ToolStripMenuItem newTaskToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem exitToolStripMenuItem;
		private CheckedToolStripMenuItem useSystemTrayToolStripMenuItem;
		private ToolStripMenuItem goToSystemTrayToolStripMenuItem;
		private ToolStripMenuItem tagToolStripMenuItem;
		private ToolStripMenuItem newTagMenuItem;
		private ToolStripMenuItem deleteTagMenuItem;
		private ToolStripMenuItem renameTagMenuItem;
		private ToolStripSeparator toolStripMenuItem4;
		private ToolStripMenuItem deleteUnusedTagsMenuItem;
		private CheckedToolStripMenuItem startWhenWindowsStartsToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem5;
		private ToolStripSeparator toolStripMenuItem9;
		private ToolStripMenuItem fontMenuItem;
		private ToolStripSeparator toolStripMenuItem12;
		private ToolStripMenuItem deleteAllCompletedTasksToolStripMenuItem;
		private CheckedToolStripMenuItem useDefaultTaskFileToolStripMenuItem;
		private ToolStripMenuItem openToolStripMenuItem1;
		private ToolStripMenuItem saveAsToolStripMenuItem;
		private CheckedToolStripMenuItem useProjectsToolStripMenuItem;
		private CheckedToolStripMenuItem useFoldersToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem13;
		private ToolStripMenuItem showHideColumnsToolStripMenuItem;
		private ToolStripMenuItem hotKeysToolStripMenuItem;
		private ToolStripStatusLabel filler;
		private CheckedToolStripMenuItem autoCollapseFilterGroupsToolStripMenuItem;
		private NoteView noteTextBox;
		private NoteBox printBox;
		private ToolStripMenuItem myFiltersToolStripMenuItem;
		private ToolStripMenuItem newFilterToolStripMenuItem;
		private ToolStripMenuItem editFilterToolStripMenuItem;
		private ToolStripMenuItem deleteFilterToolStripMenuItem;
		private ToolStripButton childButton;
		private ToolStripMenuItem newSubtaskToolStripMenuItem;
		private ToolStripMenuItem duplicateTaskToolStripMenuItem;
		private ToolStripMenuItem newSubtaskContextMenuItem1;
		private ToolStripMenuItem duplicateTaskContextMenuItem1;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private NotebookView notebookView;
		private ContextMenuStrip nbvContextMenu;
		private ToolStripMenuItem toolStripMenuItem14;
		private ToolStripMenuItem toolStripMenuItem16;
		private ToolStripMenuItem toolStripMenuItem17;
		private ToolStripMenuItem toolStripMenuItem18;
		private SplitContainer noteViewSplit;
		private NoteView notebookNoteView;
		private ToolStripButton notesBelowButton;
		private ToolStripButton notesRightButton;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator1;
		private NotebookFilterView notebookFilterView;
		private ToolStripMenuItem notebookEditMenu;
		private ToolStripMenuItem newNoteMenu;
		private ToolStripMenuItem duplicateNoteMenu;
		private ToolStripMenuItem deleteNoteMenu;
		private ToolStripMenuItem notePropertiesMenu;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem nbNewNoteMenu;
		private ToolStripMenuItem nbDuplicateNoteMenu;
		private ToolStripMenuItem nbDeleteNoteMenu;
		private ToolStripMenuItem nbNotePropertiesMenu;
		private ToolStripMenuItem nbProjectMenu;
		private ToolStripMenuItem nbNewProjectMenu;
		private ToolStripMenuItem nbRenameProjectMenu;
		private ToolStripMenuItem nbDeleteProjectMenu;
		private ToolStripMenuItem notebookViewMenu;
		private ToolStripSeparator toolStripSeparator5;
		private CheckedToolStripMenuItem nbUseProjectsMenu;
		private CheckedToolStripMenuItem nbUseFoldersMenu;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem nbShowHideColumnsMenu;
		private ToolStripMenuItem nbFontMenu;
		private ToolStripMenuItem nbNotesRightMenu;
		private ToolStripButton newNoteButton;
		private PictureBox deepSearchButton;
		private ToolStripMenuItem showNoteListToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem15;
		private ToolStripMenuItem taskListToolStripMenuItem;
		private BindingSource goalsBindingSource;
		private ToolStripMenuItem goalToolStripMenuItem;
		private ToolStripMenuItem newGoalToolStripMenuItem;
		private ToolStripMenuItem deleteGoalToolStripMenuItem;
		private ToolStripMenuItem goalPropertiesToolStripMenuItem;
		private ToolStripMenuItem renameGoalToolStripMenuItem;
		private CheckedToolStripMenuItem useGoalHierarchyToolStripMenuItem;
		private CheckedToolStripMenuItem useGoalListToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem22;
		private CheckedToolStripMenuItem instantSyncToolStripMenuItem;
		private ToolStripMenuItem archiveToolStripMenuItem;
		private ToolStripMenuItem projectArchiveToolStripMenuItem1;
		private ToolStripMenuItem goalArchiveToolStripMenuItem;
		private ToolStripMenuItem sortTasksToolStripMenuItem;
		private ToolStripMenuItem sortNotesToolStripMenuItem;
		private BindingSource noteBindingSource;
		private DataGridViewImageColumn IconImage;
		private DataGridViewTextBoxColumn NoteTitle;
		private DataGridViewComboBoxColumn NoteProject;
		private DataGridViewTextBoxColumn NoteAdded;
		private DataGridViewTextBoxColumn NoteModified;
		private ToolStripButton sortButton;
		private CheckedToolStripMenuItem useSecureConnectionToolStripMenuItem;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel searchPanel;
		private Label label1;
		private Panel panel1;
		private CheckedToolStripMenuItem showCompletedMenuItem;
		private CheckedToolStripMenuItem showNegativePriorityToolStripMenuItem;
		private CheckedToolStripMenuItem sortSubtasksMenuItem;
		private CheckedToolStripMenuItem filterSubtasksWithParentsToolStripMenuItem;
		private ToolStripMenuItem usernameToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator7;
		private CheckedToolStripMenuItem showNotePanelToolStripMenuItem;
		private ToolStripMenuItem notePanelToRightToolStripMenuItem;
		private CheckedToolStripMenuItem showFilterPanelToolStripMenuItem;
		private CheckedToolStripMenuItem nbShowFilterPanelToolStripMenuItem1;
		private CheckedToolStripMenuItem nbShowNotePanelToolStripMenuItem;
		private ToolStripButton filterToolstripButton;
		private ToolStripMenuItem showDefaultColumnsToolStripMenuItem;
		private ToolStripMenuItem showDefaultColumnsToolStripMenuItem1;
		private CheckedToolStripMenuItem showFutureStartsToolStripMenuItem;
		private PictureBox clearSearchButton;
		private DataGridViewCheckBoxColumn IsCompleted;
		private DataGridViewImageColumn Star;
		private DataGridViewImageColumn NextAction;
		private DataGridViewImageColumn Note;
		private DataGridViewTextBoxColumn Task;
		private DataGridViewComboBoxColumn Project;
		private DataGridViewComboBoxColumn Context;
		private DataGridViewTextBoxColumn StartDate;
		private DataGridViewTextBoxColumn DueDate;
		private DataGridViewImageColumn Repeat;
		private DataGridViewComboBoxColumn Frequency;
		private DataGridViewComboBoxColumn Priority;
		private DataGridViewComboBoxColumn Status;
		private DataGridViewTextBoxColumn Added;
		private DataGridViewTextBoxColumn Modified;
		private DataGridViewTextBoxColumn Completed;
		private DataGridViewImageColumn TaskIcon;
		private DataGridViewComboBoxColumn StartTime;
		private DataGridViewComboBoxColumn DueTime;
		private DataGridViewImageColumn RemindMe;
		private DataGridViewComboBoxColumn Reminder;
		private DataGridViewTextBoxColumn TaskTag;
		private DataGridViewComboBoxColumn Goal;
		private CheckedToolStripMenuItem autoColumnWidthsToolStripMenuItem;
		#endregion

		#region Properties and Keys
		public static string CurrentFilter { get; set; }

	    /// <summary>
	    /// True only while the second tab (index 1) is selected; the constructor selects index 0,
	    /// the task tab, before the view is finally chosen from settings.
	    /// </summary>
	    public bool IsNoteView
	    {
	        get { return tabControl1.SelectedIndex == 1; }
	    }
	    // Windows API call for hotkeys
        [System.Runtime.InteropServices.DllImportAttribute("user32", EntryPoint = "RegisterHotKey")]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)]
        private static extern bool RegisterHotKeyApi([System.Runtime.InteropServices.InAttribute()] System.IntPtr hWnd, int id, [System.Runtime.InteropServices.InAttribute()] int fsModifiers,
                  [System.Runtime.InteropServices.InAttribute()] System.Windows.Forms.Keys vlc);

        [System.Runtime.InteropServices.DllImportAttribute("user32", EntryPoint = "UnregisterHotKey")]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)]
        private static extern bool UnregisterHotKeyApi([System.Runtime.InteropServices.InAttribute()] System.IntPtr hWnd, int id);

        // Without user32 (Mono on Linux) global hot keys are not available and nothing is registered.
        private static bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, Keys vlc)
        {
            // Returns the API's own success flag, so a registration Windows refuses, for example a
            // combination already held by another program, also gives false; the constructor
            // ignores the result either way.
            try { return RegisterHotKeyApi(hWnd, id, fsModifiers, vlc); }
            catch (TypeLoadException) { return false; }
        }

        private static bool UnregisterHotKey(IntPtr hWnd, int id)
        {
            // Same pattern as RegisterHotKey: a missing user32 is reported as false instead of
            // throwing.
            try { return UnregisterHotKeyApi(hWnd, id); }
            catch (TypeLoadException) { return false; }
        }

        /// <summary>
        /// The two ids tell the open and new hot keys apart when a WM_HOTKEY message arrives, so
        /// they must differ from each other.
        /// </summary>
        private const int OPEN_HOT_KEY_ID = 0x0f8498c4;
        private const int NEW_HOT_KEY_ID = 0x0f8498c5;
        /// <summary>
        /// Windows message code posted to the window when a registered hot key is pressed.
        /// </summary>
        private const int WM_HOTKEY = 0x0312;


        // Windows API call 
        [DllImportAttribute("user32.dll", EntryPoint = "SetProcessDPIAware", SetLastError = true)]
		static extern bool SetProcessDPIAware();

		#endregion

		#region Constructor and OnStartup Methods
		/// <summary>
		/// Order matters here: App is created before the controls, settings are applied before data
		/// is bound, and most event handlers are attached only after the initial values are set, so
		/// that setup does not trigger them.
		/// </summary>
		public MainForm()
		{
			// Establish AppLevel Settings
			app = new App(this);
            // Set before InitializeComponent so that the controls created there take the system
            // message-box font as their ambient font, unless they set their own.
            Font = SystemFonts.MessageBoxFont;
			// Raised before the controls exist, so it already holds while the designer code and
			// the saved layout below are applied.
			ignoreLayoutChanges = true;
			InitializeComponent();

			// Register some keydown events because the control keys aren't
			// passed up on KeyPress events
			searchText.KeyDown += searchText_KeyDown;
			showCompleted.KeyDown += showCompleted_KeyDown;

			// Both grids share one header image list.
			taskListView.HeaderImages = headerImages;
            notebookView.HeaderImages = headerImages;

            // A layout setting of 0 means a horizontal split (notes below); any other value gives
            // a vertical split (notes to the right). The same rule picks the show-notes command
            // near the end of the constructor.
            taskViewSplit.Orientation = App.Settings.TaskViewLayout == 0 ? Orientation.Horizontal : Orientation.Vertical;
            noteViewSplit.Orientation = App.Settings.NotebookLayout == 0 ? Orientation.Horizontal : Orientation.Vertical;

			// Populate with initial data
			app.Startup();

			// Set initial window settings
			if (!App.Settings.MainWindowPosition.IsEmpty)
            {
                // Only the size is restored, not the location, and only when a rectangle was
                // saved; an empty one keeps the designer size.
                Size = App.Settings.MainWindowPosition.Size;
            }

			// Normal is the default, so only a saved Maximized or Minimized state is applied.
			if (App.Settings.MainWindowState != FormWindowState.Normal)
            {
                WindowState = App.Settings.MainWindowState;
            }

			// Load setting controls
			autoSaveMenuItem.Checked = App.Settings.AutoSave;
            sortSubtasksMenuItem.Checked = App.Settings.SortSubtasks;
            showCompletedMenuItem.Checked = App.Settings.ShowComplete;
			
			autoSyncMenuItem.Checked = App.Settings.AutoSync;
            instantSyncToolStripMenuItem.Checked = App.Settings.InstantSync;
            // Instant sync can only be toggled while auto sync is on.
            instantSyncToolStripMenuItem.Enabled = App.Settings.AutoSync;

    		// Ticked only when both ProAccount and AllowSSL are set; either one false leaves it
    		// unticked.
    		useSecureConnectionToolStripMenuItem.Checked = (App.Settings.ProAccount && App.Settings.AllowSSL);

			searchText.ForeColor = Color.Gray;

			// Both helpers take a hide flag, so the show settings are negated; for example
			// ShowFilterPanel true passes false and leaves the panel visible.
			HideFilterPanel(!App.Settings.ShowFilterPanel);
			HideNotePanel(!App.Settings.ShowNotePanel);

            filterTree.SetContents();
			notebookFilterView.SetContents();
			// The notebook filter view starts hidden even though it has been filled; the task
			// filter tree is the one shown at first.
			notebookFilterView.Visible = false;
			UpdateFilterDisplay();

			// The task grid gets a new BindingSource over App.Tasks, while the notebook grid is
			// bound straight to App.Notes.
			BindingSource bs = new BindingSource();
			bs.DataSource = App.Tasks;

			taskListView.DataSource = bs;
            notebookView.DataSource = App.Notes;
			taskListView.ContextMenuStrip = tlvContextMenu;
            notebookView.ContextMenuStrip = nbvContextMenu;

            // Runs before the grids are initialised, so App.Font and App.IconSize are already set
            // when Initialise is called.
            SetFonts();

            taskListView.Initialise();
		    notebookView.Initialise();
            autoColumnWidthsToolStripMenuItem.Checked = App.Settings.AutoWidths;
			// Events will be fired if we change the Tab, so just do it later
            tabControl1.SelectedIndex = 0;

            // Splitter handlers are attached only after the orientations and the saved layout are
            // set, so the setup moves above do not reach them.
            verticalSplit.SplitterMoved += verticalSplit_SplitterMoved;
            taskViewSplit.SplitterMoved += taskViewSplit_SplitterMoved;
            noteViewSplit.SplitterMoved += noteViewSplit_SplitterMoved;

			// Grid handlers are attached after the data sources are set and the grids initialised,
			// so the binding work does not fire them.
			taskListView.CurrentCellChanged += taskListView_CurrentCellChanged;
			taskListView.SelectionChanged += taskListView_SelectionChanged;
			taskListView.CellEndEdit += TaskListView_CellEndEdit;
			notebookView.CurrentCellChanged += notebookView_CurrentCellChanged;
			notebookView.SelectionChanged += notebookView_SelectionChanged;
			notebookView.CellEndEdit += NotebookView_CellEndEdit;

            // Both note editors get a matching set of handlers; only the target differs, a Task
            // for noteTextBox and a Note for notebookNoteView.
            noteTextBox.TextChanged += noteTextBox_TextChanged;
			noteTextBox.Leave += noteTextBox_Leave;
			noteTextBox.KeyDown += noteTextBox_KeyDown;
            noteTextBox.Closing += NoteTextBox_Closing;
		    noteTextBox.SaveRequired += NoteTextBox_SaveRequired;

            notebookNoteView.TextChanged += notebookNoteView_TextChanged;
			notebookNoteView.Leave += notebookNoteView_Leave;
			notebookNoteView.KeyDown += notebookNoteView_KeyDown;
            notebookNoteView.Closing += NotebookNoteView_Closing;
            notebookNoteView.SaveRequired += NotebookNoteView_SaveRequired;

            tabControl1.SelectedIndexChanged += tabControl1_SelectedIndexChanged;
			filterTree.FilterChanged += filterTree_FilterChanged;
			notebookFilterView.FilterChanged += notebookFilterView_FilterChanged;

            showNegativePriorityToolStripMenuItem.Checked = App.Settings.ShowNegative;
            showFutureStartsToolStripMenuItem.Checked = App.Settings.ShowFutureStarts;

            // With a known username, the name goes into the user menu item and the toolbar label
            // is hidden; with none, the menu item is hidden instead.
            if (!String.IsNullOrEmpty(ToodleSyncManager.Username))
            {
                userName.Text = ToodleSyncManager.Username;
                userName.Visible = false;
                usernameToolStripMenuItem.Text = ToodleSyncManager.Username;
                usernameToolStripMenuItem.Visible = true;
            }
            else
            {
                usernameToolStripMenuItem.Visible = false;
            }


            // These list events drive the count refreshes and task list refreshes in the handlers
            // below.
            App.Tasks.TaskCompleted += TaskList_TaskCompleted;
            App.Tasks.TaskAdded += Tasks_TaskAdded;
            App.Tasks.TasksEdited += Tasks_TasksEdited;
            App.Tasks.TasksDidDelete += Tasks_TasksDidDelete;

            App.Notes.NoteAdded += Notes_NoteAdded;
            App.Notes.NotesEdited += Notes_NotesEdited;
            App.Notes.NotesDidDelete += Notes_NotesDidDelete;

            // Bound lists raise ListChanged on their own changes, so these handlers also see edits
            // made through the grids.
            App.Tasks.ListChanged += Tasks_ListChanged;
            App.Notes.ListChanged += Notes_ListChanged;

			App.ReadCompleted += App_ReadCompleted;
            App.SaveStarting += App_SaveStarting;
            
            // These are static events on ToodleSyncManager, so the handlers stay attached for the
            // life of the process unless they are removed.
            EldeTec.Sync.ToodleSyncManager.SyncStarting += ToodleSyncManager_SyncStarting;
            EldeTec.Sync.ToodleSyncManager.ProgressChanged += ToodleSyncManager_ProgressChanged;
            EldeTec.Sync.ToodleSyncManager.SyncComplete += ToodleSyncManager_SyncComplete;
		    // Called once the sync handlers are attached, so the first status shown matches the
		    // current sync state.
		    UpdateSyncStatus();
            App.DateChanged += App_DateChanged;

			licenseManager = new LicenseManager();


            // The notify icon is handed over before Initialise runs, so the reminder manager has
            // it from the start.
            reminderManager = new ReminderManager
            {
                Icon = notifyIcon
            };

		    reminderManager.Initialise();

            useSystemTrayToolStripMenuItem.Checked = App.Settings.UseSystemTray;

            // Any exception from reading the startup setting hides the menu item, so the window
            // still opens when that setting cannot be read.
            try
            {
                startWhenWindowsStartsToolStripMenuItem.Checked = App.RunAtWinStartup;
            }
            catch
            {
                startWhenWindowsStartsToolStripMenuItem.Visible = false;
            }

		    // Exactly one of the two commands runs, chosen by UseProjects; both get false.
		    if (App.Settings.UseProjects)
		    {
		        UseProjectsCommand(false);
		    }
		    else
		    {
		        UseFoldersCommand(false);
            }

            // ShowNotebook picks the starting view, and the layout setting that belongs to that
            // view decides between notes below (0) and notes to the right.
            if (App.Settings.ShowNotebook)
            {
                SetNoteView();
                UpdateCounts();
                if (App.Settings.ShowNotePanel)
                {
                    if (App.Settings.NotebookLayout == 0)
                    {
                        ShowNotesBelowCommand();
                    }
                    else
                    {
                        ShowNotesToRightCommand();
                    }
                }
            }
            else
            {
                SetTaskView();
                UpdateCounts();
                if (App.Settings.ShowNotePanel)
                {
                    if (App.Settings.TaskViewLayout == 0)
                    {
                        ShowNotesBelowCommand();
                    }
                    else
                    {
                        ShowNotesToRightCommand();
                    }
                }
            }

            // The caption is set after the view is chosen, so it reflects the starting view.
            SetCaption();

            // Reading Handle creates the window handle if it does not exist yet. Both results are
            // ignored, so a key that cannot be registered just leaves that hot key inactive.
            RegisterHotKey(Handle, OPEN_HOT_KEY_ID, App.Settings.OpenHotKeyMods, App.Settings.OpenHotKeyCode);
            RegisterHotKey(Handle, NEW_HOT_KEY_ID, App.Settings.NewHotKeyMods, App.Settings.NewHotKeyCode);

            // The tooltip object is local and is not kept in a field.
            var toolTip1 = new ToolTip();
            toolTip1.SetToolTip(searchButton, "Search");
            toolTip1.SetToolTip(deepSearchButton, "Deep Search");
            toolTip1.SetToolTip(clearSearchButton, "Clear");

			Trace.WriteLine("Mainform Constructor finished");
		}

	    /// <summary>
	    /// Runs when App reports a date change. The current selection is saved first because
	    /// RefreshFilter, Regroup and ResetBindings rebuild the bound list. After the refresh the
	    /// same Task objects are selected again, and any task the new filter drops simply stays
	    /// unselected. The filter tree counts are refreshed last, once the filter has been applied
	    /// again.
	    /// </summary>
	    private void App_DateChanged(object sender, EventArgs e)
	    {
		    // We need to reapply the filter because now otherwise out of range tasks might be included
		    Task[] savedTasks = taskListView.SelectedTasks;
            App.Tasks.RefreshFilter(true);
            App.Tasks.Regroup();
            App.Tasks.ResetBindings();
            taskListView.Refresh();
            taskListView.SelectedTasks = savedTasks;

		    filterTree.RefreshNodeCounts();
	    }



	    /// <summary>
	    /// The dirty flag is cleared first, so it ends up false even when no note is current. The
	    /// text is copied into the Note and saved through App.Notes only when CurrentObject is a
	    /// Note; a null or other object leaves everything unchanged.
	    /// </summary>
	    private void NotebookNoteView_SaveRequired(object sender, EventArgs e)
	    {
	        notebook_NoteDirty = false;
	        Note note;
	        if ((note = notebookNoteView.CurrentObject as Note) != null)
	        {
	            note.Text = notebookNoteView.Text;
	            App.Notes.OnNoteEdited(note);
	        }
	    }

	    /// <summary>
	    /// Same pattern as the notebook handler, but the editor text goes into the current Task's
	    /// Note property and the task is saved through App.Tasks.OnTaskEdited.
	    /// </summary>
	    private void NoteTextBox_SaveRequired(object sender, EventArgs e)
	    {
	        noteboxDirty = false;
	        Task item;
	        if ((item = noteTextBox.CurrentObject as Task) != null)
	        {
	            item.Note = noteTextBox.Text;
	            App.Tasks.OnTaskEdited(item);
	        }
	    }


	    /// <summary>
	    /// Note deletes, edits and adds all refresh the notebook filter counts, since any of them
	    /// can move a note between filter groups.
	    /// </summary>
	    private void Notes_NotesDidDelete(object sender, EventArgs e)
	    {
	        notebookFilterView.RefreshNodeCounts();
	    }

	    private void Notes_NotesEdited(object sender, NotesEventArgs e)
	    {
	        notebookFilterView.RefreshNodeCounts();
	    }

	    private void Notes_NoteAdded(object sender, NoteEventArgs e)
	    {
	        notebookFilterView.RefreshNodeCounts();
	    }

	    void Tasks_TasksDidDelete(object sender, EventArgs e)
		{
		    filterTree.RefreshNodeCounts();
		}

		/// <summary>
		/// EndEdit closes any open cell edit before the list is refreshed, so the refresh does not
		/// run while a grid editor is still active.
		/// </summary>
		void Tasks_TasksEdited(object sender, TasksEventArgs e)
		{
            taskListView.EndEdit();
            
			filterTree.RefreshNodeCounts();
			// Passes null because edits touch several tasks and none is singled out.
			RefreshTaskList(null);
		}

		void Tasks_TaskAdded(object sender, TaskEventArgs e)
		{
			filterTree.RefreshNodeCounts();
            // An added task is passed along so RefreshTaskList can act on that task in particular.
            RefreshTaskList(e.Task);
		}

		/// <summary>
		/// A completed task changes which filters count it, so only the counts are refreshed here.
		/// </summary>
		void TaskList_TaskCompleted(object sender, EventArgs e)
		{
			filterTree.RefreshNodeCounts();
		}

		void NotebookView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
		}

		void TaskListView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
		}
       

        /// <summary>
        /// Closing either note editor hides the note panel.
        /// </summary>
        void NoteTextBox_Closing(object sender, EventArgs e)
        {
            HideNotePanel(true);
        }

        void NotebookNoteView_Closing(object sender, EventArgs e)
        {
            HideNotePanel(true);
        }

        /// <summary>
        /// Uses the saved font only when both a positive size and a family name are stored;
        /// otherwise the form's own font is used. The icon side is 80% of the font's line height,
        /// rounded down by integer division, with a minimum of 24: a height of 40 gives 32, 37
        /// gives 29 (2960/100), and 20 gives 16, which is raised to 24. That one value sizes the
        /// toolbar and menu images, the three search buttons and the splitter widths.
        /// </summary>
        private void SetFonts()
        {
            Font font1;
            if (App.Settings.FontSize > 0 && !String.IsNullOrEmpty(App.Settings.FontFamily))
            {
                font1 = new Font(App.Settings.FontFamily, App.Settings.FontSize, App.Settings.FontStyle1, GraphicsUnit.Point);
            }
            else
            {
                font1 = Font;
            }
            int height = (80 * font1.Height) / 100;
            if (height < 24) height = 24;
            App.IconSize = new Size(height, height);
            // The computed height is also written back into the settings.
            App.Settings.IconHeight = App.IconSize.Height;

            App.Font = font1;

            mainToolStrip.ImageScalingSize = new Size(height, height);
            mainMenuStrip.ImageScalingSize = new Size(height, height);
            Size s = App.IconSize;

            searchButton.Size = s;
            deepSearchButton.Size = s;
            clearSearchButton.Size = s;

            // App.SetFontsIn is given the new font along with statusStrip, and the grid cell
            // styles are then set directly.
            App.SetFontsIn(this, font1, statusStrip);
            // Mono's grids copy their font into the cell style only once, when they are made.
            taskListView.DefaultCellStyle.Font = font1;
            notebookView.DefaultCellStyle.Font = font1;
            // The splitters are made as wide as the icons, so they grow with the font.
            verticalSplit.SplitterWidth = height;
            taskViewSplit.SplitterWidth = height;
            noteViewSplit.SplitterWidth = height;
        }

		#endregion
	}
}
