using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using EldeTec.Forms;
using EldeTec.Sync;

namespace EldeTec
{
	/// <summary>
	/// The application's shared state: the settings, the task file's lists and the managers that
	/// work on them. The task file is read at start-up and written by Save, with a backup of the
	/// previous copy.
	/// </summary>
	public class App
	{
		#region Constants

		/// <summary>
		/// Version written into the task file. From version 2 filters are stored with symbol
		/// operators.
		/// </summary>
		public const int FILE_VERSION = 2;
		const string ROOT = "EldeTec";
		const string RUN_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";
		// Auto-save writes a changed file this long after the change; auto sync runs this often.
		static readonly TimeSpan AutoSaveDelay = TimeSpan.FromMinutes(5);
		static readonly TimeSpan AutoSyncInterval = TimeSpan.FromMinutes(30);

		#endregion

		#region Static Fields

		public static Settings Settings;
		public static TaskList Tasks;
		public static Notebook Notes;
		public static ProjectList Projects;
		public static ContextList Contexts;
		public static GoalList Goals;
		public static CustomFilterList CustomFilters;
		public static TagManager TagManager;
		public static ToodleSyncManager SyncManager;

		/// <summary>
		/// Version of the task file being read; filters in files before version 2 use words.
		/// </summary>
		public static int FileVersion = FILE_VERSION;

		/// <summary>
		/// The font chosen for the program; null until the main window sets it.
		/// </summary>
		public static Font Font;
		public static Size IconSize = new Size(24, 24);

		public static event EventHandler ReadCompleted;
		public static event EventHandler SaveStarting;
		public static event EventHandler DateChanged;

		#endregion

		#region Private Fields

		Timer timer;
		bool dirty;
		bool loading;
		bool syncRequested;
		DateTime today = DateTime.Today;
		DateTime dirtySince;
		DateTime lastAutoSync;

		#endregion

		#region Constructor and Startup

		public App(Form main)
		{
			Settings = Settings.Read(false);
			Tasks = new TaskList();
			Notes = new Notebook();
			Projects = new ProjectList();
			Contexts = new ContextList();
			Goals = new GoalList();
			CustomFilters = new CustomFilterList();
			TagManager = new TagManager();
			SyncManager = new ToodleSyncManager();
		}

		/// <summary>
		/// Reads the task file (its backup when it cannot be read), then starts the managers and
		/// the timer that saves, syncs and notices a new day.
		/// </summary>
		public void Startup()
		{
			if (!ReadAtStartup(Settings.TaskFileName) && !ReadAtStartup(Settings.TaskBackupFileName))
				ClearLists();

			TagManager.Initialise();
			SyncManager.Init();

			Tasks.ListChanged += Data_ListChanged;
			Notes.ListChanged += Data_ListChanged;
			Projects.ListChanged += Data_ListChanged;
			Contexts.ListChanged += Data_ListChanged;
			Goals.ListChanged += Data_ListChanged;
			CustomFilters.ListChanged += Data_ListChanged;
			Tasks.TasksEdited += (sender, e) => Changed();
			Tasks.TasksDidDelete += (sender, e) => Changed();
			Notes.NotesEdited += (sender, e) => Changed();
			Notes.NotesDidDelete += (sender, e) => Changed();
			TagManager.TagChanged += (sender, e) => Changed();
			// Sync gives items server IDs and moves the sync state on without list events; both
			// must reach the task file.
			ToodleSyncManager.SyncComplete += (sender, e) => Dirty = true;

			timer = new Timer { Interval = 60000 };
			timer.Tick += Timer_Tick;
			timer.Start();

			lastAutoSync = DateTime.Now;
			if (Settings.AutoSync)
				SyncManager.Sync(true);
		}

