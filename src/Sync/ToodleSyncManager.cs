/*
 * Keeps the app's local contexts, projects (Toodledo folders), goals, tasks and notes in step with
 * a Toodledo account. Init subscribes to the App lists' change events, and the handlers record the
 * IDs of added, edited and deleted items in per-kind tracking lists, while the shared static
 * counter _ignoreChangeEvents mutes those handlers during the manager's own writes. Sync or Resync
 * prepares the static Session, signs in when needed, then runs worker_DoWork, which calls DoSync.
 * DoSync either matches every item by ID or title (resync) or, incrementally, handles only the
 * kinds whose server edit time is after _lastSync or whose tracking lists are non-empty. Each
 * incremental pass sends local deletes, then adds, then edits, pulls server changes, and clears
 * its tracking lists at the end. Progress text and completion go out through static events, and
 * SyncComplete reports whether local data was changed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net;

using EldeTec.Net.Toodledo;
using EldeTec.Forms;

#endregion Using Directives

namespace EldeTec.Sync
{
	public class ToodleSyncManager
	{
		#region Delegates
		public delegate void SyncStartingHandler( object sender , EventArgs e );
		public delegate void SyncCompleteHandler( object sender , SyncEventArgs e );
		public delegate void UsernameChangedHandler(object sender, EventArgs e);
		#endregion

		/// <summary>
		/// One Toodledo session is shared by every instance. StartSession loads its app identity,
		/// tokens, user ID and password from settings only on first use, while the account methods
		/// set Email and Password after a successful lookup.
		/// </summary>
		private static readonly Toodledo	Session = new Toodledo();
		/// <summary>
		/// Static, so each new manager replaces the worker of the previous one. Its ReportProgress
		/// calls carry _status out through worker_ProgressChanged to the static ProgressChanged
		/// event.
		/// </summary>
		private static BackgroundWorker		_worker;	

		/// <summary>
		/// Server snapshots taken at the start of each context, folder and goal pass. FindContext,
		/// FindFolder and FindGoal search them, and the sync passes compare local items against
		/// them.
		/// </summary>
		static IEnumerable<Net.Toodledo.Context>	_toodleContexts;
		static IEnumerable<Net.Toodledo.Folder>		_toodleProjects;
		static IEnumerable<Net.Toodledo.Goal>		_toodleGoals;
		/// <summary>
		/// While true, HandleSyncError shows no dialogs and returns false, and batch errors are not
		/// reported. Sync sets it, and OnSyncComplete clears it after every run.
		/// </summary>
		private bool 						_autoSyncing		= false;
		private bool 						_addingTask = false;

		/// <summary>
		/// StartSession clears this flag. Every pass that inserts, removes or overwrites local
		/// items sets it. It decides whether the lists are re-sorted, and OnSyncComplete hands it
		/// to subscribers through SyncEventArgs.
		/// </summary>
		private bool						_hasChangedLocalData	= false;	// if Toodeldo has changed or	
																			// added data locally that 
																			// needs to be loaded to TA
																			// need sto do a sort

		static int							_ignoreChangeEvents		= 0;

		/// <summary>
		/// These hold the account's last-change times, converted from Unix timestamps as UTC in
		/// DoSync. Each is compared with _lastSync to decide whether a kind needs a pass and
		/// whether changed or deleted items must be fetched.
		/// </summary>
		private DateTime					_lastTaskEdit;
		private DateTime					_lastTaskDelete;
		private DateTime					_lastFolderEdit;
		private DateTime					_lastContextEdit;
		private DateTime					_lastGoalEdit;
		private DateTime					_lastNoteEdit;
		private DateTime					_lastNoteDelete;
		static private string				_username;
		static private string				_password;
		static private bool					_rememberPassword		= true;
		/// <summary>
		/// Starts at DateTime.MinValue, so the first incremental sync treats every server change
		/// time as newer. worker_DoWork sets it to DateTime.UtcNow only after DoSync succeeds,
		/// which keeps it in the same UTC terms as the account times.
		/// </summary>
		private DateTime					_lastSync;

		/// <summary>
		/// Each kind has added, deleted and edited lists of item IDs. A negative ID marks an item
		/// that has never been uploaded, and a positive one is a server ID. The change handlers
		/// only put an ID into edited when it is in neither edited nor added, because an item that
		/// is still waiting to be added goes up with its latest state anyway.
		/// </summary>
		private List<int>					_addedContexts;
		private List<int>					_deletedContexts;
		private List<int>					_editedContexts;

		private List<int>					_addedProjects;
		private List<int>					_deletedProjects;
		private List<int>					_editedProjects;

		private List<int>					_addedGoals;
		private List<int>					_deletedGoals;
		private List<int>					_editedGoals;

		private List<int>					_addedTasks;
		private List<int>					_deletedTasks;
		private List<int>					_editedTasks;

		private List<int>					_addedNotes;
		private List<int>					_deletedNotes;
		private List<int>					_editedNotes;

	   	/// <summary>
	   	/// This is the text that goes with each progress report. Every stage sets it before calling
	   	/// ReportProgress, so subscribers read Status inside their ProgressChanged handler.
	   	/// </summary>
	   	private static string				_status;
		/// <summary>
		/// These services are created on first use with Session.Key. Each later pass only refreshes
		/// their Key, because the session can renew its token between syncs.
		/// </summary>
		private TaskDataService				_tds;
		private NoteDataService				_nds;

		#region Events
		/// <summary>
		/// The events are static, so the UI can subscribe without holding the manager.
		/// ProgressChanged is raised through worker_ProgressChanged, and SyncStarting and
		/// SyncComplete through the protected On methods.
		/// </summary>
		public static event SyncStartingHandler	SyncStarting;
		public static event SyncCompleteHandler	SyncComplete;
		public static event ProgressChangedEventHandler	ProgressChanged;
		public static event UsernameChangedHandler UsernameChanged;
		#endregion

		#region Getters and Setters
		/// <summary>
		/// The value is a counter, not a flag. Muted writes do ++ before and -- after, so nested
		/// mutes unwind correctly, and every ListChanged and Removing handler that checks it does
		/// nothing while it is above zero. Sync and Resync set it to 1 directly, and OnSyncStarting
		/// and OnSyncComplete force it back to 0.
		/// </summary>
		public static int IgnoreChangeEvents
		{
			get { return _ignoreChangeEvents; }
			set { _ignoreChangeEvents = value; }
		}

		public static string Username
		{
			get { return _username; }
		}

		public static string Password
		{
			get { return _password; }
		}

		/// <summary>
		/// True only when a username is known and a task, project or context list holds something.
		/// The goal and note lists are not consulted here, so goal or note changes alone leave this
		/// false.
		/// </summary>
		public bool NeedsToSync
		{
			get { return 
				!string.IsNullOrEmpty(_username) && (
				_addedTasks.Count > 0 ||
				_deletedTasks.Count > 0 ||
				_editedTasks.Count > 0 ||
				_addedProjects.Count > 0 ||
				_deletedProjects.Count > 0 ||
				_editedProjects.Count > 0 ||
				_addedContexts.Count > 0 ||
				_deletedContexts.Count > 0 ||
				_editedContexts.Count > 0
				);
			}
		}

		/// <summary>
		/// A caller can restore a saved time here. Incremental passes then fetch only server
		/// changes made after it.
		/// </summary>
		public DateTime LastSync
		{
			get { return _lastSync; }
			set { _lastSync = value; }
		}

		/// <summary>
		/// The list setters swap the instance that the change handlers write to. A list assigned
		/// here is used as-is by the next sync, and each pass clears it when the pass ends.
		/// </summary>
		public List<int> AddedContexts
		{
			get { return _addedContexts; }
			set { _addedContexts = value; }
		}

		public List<int> DeletedContexts
		{
			get { return _deletedContexts; }
			set { _deletedContexts = value; }
		}

		public List<int> EditedContexts
		{
			get { return _editedContexts; }
			set { _editedContexts = value; }
		}

		public List<int> AddedProjects
		{
			get { return _addedProjects; }
			set { _addedProjects = value; }
		}

		public List<int> DeletedProjects
		{
			get { return _deletedProjects; }
			set { _deletedProjects = value; }
		}

		public List<int> EditedProjects
		{
			get { return _editedProjects; }
			set { _editedProjects = value; }
		}

		public List<int> AddedGoals
		{
			get { return _addedGoals; }
			set { _addedGoals = value; }
		}

		public List<int> DeletedGoals
		{
			get { return _deletedGoals; }
			set { _deletedGoals = value; }
		}

		public List<int> EditedGoals
		{
			get { return _editedGoals; }
			set { _editedGoals = value; }
		}

		public List<int> AddedTasks
		{
			get { return _addedTasks; }
			set { _addedTasks = value; }
		}

		public List<int> DeletedTasks
		{
			get { return _deletedTasks; }
			set { _deletedTasks = value; }
		}

		public List<int> EditedTasks
		{
			get { return _editedTasks; }
			set { _editedTasks = value; }
		}

		public List<int> AddedNotes
		{
			get { return _addedNotes; }
			set { _addedNotes = value; }
		}

		public List<int> DeletedNotes
		{
			get { return _deletedNotes; }
			set { _deletedNotes = value; }
		}

		public List<int> EditedNotes
		{
			get { return _editedNotes; }
			set { _editedNotes = value; }
		}

		public static string Status
		{
			get { return _status; }
		}

		#endregion

		#region Constructors
		/// <summary>
		/// The constructor creates empty tracking lists and wires up the worker. It does not
		/// subscribe to the App lists, so nothing is tracked until Init is called.
		/// </summary>
		public ToodleSyncManager()
		{
			#region New Tracking Lists
			_addedContexts = new List<int>();
			_deletedContexts = new List<int>();
			_editedContexts = new List<int>();

			_addedProjects = new List<int>();
			_deletedProjects = new List<int>();
			_editedProjects = new List<int>();

			_addedGoals = new List<int>();
			_deletedGoals = new List<int>();
			_editedGoals = new List<int>();

			_addedTasks = new List<int>();
			_deletedTasks = new List<int>();
			_editedTasks = new List<int>();

			_addedNotes = new List<int>();
			_deletedNotes = new List<int>();
			_editedNotes = new List<int>();
			#endregion

			_worker = new BackgroundWorker();
			// Progress reporting is switched on a few lines below. Cancellation is enabled, but no
			// call in this class checks for it.
			_worker.WorkerSupportsCancellation = true;
			
			_worker.RunWorkerCompleted	+= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
			_worker.DoWork				+= new DoWorkEventHandler(worker_DoWork);
			_worker.ProgressChanged		+= new ProgressChangedEventHandler(worker_ProgressChanged);
			_worker.WorkerReportsProgress = true;

			_status = "";
			_ignoreChangeEvents = 0;

			// Only the username comes from settings here. The password and session values are
			// loaded later, by StartSession and the account methods.
			_username = App.Settings.ToodledoUsername;
			_lastSync = DateTime.MinValue;
		}

		/// <summary>
		/// Call this once, after App's lists exist. Each call adds another set of handlers, so
		/// every change would then be handled once per call.
		/// </summary>
		public void Init()
		{
			// Set event handlers for ignore change lists
			App.Tasks.ListChanged		+= new System.ComponentModel.ListChangedEventHandler(Tasks_ListChanged);
			App.Tasks.Removing			+= new ListChangedEventHandler(Tasks_Removing);
			App.Projects.ListChanged	+= new ListChangedEventHandler(Projects_ListChanged);
			App.Projects.Removing		+= new ListChangedEventHandler(Projects_Removing);
			App.Contexts.ListChanged	+= new ListChangedEventHandler(Contexts_ListChanged);
			App.Contexts.Removing		+= new ListChangedEventHandler(Contexts_Removing);
			App.Notes.ListChanged	+= new ListChangedEventHandler(Notes_ListChanged);
			App.Notes.Removing		+= new ListChangedEventHandler(Notes_Removing);
			App.Goals.ListChanged		+= new ListChangedEventHandler(Goals_ListChanged);
			App.Goals.Removing			+= new ListChangedEventHandler(Goals_Removing);

			// The typed task and note events feed the same tracking lists as the ListChanged and
			// Removing handlers. Their IndexOf checks keep one ID from being recorded twice when
			// both paths fire for the same change.
			App.Tasks.TaskCompleted		+= new EventHandler<TaskEventArgs>(TaskList_TaskCompleted);
			App.Tasks.TaskAdded			+= new EventHandler<TaskEventArgs>(Tasks_TaskAdded);
			App.Tasks.TasksEdited		+= new EventHandler<TasksEventArgs>(Tasks_TasksEdited);
			App.Tasks.TasksWillDelete	+= new EventHandler<TasksEventArgs>(Tasks_TasksWillDelete);

			App.TagManager.TagChanged += new TagEventHandler(TagManager_TagChanged);

			App.Notes.NoteAdded		+= new EventHandler<NoteEventArgs>(Notes_NoteAdded);
			App.Notes.NotesEdited	+= new EventHandler<NotesEventArgs>(Notes_NotesEdited);
			App.Notes.NotesWillDelete += new EventHandler<NotesEventArgs>(Notes_NotesWillDelete);
		}
		#endregion

		#region Catch TagsChaged event and add tasks to edited list
		/// <summary>
		/// When a tag changes, every task that carries it counts as edited, so it is uploaded on
		/// the next incremental sync. A null TasksChanged means no task was affected.
		/// </summary>
		private void TagManager_TagChanged(object sender, TagEventArgs e)
		{
			if (e.TasksChanged != null)
			{
				foreach (Task t in e.TasksChanged)
				{
					OnTaskEdited(t);
				}
			}
		}
		#endregion
																			
		#region Notes change methods
		/// <summary>
		/// This runs before the note leaves the list, so its ID is still readable. The ID is
		/// recorded only once.
		/// </summary>
		private void OnNoteWillDelete(Note n)
		{
			if (_deletedNotes.IndexOf(n.ID) < 0)
			{
				_deletedNotes.Add(n.ID);
			}
		}

		private void Notes_NotesWillDelete(object sender, NotesEventArgs e)
		{
			foreach (Note n in e.Notes)
			{
				OnNoteWillDelete(n);
			}
		}

		/// <summary>
		/// The Modified stamp is written inside a muted window, so it cannot re-enter
		/// Notes_ListChanged as a second edit. The stamp matters later: ResyncNotes and SyncNotes
		/// compare it with the server's time to choose the winning copy.
		/// </summary>
		private void OnNoteEdited(Note n)
		{
			_ignoreChangeEvents++;
			n.Modified = DateTime.Now;
			_ignoreChangeEvents--;

			if (_editedNotes.IndexOf(n.ID) < 0 && _addedNotes.IndexOf(n.ID) < 0)
			{
				_editedNotes.Add(n.ID);
			}
		}

		private void Notes_NotesEdited(object sender, NotesEventArgs e)
		{
			foreach (Note n in e.Notes)
			{
				OnNoteEdited(n);
			}
		}

		private void Notes_NoteAdded(object sender, NoteEventArgs e)
		{
			// the Notes_ListChanged method might already have performed the add
			Note n = e.Note;

			// The added list is checked as well as edited, because Notes_ListChanged may already
			// have recorded the same note. A note whose ID is already marked edited is not also
			// marked added.
			_ignoreChangeEvents++;
			if (_editedNotes.IndexOf(n.ID) < 0 && _addedNotes.IndexOf(n.ID) < 0)
			{
				_addedNotes.Add(n.ID);
			}
			_ignoreChangeEvents--;
		}
		#endregion

		#region Tasks change methods
		/// <summary>
		/// This runs before the task leaves the list. Duplicate IDs are skipped, and SyncTasks
		/// sends the whole list in one DeleteTasks call.
		/// </summary>
		private void OnTaskWillDelete(Task t)
		{
			if (_deletedTasks.IndexOf(t.ID) < 0)
			{
				_deletedTasks.Add(t.ID);
			}
		}

		private void Tasks_TasksWillDelete(object sender, TasksEventArgs e)
		{
			foreach (Task t in e.Tasks)
			{
				OnTaskWillDelete(t);
			}
		}

		/// <summary>
		/// Modified is stamped with local time while muted, so the write does not raise another
		/// recorded edit. SyncTasks compares this stamp with the server copy's time, and
		/// ResyncTasks compares it with the server time plus 60 seconds. A task still waiting to be
		/// added is not also marked edited.
		/// </summary>
		private void OnTaskEdited(Task t)
		{
			_ignoreChangeEvents++;
			t.Modified = DateTime.Now;
			_ignoreChangeEvents--;
			if (_editedTasks.IndexOf(t.ID) < 0 && _addedTasks.IndexOf(t.ID) < 0)
			{
				_editedTasks.Add(t.ID);
			}
		}

		private void Tasks_TasksEdited(object sender, TasksEventArgs e)
		{
			foreach (Task t in e.Tasks)
			{
				OnTaskEdited(t);
			}
		}

		/// <summary>
		/// Any ID already present in either list is left alone. This avoids a double entry when
		/// Tasks_ListChanged has handled the same add first.
		/// </summary>
		private void Tasks_TaskAdded(object sender, TaskEventArgs e)
		{
			// the Tasks_ListChanged method might already have performed the add
			Task t = e.Task;

			_ignoreChangeEvents++;
			if (_editedTasks.IndexOf(t.ID) < 0 && _addedTasks.IndexOf(t.ID) < 0)
			{
				_addedTasks.Add(t.ID);
			}
			_ignoreChangeEvents--;
		}

		/// <summary>
		/// Completing a task is treated as an edit, so the completion stamp reaches the server on
		/// the next sync.
		/// </summary>
		private void TaskList_TaskCompleted(object sender, TaskEventArgs e)
		{
			OnTaskEdited(e.Task);
		}
		#endregion

		#region Goals change methods
		/// <summary>
		/// The handler runs before removal, so e.NewIndex still points at the goal. A goal still in
		/// the added list has never been uploaded, so dropping it there cancels the upload and no
		/// delete is queued. Any other goal is queued for deletion, and a pending edit is discarded
		/// either way. This handler does not check _ignoreChangeEvents.
		/// </summary>
		private void Goals_Removing(object sender, ListChangedEventArgs e)
		{
			Goal c = App.Goals[e.NewIndex];
			// Only track if a goal has been deleted if has been synced to Toodledo
			// i.e. its ID is greater 0
			if (_addedGoals.IndexOf(c.ID) >= 0 )
			{
				_addedGoals.Remove(c.ID);
			}
			else
			{
				_deletedGoals.Add(c.ID);
			}

			if (_editedGoals.IndexOf(c.ID) >= 0)
			{
				_editedGoals.Remove(c.ID);
			}
		}

		/// <summary>
		/// Only ItemAdded and ItemChanged are handled; other change types such as resets and moves
		/// record nothing. A goal that changes while it waits to be uploaded stays only in the
		/// added list.
		/// </summary>
		private void Goals_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (_ignoreChangeEvents > 0)
				return;

			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					Goal cAdded = App.Goals[e.NewIndex];
					_ignoreChangeEvents++;
					_addedGoals.Add(cAdded.ID);
					_ignoreChangeEvents--;
					break;

				case ListChangedType.ItemChanged:
					Goal cChanged = App.Goals[e.NewIndex];
					if (
						_editedGoals.IndexOf(cChanged.ID) < 0 &&
						_addedGoals.IndexOf(cChanged.ID) < 0)
					{
						_editedGoals.Add(cChanged.ID);
					}
					break;
			}
		}
		#endregion

		#region Notes change methods
		/// <summary>
		/// The handler is skipped while muted, so removals made by the sync itself, such as
		/// applying server deletes in SyncNotes, are not sent back to the server as deletes.
		/// </summary>
		private void Notes_Removing(object sender, ListChangedEventArgs e)
		{
			if (_ignoreChangeEvents > 0)
				return;
			Note c = App.Notes[e.NewIndex];
			_deletedNotes.Add( c.ID );
		}

		/// <summary>
		/// An added note is recorded unconditionally here. A changed note first gets a fresh
		/// Modified stamp while muted, and is marked edited only if it is not already edited or
		/// waiting to be added.
		/// </summary>
		private void Notes_ListChanged( object sender , ListChangedEventArgs e )
		{
			Trace.WriteLine("ToodledoSyncManager notes list changed:");
			if ( _ignoreChangeEvents > 0 )
				return;

			switch ( e.ListChangedType )
			{
				case ListChangedType.ItemAdded:
					Note cAdded = App.Notes[ e.NewIndex ];
					Trace.WriteLine("note " + cAdded.Title + " added");
					_ignoreChangeEvents++;
					_addedNotes.Add( cAdded.ID );
					_ignoreChangeEvents--;
					break;

				case ListChangedType.ItemChanged:
					Note cChanged = App.Notes[ e.NewIndex ];
					Trace.WriteLine("note " + cChanged.Title + " changed");
					_ignoreChangeEvents++;
					cChanged.Modified = DateTime.Now;
					_ignoreChangeEvents--;
					if ( 
						_editedNotes.IndexOf( cChanged.ID ) < 0 && 
						_addedNotes.IndexOf( cChanged.ID )  < 0
						)
					{
						_editedNotes.Add( cChanged.ID );
					}
					break;
			}
		}
		#endregion

		#region Contexts change methods
		/// <summary>
		/// This follows the same rules as the goal handler: a new context is queued as an add, and
		/// a changed one is queued as an edit unless it is already queued.
		/// </summary>
		void Contexts_ListChanged( object sender , ListChangedEventArgs e )
		{
			if ( _ignoreChangeEvents > 0 )
				return;
			
			switch ( e.ListChangedType )
			{
				case ListChangedType.ItemAdded:
					Context cAdded = App.Contexts[ e.NewIndex ];
					_ignoreChangeEvents++;
					_addedContexts.Add( cAdded.ID );
					_ignoreChangeEvents--;
					break;

				case ListChangedType.ItemChanged:
					Context cChanged = App.Contexts[ e.NewIndex ];
					if ( 
						_editedContexts.IndexOf( cChanged.ID ) < 0 && 
						_addedContexts.IndexOf( cChanged.ID ) < 0 )
					{
						_editedContexts.Add( cChanged.ID );
					}
					break;
			}
		}

		/// <summary>
		/// A context that has never been uploaded only has its pending add cancelled. Any other
		/// context is queued for deletion, and SyncContexts later sends only the positive IDs from
		/// that queue.
		/// </summary>
		void Contexts_Removing( object sender , ListChangedEventArgs e )
		{
			Context c = App.Contexts[ e.NewIndex ];
			// Only track if a folder has been deleted if has been synced to Toodledo
			// i.e. its ID is greater 0
			if (_addedContexts.IndexOf(c.ID) >= 0)
			{
				_addedContexts.Remove(c.ID);
			}
			else
			{
				_deletedContexts.Add(c.ID);
			}

			if (_editedContexts.IndexOf(c.ID) >= 0 )
				_editedContexts.Remove(c.ID);
		}
		#endregion

		#region Folders and Projects change methods
		/// <summary>
		/// Folders are tracked under the project lists, with the same add and edit rules as
		/// contexts and goals.
		/// </summary>
		void Projects_ListChanged( object sender , ListChangedEventArgs e )
		{
			if ( _ignoreChangeEvents > 0 )
				return;
			
			switch ( e.ListChangedType )
			{
				case ListChangedType.ItemAdded:
					Project cAdded = App.Projects[ e.NewIndex ];
					_ignoreChangeEvents++;
					_addedProjects.Add( cAdded.ID );
					_ignoreChangeEvents--;
					break;

				case ListChangedType.ItemChanged:
					Project cChanged = App.Projects[ e.NewIndex ];
					if ( 
						_editedProjects.IndexOf( cChanged.ID ) < 0 && 
						_addedProjects.IndexOf( cChanged.ID ) < 0 )
					{
						_editedProjects.Add( cChanged.ID );
					}
					break;
			}
		}

		/// <summary>
		/// The rules match Contexts_Removing: a project still waiting to upload is simply dropped
		/// from the added list, and any other project is queued for deletion and loses a pending
		/// edit. The check runs before removal, while e.NewIndex is still valid.
		/// </summary>
		void Projects_Removing( object sender , ListChangedEventArgs e )
		{
			Project c = App.Projects[ e.NewIndex ];

			// Only track if a folder has been deleted if has been synced to Toodledo
			// i.e. its ID is greater 0
			if ( _addedProjects.IndexOf( c.ID ) >= 0 )
			{
				_addedProjects.Remove( c.ID );
			}
			else
			{
				_deletedProjects.Add( c.ID );
			}

			if ( _editedProjects.IndexOf( c.ID ) >= 0 )
				_editedProjects.Remove( c.ID );
		}
		#endregion

		#region Tasks based event handlers
		/// <summary>
		/// Tasks are handled like the other kinds, except that a changed task is stamped with a new
		/// Modified time before it is recorded.
		/// </summary>
		void Tasks_ListChanged( object sender , ListChangedEventArgs e )
		{
			Trace.WriteLine("ToodledoSyncManager tasks list changed");
			if ( _ignoreChangeEvents > 0 )
				return;

			switch ( e.ListChangedType )
			{
				case ListChangedType.ItemAdded:
					Task cAdded = App.Tasks[ e.NewIndex ];
					_ignoreChangeEvents++;
					_addedTasks.Add( cAdded.ID );
					_ignoreChangeEvents--;
					break;

				case ListChangedType.ItemChanged:
					// A change to the Modified property alone is not recorded as an edit. This
					// test is skipped only for a ParentID change while _addingTask is true.
					if (!_addingTask ||
						e.PropertyDescriptor.DisplayName != "ParentID")
					{
						if (_ignoreChangeEvents > 0)
							return;
						if (e.PropertyDescriptor.DisplayName == "Modified")
							return;
					}
					Task cChanged = App.Tasks[ e.NewIndex ];
					_ignoreChangeEvents++;
					cChanged.Modified = DateTime.Now;
					_ignoreChangeEvents--;

					if ( 
						_editedTasks.IndexOf( cChanged.ID ) < 0 && 
						_addedTasks.IndexOf( cChanged.ID )  < 0
						)
					{
						_editedTasks.Add( cChanged.ID );
					}
					break;
			}
		}

		/// <summary>
		/// Muted like Notes_Removing, so tasks removed while applying server deletes are not queued
		/// as local deletes. No duplicate check is made here.
		/// </summary>
		void Tasks_Removing( object sender , ListChangedEventArgs e )
		{
			if ( _ignoreChangeEvents > 0 )
				return;
			Task c = App.Tasks[ e.NewIndex ];
			_deletedTasks.Add( c.ID );
		}
		#endregion

		#region Sync manager public commands
		/// <summary>
		/// Resync forces a full two-way match. It always shows the login dialog through
		/// ResetAccountDetails, runs the resync branch of DoSync on the calling thread, and then
		/// stores any new session values. If the worker is busy, it stops after the first progress
		/// report.
		/// </summary>
		public void Resync()
		{
			_status = "Signing in to Toodledo account";
			_worker.ReportProgress( 0 );

			if ( _worker.IsBusy )
			{
				MessageForm.Show( "Sync is already running. Please try again later" , "EldeTec" , MessageBoxButtons.OK , MessageBoxIcon.Exclamation , false );
				return;
			}

			StartSession();

			if ( ResetAccountDetails() == false )
				return;

			// Handlers stay muted from here until DoSync's OnSyncStarting resets the counter to 0.
			// If the Internet check fails first, OnSyncComplete resets it instead.
			_ignoreChangeEvents = 1;
			// worker_DoWork is called directly rather than through RunWorkerAsync, so the sync
			// runs on the caller's thread. The argument true selects the resync branch in DoSync.
			worker_DoWork( this , new DoWorkEventArgs( true ) );

			try
			{
				SaveSessionSettings();
			}
			catch ( WebException e )
			{
				MessageForm.Show( "Error while communicating to Toodledo: " + e.Message , "EldeTec" , MessageBoxButtons.OK , MessageBoxIcon.Error , false );
			}
		}

		/// <summary>
		/// Credentials and tokens are copied into Session only when it has no AppID yet, which is
		/// the first call. After that the session keeps its own values. Proxy and SSL settings are
		/// copied on every call, so settings changes take effect at the next sync.
		/// </summary>
		private void StartSession()
		{
			if (string.IsNullOrEmpty(Session.AppID))
			{
				Session.AppID = "YOUR_APP_ID";
				Session.AppToken = "YOUR_APP_TOKEN";
				Session.SessionToken = App.Settings.SessionToken;
				Session.WhenTokenExpires = App.Settings.WhenTokenExpires;
				Session.UserID = App.Settings.ToodledoUserID;
				Session.Password = Decrypt(App.Settings.ToodledoPassword);
			}
			Toodledo.ProxyAuthentication = App.Settings.ProxyAuthentication;
			Toodledo.ProxyPassword = Decrypt(App.Settings.ProxyPassword);
			Toodledo.ProxyUsername = App.Settings.ProxyUsername;
			Toodledo.AllowSSL = App.Settings.AllowSSL;
			Toodledo.UseProxy = App.Settings.UseProxy;
			Toodledo.UseDefaultProxy = App.Settings.UseDefaultProxy;
			Toodledo.ProxyAddress = App.Settings.ProxyAddress;

			// The flag is reset for each run, so SyncComplete reports only the changes made by
			// this sync.
			_hasChangedLocalData = false;
		}

		private void SaveSessionSettings()
		{
			// The settings are written only when a session value differs from what is stored. The
			// password is compared in its encrypted form, and kept only when Remember was ticked.
			if (App.Settings.WhenTokenExpires != Session.WhenTokenExpires ||
				App.Settings.ToodledoUserID != Session.UserID ||
				App.Settings.SessionToken != Session.SessionToken ||
				(_rememberPassword && App.Settings.ToodledoPassword != Encrypt(Session.Password)))
			{
				App.Settings.SessionToken = Session.SessionToken;
				App.Settings.WhenTokenExpires = Session.WhenTokenExpires;
				App.Settings.ToodledoUserID = Session.UserID;
				if (_rememberPassword)
					App.Settings.ToodledoPassword = Encrypt(Session.Password);
				// The account type is stored together with the session values, but only when one
				// of the compared values differs.
				App.Settings.ProAccount = Toodledo.ProAccount;
				App.Settings.Save();
			}
		}

		/// <summary>
		/// Sync is the incremental entry point. An automatic run with no stored username returns
		/// without doing anything. Sign-in happens only when settings hold no user ID; otherwise
		/// DoSync relies on the stored token through Session.Authenticate.
		/// </summary>
		public void Sync(bool auto)
		{
			if (auto && string.IsNullOrEmpty(App.Settings.ToodledoUsername))
				return;

			StartSession();

			// The old username is captured before CheckAccountDetails, which may open the login
			// dialog. For example, if the dialog changes the stored name from one account to
			// another, _username no longer equals oldUsername and the call below runs a full
			// resync instead of an incremental one.
			string oldUsername = App.Settings.ToodledoUsername;

			if (string.IsNullOrEmpty(App.Settings.ToodledoUserID))
			{
				_status = "Signing in to Toodledo account";
				_worker.ReportProgress(0);

				try
				{
					// A false result means sign-in was cancelled or could not complete, and the
					// sync stops silently.
					if (CheckAccountDetails(auto) == false)
						return;

					// Settings are saved only when the looked-up user ID differs from the stored
					// one.
					if (App.Settings.ToodledoUserID != Session.UserID)
					{
						SaveSessionSettings();
					}
				}
				catch (WebException e)
				{
					if (!auto)
					{
						MessageForm.Show("Error while signing in to www.toodledo.com. " + e.Message, "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
					}
					Trace.WriteLine(DateTime.Now.ToShortTimeString() + " Web exception while signing in to Toodledo" + e.Message);
					return;
				}
			}

			// The flag is set only after sign-in, so errors during sign-in are handled by the auto
			// checks in this method. Errors during the sync are silenced through HandleSyncError.
			_autoSyncing = auto;

			Trace.WriteLine("ToodleSyncManager.Sync(): App.Task unlocked count = " + App.Tasks.OriginalList.Count);

			// The counter is set to 1 for the same reason as in Resync. OnSyncStarting clears it
			// once the session is up.
			_ignoreChangeEvents = 1;
			worker_DoWork(this, new DoWorkEventArgs(_username != oldUsername));

			try
			{
				SaveSessionSettings();
			}
			catch (WebException e)
			{
				if (!auto)
				{
					MessageForm.Show("Error while communicating with www.toodledo.com. " + e.Message, "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
				}
				Trace.WriteLine(DateTime.Now.ToShortTimeString() + " Web exception while signing in to Toodledo" + e.Message);
			}
		}
		#endregion

		#region Account Methods
		/// <summary>
		/// This forwards to the session. VerifyAccountDetails calls it when the user agrees to
		/// create a new account.
		/// </summary>
		private static bool CreateAccount( string username , string password )
		{
			return Session.CreateAccount( username , password );
		}


		/// <summary>
		/// Stored credentials are loaded only when either field is empty. The login dialog is then
		/// always shown, pre-filled, and a cancel returns false before any server lookup.
		/// </summary>
		private static bool ResetAccountDetails()
		{
			if ( string.IsNullOrEmpty( _username ) || 
				string.IsNullOrEmpty( _password ) )
			{
				_username = App.Settings.ToodledoUsername;
				_password = Decrypt( App.Settings.ToodledoPassword );
			}
			
			if ( GetToodledoDetails() == false )
				return false;

			return VerifyAccountDetails(false);
		}

		/// <summary>
		/// This returns true at once when the session already holds an email and a password.
		/// Otherwise it falls back to the stored credentials. It prompts only when those are still
		/// missing and the run is not automatic, so an automatic run with no credentials just
		/// returns false.
		/// </summary>
		private static bool CheckAccountDetails(bool auto)
		{
			if ( string.IsNullOrEmpty( Session.Email ) ||
				string.IsNullOrEmpty(Session.Password) )
			{

				if (string.IsNullOrEmpty(_username) ||
					string.IsNullOrEmpty(_password))
				{
					_username = App.Settings.ToodledoUsername;
					_password = Decrypt(App.Settings.ToodledoPassword);
				}

				if (string.IsNullOrEmpty(_username) || string.IsNullOrEmpty(_password))
				{
					if (auto)
						return false;

					if (GetToodledoDetails() == false)
						return false;
				}

				return VerifyAccountDetails(auto);
			}
			return true;
		}

		/// <summary>
		/// The method retries the lookup until it succeeds. After each failure the user chooses Yes
		/// to create the account and look it up again, No to re-enter details, or Cancel to give
		/// up. An automatic run returns false at the first failure. Only after a successful lookup
		/// are the credentials copied into Session.
		/// </summary>
		private static bool VerifyAccountDetails( bool auto )
		{
			try
			{
				while ( Session.AccountLookup( _username , _password ) == null )
				{
					if (auto)
						return false;

					DialogResult result = MessageForm.Show( "Toodledo did not recognise your email address and/or password. Do "
								+ "you want me to create an account for you? Choose No to change email address or "
								+ "password" , "EldeTec" , MessageBoxButtons.YesNoCancel , MessageBoxIcon.Question , false );

					if ( result == DialogResult.Yes )
					{
						// Create account
						try
						{
							if ( CreateAccount( _username , _password ) )
							{
								MessageForm.Show( "Toodledo created your account successfully." , "EldeTec" , MessageBoxButtons.OK , MessageBoxIcon.None , false );
							}
							// After a successful create, control returns to the loop, which looks
							// up the same credentials again.
							continue;
						}
						catch ( ToodleException e )
						{
							// The error text is matched exactly. Any other create error gets the
							// generic retry prompt, and either answer other than Retry returns
							// false.
							if ( e.Error == "Email address is in use" )
							{
								if ( MessageForm.Show( "This email address is already in use. Do you want to retry with a " +
									"different email address or password?" , "EldeTec Sync" , MessageBoxButtons.RetryCancel , 
									MessageBoxIcon.Warning , false ) != DialogResult.Retry )
									return false;
								if ( GetToodledoDetails() == false )
									return false;
							}
							else
							{
								if ( MessageForm.Show( "Toodledo could not create this account. Do you want to retry with a " +
									"different email address or password?" , "EldeTec Sync" , MessageBoxButtons.RetryCancel , 
									MessageBoxIcon.Warning , false ) != DialogResult.Retry )
									return false;
								if ( GetToodledoDetails() == false )
									return false;
							}
							continue;
						}
					}
					else if ( result == DialogResult.No )
					{
						if ( GetToodledoDetails() == false )
							return false;
						continue;
					}

					// return false if dialog is cancelled
					return false;
				}

				// Login successful. Permit access
				Session.Email = _username;
				Session.Password = _password;
				return true;
			}
			catch (WebException e)
			{
				// A connection failure ends verification with false. In an automatic run only a
				// trace line is written.
				if (auto)
				{
					System.Diagnostics.Trace.WriteLine("Web exception while verifying account details");
					return false;
				}

				MessageForm.Show("Unable to connect to Toodledo. " + e.Message, "EldeTec Sync", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
				return false;
			}
		}
		#endregion

		#region Contexts sync methods
		/// <summary>
		/// The full context resync first adds every server context missing locally; AddContextIfNew
		/// also copies server IDs onto local title matches. It then uploads each local context that
		/// the server has neither by ID nor by title. All three tracking lists are cleared at the
		/// end, since the full match covers anything they held.
		/// </summary>
		private bool ResyncContexts()
		{
			Slug();
			try
			{
				
				_toodleContexts = Session.Contexts;
			}
			catch ( ToodleException e )
			{
				if ( !HandleSyncError( e.Message , "Failed while getting contexts from Toodledo" , false ) )
					return false;
			}
			foreach ( Net.Toodledo.Context c in _toodleContexts )
			{
				AddContextIfNew( c );
			}

			foreach ( EldeTec.Context c in App.Contexts.OriginalList )
			{
				Net.Toodledo.Context t = FindContext( c.ID );
				// The title fallback stops a renamed ID from creating a duplicate. For example, a
				// local "Home" with ID -4 matches a server "Home" and is not uploaded again.
				if ( t == null )
					t = FindContext( c.Title );
				if ( t == null )
				{
					// Toodledo does not have this context. Add to TD
					Slug();
					Net.Toodledo.Context o = c.ToToodleContext();
					
					try
					{
						Session.AddContext( o );
						
					}
					catch ( ToodleException e )
					{
						if ( !HandleSyncError( e.Message , "Failed while adding a context to Toodledo: " + o.Title , true ) )
							return false;
					}

					// Update local context with ID
					if ( o.ID > 0 )
						c.ID = o.ID;
				}
			}
			_deletedContexts.Clear();
			_addedContexts.Clear();
			_editedContexts.Clear();

			// if changes to local data, sort the list
			if ( _hasChangedLocalData )
				App.Contexts.Sort();

			return true;
		}

		/// <summary>
		/// Returns the first server context whose title matches exactly, using ordinal and
		/// case-sensitive string equality, or null. It reads the snapshot from the latest fetch.
		/// </summary>
		private Net.Toodledo.Context FindContext( string title )
		{
			foreach ( Net.Toodledo.Context t in _toodleContexts )
			{
				if ( t.Title == title )
					return t;
			}
			return null;
		}

		/// <summary>
		/// Returns the first server context with this ID, or null. A negative local ID never
		/// matches, because server IDs are positive.
		/// </summary>
		private Net.Toodledo.Context FindContext( int id )
		{
			foreach ( Net.Toodledo.Context t in _toodleContexts )
			{
				if ( t.ID == id )
					return t;
			}
			return null;
		}


		/// <summary>
		/// The folder and goal lookups work the same way on _toodleProjects and _toodleGoals: the
		/// first exact title or ID match wins, and null means not found.
		/// </summary>
		private Net.Toodledo.Folder FindFolder( string title )
		{
			foreach ( Net.Toodledo.Folder project in _toodleProjects )
			{
				if ( project.Title == title )
					return project;
			}
			return null;
		}

		private Net.Toodledo.Folder FindFolder( int id )
		{
			foreach ( Net.Toodledo.Folder project in _toodleProjects )
			{
				if ( project.ID == id )
					return project;
			}
			return null;
		}

		private Net.Toodledo.Goal FindGoal( string title )
		{
			foreach ( Net.Toodledo.Goal goal in _toodleGoals )
			{
				if ( goal.Title == title )
					return goal;
			}
			return null;
		}

		private Net.Toodledo.Goal FindGoal( int id )
		{
			foreach ( Net.Toodledo.Goal goal in _toodleGoals )
			{
				if ( goal.ID == id )
					return goal;
			}
			return null;
		}

		/// <summary>
		/// The incremental context pass runs in a fixed order. It fetches the server list, sends
		/// deletes, then moves edits of never-uploaded contexts into the added list. It sends adds,
		/// and reuses a server context with the same title instead of creating a duplicate. It
		/// reconciles titles of uploaded contexts, removing local ones that the server no longer
		/// has. Finally it inserts server contexts that are new locally. Adds come before the
		/// update loop because that loop skips IDs in _addedContexts.
		/// </summary>
		private bool SyncContexts()
		{
			Slug();
			try
			{
				
				_toodleContexts = Session.Contexts;
			}
			catch ( ToodleException e )
			{
				if ( !HandleSyncError( e.Message , "Failed while getting contexts from Toodledo" , false ) )
					return false;
			}

			// Send deletes to Toodledo
			foreach ( int del in _deletedContexts )
			{
				// Only positive IDs exist on the server. A deleted context that was never uploaded
				// needs no server call.
				if ( del > 0 )
				{
					foreach ( Net.Toodledo.Context c in _toodleContexts )
					{
						if ( c.ID == del )
						{
							Slug();
							try
							{
								// If the server refuses the delete, the whole context pass returns
								// false, whatever the user answers in the error prompt. DoSync
								// then asks whether to go on with the other kinds.
								if ( !Session.DeleteContext( c ) )
								{
									EldeTec.Context x = App.Contexts.OriginalList.Find(
									delegate( EldeTec.Context tc )
									{
										return tc.ID == del;
									} );
									string title = x == null ? "" : x.Title;
									HandleSyncError( "Sync error" , "while deleting context " + title , true );
									return false;
								}
							}
							catch ( ToodleException e )
							{
								if ( !HandleSyncError( e.Message , "Failed while deleting a context from Toodledo: " + c.Title , true ) )
									return false;
							}
							break;
						}
					}
				}
			}

			// Reset to local adds for any edited contexts
			for ( int i = _editedContexts.Count - 1 ; i >= 0 ; i-- )
			{
				int editedid = _editedContexts[ i ];
				if ( editedid < 0 )
				{
					// Context is edited and has never been uploaded (ID<0)
					// Only edits after sync are in this list	
					if ( _addedContexts.IndexOf( editedid ) < 0 )
					{
						_addedContexts.Add( editedid );
					}
					_editedContexts.RemoveAt( i );
				}
			}

			// This catches negative-ID contexts whose add event was never recorded, so every
			// unsent context is uploaded in this pass.
			foreach ( EldeTec.Context c in App.Contexts.OriginalList )
			{
				if ( c.ID < 0 && _addedContexts.IndexOf( c.ID ) < 0 )
				{
					// Context is has never been uploaded (ID<0)
					// Can't do this on line above because added is a subset of IDs < 0
					_addedContexts.Add( c.ID );
				}
			}

			// Send adds to Toodledo
			EldeTec.Context c2 = null;
			// The index is kept so that the entry can be replaced with the server ID after a
			// successful add. The update loop below skips IDs in _addedContexts, so a context
			// created a moment ago is not compared again against the snapshot taken before the
			// add.
			for ( int i = 0; i < _addedContexts.Count; i++ )
			{
				c2 = null;
				int id = _addedContexts[ i ];
				EldeTec.Context c = App.Contexts.OriginalList.Find(
					delegate( EldeTec.Context tc )
					{
						return tc.ID == id;
					} );

				if ( c != null )
				{
					_ignoreChangeEvents++;
					// A server context with the same title is adopted instead of adding a copy.
					// For example, a local "Errands" with ID -2 and a server "Errands" with ID 640
					// leave the local context with ID 640, and nothing is sent.
					foreach ( Net.Toodledo.Context t in _toodleContexts )
					{
						if ( t.Title == c.Title )
						{
							c2 = App.Contexts.OriginalList.Find(
								delegate( EldeTec.Context tc ) { return tc.Title == c.Title; } );
							if ( c2 == null )
								break;
							c2.ID = t.ID;
							break;
						}
					}
					_ignoreChangeEvents--;

					if ( c2 == null )
					{
						Slug();
						Net.Toodledo.Context t = c.ToToodleContext();
						try
						{
							Session.AddContext( t );
							
						}
						catch ( ToodleException e )
						{
							if ( !HandleSyncError( e.Message , "Failed while adding a context to Toodledo: " + t.Title , true ) )
								return false;
						}

						// Update local context with ID
						if ( t.ID > 0 )
						{
							c.ID = t.ID;
							_addedContexts[ i ] = t.ID;
						}
					}
				}
			}

			// Send updates to Toodledo
			for ( int i = 0; i < App.Contexts.OriginalList.Count; i++ )
			{
				bool missingOnServer = true;
				EldeTec.Context c = App.Contexts.OriginalList[ i ];
				if ( c.ID > 0 && _addedContexts.IndexOf( c.ID ) < 0 )
				{
					foreach ( Net.Toodledo.Context t in _toodleContexts )
					{
						if ( c.ID == t.ID )
						{
							missingOnServer = false;

							// If local data hasn't been edited yet, just update the local data from remote
							if ( c.Title == t.Title )
								break;
							if ( _editedContexts.IndexOf( c.ID ) >= 0 )
							{
								// Send the update
								Slug();
								t.Title = c.Title;
								try
								{
									Session.EditContext( t );
								}
								catch ( ToodleException e )
								{
									if ( !HandleSyncError( e.Message , "Failed while updating a context on Toodledo: " + t.Title , true ) )
										return false;
								}
							}
							else
							{
								_ignoreChangeEvents++;
								c.Title = t.Title;
								_hasChangedLocalData = true;
								_ignoreChangeEvents--;
							}
							break;
						}
					}

					// If local context not found in remote list, delete it from local list
					if ( missingOnServer )
					{
						App.Contexts.OriginalList.RemoveAt( i-- );
						_hasChangedLocalData = true;
					}
				}
			}

			// Deletes are kept until after the merge below, which uses them to skip server
			// contexts that this pass has just deleted. The server snapshot was fetched before
			// those deletes were sent.
			_editedContexts.Clear();
			_addedContexts.Clear();

			// Update local data (last) so it doesn't affect the method
			c2 = null;
			_ignoreChangeEvents++;

			// Add any contexts that were modified on Toodledo
			foreach ( Net.Toodledo.Context c in _toodleContexts )
			{
				if ( _deletedContexts.IndexOf( c.ID ) < 0 )
				{
					AddContextIfNew( c );
				}
			}

			_deletedContexts.Clear();
			_ignoreChangeEvents--;

			if ( _hasChangedLocalData )
				App.Contexts.Sort();

			return true;
		}
		#endregion

		#region Folders and Projects sync methods
		/// <summary>
		/// The full folder resync follows ResyncContexts step for step. An archived folder gets a
		/// second EditFolder call right after it is added.
		/// </summary>
		private bool ResyncProjects()
		{
			Slug();
			try
			{
				
				_toodleProjects = Session.Folders;
			}
			catch ( ToodleException e )
			{
				if ( !HandleSyncError( e.Message , "Failed while getting folders from Toodledo" , false ) )
					return false;
			}
			foreach ( Net.Toodledo.Folder f in _toodleProjects )
			{
				AddProjectIfNew( f );
			}

			foreach ( Project p in App.Projects.OriginalList )
			{
				Net.Toodledo.Folder f = FindFolder( p.ID );
				if ( f == null )
					f = FindFolder( p.Title );
				if ( f == null )
				{
					// Toodledo does not have this folder. Add to TD
					Slug();
					Net.Toodledo.Folder o = p.ToToodleFolder();
					
					try
					{
						Session.AddFolder( o );
						if ( o.Archived )
						{
							Session.EditFolder( o );
						}
					}
					catch ( ToodleException e )
					{
						if ( !HandleSyncError( e.Message , "Failed while adding a folder to Toodledo: " + o.Title , true ) )
							return false;
					}

					// Update local project with ID
					if ( o.ID > 0 )
						p.ID = o.ID;
				}
			}
			_deletedProjects.Clear();
			_addedProjects.Clear();
			_editedProjects.Clear();

			if ( _hasChangedLocalData )
				App.Projects.Sort();

			return true;
		}

		/// <summary>
		/// The incremental folder pass mirrors SyncContexts, with three differences. A refused
		/// delete is reported but does not end the pass. The whole add loop runs muted. The update
		/// step compares and copies Title, Private and Archived together, so a difference in any of
		/// the three is enough to act.
		/// </summary>
		private bool SyncProjects()
		{
			Project p2 = null;
			Slug();
			try
			{
				
				_toodleProjects = Session.Folders;
			}
			catch ( ToodleException e )
			{
				if ( !HandleSyncError( e.Message , "Failed while getting folders from Toodledo" , false ) )
					return false;
			}

			// Send deletes to Toodledo
			foreach ( int del in _deletedProjects )
			{
				if ( del > 0 )
				{
					foreach ( Net.Toodledo.Folder p in _toodleProjects )
					{
						if ( p.ID == del )
						{
							Slug();
							try
							{
								if ( !Session.DeleteFolder( p ) )
								{
									Project x = App.Projects.OriginalList.Find(
										delegate( Project tp ) { return tp.ID == del; } );
									string title = x == null ? "" : x.Title;
									// The answer to this prompt is not used, so the pass continues
									// with the next deleted project.
									HandleSyncError( "Sync error" , "while deleting project " + title , true );
								}
							}
							catch ( ToodleException e )
							{
								if ( !HandleSyncError( e.Message , "Failed while deleting a folder from Toodledo: " + p.Title , true ) )
									return false;
							}
							break;
						}
					}
				}
			}

			// Reset to local adds for any edited projects
			for ( int i = _editedProjects.Count - 1 ; i >= 0 ; i-- )
			{
				int editedid = _editedProjects[ i ];
				if ( editedid < 0 )
				{
					// Project is edited and has never been uploaded (ID<0)
					// Only edits after sync are in this list	
					if ( _addedProjects.IndexOf( editedid ) < 0 )
					{
						_addedProjects.Add( editedid );
					}
					_editedProjects.RemoveAt( i );
				}
			}

			foreach ( Project p in App.Projects.OriginalList )
			{
				if ( p.ID < 0 && _addedProjects.IndexOf( p.ID ) < 0 )
				{
					// Project is has never been uploaded (ID<0)
					// Can't do this on line above because added is a subset of IDs < 0
					_addedProjects.Add( p.ID );
				}
			}

			// Send adds to Toodledo
			_ignoreChangeEvents++;
			for ( int i = 0; i < _addedProjects.Count; i++ )
			{
				p2 = null;
				int id = _addedProjects[ i ];
				Project p = App.Projects.OriginalList.Find(
					delegate( Project tp ) { return tp.ID == id; } );
				if ( p != null )
				{
					foreach ( Net.Toodledo.Folder f in _toodleProjects )
					{
						if ( f.Title == p.Title )
						{
							p2 = App.Projects.OriginalList.Find(
								delegate( Project tp ) { return tp.Title == p.Title; } );
							if ( p2 == null )
								break;
							p2.ID = f.ID;
							break;
						}
					}

					if ( p2 == null )
					{
						Slug();
						try
						{
							Net.Toodledo.Folder f = p.ToToodleFolder();
							Session.AddFolder( f );

							// The server ID is written into both the project and the added list
							// before the archived flag is sent with EditFolder. If that edit
							// throws, the project still keeps its new ID.
							if ( f.ID > 0 )
							{
								p.ID = f.ID;
								_addedProjects[ i ] = f.ID;
							}
							if ( f.Archived )
							{
								Session.EditFolder( f );
							}
						}
						catch ( ToodleException e )
						{
							if ( !HandleSyncError( e.Message , "Failed while adding a folder to Toodledo: " + p.Title , true ) )
								return false;
						}
					}
				}
			}
			_ignoreChangeEvents--;

			// Send updates to Toodledo
			for ( int i = 0; i < App.Projects.OriginalList.Count; i++ )
			{
				bool missingOnServer = true;
				Project p = App.Projects.OriginalList[ i ];
				if ( p.ID > 0 && _addedProjects.IndexOf( p.ID ) < 0 )
				{
					foreach ( Net.Toodledo.Folder f in _toodleProjects )
					{
						if ( p.ID == f.ID )
						{
							missingOnServer = false;

							// If local data hasn't been edited yet, just update the local data from remote
							if ( p.Title == f.Title &&
								p.Private == f.Private &&
								p.Archived == f.Archived )
								break;
							if ( _editedProjects.IndexOf( p.ID ) >= 0 )
							{
								// Send the update
								Slug();
								f.Title = p.Title;
								f.Private = p.Private;
								f.Archived = p.Archived;
								try
								{
									Session.EditFolder( f );
								}
								catch ( ToodleException e )
								{
									if ( !HandleSyncError( e.Message , "Failed while updating a folder on Toodledo: " + f.Title , true ) )
										return false;
								}
							}
							else
							{
								_ignoreChangeEvents++;
								p.Title = f.Title;
								p.Private = f.Private;
								p.Archived = f.Archived;
								_hasChangedLocalData = true;
								_ignoreChangeEvents--;
							}
							break;
						}
					}

					// If local project not found in remote list, delete it from local list
					if ( missingOnServer )
					{
						App.Projects.OriginalList.RemoveAt( i-- );
						_hasChangedLocalData = true;
					}
				}
			}

			_editedProjects.Clear();
			_addedProjects.Clear();

			// Add any folders that were modified on Toodledo
			_ignoreChangeEvents++;
			foreach ( Net.Toodledo.Folder f in _toodleProjects )
			{
				if ( _deletedProjects.IndexOf( f.ID ) < 0 )
				{
					AddProjectIfNew( f );
				}
			}
			
			_deletedProjects.Clear();
			_ignoreChangeEvents--;

			if ( _hasChangedLocalData )
				App.Projects.Sort();

			return true;
		}

		/// <summary>
		/// The server folder is matched to a local project first by ID, then by title. If neither
		/// matches, a new Project is inserted at its sorted position by title; otherwise the local
		/// project adopts the server ID. For example, a server folder "Work" with ID 77 and a local
		/// "Work" with ID -2 leave the local project with ID 77 and insert nothing.
		/// </summary>
		void AddProjectIfNew( Net.Toodledo.Folder p )
		{
			Project local = App.Projects.OriginalList.Find(
				delegate( Project f ) { return f.ID == p.ID; } );

			if ( local == null )
				local = App.Projects.OriginalList.Find(
					delegate( Project f ) { return f.Title == p.Title; } );

			if ( local == null )
			{
				// Must ensure all locally changed data is committed before doing this
				// or it will be lost or overwritten
				// This is because this will trigger a lot of Changed events that can result
				// in Edited being called when the new object is retrieved from the list

				Project c = new Project( p );
				int index = App.Projects.FindSortedPosition( c.Title , 0 );
				App.Projects.Insert( index , c );
				_hasChangedLocalData = true;
			}
			else
			{
				if ( local.ID != p.ID )
				{
					local.ID = p.ID;
				}
			}
		}

		/// <summary>
		/// This applies the same ID-then-title matching to contexts. A match only has its ID
		/// corrected, and a context with no match is inserted in title order, which sets
		/// _hasChangedLocalData.
		/// </summary>
		void AddContextIfNew( Net.Toodledo.Context c )
		{
			EldeTec.Context local = App.Contexts.OriginalList.Find(
				delegate( EldeTec.Context f ) { return f.ID == c.ID; } );
			if ( local == null )
				local = App.Contexts.OriginalList.Find(
					delegate( EldeTec.Context f ) { return f.Title == c.Title; } );
			if ( local == null )
			{
				// Must ensure all locally changed data is committed before doing this
				// or it will be lost or overwritten
				// This is because this will trigger a lot of Changed events that can result
				// in Edited being called when the new object is retrieved from the list
				EldeTec.Context newC = new EldeTec.Context( c );
				int index = App.Contexts.FindSortedPosition( newC.Title , 0 );
				App.Contexts.Insert( index , newC );
				_hasChangedLocalData = true;
			}
			else
			{
				if ( local.ID != c.ID )
				{
					local.ID = c.ID;
				}
			}
		}
		#endregion

		#region Goals sync methods
		/// <summary>
		/// The goal resync follows ResyncProjects: archived goals get a follow-up EditGoal call
		/// after they are added. Unlike contexts and projects, goals are always sorted at the end.
		/// </summary>
		private bool ResyncGoals()
		{
			Slug();
			try
			{
				
				_toodleGoals = Session.Goals;
			}
			catch ( ToodleException e )
			{
				if ( !HandleSyncError( e.Message , "Failed while getting goals from Toodledo" , false ) )
					return false;
			}
			foreach ( Net.Toodledo.Goal g in _toodleGoals )
			{
				AddGoalIfNew( g );
			}

			foreach ( EldeTec.Goal g in App.Goals.OriginalList )
			{
				Net.Toodledo.Goal tdg = FindGoal( g.ID );
				if ( tdg == null )
					tdg = FindGoal( g.Title );
				if ( tdg == null )
				{
					// Toodledo does not have this goal. Add to TD
					Slug();
					Net.Toodledo.Goal c = g.ToToodleGoal();
					
					try
					{
						Session.AddGoal( c );
						if ( c.Archived )
						{
							Session.EditGoal( c );
						}
					}
					catch ( ToodleException e )
					{
						if ( !HandleSyncError( e.Message , "Failed while adding a goal to Toodledo: " + c.Title , true ) )
							return false;
					}

					// Update local goal with ID
					if ( c.ID > 0 )
						g.ID = c.ID;
				}
			}
			_deletedGoals.Clear();
			_addedGoals.Clear();
			_editedGoals.Clear();

			App.Goals.Sort();

			return true;
		}

		/// <summary>
		/// The incremental goal pass mirrors SyncProjects. Its update step compares Title,
		/// ContributesID, Level and Archived, and converts Level between the local GoalType and the
		/// server's integer in both directions.
		/// </summary>
		private bool SyncGoals()
		{
			EldeTec.Goal g2 = null;
			Slug();
			try
			{
				
				_toodleGoals = Session.Goals;
			}
			catch ( ToodleException e )
			{
				if ( !HandleSyncError( e.Message , "Failed while getting folders from Toodledo" , false ) )
					return false;
			}

			// Send deletes to Toodledo
			foreach ( int del in _deletedGoals )
			{
				if ( del > 0 )
				{
					foreach ( Net.Toodledo.Goal g in _toodleGoals )
					{
						if ( g.ID == del )
						{
							Slug();
							try
							{
								if ( !Session.DeleteGoal( g ) )
								{
									EldeTec.Goal x = App.Goals.OriginalList.Find(
										delegate( EldeTec.Goal tg ) { return tg.ID == del; } );
									string title = x == null ? "" : x.Title;
									HandleSyncError( "Sync error" , "while deleting goal " + title , true );
								}
							}
							catch ( ToodleException e )
							{
								if ( !HandleSyncError( e.Message , "Failed while deleting a goal from Toodledo: " + g.Title , true ) )
									return false;
							}
							break;
						}
					}
				}
			}

			// Reset to local adds for any edited goals
			for ( int i = _editedGoals.Count - 1 ; i >= 0 ; i-- )
			{
				int editedid = _editedGoals[ i ];
				if ( editedid < 0 )
				{
					// Goal is edited and has never been uploaded (ID<0)
					// Only edits after sync are in this list	
					if ( _addedGoals.IndexOf( editedid ) < 0 )
					{
						_addedGoals.Add( editedid );
					}
					_editedGoals.RemoveAt( i );
				}
			}

			foreach ( EldeTec.Goal g in App.Goals.OriginalList )
			{
				if ( g.ID < 0 && _addedGoals.IndexOf( g.ID ) < 0 )
				{
					// Goal is has never been uploaded (ID<0)
					// Can't do this on line above because added is a subset of IDs < 0
					_addedGoals.Add( g.ID );
				}
			}

			// Send adds to Toodledo
			_ignoreChangeEvents++;
			for ( int i = 0; i < _addedGoals.Count; i++ )
			{
				g2 = null;
				int id = _addedGoals[ i ];
				EldeTec.Goal g = App.Goals.OriginalList.Find(
					delegate( EldeTec.Goal tg ) { return tg.ID == id; } );
				if ( g != null )
				{
					foreach ( Net.Toodledo.Goal f in _toodleGoals )
					{
						if ( f.Title == g.Title )
						{
							g2 = App.Goals.OriginalList.Find(
								delegate( EldeTec.Goal tg ) { return tg.Title == g.Title; } );
							if ( g2 == null )
								break;
							g2.ID = f.ID;
							break;
						}
					}

					if ( g2 == null )
					{
						Slug();
						try
						{
							Net.Toodledo.Goal f = g.ToToodleGoal();
							Session.AddGoal( f );

							if ( f.ID > 0 )
							{
								g.ID = f.ID;
								_addedGoals[ i ] = f.ID;
							}
							if ( f.Archived )
							{
								Session.EditGoal( f );
							}
						}
						catch ( ToodleException e )
						{
							if ( !HandleSyncError( e.Message , "Failed while adding a goal to Toodledo: " + g.Title , true ) )
								return false;
						}
					}
				}
			}
			_ignoreChangeEvents--;
			// Send updates to Toodledo
			for ( int i = 0; i < App.Goals.OriginalList.Count; i++ )
			{
				bool missingOnServer = true;
				EldeTec.Goal g = App.Goals.OriginalList[ i ];
				if ( g.ID > 0 && _addedGoals.IndexOf( g.ID ) < 0 )
				{
					foreach ( Net.Toodledo.Goal f in _toodleGoals )
					{
						if ( g.ID == f.ID )
						{
							missingOnServer = false;

							// If local data hasn't been edited yet, just update the local data from remote
							if ( g.Title == f.Title &&
								g.ContributesID == f.ContributesID &&
								(int)g.Level == f.Level &&
								g.Archived == f.Archived )
								break;
							// A goal in the edited list pushes all four fields to the server. Any
							// other goal is overwritten from the server while muted, and the pass
							// does not compare modification times.
							if ( _editedGoals.IndexOf( g.ID ) >= 0 )
							{
								// Send the update
								Slug();
								f.Title = g.Title;
								f.ContributesID = g.ContributesID;
								f.Level = (int)g.Level;
								f.Archived = g.Archived;

								try
								{
									Session.EditGoal( f );
								}
								catch ( ToodleException e )
								{
									if ( !HandleSyncError( e.Message , "Failed while updating a goal on Toodledo: " + f.Title , true ) )
										return false;
								}
							}
							else
							{
								_ignoreChangeEvents++;
								g.Title = f.Title;
								g.ContributesID = f.ContributesID;
								g.Level = (GoalType)f.Level;
								g.Archived = f.Archived;
								_hasChangedLocalData = true;
								_ignoreChangeEvents--;
							}
							break;
						}
					}
					// If local goal not found in remote list, delete it from local list
					if ( missingOnServer )
					{
						App.Goals.OriginalList.RemoveAt( i-- );
						_hasChangedLocalData = true;
					}
				}
			}

			_editedGoals.Clear();
			_addedGoals.Clear();

			// Add any goals that were modified on Toodledo
			_ignoreChangeEvents++;
			foreach ( Net.Toodledo.Goal g in _toodleGoals )
			{
				if ( _deletedGoals.IndexOf( g.ID ) < 0 )
				{
					AddGoalIfNew( g );
				}
			}
			
			_deletedGoals.Clear();
			_ignoreChangeEvents--;

			App.Goals.Sort();

			return true;
		}

		/// <summary>
		/// Matching works as for contexts and folders. A goal with no ID or title match is inserted
		/// in title order and marks local data as changed.
		/// </summary>
		void AddGoalIfNew( Net.Toodledo.Goal g )
		{
			EldeTec.Goal local = App.Goals.OriginalList.Find(
				delegate( EldeTec.Goal f ) { return f.ID == g.ID; } );
			if ( local == null )
				local = App.Goals.OriginalList.Find(
					delegate( EldeTec.Goal f ) { return f.Title == g.Title; } );
			if ( local == null )
			{
				// Must ensure all locally changed data is committed before doing this
				// or it will be lost or overwritten
				// This is because this will trigger a lot of Changed events that can result
				// in Edited being called when the new object is retrieved from the list
				EldeTec.Goal newG = new EldeTec.Goal( g );
				int index = App.Goals.FindSortedPosition( newG.Title , 0 );
				App.Goals.Insert( index , newG );
				_hasChangedLocalData = true;
			}
			else
			{
				if ( local.ID != g.ID )
				{
					local.ID = g.ID;
				}
			}
		}
		#endregion

		#region Tasks sync methods
		private bool ResyncTasks()
		{
			// The full task resync fetches every server task and clears the task tracking lists.
			// Each server task is then added locally or reconciled by Modified time. Local tasks
			// unknown to the server are uploaded, parents first. Remaining edits go through
			// SyncTasks. The result is true only when nothing is left in the added or edited list.
			System.Diagnostics.Trace.WriteLine("Resync tasks starting");

			if (_tds == null)
			{
				_tds = new TaskDataService(Session.Key);
			}
			else
			{
				_tds.Key = Session.Key;
			}

			Slug();

			IEnumerable<Net.Toodledo.Task> toodleTasks;
			List<Task> added;

			try
			{
				
				toodleTasks = _tds.GetTasks();
				System.Diagnostics.Trace.WriteLine("Toodledo got tasks");
			}
			catch ( ToodleException e )
			{
				HandleSyncError( e.Message , "while getting Toodledo tasks" , false );
				return false;
			}

			_deletedTasks.Clear();
			_addedTasks.Clear();
			_editedTasks.Clear();

			foreach ( Net.Toodledo.Task tdTask in toodleTasks )
			{
				Task local = null;
				// The whole list is scanned and the last task with a matching ID is kept. A task
				// with a negative local ID cannot match a server task.
				foreach ( Task task in App.Tasks.OriginalList )
				{
					if ( task.ID == tdTask.ID )
					{
						local = task;
					}				
				}
				// if Toodledo has an entry already in local list
				if ( local == null )
				{
					// Need to add it to the list
					System.Diagnostics.Trace.WriteLine( "Task on server not found locally, so adding it, id=" + tdTask.ID.ToString() );
					_ignoreChangeEvents++;
					Task t = new Task( tdTask );
					App.Tasks.Add( t );
					_hasChangedLocalData = true;
					_ignoreChangeEvents--;
				}
				else
				{
					System.Diagnostics.Trace.WriteLine( "Task found at both ends, id=" + tdTask.ID );

					System.Diagnostics.Trace.WriteLine( "Local mod time = " + local.Modified );
					System.Diagnostics.Trace.WriteLine( "Server mod time = " + tdTask.Modified );
					// check time of last modification
					if ( local.Modified <= Toodledo.ConvertFromUnixTimestamp( tdTask.Modified , DateTimeKind.Utc ).ToLocalTime().AddSeconds( 60 ) )
					{
						// overwrite this object
						_ignoreChangeEvents++;
						local.LoadPropertiesFromToodleTask( tdTask , true );
						System.Diagnostics.Trace.WriteLine( "Loaded properties from server, id=" + local.ID );
						_ignoreChangeEvents--;
					}
					else
					{
						_editedTasks.Add( local.ID );
					}
				}
			}

			// Find any tasks in local list that are not on server
			System.Diagnostics.Trace.WriteLine( "Looking for local Tasks that aren't on server" );

			added = new List<Task>();
			foreach ( Task task in App.Tasks.OriginalList )
			{
				// Check parent tasks first to make sure children can find the parent
				if (task.HasSubtasks)
				{
					Net.Toodledo.Task found = null;
					foreach (Net.Toodledo.Task tdTask in toodleTasks)
					{
						if (tdTask.ID == task.ID)
						{
							found = tdTask;
						}
					}

					if (found == null)
					{
						// Toodledo doesn't have this task, send it to the server
						System.Diagnostics.Trace.WriteLine("Adding local parent task to server, id=" + task.ID);
						added.Add(task);
					}
				}

			}
			// AddTasks rewrites each parent's local ID to its server ID, so the second batch,
			// built after this call, is converted while the parents already carry server IDs.
			// Errors are not reported at this stage.
			AddTasks(added, false);
			added.Clear();

			foreach ( Task task in App.Tasks.OriginalList )
			{
				if (!task.HasSubtasks)
				{
					Net.Toodledo.Task found = null;
					foreach ( Net.Toodledo.Task tdTask in toodleTasks )
					{
						if ( tdTask.ID == task.ID )
						{
							found = tdTask;
						}
					}

					if ( found == null )
					{
						// Toodledo doesn't have this task, send it to the server
						System.Diagnostics.Trace.WriteLine( "Adding local task to server, id=" + task.ID );
						added.Add( task );
					}
				}

			}
			AddTasks( added , false );
			added.Clear();

			// Update the server in case anything in the lists has been edited
			if ( _editedTasks.Count > 0 )
				SyncTasks( false );

			bool synced = true;

			if ( _addedTasks.Count > 0 )
			{
				synced = false;
			}
			if ( _editedTasks.Count > 0 )
			{
				synced = false;
			}
			
			return synced;
		}

		// this syncs all notes in both ways
		// you don't know which ones are deleted!!
		// requires another separate function that syncs individual changed notes and deletions
		private void ResyncNotes()
		{
			// The full note resync matches the task version, except that all notes are uploaded in
			// one batch with no parent ordering and nothing is returned. When the fetch fails, the
			// error is shown, unless the run is automatic, and the method returns before touching
			// any list. NotesHaveSynced is set only when no add or edit is left pending.
			System.Diagnostics.Trace.WriteLine("Resync notes starting");

			if (_nds == null)
			{
				_nds = new NoteDataService(Session.Key);
			}
			else
			{
				_nds.Key = Session.Key;
			}

			Slug();

			IEnumerable<Net.Toodledo.Note> toodleNotes;
			List<Note> added;

			try
			{
				
				toodleNotes = _nds.GetNotes();
				System.Diagnostics.Trace.WriteLine("Toodledo got notes");
			}
			catch ( ToodleException e )
			{
				HandleSyncError( e.Message , "while getting Toodledo notes" , false );
				return;
			}

			_deletedNotes.Clear();
			_addedNotes.Clear();
			_editedNotes.Clear();

			foreach ( Net.Toodledo.Note tdNote in toodleNotes )
			{
				Note local = null;
				foreach ( Note note in App.Notes.OriginalList )
				{
					if ( note.ID == tdNote.ID )
					{
						local = note;
					}
				}
				// if Toodledo has an entry already in local list
				if ( local == null )
				{
					// Need to add it to the list
					System.Diagnostics.Trace.WriteLine( "Note on server not found locally, so adding it, id=" + tdNote.ID.ToString() );

					_ignoreChangeEvents++;
					Note t = new Note(tdNote);
					App.Notes.Add(t);
					_hasChangedLocalData = true;
					_ignoreChangeEvents--;
				}
				else
				{
					System.Diagnostics.Trace.WriteLine( "Note found at both ends, id=" + tdNote.ID );

					System.Diagnostics.Trace.WriteLine( "Local mod time = " + local.Modified );
					System.Diagnostics.Trace.WriteLine( "Server mod time = " + tdNote.Modified );
					// check time of last modification
					if ( local.Modified <= Toodledo.ConvertFromUnixTimestamp( tdNote.Modified, DateTimeKind.Utc ).ToLocalTime().AddSeconds( 60 ) )
					{
						// overwrite this object
						_ignoreChangeEvents++;
						local.LoadPropertiesFromToodleNote(tdNote, true);
						System.Diagnostics.Trace.WriteLine("Loaded properties from server, id=" + local.ID);
						_ignoreChangeEvents--;
					}
					else
					{
						_editedNotes.Add(local.ID);
					}
				}
			}

			// Find any notes in local list that are not on server
			System.Diagnostics.Trace.WriteLine("Looking for local Notes that aren't on server");

			added = new List<Note>();
			foreach ( Note note in App.Notes.OriginalList )
			{
				Net.Toodledo.Note found = null;
				foreach ( Net.Toodledo.Note tdNote in toodleNotes )
				{
					if ( tdNote.ID == note.ID )
					{
						found = tdNote;
					}
				}

				if ( found == null )
				{
					// Toodledo doesn't have this note, send it to the server
					System.Diagnostics.Trace.WriteLine( "Adding local note to server, id=" + note.ID );
					added.Add( note );
				}
			}
			AddNotes( added , false );
			added.Clear();

			// Update the server in case anything in the lists has been edited
			if ( _editedNotes.Count > 0 )
				SyncNotes();

			bool notesHaveSynced = true;

			if ( _addedNotes.Count > 0 )
			{
				notesHaveSynced = false;
			}
			if ( _editedNotes.Count > 0 )
			{
				notesHaveSynced = false;
			}
			if (notesHaveSynced)
			{
				App.Settings.NotesHaveSynced = true;
			}
		}

		// Adds multiple tasks
		void AddTasks( List<Task> tasks , bool reportErrors )
		{
			// Each local task is converted and the whole list is sent in one call. Response
			// entries are matched to the input by position. A returned task whose Ref equals the
			// absolute value of the local ID confirms the add: for example, local ID -5 with Ref 5
			// and server ID 90123 drops -5 from _addedTasks and sets the task's ID to 90123.
			// Unconfirmed tasks keep their negative IDs and stay queued. Errors are reported only
			// when reportErrors is set and the run is not automatic, and Cancel stops the loop.
			if ( tasks == null )
				return;

			if ( tasks.Count <= 0 )
				return;

			// Set up the Toodledo task objects for adding
			List<Net.Toodledo.Task> ttasks = new List<Net.Toodledo.Task>();
			foreach ( Task task in tasks )
			{
				ttasks.Add( task.ToToodleTask() );
			}

			// Add the Toodledo tasks
			List<object> response = _tds.AddTasks( ttasks );

			if ( response == null )
			{
				// A null response leaves every task and list as it was, so the same tasks are
				// tried again on the next sync.
				HandleSyncError( "No tasks could be added" , "" , false );
				return;
			}

			// Record the added IDs in the App list
			for ( int i = 0; i < response.Count; i++ )
			{
				Net.Toodledo.Task task = response[ i ] as Net.Toodledo.Task;
				if ( task != null )
				{
					Task local = tasks[ i ];
					if ( ( local.ID < 0 ? -local.ID : local.ID ) == task.Ref )
					{
						System.Diagnostics.Trace.WriteLine( "Changing ID " + local.ID + " to " + task.ID );
						_addedTasks.Remove( local.ID );
						local.ID = task.ID;
					}
					else if ( reportErrors && !_autoSyncing )
					{
						if ( !HandleSyncError(
							"Task could not be synced to Toodledo: " + tasks[ i ].Title , "ID error" , true ) )
							return;
					}
				}
				else if ( reportErrors && !_autoSyncing )
				{
					// report the error but retry update section
					ToodleException ex = response[ i ] as ToodleException;
					if ( !HandleSyncError(
						"Task could not be synced to Toodledo: " + tasks[ i ].Title ,
						ex == null ? "unknown sync error" : ex.Message , true ) )
						return;
				}
			}
		}

		/// <summary>
		/// Tasks are sent as one batch and matched to the response by position. An entry leaves
		/// _editedTasks only when the returned ID equals the local one, so failed edits stay queued
		/// for the next sync.
		/// </summary>
		void EditTasks( List<Task> tasks , bool reportErrors )
		{
			if ( tasks == null )
				return;

			if ( tasks.Count <= 0 )
				return;

			// Set up the Toodledo task objects for editing
			List<Net.Toodledo.Task> ttasks = new List<Net.Toodledo.Task>();
			foreach ( Task task in tasks )
			{
				ttasks.Add( task.ToToodleTask() );
			}

			// Edit the Toodledo tasks
			List<object> response = _tds.EditTasks( ttasks );

			// response is null if there was a connection error
			if ( response == null )
			{
				HandleSyncError( "No tasks could be synced to Toodledo" , "" , false );
				return;
			}

			// Update the lists if edit succeeded
			for ( int i = 0; i < response.Count; i++ )
			{
				Net.Toodledo.Task task = response[ i ] as Net.Toodledo.Task;
				if ( task != null )
				{
					if ( tasks[ i ].ID == task.ID )
					{
						_editedTasks.Remove( task.ID );
					}
				}
				else if ( reportErrors && !_autoSyncing )
				{
					// Don't sync again
					ToodleException ex = response[ i ] as ToodleException;
					if ( !HandleSyncError(
						"Task could not be synced to Toodledo: " + tasks[ i ].Title ,
						ex == null ? "unknown sync error" : ex.Message , true ) )
						return;
				}
			}
		}

		/// <summary>
		/// The incremental task pass runs in a fixed order. It fetches tasks changed since
		/// _lastSync, and separately tasks deleted since then, each only when the account reports
		/// newer activity. It sends local deletes, then adds with parent tasks first, then edits
		/// resolved against the server copies. It then applies server changes to tasks not edited
		/// locally, and finally server deletes. It returns true only when the added and edited
		/// lists end empty.
		/// </summary>
		private bool SyncTasks( bool reportErrors )
		{
			if ( _tds == null )
			{
				_tds = new TaskDataService(Session.Key);
			}
			else
			{
				_tds.Key = Session.Key;
			}

			System.Diagnostics.Trace.WriteLine( "Toodledo opened task data service" );

			List<Net.Toodledo.Task> changedTasks = new List<Net.Toodledo.Task>();
			// The server is queried with _lastSync as a Unix timestamp, so each fetch returns only
			// changes made after the last successful sync.
			double serverTime = Toodledo.ConvertToUnixTimestamp( _lastSync );
			// Changed tasks are fetched only when the account reports a task edit after the last
			// successful sync. Otherwise changedTasks stays empty, and every local edit is uploaded
			// without a time comparison.
			if ( _lastTaskEdit > _lastSync )
			{
				try
				{
					changedTasks = _tds.GetTasks( serverTime );
					if ( changedTasks != null )
					{
						System.Diagnostics.Trace.WriteLine( "Toodledo got " + changedTasks.Count + " changed tasks" );

						foreach ( var item in changedTasks )
						{
							System.Diagnostics.Trace.WriteLine( item.Title + ", order = " + item.Order );
						}
					}
				}
				catch ( ToodleException e )
				{
					HandleSyncError( e.Message , "Failed while getting Toodledo tasks" , false );
					return false;
				}
			}


			// Find the deleted tasks since last successful sync
			List<Net.Toodledo.Task> deletedTasks = new List<Net.Toodledo.Task>();

			// Server deletes are fetched only when the account's last delete time is later than
			// the last sync.
			if ( _lastTaskDelete > _lastSync )
			{
				try
				{
					deletedTasks = _tds.GetDeletedTasks( serverTime );
					System.Diagnostics.Trace.WriteLine( "Toodledo got deleted tasks" );
				}
				catch ( ToodleException e )
				{
					if ( !HandleSyncError( e.Message , "Failed while getting Toodledo's list of deleted tasks" , true ) )
						return false;
				}
			}

			// Local deletes go first, and each deleted ID is removed from changedTasks. This way a
			// task deleted here is not restored locally from an older server edit further down.
			if ( _deletedTasks.Count > 0 )
			{
				_status = "Removing deleted tasks from Toodledo";
				_worker.ReportProgress( 40 );

				// Tell Toodledo about local deletes (do this first)
				int[] deleted = _deletedTasks.ToArray();
				try
				{
					_tds.DeleteTasks( deleted );
				}
				catch ( ToodleException e )
				{
					if ( !HandleSyncError( e.Message , "Failed while deleting tasks from Toodledo" , true ) )
						return false;
				}

				// Remove from changedTasks list (which is all edits and adds)
				foreach ( int del in _deletedTasks )
				{
					if ( del > 0 )
					{
						Net.Toodledo.Task t = FindToodleTask( changedTasks , del );
						if ( t != null && changedTasks != null )
						{
							changedTasks.Remove( t );
						}
					}
				}
				_deletedTasks.Clear();
			}

			// Reset to local adds for any edited tasks
			if ( _editedTasks.Count > 0 )
			{
				// The loop walks backwards so that RemoveAt keeps the remaining indexes valid. An
				// edited task with a negative ID moves to the added list, because its upload sends
				// the current state.
				for ( int i = _editedTasks.Count - 1 ; i >= 0 ; i-- )
				{
					int editedid = _editedTasks[ i ];
					if ( editedid < 0 )
					{
						// Task is edited and has never been uploaded (ID<0)
						// Only edits after sync are in this list	
						if ( _addedTasks.IndexOf( editedid ) < 0 )
						{
							_addedTasks.Add( editedid );
						}
						_editedTasks.RemoveAt( i );
					}
				}
			}

			// Ensure local additions (ID<0) are in added list, in case user navigated away from list 
			// which resets the lists to Unfiltered list
			// might not be necessary at this point in the code
			// as things are removed from edited list (and added only serviced list) repeatedly as sync proceeds
			foreach ( Task task in App.Tasks.OriginalList )
			{
				if ( task.ID < 0 && _addedTasks.IndexOf( task.ID ) < 0 )
				{
					// Task is has never been uploaded (ID<0)
					// Can't do this on line above because added is a subset of IDs < 0
					_addedTasks.Add( task.ID );
				}
			}

			List<Task> added = new List<Task>();
			List<Task> edited = new List<Task>();
			// Add new tasks to the server first
			if ( _addedTasks.Count > 0 )
			{
				_status = "Uploading new tasks to Toodledo";
				_worker.ReportProgress( 45 );

				// find any subtasks with parents that already have server ids, add them first
				foreach ( int id in _addedTasks )
				{
					if ( id < 0 )
					{
						Task localtask = App.Tasks.FindUnfiltered( id );
						if ( localtask != null && localtask.HasSubtasks )
						{
							System.Diagnostics.Trace.WriteLine( "Adding parent task to server from added list..., old id=" + id.ToString() );
							added.Add( localtask );
						}
					}
				}
				if ( added.Count > 0 )
				{
					AddTasks( added , reportErrors );
					added.Clear();
				}

				// The second pass uploads the remaining never-uploaded tasks. An ID with no local
				// task, such as a task removed before it was ever sent, is dropped with i-- so the
				// loop does not skip the next entry.
				for ( int i = 0; i < _addedTasks.Count; i++ )
				{
					int id = _addedTasks[ i ];
					if ( id < 0 )
					{
						Task localtask = App.Tasks.FindUnfiltered( id );
						if ( localtask != null )
						{
							if ( !localtask.HasSubtasks )
							{
								System.Diagnostics.Trace.WriteLine( "Adding task to server from added list..., old id=" + id.ToString() );
								added.Add( localtask );
							}
						}
						else
						{
							_addedTasks.RemoveAt( i-- );
						}
					}
				}
				if ( added.Count > 0 )
				{
					AddTasks( added , reportErrors );
					added.Clear();
				}
			}

			// edIds is a snapshot taken before EditTasks removes confirmed entries. The
			// server-change step below still needs every locally edited ID, so that a successful
			// upload is not overwritten by the older server copy fetched at the start.
			List<int> edIds = new List<int>();
			edIds.AddRange( _editedTasks );
			// Tell Toodledo about locally edited tasks first
			if ( _editedTasks.Count > 0 )
			{
				_status = "Syncing changed tasks with Toodledo";
				_worker.ReportProgress( 50 );

				for ( int i = 0; i < _editedTasks.Count; i++ )
				{
					int id = _editedTasks[ i ];
					Task local = App.Tasks.FindUnfiltered( id );
					if ( local != null )
					{
						// Only positive IDs can reach this point, because negative ones were
						// folded into the added list above. IDs whose task no longer exists
						// locally are dropped from the edited list.
						if ( id > 0 )
						{
							System.Diagnostics.Trace.Write( "Edited task, id=" + id.ToString() + " " );

							Net.Toodledo.Task t = FindToodleTask( changedTasks , id );
							if ( t != null )
							{
								System.Diagnostics.Trace.WriteLine( "found on server, id=" + id.ToString() );
								DateTime modified = Toodledo.ConvertFromUnixTimestamp( t.Modified , DateTimeKind.Utc ).ToLocalTime();
								System.Diagnostics.Trace.WriteLine( "Mod on server at " + modified.ToShortDateString() + " " + modified.ToShortTimeString() );
								System.Diagnostics.Trace.WriteLine( "Mod locally at " + local.Modified.ToShortDateString() + " " + local.Modified.ToShortTimeString() );
								System.Diagnostics.Trace.WriteLine( "Last sync at " + _lastSync.ToShortDateString() + " " + _lastSync.ToShortTimeString() );
								// Both sides changed the task, and the later modification wins.
								// The server time (a Unix timestamp, UTC) is turned into local time,
								// as local.Modified is.
								if ( modified > local.Modified )
								{
									_ignoreChangeEvents++;
									local.LoadPropertiesFromToodleTask( t , true );
									_hasChangedLocalData = true;
									System.Diagnostics.Trace.WriteLine( "Loaded properties from server, id=" + local.ID );
									_ignoreChangeEvents--;
								}
								else
								{
									local.SavePropertiesToToodleTask( t );
									System.Diagnostics.Trace.WriteLine( "Uploading properties to server, id=" + local.ID );
									edited.Add( local );
								}
							}
							else
							{
								// Without a server copy in changedTasks, either the server has no
								// newer edit or nothing was fetched, so the local edit is sent
								// without a time comparison. There is no 60-second margin here,
								// unlike ResyncTasks.
								edited.Add( local );
							}
						}
					}
					else
					{
						_editedTasks.RemoveAt( i-- );
					}
				}

				if ( added.Count > 0 )
				{
					AddTasks( added , reportErrors );
				}
				if ( edited.Count > 0 )
				{
					EditTasks( edited , reportErrors );
				}
			}

			added.Clear();
			edited.Clear();

			// find any new tasks and edited tasks from Toodledo
			if ( changedTasks != null && changedTasks.Count > 0 )
			{
				_status = "Looking for changed tasks on Toodledo";
				_worker.ReportProgress( 60 );

				foreach ( Net.Toodledo.Task t in changedTasks )
				{
					Task local = App.Tasks.FindUnfiltered( t.ID );
					// Either add or update the local list
					// note: don't call maint methods because we are rebuilding the 
					// tasks lists from Toodledo
					if ( local == null )
					{
						System.Diagnostics.Trace.WriteLine( "Task not found locally, so adding it, id=" + t.ID.ToString() );

						_ignoreChangeEvents++;
						Task t2 = new Task( t );
						App.Tasks.Add( t2 );
						_hasChangedLocalData = true;
						_ignoreChangeEvents--;
					}
					else
					{
						System.Diagnostics.Trace.WriteLine( "Task edited on server since last sync, id=" + t.ID.ToString() );
						// only update locally unedited items

						if ( edIds.IndexOf( t.ID ) < 0 )
						{
							System.Diagnostics.Trace.WriteLine( "Task not edited locally, so updating it, id=" + t.ID.ToString() );
							_ignoreChangeEvents++;

							local.LoadPropertiesFromToodleTask( t, false );
							_hasChangedLocalData = true;

							_ignoreChangeEvents--;
						}
					}
				}
			}
			edIds.Clear();

			// find deleted tasks and delete them locally
			if ( deletedTasks != null && deletedTasks.Count > 0 )
			{
				_status = "Removing local tasks deleted on Toodledo";
				_worker.ReportProgress( 65 );

				_ignoreChangeEvents++;
				foreach ( Net.Toodledo.Task tdTask in deletedTasks )
				{
					Task local = App.Tasks.FindUnfiltered( tdTask.ID );
					if ( local != null )
					{
						System.Diagnostics.Trace.WriteLine( "Deleting local task, id=" + tdTask.ID.ToString() );

						App.Tasks.Remove( local );
						_hasChangedLocalData = true;
					}
				}
				_ignoreChangeEvents--;
			}

			bool synced = true;


			// added tasks list should have been cleared in delete and add sections
			if ( _addedTasks.Count > 0 )
			{
				synced = false;
			}
			if ( _editedTasks.Count > 0 )
			{
				synced = false;
			}

			return synced;
		}
		
		// Adds multiple Notes
		void AddNotes( List<Note> notes , bool reportErrors )
		{
			// Notes are added in one batch, with the same positional Ref check as AddTasks. A
			// confirmed note takes its server ID and leaves _addedNotes. A null response changes
			// nothing, so the notes are retried on the next sync.
			if ( notes == null )
				return;

			if ( notes.Count <= 0 )
				return;

			// Set up the Toodledo Note objects for adding
			List<Net.Toodledo.Note> tnotes = new List<Net.Toodledo.Note>();
			foreach ( Note note in notes )
			{
				tnotes.Add( note.ToToodleNote() );
			}

			// Add the Toodledo Notes
			List<object> response = _nds.AddNotes( tnotes );

			if ( response == null )
			{
				HandleSyncError( "No notes could be added" , "" , false );
				return;
			}

			// Record the added IDs in the App list
			for ( int i = 0; i < response.Count; i++ )
			{
				Net.Toodledo.Note note = response[ i ] as Net.Toodledo.Note;
				if ( note != null )
				{
					Note local = notes[ i ];
					if ( ( local.ID < 0 ? -local.ID : local.ID ) == note.Ref )
					{
						System.Diagnostics.Trace.WriteLine( "Changing ID " + local.ID + " to " + note.ID );
						_addedNotes.Remove( local.ID );
						local.ID = note.ID;
					}
					else if ( reportErrors && !_autoSyncing )
					{
						if ( !HandleSyncError(
							"Note could not be synced to Toodledo: " + notes[ i ].Title , "ID error" , true ) )
							return;
					}
				}
				else if ( reportErrors && !_autoSyncing )
				{
					// report the error but retry update section
					ToodleException ex = response[ i ] as ToodleException;
					if ( !HandleSyncError(
						"Note could not be synced to Toodledo: " + notes[ i ].Title ,
						ex == null ? "unknown sync error" : ex.Message , true ) )
						return;
				}
			}
		}

		/// <summary>
		/// The edit batch works like EditTasks: a note leaves _editedNotes only when the returned
		/// ID equals its own. Error code 7 is handled without a prompt, and other errors are
		/// reported as for tasks.
		/// </summary>
		void EditNotes( List<Note> notes , bool reportErrors )
		{
			if ( notes == null )
				return;

			if ( notes.Count <= 0 )
				return;

			// Set up the Toodledo task objects for editing
			List<Net.Toodledo.Note> tnotes = new List<Net.Toodledo.Note>();
			foreach ( Note note in notes )
			{
				tnotes.Add( note.ToToodleNote() );
			}

			// Edit the Toodledo tasks
			List<object> response = _nds.EditNotes( tnotes );

			// response is null if there was a connection error
			if ( response == null )
			{
				HandleSyncError( "No Notes could be synced to Toodledo" , "" , false );
				return;
			}

			// Update the lists if edit succeeded
			for ( int i = 0; i < response.Count; i++ )
			{
				Net.Toodledo.Note note = response[ i ] as Net.Toodledo.Note;
				if ( note != null )
				{
					if ( notes[ i ].ID == note.ID )
					{
						_editedNotes.Remove( note.ID );
					}
				}
				else if ( reportErrors && !_autoSyncing )
				{
					// Don't sync again
					ToodleException ex = response[ i ] as ToodleException;
					if ( ex != null && ex.errorID == 7 )
					{
						// It's a new note and the server has rejected the ID
						// So just make the ID more negative than the local ones
						// Should be ok because we're receiving the negative server IDs in the sync
						// after this error is returned.
						// So the normal servervsopposite check will work.
						notes[ i ].ID = Note.maxOwnID -= 1;
					}
					else
					{
						if ( !HandleSyncError(
							"Note could not be synced to Toodledo: " + notes[ i ].Title ,
							ex == null ? "unknown sync error" : ex.Message , true ) )
							return;
					}
				}
			}
		}

		/// <summary>
		/// The incremental note pass mirrors SyncTasks without parent ordering, and it always
		/// reports errors. Until NotesHaveSynced is true, every server note is fetched regardless
		/// of times, so a first note sync treats all server notes as changed. A failed fetch ends
		/// the pass without touching the lists.
		/// </summary>
		private void SyncNotes()
		{
			if (_nds == null)
			{
				_nds = new NoteDataService(Session.Key);
			}
			else
			{
				_nds.Key = Session.Key;
			}

			List<Net.Toodledo.Note> changedNotes = new List<Net.Toodledo.Note>();
			double serverTime = Toodledo.ConvertToUnixTimestamp( _lastSync );

			if (App.Settings.NotesHaveSynced)
			{
				if (_lastNoteEdit > _lastSync)
				{
					try
					{
						changedNotes = _nds.GetNotes(serverTime);
						if (changedNotes != null)
						{
							System.Diagnostics.Trace.WriteLine("Toodledo got " + changedNotes.Count + " notes");
						}
					}
					catch (ToodleException e)
					{
						HandleSyncError(e.Message, "Failed while getting Toodledo notes", false);
						return;
					}
				}
			}
			else
			{
				try
				{
					changedNotes = _nds.GetNotes();
					if (changedNotes != null)
					{
						System.Diagnostics.Trace.WriteLine("Toodledo got " + changedNotes.Count + " notes");
					}
				}
				catch (ToodleException e)
				{
					HandleSyncError(e.Message, "Failed while getting Toodledo notes", false);
					return;
				}
			}

			// Find the deleted notes since last successful sync
			List<Net.Toodledo.Note> deletedNotes = new List<Net.Toodledo.Note>();

			if (_lastNoteDelete > _lastSync)
			{
				try
				{
					deletedNotes = _nds.GetDeletedNotes(serverTime);
					System.Diagnostics.Trace.WriteLine("Toodledo got deleted notes");
				}
				catch (ToodleException e)
				{
					if (!HandleSyncError(e.Message, "Failed while getting Toodledo's list of deleted notes", true))
						return;
				}
			}

			// As with tasks, local deletes are sent first and removed from changedNotes, so a
			// deleted note is not brought back by an older server edit.
			if ( _deletedNotes.Count > 0 )
			{
				_status = "Removing deleted Notes from Toodledo";
				_worker.ReportProgress( 60 );

				// Tell Toodledo about local deletes (do this first)
				int[] deleted = _deletedNotes.ToArray();
				try
				{
					_nds.DeleteNotes(deleted);
				}
				catch ( ToodleException e )
				{
					if ( !HandleSyncError( e.Message , "Failed while deleting Notes from Toodledo" , true ) )
						return;
				}

				// Remove from changedNotes list (which is all edits and adds)
				foreach ( int del in _deletedNotes )
				{
					if ( del > 0 )
					{
						Net.Toodledo.Note t = FindToodleNote( changedNotes , del );
						if ( t != null && changedNotes != null )
						{
							changedNotes.Remove( t );
						}
					}
				}
				_deletedNotes.Clear();
			}

			// Reset to local adds for any edited notes
			if ( _editedNotes.Count > 0 )
			{
				for ( int i = _editedNotes.Count - 1 ; i >= 0 ; i-- )
				{
					int editedid = _editedNotes[ i ];
					if ( editedid < 0 )
					{
						// Note is edited and has never been uploaded (ID<0)
						// Only edits after sync are in this list	
						if ( _addedNotes.IndexOf( editedid ) < 0 )
						{
							_addedNotes.Add( editedid );
						}
						_editedNotes.RemoveAt( i );
					}
				}
			}

			// Ensure local additions (ID<0) are in added list, in case user navigated away from list 
			// which resets the lists to Unfiltered list
			// might not be necessary at this point in the code
			// as things are removed from edited list (and added only serviced list) repeatedly as sync proceeds
			foreach ( Note note in App.Notes.OriginalList )
			{
				if ( note.ID < 0 && _addedNotes.IndexOf( note.ID ) < 0 )
				{
					// Note is has never been uploaded (ID<0)
					// Can't do this on line above because added is a subset of IDs < 0
					_addedNotes.Add( note.ID );
				}
			}

			List<Note> added = new List<Note>();
			List<Note> edited = new List<Note>();
			// Add new notes to the server first
			if ( _addedNotes.Count > 0 )
			{
				_status = "Uploading new notes to Toodledo";
				_worker.ReportProgress( 65 );

				foreach ( int id in _addedNotes )
				{
					if ( id < 0 )
					{
						Note note = App.Notes.FindUnfiltered( id );
						if ( note != null )
						{
							System.Diagnostics.Trace.WriteLine( "Adding note to server from added list..., old id=" + id.ToString() );
							added.Add( note );
						}
					}
				}
				if ( added.Count > 0 )
				{
					AddNotes( added , true );
					added.Clear();
				}
			}

			// The snapshot keeps every locally edited ID available to the server-change step after
			// EditNotes has cleared the confirmed ones.
			List<int> edIds = new List<int>();
			edIds.AddRange( _editedNotes );
			// Tell Toodledo about locally edited notes first
			if ( _editedNotes.Count > 0 )
			{
				_status = "Syncing changed Notes with Toodledo";
				_worker.ReportProgress( 50 );

				for ( int i = 0; i < _editedNotes.Count; i++ )
				{
					int id = _editedNotes[ i ];
					Note local = App.Notes.FindUnfiltered( id );
					if ( local != null )
					{
						if ( id > 0 )
						{
							System.Diagnostics.Trace.Write( "Edited Note, id=" + id.ToString() + " " );

							Net.Toodledo.Note t = FindToodleNote( changedNotes , id );
							if ( t != null )
							{
								System.Diagnostics.Trace.WriteLine( "found on server, id=" + id.ToString() );
								DateTime modified = Toodledo.ConvertFromUnixTimestamp( t.Modified , DateTimeKind.Utc ).ToLocalTime();
								System.Diagnostics.Trace.WriteLine( "Mod on server at " + modified.ToShortDateString() + " " + modified.ToShortTimeString() );
								System.Diagnostics.Trace.WriteLine( "Mod locally at " + local.Modified.ToShortDateString() + " " + local.Modified.ToShortTimeString() );
								System.Diagnostics.Trace.WriteLine( "Last sync at " + _lastSync.ToShortDateString() + " " + _lastSync.ToShortTimeString() );
								// The later modification wins, with the server's UTC time
								// converted to local time first and no extra margin.
								if ( modified > local.Modified )
								{
									_ignoreChangeEvents++;
									local.LoadPropertiesFromToodleNote( t , true );
									_hasChangedLocalData = true;
									System.Diagnostics.Trace.WriteLine( "Loaded properties from server, id=" + local.ID );
									_ignoreChangeEvents--;
								}
								else
								{
									local.SavePropertiesToToodleNote( t );
									System.Diagnostics.Trace.WriteLine( "Uploading properties to server, id=" + local.ID );
									edited.Add( local );
								}
							}
							else
							{
								edited.Add( local );
							}
						}
					}
					else
					{
						_editedNotes.RemoveAt( i-- );
					}
				}

				if ( added.Count > 0 )
				{
					AddNotes( added , true );
				}
				if ( edited.Count > 0 )
				{
					EditNotes( edited , true );
				}
			}

			added.Clear();
			edited.Clear();

			// find any new notes and edited notes from Toodledo
			if ( changedNotes != null && changedNotes.Count > 0 )
			{
				_status = "Looking for changed notes on Toodledo";
				_worker.ReportProgress( 60 );

				foreach ( Net.Toodledo.Note t in changedNotes )
				{
					Note local = App.Notes.FindUnfiltered( t.ID );
					// Either add or update the local list
					// note: don't call maint methods because we are rebuilding the 
					// notes lists from Toodledo
					if ( local == null )
					{
						System.Diagnostics.Trace.WriteLine( "Note not found locally, so adding it, id=" + t.ID.ToString() );

						_ignoreChangeEvents++;
						Note t2 = new Note(t);
						App.Notes.Add(t2);
						_hasChangedLocalData = true;
						_ignoreChangeEvents--;
					}
					else
					{
						System.Diagnostics.Trace.WriteLine( "Note edited on server since last sync, id=" + t.ID.ToString() );
						// only update locally unedited items

						if ( edIds.IndexOf( t.ID ) < 0 )
						{
							System.Diagnostics.Trace.WriteLine( "Note not edited locally, so updating it, id=" + t.ID.ToString() );
							_ignoreChangeEvents++;

							local.LoadPropertiesFromToodleNote(t, false);
							_hasChangedLocalData = true;

							_ignoreChangeEvents--;
						}
					}
				}
			}
			edIds.Clear();

			// find deleted notes and delete them locally
			if ( deletedNotes != null && deletedNotes.Count > 0 )
			{
				_status = "Removing local notes deleted on Toodledo";
				_worker.ReportProgress( 65 );

				// Notes deleted on the server are removed locally while muted, so Notes_Removing
				// does not queue them as local deletes.
				_ignoreChangeEvents++;
				foreach ( Net.Toodledo.Note tdnote in deletedNotes )
				{
					Note local = App.Notes.FindUnfiltered( tdnote.ID );
					if ( local != null )
					{
						System.Diagnostics.Trace.WriteLine( "Deleting local Note, id=" + tdnote.ID.ToString() );
						App.Notes.Remove( local );
						_hasChangedLocalData = true;
					}
				}
				_ignoreChangeEvents--;
			}

			// The flag is written only on success and is never cleared here. Once set, later
			// passes fetch only changes made after _lastSync.
			bool notesHaveSynced = true;

			// added notes list should have been cleared in delete and add sections
			if ( _addedNotes.Count > 0 )
			{
				notesHaveSynced = false;
			}
			if ( _editedNotes.Count > 0 )
			{
				notesHaveSynced = false;
			}
			if (notesHaveSynced)
			{
				App.Settings.NotesHaveSynced = true;
			}
		}

		private void Slug()
		{
		}

		/// <summary>
		/// The message is "message location", with the location cut to its first 60 characters; for
		/// example, a 75-character location contributes only 60. A null or empty location adds
		/// nothing. The result is true only when tryContinue is set and the user clicks OK.
		/// Automatic runs show nothing and always get false, so they stop at the first error that a
		/// caller checks.
		/// </summary>
		private bool HandleSyncError( string message , string location , bool tryContinue )
		{
			StringBuilder sb = new StringBuilder( message );
			if ( !string.IsNullOrEmpty( location ) )
			{
				sb.Append( " " );
				if ( location.Length < 60 )
				{
					sb.Append( location );
				}
				else
				{
					sb.Append( location.Substring( 0, 60 ) );
				}
			}

			if ( !_autoSyncing )
			{
				if ( tryContinue )
				{
					sb.Append( ". Do you want to try to continue?" );
					return MessageForm.Show(sb.ToString(), "EldeTec", MessageBoxButtons.OKCancel, MessageBoxIcon.Error, false) == DialogResult.OK;
				}

				MessageForm.Show(sb.ToString(), "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
				return false;
			}

			return false;
		}

		/// <summary>
		/// DoSync checks connectivity, raises SyncStarting, authenticates, and reads the account's
		/// last-change times. Resync runs contexts, projects, goals, tasks, subtask linking and
		/// notes in that order. Otherwise each kind runs only when the server changed it after
		/// _lastSync or local changes are queued. A failed context, project or goal pass stops the
		/// sync unless the user chooses to continue.
		/// </summary>
		private bool DoSync( bool resync )
		{
			// If device can't connect, then tell EldeTec to abort
			System.Diagnostics.Trace.WriteLine( DateTime.Now.ToShortTimeString() + " Testing Internet connection" );
			if ( !Toodledo.IsInternetConnected )
			{
				HandleSyncError( "Unable to connect to the Internet" , "at start of Sync with Toodledo" , false );

				if ( _autoSyncing )
				{
					// A failed automatic run reverts the status line to the last successful sync
					// time, so it shows no error text.
					_status = "Last sync " + App.SyncManager.LastSync;
					_worker.ReportProgress( 0 );
				}
				return false;
			}
			System.Diagnostics.Trace.WriteLine( DateTime.Now.ToShortTimeString() + " Internet is connected" );

			OnSyncStarting();
			_status = "Connecting to Toodledo";
			_worker.ReportProgress( 0 );

			Slug();
			bool authenticated;
			try
			{
				authenticated = Session.Authenticate();
			}
			catch ( WebException )
			{
				HandleSyncError( "Unable to access Toodledo server", "at start of sync", false );
				return false;
			}
			if ( !authenticated )
			{
				// The error text is read before IsExcessive is checked. The over-use case gets its
				// own wait message, and every other refusal shows that text.
				string error = Session.GetError();
				if ( Session.IsExcessive )
				{
					HandleSyncError( "You have used Toodledo excessively in the past hour." , "Please wait one hour then try again." , false );
				}
				else
				{
					HandleSyncError( "Unable to start Toodledo session: " + error , "at start of sync" , false );
				}
				return false;
			}

			Slug();

			// Find out when the last changes occurred
			Net.Toodledo.AccountInfo info = Session.GetAccountInfo();
			if ( info == null )
			{
				HandleSyncError( "Account not recognised by Toodledo" , null , false );
				return false;
			}

			// All seven times are built as UTC values, so they compare directly with _lastSync,
			// which worker_DoWork sets from DateTime.UtcNow.
			_lastTaskEdit			= Toodledo.ConvertFromUnixTimestamp( info.LastTaskEdit	, DateTimeKind.Utc );
			_lastTaskDelete			= Toodledo.ConvertFromUnixTimestamp( info.LastTaskDelete , DateTimeKind.Utc );
			_lastFolderEdit			= Toodledo.ConvertFromUnixTimestamp( info.LastFolderEdit , DateTimeKind.Utc );
			_lastContextEdit		= Toodledo.ConvertFromUnixTimestamp( info.LastContextEdit , DateTimeKind.Utc );
			_lastGoalEdit			= Toodledo.ConvertFromUnixTimestamp( info.LastGoalEdit , DateTimeKind.Utc );
			_lastNoteEdit			= Toodledo.ConvertFromUnixTimestamp(info.LastNotebookEdit, DateTimeKind.Utc);
			_lastNoteDelete			= Toodledo.ConvertFromUnixTimestamp(info.LastNotebookDelete, DateTimeKind.Utc);

			// Save the new session token to the settings
			if ( Session.WhenTokenExpires != App.Settings.WhenTokenExpires )
			{
				// need to this so that subsequent errors don't need to reopen the session
				App.Settings.Save();
			}

			if ( resync )
			{
				// Contexts
				_status = "Syncing contexts with Toodledo";
				_worker.ReportProgress( 2 );

				if ( !ResyncContexts() )
				{
					if ( !HandleSyncError( "Error while resyncing Contexts" , null , true ) )
						return false;
				}

				// Folders (Projects)
				_status = "Syncing projects with Toodledo";
				_worker.ReportProgress( 10 );

				if ( !ResyncProjects() )
				{
					if ( !HandleSyncError( "Error while resyncing Projects and Folders" , null , true ) )
						return false;
				}

				// Goals
				_status = "Syncing goals with Toodledo";
				_worker.ReportProgress( 20 );

				if ( !ResyncGoals() )
				{
					if ( !HandleSyncError( "Error while resyncing Goals" , null , true ) )
						return false;
				}

				// Tasks
				_status = "Syncing tasks with Toodledo";
				_worker.ReportProgress( 30 );

				// A false result means tasks are still queued. One more SyncTasks pass is run with
				// error reporting on.
				if ( !ResyncTasks() )
				{
					SyncTasks( true );
				}

				_status = "Linking subtasks after Toodledo sync";
				_worker.ReportProgress( 35 );
				// Subtasks are relinked after the task pass, which may have added tasks or changed
				// their IDs.
				App.Tasks.LinkSubtasks();

				// Notes
				_status = "Syncing notes with Toodledo";
				_worker.ReportProgress(40);

				ResyncNotes();

				_status = "Converting data from Toodledo";
				_worker.ReportProgress(80);
			}
			else
			{
				// Detect Added but not uploaded ids.
				// The alternative is to throw the added contexts onto one of the statet lists 
				// as they are created by the user, but the below probably comes to the same thing
				foreach ( EldeTec.Context c in App.Contexts.OriginalList )
				{
					if ( c.ID < 0 && _addedContexts.IndexOf( c.ID ) < 0 )
					{
						_addedContexts.Add( c.ID );
					}
				}

				// For example, with _lastSync at 09:00 UTC, a last context edit at 08:30 and all
				// three context lists empty, the context pass is skipped entirely.
				if ( _lastSync < _lastContextEdit ||
					_editedContexts.Count > 0 ||
					_addedContexts.Count > 0 ||
					_deletedContexts.Count > 0 )
				{
					_status = "Syncing contexts with Toodledo";
					_worker.ReportProgress( 2 );

					if ( !SyncContexts() )
					{
						if ( !HandleSyncError( "Error while syncing Contexts" , null , true ) )
							return false;
					}
				}

				foreach ( EldeTec.Project p in App.Projects.OriginalList )
				{
					if ( p.ID < 0 && _addedProjects.IndexOf( p.ID ) < 0 )
					{
						_addedProjects.Add( p.ID );
					}
				}
				if ( _lastSync < _lastFolderEdit ||
					_editedProjects.Count > 0 ||
					_addedProjects.Count > 0 ||
					_deletedProjects.Count > 0 )
				{
					_status = "Syncing projects / folders with Toodledo";
					_worker.ReportProgress( 10 );

					if ( !SyncProjects() )
					{
						if ( !HandleSyncError( "Error while syncing Projects and Folders" , null , true ) )
							return false;
					}
				}

				// Detect Added but not uploaded ids - see above
				foreach ( EldeTec.Goal g in App.Goals.OriginalList )
				{
					if ( g.ID < 0 && _addedGoals.IndexOf( g.ID ) < 0 )
					{
						_addedGoals.Add( g.ID );
					}
				}
				if ( _lastSync < _lastGoalEdit ||
					_editedGoals.Count > 0 ||
					_addedGoals.Count > 0 ||
					_deletedGoals.Count > 0 )
				{
					_status = "Syncing goals with Toodledo";
					_worker.ReportProgress( 20 );

					if ( !SyncGoals() )
					{
						if ( !HandleSyncError( "Error while syncing Goals" , null , true ) )
							return false;
					}
				}

				if ( _lastSync < _lastTaskEdit ||
					_lastSync < _lastTaskDelete ||
					_editedTasks.Count > 0 ||
					_addedTasks.Count > 0 ||
					_deletedTasks.Count > 0 )
				{
					_status = "Syncing tasks with Toodledo";
					_worker.ReportProgress( 30 );

					// The first attempt runs without prompts. If anything is left queued, a second
					// pass runs with errors reported.
					if ( !SyncTasks( false ) )
					{
						SyncTasks( true );
					}

					_status = "Linking subtasks after Toodledo sync";
					_worker.ReportProgress( 35 );
					App.Tasks.LinkSubtasks();
				}

				// NOTES
				if (
					_lastSync < _lastNoteEdit ||
					_lastSync < _lastNoteDelete ||
					_editedNotes.Count > 0 ||
					_addedNotes.Count > 0 ||
					_deletedNotes.Count > 0 ||
					!App.Settings.NotesHaveSynced
					)
				{
					_status = "Syncing notes with Toodledo";
					_worker.ReportProgress(40);

					SyncNotes();
				}

				_status = "Converting data from Toodledo";
				_worker.ReportProgress(80);
			}

			return true;
		}

		/// <summary>
		/// Every outcome ends in a status text and a progress report: 100 for success, 99 for a
		/// failure, and 98 for a Toodledo error during an automatic run. _lastSync moves forward
		/// only on success, so a failed run fetches the same server changes again next time. The
		/// exceptions caught here are Toodledo, web and missing-DLL errors, and SyncComplete is
		/// raised after each of them.
		/// </summary>
		private void worker_DoWork( object sender , DoWorkEventArgs e )
		{
			_status = "Connecting to Toodledo";
			_worker.ReportProgress( 0 );
			System.Diagnostics.Trace.WriteLine( DateTime.Now.ToShortTimeString( ) + " Connecting to Toodledo" );

			try
			{
				if ( DoSync( (bool)e.Argument ) )
				{
					_lastSync = DateTime.UtcNow;
					_status = "Sync completed " + DateTime.Now;
					_worker.ReportProgress( 100 );
				}
				else
				{
					_status = "Sync failed " + DateTime.Now;
					_worker.ReportProgress( 99 );
				}
			}
			catch ( ToodleException e2 )
			{
				
				if ( _autoSyncing )
				{
					_status = "Automatic sync failed " + DateTime.Now;
					_worker.ReportProgress( 98 );
					
				}
				else
				{
					// The error text is matched by substring, and each known case gets its own
					// message. Automatic runs skip all of these messages and only update the
					// status.
					if ( e2.Error.Contains( "Excessive API" ) )
					{
						MessageForm.Show("We have exceeded Toodledo's limit on the amount of online traffic. Please wait one hour then try again.", "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
					}
					else if ( e2.Error.Contains( "key did not validate" ) )
					{
						// An expired key triggers a token renewal, and a message is shown only
						// when renewal fails. Either way this run counts as failed.
						if ( !Session.RenewToken() )
						{
							MessageForm.Show("Toodledo session has expired. Please try again later.", "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
						}
					}
					else
					{
						MessageForm.Show("Toodledo reported an error: " + e2.Error + ". Please check your connection or try again later.", "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
					}

					_status = "Sync failed " + DateTime.Now;
					_worker.ReportProgress( 99 );
				}
			}
			catch ( WebException e2 )
			{
				if ( !_autoSyncing )
				{
					MessageForm.Show("Problem communicating with toodledo.com. " + e2.Message, "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
					_status = "Sync failed " + DateTime.Now;
				}
				else
				{
					_status = "AutoSync failed " + DateTime.Now;
				}

				_worker.ReportProgress( 99 );
			}
			catch ( DllNotFoundException e2 )
			{
				if ( !_autoSyncing )
				{
					MessageForm.Show("Installation error " + e2.Message, "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
				}
				_status = "Sync failed " + DateTime.Now;
				_worker.ReportProgress( 99 );
			}

			OnSyncComplete();
		}

		/// <summary>
		/// This raises SyncComplete when the worker's own background run finishes. worker_DoWork
		/// also raises it for direct calls.
		/// </summary>
		private void worker_RunWorkerCompleted( object sender , RunWorkerCompletedEventArgs e )
		{
			OnSyncComplete();
		}

		/// <summary>
		/// The event is re-raised with this manager as sender. Subscribers read the static Status
		/// for the text that matches the report.
		/// </summary>
		private void worker_ProgressChanged( object sender , ProgressChangedEventArgs e )
		{
			if ( ProgressChanged != null )
			{
				ProgressChanged( this , e );
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Encrypt and Decrypt build the same passphrase, so Decrypt reads back what Encrypt wrote.
		/// The settings store only Encrypt's output for the account and proxy passwords.
		/// </summary>
		public static string Encrypt( string str )
		{
			const int key = 97807499;
			string tempPassword = "Productivity!" + key.ToString();
			string encrypted = Crypto.Encrypt( str , tempPassword );
			string unencrypted = Crypto.Decrypt(encrypted , tempPassword );
			return encrypted;
		}

		public static string Decrypt( string str )
		{
			const int key = 97807499;
			string tempPassword = "Productivity!" + key.ToString();
			return Crypto.Decrypt( str , tempPassword );
		}

		/// <summary>
		/// The dialog opens pre-filled with the current or stored credentials. On OK the username
		/// is saved and announced through UsernameChanged. The password is stored, encrypted, only
		/// when Remember is ticked, and the session cache is cleared so a different account starts
		/// fresh. Any other dialog result leaves everything unchanged and returns false.
		/// </summary>
		public static bool GetToodledoDetails()
		{
			LoginDialog dialog = new LoginDialog();
			dialog.Remember = true;
			if ( string.IsNullOrEmpty( _username ) || 
				string.IsNullOrEmpty( _password ) )
			{
				_username = App.Settings.ToodledoUsername;
				_password = Decrypt( App.Settings.ToodledoPassword );
			}
			dialog.Email = _username;
			dialog.Password = _password;
			if ( dialog.ShowDialog() == DialogResult.OK )
			{
				_username = dialog.Email;
				_password = dialog.Password;
				App.Settings.ToodledoUsername = _username;
				OnUsernameChanged( );
				_rememberPassword = dialog.Remember;
				if ( dialog.Remember )
				{
					App.Settings.ToodledoPassword = Encrypt( _password );
				}
				// clear the session details in case this is a new user
				Session.ClearCache( );
				return true;
			}
			return false;
		}
				
		/// <summary>
		/// Resetting the counter ends the mute that Sync and Resync set before calling
		/// worker_DoWork. From here on only the sync's own ++/-- pairs mute the handlers.
		/// </summary>
		protected virtual void OnSyncStarting( )
		{
			Trace.WriteLine("OnSyncStarting: Task count = " + App.Tasks.OriginalList.Count);
			_ignoreChangeEvents = 0;
			if ( SyncStarting != null )
				SyncStarting( this , EventArgs.Empty );
		}

		/// <summary>
		/// Both the counter and the auto flag are reset, so the next manual sync shows its errors
		/// again. Subscribers receive _hasChangedLocalData to decide whether to refresh their
		/// views.
		/// </summary>
		protected virtual void OnSyncComplete( )
		{
			Trace.WriteLine("OnSyncComplete: Task count = " + App.Tasks.OriginalList.Count);
			_ignoreChangeEvents = 0;
			_autoSyncing = false;
			if ( SyncComplete != null )
				SyncComplete( this , new SyncEventArgs(_hasChangedLocalData) );
		}

		/// <summary>
		/// The event is static, so the sender is null.
		/// </summary>
		protected static void OnUsernameChanged()
		{
			if (UsernameChanged != null)
			{
				UsernameChanged(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A null list is treated as empty, because the changed-task fetch can return null and
		/// SyncTasks searches it afterwards. The first task with the given ID is returned.
		/// </summary>
		private Net.Toodledo.Task FindToodleTask( IEnumerable<Net.Toodledo.Task> tasks , int id )
		{
			foreach ( Net.Toodledo.Task t in tasks ?? new Net.Toodledo.Task[ 0 ] )
			{
				if ( t.ID == id )
					return t;
			}
			return null;
		}

		/// <summary>
		/// This does the same for notes, since changedNotes can be null after a fetch.
		/// </summary>
		private Net.Toodledo.Note FindToodleNote(IEnumerable<Net.Toodledo.Note> notes, int id)
		{
			foreach (Net.Toodledo.Note t in notes ?? new Net.Toodledo.Note[0])
			{
				if (t.ID == id)
					return t;
			}
			return null;
		}
		#endregion
	}
}