		bool ReadAtStartup(string fileName)
		{
			try
			{
				return OpenFile(fileName);
			}
			catch (Exception e)
			{
				MessageForm.Show("Unable to read the task file " + fileName + ": " + e.Message, "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
				return false;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Folder of the settings and the default task file.
		/// </summary>
		public static string AppFilePath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EldeTec"); }
		}

		/// <summary>
		/// Projects not archived, for the pickers.
		/// </summary>
		public static IList ActiveProjects
		{
			get { return Projects.OriginalList.FindAll(p => !p.Archived); }
		}

		public static IList ActiveGoals
		{
			get { return Goals.OriginalList.FindAll(g => !g.Archived); }
		}

		/// <summary>
		/// Whether the program starts when the user logs on to Windows. Elsewhere it throws
		/// PlatformNotSupportedException.
		/// </summary>
		public static bool RunAtWinStartup
		{
			get
			{
				CheckWindows();
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RUN_KEY))
					return key != null && key.GetValue(ROOT) != null;
			}
			set
			{
				CheckWindows();
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RUN_KEY))
				{
					if (value)
						key.SetValue(ROOT, "\"" + Application.ExecutablePath + "\"");
					else
						key.DeleteValue(ROOT, false);
				}
			}
		}

		static void CheckWindows()
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				throw new PlatformNotSupportedException();
		}

		/// <summary>
		/// True when the task data has changed since it was read or saved.
		/// </summary>
		public bool Dirty
		{
			get { return dirty; }
			set
			{
				if (value && !dirty)
					dirtySince = DateTime.Now;
				dirty = value;
			}
		}

		#endregion

		#region Fonts

		/// <summary>
		/// Gives the control and everything inside it the font, except the listed controls and
		/// what they hold. A null font changes nothing.
		/// </summary>
		public static void SetFontsIn(Control root, Font font, params Control[] except)
		{
			if (font == null || root == null)
				return;
			if (except != null && Array.IndexOf(except, root) >= 0)
				return;
			root.Font = font;
			foreach (Control child in root.Controls)
				SetFontsIn(child, font, except);
		}

		#endregion

		#region Task File

		/// <summary>
		/// Writes the task file, keeping the previous copy as the backup. Errors are reported to
		/// the user.
		/// </summary>
		public void Save()
		{
			try
			{
				Write(Settings.TaskFileName, true);
			}
			catch (Exception e)
			{
				MessageForm.Show("Unable to save the task file due to error " + e.Message, "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
			}
		}

		/// <summary>
		/// Writes the task file under a new name; throws on failure.
		/// </summary>
		public void SaveAs(string fileName)
		{
			Write(fileName, false);
		}

		void Write(string fileName, bool keepBackup)
		{
			SaveStarting?.Invoke(this, EventArgs.Empty);

			string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
			Directory.CreateDirectory(folder);
			if (keepBackup && File.Exists(fileName))
			{
				if (File.Exists(Settings.TaskBackupFileName))
					File.Delete(Settings.TaskBackupFileName);
				File.Copy(fileName, Settings.TaskBackupFileName);
			}

			XmlWriterSettings ws = new XmlWriterSettings();
			ws.Indent = true;
			using (XmlWriter w = XmlWriter.Create(fileName, ws))
			{
				w.WriteStartDocument();
				w.WriteStartElement(ROOT);
				w.WriteAttributeString("Version", FILE_VERSION.ToString());
				Projects.Serialize(w);
				Contexts.Serialize(w);
				Goals.Serialize(w);
				TagManager.Serialize(w);
				CustomFilters.Serialize(w);
				Tasks.Serialize(w);
				Notes.Serialize(w);
				WriteSyncState(w);
				w.WriteEndElement();
				w.WriteEndDocument();
			}
			Dirty = false;
		}

		/// <summary>
		/// Reads a task file into the lists. False when the file does not exist; throws when it
		/// cannot be read.
		/// </summary>
		public bool OpenFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
				return false;

			loading = true;
			Task.NotifyChanges = false;
			Note.NotifyChanges = false;
			ToodleSyncManager.IgnoreChangeEvents++;
			try
			{
				ClearLists();
				using (XmlReader r = XmlReader.Create(fileName))
				{
					r.MoveToContent();
					if (r.Name != ROOT)
						throw new XmlException("This is not an EldeTec task file.");
					int version;
					FileVersion = int.TryParse(r.GetAttribute("Version"), out version) ? version : 1;
					r.Read();
					while (r.MoveToContent() == XmlNodeType.Element)
					{
						switch (r.Name)
						{
							// Projects, contexts and goals come first: tasks and notes look them up.
							case "Projects": Projects.Deserialize(r); break;
							case "Contexts": Contexts.Deserialize(r); break;
							case "Goals": Goals.Deserialize(r); break;
							case "Tags": TagManager.Deserialize(r); break;
							case "CustomFilters": CustomFilters.Deserialize(r); break;
							case "Tasks": Tasks.Deserialize(r); break;
							case "Notes": Notes.Deserialize(r); break;
							case "SyncState": ReadSyncState(r); break;
							default: r.Skip(); break;
						}
					}
				}
				FileVersion = FILE_VERSION;
			}
			finally
			{
				// A file that fails part way leaves the task and note lists' events off.
				Tasks.RaiseListChangedEvents = true;
				Notes.RaiseListChangedEvents = true;
				ToodleSyncManager.IgnoreChangeEvents--;
				Task.NotifyChanges = true;
				Note.NotifyChanges = true;
				loading = false;
			}
			Dirty = false;
			ReadCompleted?.Invoke(this, EventArgs.Empty);
			return true;
		}

		static void ClearLists()
		{
			Projects.Clear();
			Contexts.Clear();
			Goals.Clear();
			TagManager.Tags.Clear();
			CustomFilters.Clear();
			Tasks.Clear();
			Notes.Clear();
		}

		/// <summary>
		/// The sync manager's record of the last sync and of the changes not yet sent, so that
		/// they survive a restart.
		/// </summary>
		void WriteSyncState(XmlWriter w)
		{
			w.WriteStartElement("SyncState");
			w.WriteAttributeString("LastSync", SyncManager.LastSync.ToBinary().ToString());
			foreach (KeyValuePair<string, List<int>> list in SyncLists())
				w.WriteElementString(list.Key, string.Join(",", list.Value));
			w.WriteEndElement();
		}

		void ReadSyncState(XmlReader r)
		{
			long lastSync;
			if (long.TryParse(r.GetAttribute("LastSync"), out lastSync))
				SyncManager.LastSync = DateTime.FromBinary(lastSync);
			Dictionary<string, List<int>> lists = SyncLists();
			XmlReader state = r.ReadSubtree();
			state.Read();
			while (state.Read())
			{
				List<int> list;
				// Reading a list's content leaves the reader on the next node already.
				while (state.NodeType == XmlNodeType.Element && lists.TryGetValue(state.Name, out list))
				{
					list.Clear();
					foreach (string id in state.ReadElementContentAsString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
						list.Add(int.Parse(id));
				}
			}
			state.Close();
			r.Read();
		}

		Dictionary<string, List<int>> SyncLists()
		{
			return new Dictionary<string, List<int>>
			{
				{ "AddedContexts", SyncManager.AddedContexts }, { "DeletedContexts", SyncManager.DeletedContexts }, { "EditedContexts", SyncManager.EditedContexts },
				{ "AddedProjects", SyncManager.AddedProjects }, { "DeletedProjects", SyncManager.DeletedProjects }, { "EditedProjects", SyncManager.EditedProjects },
				{ "AddedGoals", SyncManager.AddedGoals }, { "DeletedGoals", SyncManager.DeletedGoals }, { "EditedGoals", SyncManager.EditedGoals },
				{ "AddedTasks", SyncManager.AddedTasks }, { "DeletedTasks", SyncManager.DeletedTasks }, { "EditedTasks", SyncManager.EditedTasks },
				{ "AddedNotes", SyncManager.AddedNotes }, { "DeletedNotes", SyncManager.DeletedNotes }, { "EditedNotes", SyncManager.EditedNotes },
			};
		}

		#endregion

		#region Changes, Timer and Exit

		void Data_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType != ListChangedType.Reset)
				Changed();
		}

		void Changed()
		{
			if (loading)
				return;
			Dirty = true;
			if (Settings.AutoSync && Settings.InstantSync)
				syncRequested = true;
		}

		void Timer_Tick(object sender, EventArgs e)
		{
			if (DateTime.Today != today)
			{
				today = DateTime.Today;
				DateChanged?.Invoke(this, EventArgs.Empty);
			}
			if (Settings.AutoSave && Dirty && DateTime.Now - dirtySince >= AutoSaveDelay)
				Save();
			if (Settings.AutoSync && (syncRequested || DateTime.Now - lastAutoSync >= AutoSyncInterval))
			{
				syncRequested = false;
				lastAutoSync = DateTime.Now;
				SyncManager.Sync(true);
			}
		}

		/// <summary>
		/// Saves before the program closes: the task file when changed (asking first unless
		/// auto-save is on) and always the settings. False when the user cancels.
		/// </summary>
		public bool OnExit()
		{
			if (Dirty)
			{
				if (Settings.AutoSave)
					Save();
				else
				{
					switch (MessageForm.Show("Do you want to save the changes to your tasks?", "EldeTec", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, false))
					{
						case DialogResult.Yes:
							Save();
							break;
						case DialogResult.Cancel:
							return false;
					}
				}
			}
			if (timer != null)
				timer.Stop();
			Settings.Save();
			return true;
		}

		#endregion

		#region Sync

		public static void ToodledoSync()
		{
			SyncManager.Sync(false);
		}

		public static void ToodledoResync()
		{
			SyncManager.Resync();
		}

		#endregion
	}
}
