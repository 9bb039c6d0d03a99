/*
 * Holds the application's user preferences in one object and stores them as an XML file under
 * App.AppFilePath. The constructor sets every default. Read loads the main file, tries the backup
 * file when that is missing or fails to parse, and otherwise falls back to a fresh default object.
 * Save moves the current file to the backup name before it writes a new one. Serialize writes a
 * flat run of elements under a versioned Settings root and leaves out many values that equal their
 * defaults; Deserialize starts from a default object and overwrites only what it finds, so omitted
 * elements come back as defaults.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;

using EldeTec.Business_Objects;
using EldeTec.Forms;

namespace EldeTec
{
    /// <summary>
    /// Every member is public and settable, and nothing checks a value when it is assigned;
    /// whatever a caller leaves in the object is what the next Save writes.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// The constructor sets this to true. Read clears it only after a settings file has been
        /// parsed, so it stays true whenever the defaults were used because no file existed or both
        /// files failed to load.
        /// </summary>
        public bool FirstInstallation;
        /// <summary>
        /// Both names are combined with App.AppFilePath. The backup name receives the previous file
        /// when Save runs, and Read turns to it when the main file is missing or unreadable.
        /// </summary>
        const string SETTINGS_FILE = "Settings.xml";
        const string SETTINGS_BACKUP_FILE = "Settings_backup.xml";
        /// <summary>
        /// Default task file names, combined with App.AppFilePath in the constructor and in
        /// DefaultTaskFile. A loaded settings file can replace them with other paths through the
        /// TaskFileName and TaskBackupFileName elements.
        /// </summary>
        const string TASK_FILE = "Tasks.xml";
        const string TASK_BACKUP_FILE = "Tasks_backup.xml";
        /// <summary>
        /// Default for ToodledoURL only. Serialize always writes the URL, so a saved file keeps
        /// whatever value it held when it was written.
        /// </summary>
        const string TOODLEDO = "www.toodledo.com";
        /// <summary>
        /// Default for UpdateURL. Like ToodledoURL it is written on every save, so this constant
        /// matters only when no stored value exists.
        /// </summary>
        const string UPDATES = "http://www.updates.example/eldetec/version.xml";
        /// <summary>
        /// Sets the length of every task-column array and of DefaultDisplayIndexes. Serialize
        /// writes exactly this many entries per array, and Deserialize never stores at or beyond
        /// this index.
        /// </summary>
        public const int COLUMN_COUNT = 23;
        /// <summary>
        /// Length of the note-column arrays, used the same way as COLUMN_COUNT for the note runs.
        /// </summary>
        public const int NOTE_COLUMN_COUNT = 5;
        /// <summary>
        /// Length used for TaskPropertiesShowing and as the loop bound when TaskProperties is
        /// written. Deserialize caps a larger stored TaskPropertiesCount to this value.
        /// </summary>
        public const int PROPERTIES_COUNT = 14;

        /// <summary>
        /// Serialize writes this as the root element's Version attribute. Deserialize compares the
        /// stored Version with 5, 6 and 7 to decide which upgrades to apply, so a file written with
        /// version 7 skips all of them.
        /// </summary>
        const int SETTINGS_VERSION = 7;
        /// <summary>
        /// Serialize writes this constant next to a non-empty TaskDialogRect. When the file is
        /// read, the stored value goes into the TaskDialogVersion property, which is kept apart
        /// from this constant.
        /// </summary>
        public const int TASK_DIALOG_VERSION = 2;
        /// <summary>
        /// Buffer size in bytes, passed to both FileStream constructors in Read and Save.
        /// </summary>
        const int BUFFER_SIZE = 1024;

        /// <summary>
        /// Holds the version read from the root attribute, or 0 in a default object. Serialize does
        /// not write this property; it always writes SETTINGS_VERSION.
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// The three task-file paths are written on every save, even when they still hold the
        /// constructor defaults.
        /// </summary>
        public string TaskFilePath { get; set; }
        public string TaskFileName { get; set; }
        public string TaskBackupFileName { get; set; }
        public bool AutoSave { get; set; }
        public bool UseSystemTray { get; set; }
        /// <summary>
        /// Stored under the element name SerialNumber, so anything that reads the file directly
        /// must look for that name.
        /// </summary>
        public string LicenseKey { get; set; }
        /// <summary>
        /// DateTime.MinValue means unset: Serialize leaves out each of the three dates while it
        /// equals MinValue, and a file without the element keeps MinValue.
        /// </summary>
        public DateTime InstallationDate { get; set; }
        /// <summary>
        /// Stored under the element name ActivationDate.
        /// </summary>
        public DateTime RegistrationDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string ToodledoURL { get; set; }
        /// <summary>
        /// Where Check for Updates reads the version file.
        /// </summary>
        public string UpdateURL { get; set; }
        public string ToodledoUsername { get; set; }
        public string ToodledoPassword { get; set; }
        public string ToodledoUserID { get; set; }
        public bool AutoSync { get; set; }
        public bool InstantSync { get; set; }
        public bool AllowSSL { get; set; }
        public bool ProAccount { get; set; }
        public string ProxyUsername { get; set; }
        public string ProxyPassword { get; set; }
        /// <summary>
        /// When a file with a Version below 6 holds this as true, Deserialize also turns UseProxy
        /// on; files from version 6 on store UseProxy on its own.
        /// </summary>
        public bool ProxyAuthentication { get; set; }
        public bool UseProxy { get; set; }
        /// <summary>
        /// Defaults to true and is written only when false, like the other booleans whose default
        /// is true.
        /// </summary>
        public bool UseDefaultProxy { get; set; }        
        public string ProxyAddress { get; set; }
        /// <summary>
        /// Null by default. Serialize writes it only when it is non-null and WhenTokenExpires lies
        /// after DateTime.UtcNow, so an expired token is dropped at the next save.
        /// </summary>
        public string SessionToken { get; set; }
        /// <summary>
        /// Compared with DateTime.UtcNow when saving; MinValue keeps the token out of the file.
        /// </summary>
        public DateTime WhenTokenExpires { get; set; }
        public bool NotesHaveSynced { get; set; }


        /// <summary>
        /// Written as its integer enum value, and only when it is not Normal. Deserialize casts the
        /// integer back without checking its range.
        /// </summary>
        public FormWindowState MainWindowState { get; set; }
        /// <summary>
        /// Written as four children inside a MainWindowPosition wrapper. Deserialize collects the
        /// four values in locals and builds this rectangle after the whole file is read, so any
        /// missing part becomes 0.
        /// </summary>
        public Rectangle MainWindowPosition  { get; set; }
        /// <summary>
        /// Written on every save, unlike most of the layout flags.
        /// </summary>
        public int FilterPanelWidth { get; set; }
        public int NotePanelHeight { get; set; }
        public int NotePanelWidth { get; set; }

        /// <summary>
        /// Display position of each task column, indexed by column number. The defaults come from
        /// DefaultDisplayIndexes, and Deserialize puts those defaults back when the file held fewer
        /// columns than COLUMN_COUNT.
        /// </summary>
        public int[] ColumnIndexes { get; set; }
        /// <summary>
        /// Visibility on screen. ColumnPrintVisibilities holds the separate flag used for printing,
        /// with the same index for the same column.
        /// </summary>
        public bool[] ColumnVisibilities { get; set; }
        public int[] ColumnWidths { get; set; }
        /// <summary>
        /// Relative fill weight for each column. The constructor gives column 4 a weight of 125 and
        /// every other column 20, and Deserialize ignores stored weights of zero or less.
        /// </summary>
        public int[] ColumnFillWeights { get; set; }
        public bool[] ColumnPrintVisibilities { get; set; }
        /// <summary>
        /// The constructor replaces this with the names of the TaskProperties enum.
        /// TaskPropertiesShowing holds the flag for the name at the same index.
        /// </summary>
        public string[] TaskProperties { get; set; }
        public bool[] TaskPropertiesShowing { get; set; }
        /// <summary>
        /// Written on every save as an explicit true or false.
        /// </summary>
        public bool AutoWidths { get; set; }

        /// <summary>
        /// The size and location of the "add/edit task" dialog
        /// </summary>
        public Rectangle TaskDialogRect { get; set; }
        /// <summary>
        /// Empty until a caller sets it. Serialize writes it only when not empty, in the same
        /// Left/Top/Width/Height form as the other dialog rectangles.
        /// </summary>
        public Rectangle NoteDialogRect { get; set; }
        /// <summary>
        /// The size and location of the "add/edit goal" dialog
        /// </summary>
        public Rectangle GoalDialogRect { get; set; }
        /// <summary>
        /// The dialogs may have various versions & layouts in the future, so
        /// define a version number here.
        /// </summary>
        public int TaskDialogVersion { get; set; }
        /// <summary>
        /// The split margin for the "split" layout of the newer version of
        /// the task dialog.
        /// </summary>
        public int TaskDialogSplit { get; set; }

        /// <summary>
        /// Defaults to true and is written only when false.
        /// </summary>
        public bool SortAscending { get; set; }
        /// <summary>
        /// Starts at -1 and is written on every save, whatever its value.
        /// </summary>
        public int SortColumn { get; set; }
        public bool SortSubtasks { get; set; }
        public bool FilterSubtasksWithParents { get; set; }
        /// <summary>
        /// Null by default, and null again after a stored collection with Count 0 is read. Entries
        /// are stored by property name and looked up again among Task's properties when read; a
        /// name that no longer matches a property is dropped.
        /// </summary>
        public ListSortDescriptionCollection TaskSortDescriptions { get; set; }
        /// <summary>
        /// Works like TaskSortDescriptions, but stored names are looked up among Note's properties.
        /// </summary>
        public ListSortDescriptionCollection NoteSortDescriptions { get; set; }

        public string TextFilter { get; set; }
        public string MainFilter { get; set; }
        public string SubFilter { get; set; }
        public bool ShowComplete { get; set; }
        public bool ShowNegative { get; set; }
        public bool ShowFutureStarts { get; set; }
        public bool UseProjects { get; set; }
        public bool UseGoalHierarchy { get; set; }
        /// <summary>
        /// Null by default and left out of the file when null or empty. When the file is older than
        /// version 7, the text is rewritten as it is read; see the Filter case in Deserialize.
        /// </summary>
        public string Filter { get; set; }

        public bool MainExpanded { get; set; }
        public bool DueExpanded { get; set; }
        public bool StartExpanded { get; set; }
        public bool PriorityExpanded { get; set; }
        public bool StatusExpanded { get; set; }
        public bool ProjectsExpanded { get; set; }
        public bool ContextsExpanded { get; set; }
        public bool TagsExpanded { get; set; }
        public bool CustomExpanded { get; set; }
        public bool GoalsExpanded { get; set; }
        public bool LifetimeExpanded { get; set; }
        public bool LongtermExpanded { get; set; }
        public bool ShorttermExpanded { get; set; }
        public bool AutoCollapse { get; set; }
        public string FontFamily { get; set; }
        /// <summary>
        /// Written only when it differs from the system default size by more than half a point. The
        /// print, header and footer sizes are compared exactly instead.
        /// </summary>
        public float FontSize { get; set; }
        /// <summary>
        /// Stored as the integer value of the FontStyle flags and cast back when read.
        /// </summary>
        public FontStyle FontStyle1 { get; set; }
        /// <summary>
        /// Zero by default, and zero keeps the IconHeight element out of the file.
        /// </summary>
        public int IconHeight { get; set; }
        public bool Landscape { get; set; }
        public bool Inches { get; set; }
        public bool PrintListView { get; set; }
        /// <summary>
        /// All four margins default to 96 and are written only when they differ from 96.
        /// </summary>
        public double LeftMargin { get; set; }
        public double TopMargin { get; set; }
        public double RightMargin { get; set; }
        public double BottomMargin { get; set; }
        public string PrintFontFamily { get; set; }
        public float PrintFontSize { get; set; }
        public FontStyle PrintFontStyle1 { get; set; }
        public string HeaderFontFamily { get; set; }
        public float HeaderFontSize { get; set; }
        public FontStyle HeaderFontStyle { get; set; }
        public string FooterFontFamily { get; set; }
        public float FooterFontSize { get; set; }
        public FontStyle FooterFontStyle { get; set; }
        /// <summary>
        /// Text shown for the open hot key. Its default is "T", and it is written only when it
        /// differs from that.
        /// </summary>
        public string OpenHotKeyDisplay { get; set; }
        /// <summary>
        /// Stored as the integer value of the Keys enum and written only when it is not Keys.T.
        /// </summary>
        public Keys OpenHotKeyCode { get; set; }
        /// <summary>
        /// Modifier value stored as a plain int. The default is 3, and it is written only when it
        /// differs.
        /// </summary>
        public int OpenHotKeyMods { get; set; }
        public string NewHotKeyDisplay { get; set; }
        public Keys NewHotKeyCode { get; set; }
        public int NewHotKeyMods { get; set; }
        public bool ShowNotebook { get; set; }

        /// <summary>
        /// The constructor leaves the note columns in their natural order, 0 to 4. Entries are read
        /// back by position, just like the task columns.
        /// </summary>
        public int[] NoteColumnIndexes { get; set; }
        public bool[] NoteColumnVisibilities { get; set; }
        public int[] NoteColumnWidths { get; set; }
        public int[] NoteColumnFillWeights { get; set; }
        public bool[] NoteColumnPrintVisibilities { get; set; }
        public bool NoteSortAscending { get; set; }
        public int NoteSortColumn { get; set; }
        public string NoteTextFilter { get; set; }
        public string NoteMainFilter { get; set; }
        public string NoteSubFilter { get; set; }
        public string NoteFilter { get; set; }
        /// <summary>
        /// Written only when not 0; NotebookLayout is written only when not 1, its own default.
        /// </summary>
        public int TaskViewLayout { get; set; }
        public int NotebookLayout { get; set; }
        /// <summary>
        /// Both notebook panel sizes are written on every save.
        /// </summary>
        public int NB_NotePanelHeight { get; set; }
        public int NB_NotePanelWidth { get; set; }
        public bool ShowFilterPanel { get; set; }
        public bool ShowNotePanel { get; set; }

        /// <summary>
        /// Builds the default configuration. Deserialize starts from this object, so each default
        /// set here is also what a file that leaves out the matching element reads back as.
        /// App.AppFilePath must hold a usable path before construction, because Path.Combine is
        /// called on it.
        /// </summary>
        public Settings()
        {
            FirstInstallation = true;
            TaskFilePath = App.AppFilePath;
            TaskFileName = Path.Combine(App.AppFilePath, TASK_FILE);
            TaskBackupFileName = Path.Combine(App.AppFilePath, TASK_BACKUP_FILE);
            AutoSave = true;
            UseProjects = false;
            UseGoalHierarchy = true;
            Filter = null;
            FilterSubtasksWithParents = false;
            NotesHaveSynced = false;
            UseSystemTray = false;
            AllowSSL = true;
            ProAccount = false;

            Version = 0;
            LicenseKey = "";
            InstallationDate = DateTime.MinValue;
            RegistrationDate = DateTime.MinValue;
            ExpiryDate = DateTime.MinValue;
            ToodledoURL = TOODLEDO;
            UpdateURL = UPDATES;
            ToodledoUsername = "";
            ToodledoPassword = "";
            ToodledoUserID = "";
            AutoSync = true;
            InstantSync = false;
            ProxyAddress = "";
            UseProxy = false;
            UseDefaultProxy = true;
            SessionToken = null;
            WhenTokenExpires = DateTime.MinValue;
            MainWindowState = FormWindowState.Normal;
            // An all-zero rectangle. Serialize still writes its four zero parts inside
            // MainWindowPosition.
            MainWindowPosition = new Rectangle(0, 0, 0, 0);
            FilterPanelWidth = 400;
            NotePanelHeight = 400;
            NotePanelWidth = 400;
            NB_NotePanelHeight = 200;
            NB_NotePanelWidth = 600;
            ShowFilterPanel = true;
            ShowNotePanel = true;
            TaskViewLayout = 0;
            NotebookLayout = 1;
            AutoWidths = true;
            ColumnIndexes = new int[Settings.COLUMN_COUNT];
            ColumnVisibilities = new bool[Settings.COLUMN_COUNT];
            ColumnWidths = new int[Settings.COLUMN_COUNT];
            ColumnFillWeights = new int[Settings.COLUMN_COUNT];
            ColumnPrintVisibilities = new bool[Settings.COLUMN_COUNT];
            TaskProperties = new string[Settings.PROPERTIES_COUNT];
            TaskPropertiesShowing = new bool[Settings.PROPERTIES_COUNT];

            NoteColumnIndexes = new int[Settings.NOTE_COLUMN_COUNT];
            NoteColumnVisibilities = new bool[Settings.NOTE_COLUMN_COUNT];
            NoteColumnWidths = new int[Settings.NOTE_COLUMN_COUNT];
            NoteColumnFillWeights = new int[Settings.NOTE_COLUMN_COUNT];
            NoteColumnPrintVisibilities = new bool[Settings.NOTE_COLUMN_COUNT];

            SortAscending = true;
            SortColumn = -1;
            SortSubtasks = false;
            NoteSortAscending = true;
            NoteSortColumn = -1;
            NoteSortDescriptions = null;
            TaskSortDescriptions = null;


            // Columns 0 to 4 and 8, 9, 11, 16 and 19 start visible on screen and in print, and the
            // other thirteen start hidden; for example, column 7 is hidden and column 8 is shown.
            for (int i = 0; i < COLUMN_COUNT; i++)
            {
                if (i < 5 ||
                    i == 8 ||
                    i == 9 ||
                    i == 11 ||
                    i == 16 ||
                    i == 19)
                {
                    ColumnVisibilities[i] = true;
                    ColumnPrintVisibilities[i] = true;
                }
                else
                {
                    ColumnVisibilities[i] = false;
                    ColumnPrintVisibilities[i] = false;
                }

                // Takes each column's display position from DefaultDisplayIndexes, so column 0
                // starts at position 1 and column 16 at position 0.
                ColumnIndexes[i] = Settings.DefaultDisplayIndexes[i];
                // Column 4 gets a fill weight of 125 and every other column 20, so with all 23
                // columns shown, column 4 gets 125 of 125 + 22 × 20 = 565 parts of the fill.
                ColumnFillWeights[i] = (i == 4 ? 125 : 20);
            }
            // Notes: the first three columns start visible on screen and in print, the columns
            // keep their natural order, and column 1 gets the large fill weight.
            for (int i = 0; i < NOTE_COLUMN_COUNT; i++)
            {
                NoteColumnVisibilities[i] = (i < 3);
                NoteColumnPrintVisibilities[i] = (i < 3);
                NoteColumnIndexes[i] = i;
                NoteColumnFillWeights[i] = (i == 1 ? 125 : 20);
            }
            // Default widths, one per column: 26 for the narrow columns 0 to 3, 9, 16 and 19, 300
            // for column 4, and 70 to 120 for the rest.
            ColumnWidths[0] = 26;
            ColumnWidths[1] = 26;
            ColumnWidths[2] = 26;
            ColumnWidths[3] = 26;
            ColumnWidths[4] = 300;
            ColumnWidths[5] = 120;
            ColumnWidths[6] = 120;
            ColumnWidths[7] = 80;
            ColumnWidths[8] = 80;
            ColumnWidths[9] = 26;
            ColumnWidths[10] = 70;
            ColumnWidths[11] = 70;
            ColumnWidths[12] = 90;
            ColumnWidths[13] = 80;
            ColumnWidths[14] = 80;
            ColumnWidths[15] = 80;
            ColumnWidths[16] = 26;
            ColumnWidths[17] = 80;
            ColumnWidths[18] = 80;
            ColumnWidths[19] = 26;
            ColumnWidths[20] = 120;
            ColumnWidths[21] = 80;
            ColumnWidths[22] = 120;

            // The note widths follow the task pattern: a narrow first column, then a wide column
            // 1.
            NoteColumnWidths[0] = 26;
            NoteColumnWidths[1] = 300;
            NoteColumnWidths[2] = 120;
            NoteColumnWidths[3] = 80;
            NoteColumnWidths[4] = 80;

            // Replaces the array allocated above with a new array of the enum's names, so its
            // length and order follow the TaskProperties enum. Serialize reads PROPERTIES_COUNT
            // entries from it, so the enum must have at least that many names.
            TaskProperties = Enum.GetNames(typeof(EldeTec.Business_Objects.TaskProperties));

            // Every task property starts out showing.
            for(int i = 0; i < PROPERTIES_COUNT; i++)
            {
                TaskPropertiesShowing[i] = true;
            }
            TextFilter = "";
            MainFilter = "";
            SubFilter = "";
            NoteTextFilter = "";
            NoteMainFilter = "";
            NoteSubFilter = "";
            ShowComplete = false;
            ShowNegative = false;
            ShowFutureStarts = true;
            MainExpanded = true;
            DueExpanded = true;
            StartExpanded = true;
            PriorityExpanded = true;
            StatusExpanded = true;
            ProjectsExpanded = true;
            ContextsExpanded = true;
            TagsExpanded = true;
            CustomExpanded = true;
            GoalsExpanded = true;
            LifetimeExpanded = true;
            LongtermExpanded = true;
            ShorttermExpanded = true;
            AutoCollapse = false;
            Landscape = false;
            PrintListView = false;
            Inches = false;
            IconHeight = 0;
            // The screen, print, header and footer fonts all start as the system default font.
            // Serialize compares each one with the same SystemFonts values to decide whether to
            // write it, so an omitted font loads as the default font of whatever machine reads the
            // file.
            FontFamily = SystemFonts.DefaultFont.FontFamily.Name;
            FontSize = SystemFonts.DefaultFont.SizeInPoints;
            FontStyle1 = SystemFonts.DefaultFont.Style;
            PrintFontFamily = SystemFonts.DefaultFont.FontFamily.Name;
            PrintFontSize = SystemFonts.DefaultFont.SizeInPoints;
            PrintFontStyle1 = SystemFonts.DefaultFont.Style;
            HeaderFontFamily = SystemFonts.DefaultFont.FontFamily.Name;
            HeaderFontSize = SystemFonts.DefaultFont.SizeInPoints;
            HeaderFontStyle = SystemFonts.DefaultFont.Style;
            FooterFontFamily = SystemFonts.DefaultFont.FontFamily.Name;
            FooterFontSize = SystemFonts.DefaultFont.SizeInPoints;
            FooterFontStyle = SystemFonts.DefaultFont.Style;
            // These margin defaults match the value 96 that Serialize treats as unchanged.
            LeftMargin = 96;
            TopMargin = 96;
            RightMargin = 96;
            BottomMargin = 96;
            // The hot-key defaults here match the literals that Serialize compares against; change
            // both places together, or a default value will end up written to the file.
            OpenHotKeyDisplay = "T";
            OpenHotKeyCode = Keys.T;
            OpenHotKeyMods = 3;
            NewHotKeyDisplay = "N";
            NewHotKeyCode = Keys.N;
            NewHotKeyMods = 3;
            ShowNotebook = false;
        }

        /// <summary>
        /// Reads the main settings file, with the backup fallback handled by Read(bool).
        /// </summary>
        public static Settings Read()
        {
            return Read(false);
        }
        /// <summary>
        /// Loads from the main file when backup is false and from the backup file when it is true.
        /// A missing or unparsable main file leads to one recursive call with backup true. A
        /// missing backup returns defaults without a message, and an unparsable backup shows an
        /// error and returns defaults, so the recursion never goes past one level.
        /// </summary>
        public static Settings Read(bool backup)
        {
            // Set in the catch block so that, after a failed read of the main file, control falls
            // through to the retry with the backup below.
            bool error = false;
            string path = Path.Combine(App.AppFilePath, backup ? SETTINGS_BACKUP_FILE : SETTINGS_FILE);
            // When the main file is absent, the backup is tried; this is the case after a Save
            // that moved the file aside but did not finish creating the new one.
            if (File.Exists(path) == false)
            {
                if (backup == false)
                {
                    return Read(true);
                }
                return new Settings();
            }

            try
            {
                // Opened for reading with FileShare.Read, so other processes can read the file at
                // the same time but cannot open it for writing. The using block disposes the
                // stream even if Deserialize throws.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, BUFFER_SIZE))
                {
                    StreamReader sr = new StreamReader(fs);
                    XmlReaderSettings rs = new XmlReaderSettings();
                    // Uses default reader settings. Any element Deserialize cannot convert throws
                    // out of this block, and that sends the read to the catch.
                    XmlReader reader = XmlReader.Create(sr, rs);
                    Settings s = Deserialize(reader);
                    reader.Close();
                    // Set only on this successful path; every fallback returns a fresh object in
                    // which the flag is still true.
                    s.FirstInstallation = false;
                    return s;
                }
            }
            catch (Exception e)
            {
                error = true;

                // Only a failure of the backup file is shown to the user. A failure of the main
                // file is silent and leads to the retry below.
                if (backup)
                {
                    MessageForm.Show("Unable to read settings due to error: " + e.Message, "EldeTec Settings", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
                    return new Settings();
                }
            }

            if (error && backup == false)
            {
                return Read(true);
            }

            return new Settings();
        }
        /// <summary>
        /// Moves the existing settings file to the backup name, then writes a new file. If writing
        /// the new file fails, the backup still holds the previous contents, and Read falls back to
        /// it when the main file cannot be parsed. Nothing is thrown to the caller.
        /// </summary>
        public void Save()
        {
            string path = Path.Combine(App.AppFilePath, SETTINGS_FILE);

            try
            {
                // File.Move throws when the target already exists, so the old backup is deleted
                // first.
                if (File.Exists(path))
                {
                    string backupPath = Path.Combine(App.AppFilePath, SETTINGS_BACKUP_FILE);
                    if (File.Exists(backupPath))
                        File.Delete(backupPath);
                    File.Move(path, backupPath);
                }
                else if (Directory.Exists(App.AppFilePath) == false)
                {
                    Directory.CreateDirectory(App.AppFilePath);
                }

                // FileMode.Create truncates or creates the file, and FileShare.None keeps other
                // handles out while it is written.
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE))
                {
                    StreamWriter sw = new StreamWriter(fs);
                    XmlWriterSettings ws = new XmlWriterSettings();
                    ws.Indent = true;
                    // Puts each attribute on its own line; the root's Version attribute is the
                    // only attribute written at this level.
                    ws.NewLineOnAttributes = true;
                    XmlWriter w = XmlWriter.Create(sw, ws);
                    // Serialize writes only the root element; the document start and end are
                    // handled here.
                    w.WriteStartDocument();
                    Serialize(w);
                    w.WriteEndDocument();
                    w.Flush();
                    // The XmlWriter is closed before the StreamWriter, so buffered XML reaches the
                    // stream before the stream is closed.
                    w.Close();
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                // Any failure, including the move or the directory creation, is shown to the user
                // and then swallowed, so the caller cannot tell whether the save succeeded.
                MessageForm.Show("Unable to save settings due to error " + e.Message, "EldeTec Settings", MessageBoxButtons.OK, MessageBoxIcon.Error, false);
            }
        }
        /// <summary>
        /// Writes one Settings element whose children appear in a fixed order, mostly one element
        /// per property. Typed values go through XmlWriter.WriteValue, and WriteRectangle writes
        /// its numbers with ToString. Elements for many properties are left out while they equal
        /// the constructor default, and Deserialize relies on starting from those defaults to
        /// restore them.
        /// </summary>
        public void Serialize(XmlWriter w)
        {
            w.WriteStartElement("Settings");
            // Always stamps SETTINGS_VERSION, not the Version that was read in, so a file that was
            // upgraded on load is saved as current.
            w.WriteStartAttribute("Version");
            w.WriteValue(SETTINGS_VERSION);
            w.WriteEndAttribute();

            w.WriteElementString("TaskFilePath", this.TaskFilePath);
            w.WriteElementString("TaskFileName", this.TaskFileName);
            w.WriteElementString("TaskBackupFileName", this.TaskBackupFileName);
            // Booleans that default to true are written only when false, and those that default to
            // false only when true; the same pattern is used throughout this method.
            if (!this.AutoSave)
            {
                w.WriteStartElement("AutoSave"); 
                w.WriteValue(this.AutoSave);
                w.WriteEndElement();    
            }
            if(this.UseSystemTray)
            {
                w.WriteStartElement("UseSystemTray");
                w.WriteValue(this.UseSystemTray);
                w.WriteEndElement();
            }

            if(this.UseProjects)
            {
                w.WriteStartElement("UseProjects");
                w.WriteValue(this.UseProjects);
                w.WriteEndElement();    
            }
            if (!this.UseGoalHierarchy)
            {
                w.WriteStartElement("UseGoalHierarchy");
                w.WriteValue(this.UseGoalHierarchy);
                w.WriteEndElement();    
            }
            // Written on every save, even when the key is still the empty default.
            w.WriteElementString("SerialNumber", this.LicenseKey);
            // Each date is written only when set; MinValue is the "unset" marker that the
            // constructor puts in.
            if(this.InstallationDate != DateTime.MinValue)
            {
                w.WriteStartElement("InstallationDate");
                w.WriteValue(this.InstallationDate);
                w.WriteEndElement();
            }
            if(this.RegistrationDate != DateTime.MinValue)
            {
                w.WriteStartElement("ActivationDate");
                w.WriteValue(this.RegistrationDate);
                w.WriteEndElement();
            }
            if (this.ExpiryDate != DateTime.MinValue)
            {
                w.WriteStartElement("ExpiryDate");
                w.WriteValue(this.ExpiryDate);
                w.WriteEndElement();
            }
            // These five strings are written on every save, whatever their value.
            w.WriteElementString("ToodledoURL", this.ToodledoURL);
            w.WriteElementString("UpdateURL", this.UpdateURL);
            w.WriteElementString("ToodledoUsername", this.ToodledoUsername);
            w.WriteElementString("ToodledoPassword", this.ToodledoPassword);
            w.WriteElementString("ToodledoUserID", this.ToodledoUserID);
            if(this.ProAccount)
            {
                w.WriteStartElement("ProAccount");
                w.WriteValue(this.ProAccount);
                w.WriteEndElement();
            }

            if(!this.AllowSSL)
            {
                w.WriteStartElement("AllowSSL");
                w.WriteValue(this.AllowSSL);
                w.WriteEndElement();
            }
            if (!this.AutoSync)
            {
                w.WriteStartElement("AutoSync"); 
                w.WriteValue(this.AutoSync);
                w.WriteEndElement(); 
            }
            if(this.InstantSync)
            {
                w.WriteStartElement("InstantSync");
                w.WriteValue(this.InstantSync);
                w.WriteEndElement();
            }
            // The proxy strings are left out when null or empty; a file without them reads back
            // with the constructor's values.
            if (!String.IsNullOrEmpty(this.ProxyUsername)) { w.WriteElementString("ProxyUsername", this.ProxyUsername); }
            if (!String.IsNullOrEmpty(this.ProxyPassword)) { w.WriteElementString("ProxyPassword", this.ProxyPassword); }
            if (!String.IsNullOrEmpty(this.ProxyAddress)) { w.WriteElementString("ProxyAddress", this.ProxyAddress); }

            if(this.ProxyAuthentication)
            {
                w.WriteStartElement("ProxyAuthentication"); 
                w.WriteValue(this.ProxyAuthentication);
                w.WriteEndElement(); 
            }
            if(this.UseProxy)
            {
                w.WriteStartElement("UseProxy"); 
                w.WriteValue(this.UseProxy);
                w.WriteEndElement(); 
            }
            if(this.UseDefaultProxy == false)
            {
                w.WriteStartElement("UseDefaultProxy");
                w.WriteValue(this.UseDefaultProxy);
                w.WriteEndElement(); 
            }
            // Written as an int, so Deserialize must cast it back to FormWindowState.
            if (this.MainWindowState != FormWindowState.Normal)
            {
                w.WriteStartElement("MainWindowState");
                w.WriteValue((int)this.MainWindowState); 
                w.WriteEndElement(); 
            }
            if (this.ShowFilterPanel == false)
            {
                w.WriteStartElement("ShowFilterPanel");
                w.WriteValue(this.ShowFilterPanel);
                w.WriteEndElement();
            }
            if (this.ShowNotePanel == false)
            {
                w.WriteStartElement("ShowNotePanel");
                w.WriteValue(this.ShowNotePanel);
                w.WriteEndElement();
            }
            // The wrapper element has no case in Deserialize. The default branch steps into it,
            // and its four children are then matched by name as if they were top-level elements.
            w.WriteStartElement("MainWindowPosition");
            w.WriteStartElement("MainWindowLeft"); 
            w.WriteValue(this.MainWindowPosition.Left);
            w.WriteEndElement();
            w.WriteStartElement("MainWindowTop"); 
            w.WriteValue(this.MainWindowPosition.Top);
            w.WriteEndElement();
            w.WriteStartElement("MainWindowWidth"); 
            w.WriteValue(this.MainWindowPosition.Width);
            w.WriteEndElement();
            w.WriteStartElement("MainWindowHeight"); 
            w.WriteValue(this.MainWindowPosition.Height);
            w.WriteEndElement();
            w.WriteEndElement(); 

            w.WriteStartElement("FilterPanelWidth");
            w.WriteValue(this.FilterPanelWidth);
            w.WriteEndElement();

            w.WriteStartElement("NotePanelHeight");
            w.WriteValue(this.NotePanelHeight);
            w.WriteEndElement();

            w.WriteStartElement("AutoWidths"); 
            w.WriteValue(this.AutoWidths);
            w.WriteEndElement();

            // The count comes before the arrays so that Deserialize knows how many entries make up
            // each run. Each run below writes exactly COLUMN_COUNT elements in column order.
            int columnCount = Settings.COLUMN_COUNT;
            w.WriteStartElement("ColumnCount");
            w.WriteValue(columnCount);
            w.WriteEndElement();

            // The five task-column arrays go out as five runs of the same length. Deserialize
            // fills them with one shared cursor that wraps to 0 after columnCount entries, so each
            // run must contain exactly that many entries.
            for (int i = 0; i < columnCount; i++)
            {
                w.WriteStartElement("ColumnIndex"); 
                w.WriteValue(this.ColumnIndexes[i]);
                w.WriteEndElement(); 
            }
            for (int i = 0; i < columnCount; i++)
            {
                w.WriteStartElement("ColumnVisibility"); 
                w.WriteValue(this.ColumnVisibilities[i]);
                w.WriteEndElement(); 
            }
            for (int i = 0; i < columnCount; i++)
            {
                w.WriteStartElement("ColumnPrintVisibility"); 
                w.WriteValue(this.ColumnPrintVisibilities[i]);
                w.WriteEndElement(); 
            }
            for (int i = 0; i < columnCount; i++)
            {
                w.WriteStartElement("ColumnWidth"); 
                w.WriteValue(this.ColumnWidths[i]);
                w.WriteEndElement(); 
            }
            for (int i = 0; i < columnCount; i++)
            {
                w.WriteStartElement("ColumnFillWeight"); 
                w.WriteValue(this.ColumnFillWeights[i]);
                w.WriteEndElement(); 
            }
            // Written before the two property runs. When it is read, it resets the property cursor
            // and sets how many entries make up each run.
            w.WriteStartElement("TaskPropertiesCount"); 
            w.WriteValue(Settings.PROPERTIES_COUNT);
            w.WriteEndElement(); 
            for (int i = 0; i < Settings.PROPERTIES_COUNT; i++)
            {
                w.WriteStartElement("TaskProperties"); 
                w.WriteValue(this.TaskProperties[i]);
                w.WriteEndElement(); 
            }
            for (int i = 0; i < Settings.PROPERTIES_COUNT; i++)
            {
                w.WriteStartElement("TaskPropertiesShowing"); 
                w.WriteValue(this.TaskPropertiesShowing[i]);
                w.WriteEndElement(); 
            }
            // As with the other sort settings, ascending order is the default and is left out of
            // the file.
            if (this.SortAscending == false)
            { 
                w.WriteStartElement("SortAscending"); 
                w.WriteValue(this.SortAscending);
                w.WriteEndElement(); 
            }
            // Written on every save, including the default -1.
            w.WriteStartElement("SortColumn"); 
            w.WriteValue(this.SortColumn);
            w.WriteEndElement();
            // Each collection is written only when non-null; a file without it leaves the property
            // null after loading.
            if (TaskSortDescriptions != null)
            {
                WriteSortDescriptions(w, "TaskSortDescriptions", TaskSortDescriptions);
            }
            if(NoteSortDescriptions != null)
            {
                WriteSortDescriptions(w, "NoteSortDescriptions", NoteSortDescriptions);
            }
            if (this.SortSubtasks)
            { 
                w.WriteStartElement("SortSubtasks"); 
                w.WriteValue(this.SortSubtasks);
                w.WriteEndElement(); 
            }
            if (this.FilterSubtasksWithParents)
            { 
                w.WriteStartElement("FilterSubtasksWithParents"); 
                w.WriteValue(this.FilterSubtasksWithParents);
                w.WriteEndElement(); 
            }
            // The filter strings are written only when they hold text.
            if (!string.IsNullOrEmpty(this.TextFilter)) { w.WriteElementString("TextFilter", this.TextFilter); }
            if (!string.IsNullOrEmpty(this.MainFilter)) { w.WriteElementString("MainFilter", this.MainFilter); }
            if (!string.IsNullOrEmpty(this.SubFilter)) { w.WriteElementString("SubFilter", this.SubFilter); }
            if (!string.IsNullOrEmpty(this.Filter)) { w.WriteElementString("Filter", this.Filter); }

            if (this.ShowComplete)
            { 
                w.WriteStartElement("ShowComplete"); 
                w.WriteValue(this.ShowComplete);
                w.WriteEndElement(); 
            }
            if (this.ShowNegative)
            { 
                w.WriteStartElement("ShowNegative"); 
                w.WriteValue(this.ShowNegative);
                w.WriteEndElement(); 
            }
            if (!this.ShowFutureStarts)
            {
                w.WriteStartElement("ShowFutureStarts");
                w.WriteValue(this.ShowFutureStarts);
                w.WriteEndElement();
            }
            if (!this.MainExpanded)
            {
                w.WriteStartElement("MainExpanded");
                w.WriteValue(this.MainExpanded);
                w.WriteEndElement(); 
            }
            if (!this.DueExpanded)
            { 
                w.WriteStartElement("DueExpanded"); 
                w.WriteValue(this.DueExpanded);
                w.WriteEndElement();
            }
            if (!this.StartExpanded)
            { 
                w.WriteStartElement("StartExpanded");
                w.WriteValue(this.StartExpanded);
                w.WriteEndElement(); 
            }
            if (!this.PriorityExpanded)
            { 
                w.WriteStartElement("PriorityExpanded");
                w.WriteValue(this.PriorityExpanded);
                w.WriteEndElement(); 
            }
            if (!this.StatusExpanded)
            { 
                w.WriteStartElement("StatusExpanded"); 
                w.WriteValue(this.StatusExpanded);
                w.WriteEndElement(); 
            }
            if (!this.ProjectsExpanded)
            { 
                w.WriteStartElement("ProjectsExpanded"); 
                w.WriteValue(this.ProjectsExpanded);
                w.WriteEndElement(); 
            }
            if (!this.ContextsExpanded)
            { 
                w.WriteStartElement("ContextsExpanded"); 
                w.WriteValue(this.ContextsExpanded);
                w.WriteEndElement(); 
            }
            if (!this.TagsExpanded)
            { 
                w.WriteStartElement("TagsExpanded"); 
                w.WriteValue(this.TagsExpanded);
                w.WriteEndElement(); 
            }
            if (!this.CustomExpanded)
            { 
                w.WriteStartElement("CustomExpanded"); 
                w.WriteValue(this.CustomExpanded);
                w.WriteEndElement(); 
            }
            if (!this.GoalsExpanded)
            {
                w.WriteStartElement("GoalsExpanded");
                w.WriteValue(this.GoalsExpanded);
                w.WriteEndElement();
            }
            if (!this.LifetimeExpanded)
            {
                w.WriteStartElement("LifetimeExpanded");
                w.WriteValue(this.LifetimeExpanded);
                w.WriteEndElement();
            }
            if (!this.LongtermExpanded)
            { 
                w.WriteStartElement("LongtermExpanded"); 
                w.WriteValue(this.LongtermExpanded);
                w.WriteEndElement(); 
            }
            if (!this.ShorttermExpanded)
            { 
                w.WriteStartElement("ShorttermExpanded"); 
                w.WriteValue(this.ShorttermExpanded);
                w.WriteEndElement(); 
            }
            if (this.AutoCollapse)
            { 
                w.WriteStartElement("AutoCollapse"); 
                w.WriteValue(this.AutoCollapse);
                w.WriteEndElement(); 
            }

            if (this.IconHeight != 0)
            { 
                w.WriteStartElement("IconHeight"); 
                w.WriteValue(App.IconSize.Height);
                w.WriteEndElement(); 
            }
            // Font family, size and style are each compared separately with the system default
            // font, so a file can hold any subset of them.
            if (this.FontFamily != SystemFonts.DefaultFont.FontFamily.Name) { w.WriteElementString("FontFamily", this.FontFamily); }
            // Uses a half-point tolerance. If the default were 9, a size of 9.25 would be left out
            // and read back as 9, while 10 would be written.
            if (Math.Abs(this.FontSize - SystemFonts.DefaultFont.SizeInPoints) > 0.5)
            { 
                w.WriteStartElement("FontSize"); 
                w.WriteValue(this.FontSize);
                w.WriteEndElement(); 
            }
            if (this.FontStyle1 != SystemFonts.DefaultFont.Style)
            { 
                w.WriteStartElement("FontStyle1"); 
                w.WriteValue((int)this.FontStyle1);
                w.WriteEndElement(); 
            }

            if (this.Landscape)
            { 
                w.WriteStartElement("Landscape"); 
                w.WriteValue(this.Landscape);
                w.WriteEndElement(); 
            }
            if (this.Inches)
            { 
                w.WriteStartElement("Inches"); 
                w.WriteValue(this.Inches);
                w.WriteEndElement(); 
            }
            if (this.PrintListView)
            { 
                w.WriteStartElement("PrintListView");
                w.WriteValue(this.PrintListView);
                w.WriteEndElement(); 
            }
            if (this.LeftMargin != 96)
            { 
                w.WriteStartElement("LeftMargin"); 
                w.WriteValue(this.LeftMargin);
                w.WriteEndElement(); 
            }
            if (this.TopMargin != 96)
            { 
                w.WriteStartElement("TopMargin"); 
                w.WriteValue(this.TopMargin);
                w.WriteEndElement(); 
            }
            if (this.RightMargin != 96)
            { 
                w.WriteStartElement("RightMargin"); 
                w.WriteValue(this.RightMargin);
                w.WriteEndElement(); 
            }
            if (this.BottomMargin != 96)
            {
                w.WriteStartElement("BottomMargin");
                w.WriteValue(this.BottomMargin);
                w.WriteEndElement();
            }
            if (this.PrintFontFamily != SystemFonts.DefaultFont.FontFamily.Name) { w.WriteElementString("PrintFontFamily", this.PrintFontFamily); }
            // The print, header and footer sizes are compared exactly, so any difference from the
            // system default size is written.
            if (this.PrintFontSize != SystemFonts.DefaultFont.SizeInPoints)
            { 
                w.WriteStartElement("PrintFontSize"); 
                w.WriteValue(this.PrintFontSize);
                w.WriteEndElement(); 
            }
            if (this.PrintFontStyle1 != SystemFonts.DefaultFont.Style)
            { 
                w.WriteStartElement("PrintFontStyle1"); 
                w.WriteValue((int)this.PrintFontStyle1);
                w.WriteEndElement(); 
            }
            if (this.HeaderFontFamily != SystemFonts.DefaultFont.FontFamily.Name) { w.WriteElementString("HeaderFontFamily", this.HeaderFontFamily); }
            if (this.HeaderFontSize != SystemFonts.DefaultFont.SizeInPoints)
            { 
                w.WriteStartElement("HeaderFontSize"); 
                w.WriteValue(this.HeaderFontSize);
                w.WriteEndElement(); 
            }
            if (this.HeaderFontStyle != SystemFonts.DefaultFont.Style)
            { 
                w.WriteStartElement("HeaderFontStyle"); 
                w.WriteValue((int)this.HeaderFontStyle);
                w.WriteEndElement(); 
            }
            if (this.FooterFontFamily != SystemFonts.DefaultFont.FontFamily.Name) { w.WriteElementString("FooterFontFamily", this.FooterFontFamily); }
            if (this.FooterFontSize != SystemFonts.DefaultFont.SizeInPoints)
            { 
                w.WriteStartElement("FooterFontSize"); 
                w.WriteValue(this.FooterFontSize);
                w.WriteEndElement(); 
            }
            if (this.FooterFontStyle != SystemFonts.DefaultFont.Style)
            { 
                w.WriteStartElement("FooterFontStyle"); 
                w.WriteValue((int)this.FooterFontStyle);
                w.WriteEndElement(); 
            }
            

            // The hot-key code is written as the integer value of the Keys enum.
            if (this.OpenHotKeyCode != Keys.T)
            {
                w.WriteStartElement("OpenHotKeyCode"); 
                w.WriteValue((int)this.OpenHotKeyCode);
                w.WriteEndElement(); 
            }
            if (this.OpenHotKeyMods != 3)
            { 
                w.WriteStartElement("OpenHotKeyMods"); 
                w.WriteValue(this.OpenHotKeyMods);
                w.WriteEndElement(); 
            }
            if (this.OpenHotKeyDisplay != "T") { w.WriteElementString("OpenHotKeyDisplay", this.OpenHotKeyDisplay); }
            if (this.NewHotKeyCode != Keys.N)
            { 
                w.WriteStartElement("NewHotKeyCode"); 
                w.WriteValue((int)this.NewHotKeyCode);
                w.WriteEndElement(); 
            }
            if (this.NewHotKeyMods != 3)
            { 
                w.WriteStartElement("NewHotKeyMods"); 
                w.WriteValue(this.NewHotKeyMods);
                w.WriteEndElement(); 
            }
            if (this.NewHotKeyDisplay != "N") { w.WriteElementString("NewHotKeyDisplay", this.NewHotKeyDisplay); }

            // Both the token and its expiry are written only while the token is still valid;
            // otherwise neither appears in the file.
            if(this.WhenTokenExpires > DateTime.UtcNow && this.SessionToken != null)
            {
                w.WriteElementString("SessionToken", this.SessionToken);
                w.WriteStartElement("WhenTokenExpires");
                w.WriteValue(this.WhenTokenExpires);
                w.WriteEndElement();
            }

            // Four note runs follow: indexes, visibility, print visibility and widths, each
            // NOTE_COLUMN_COUNT entries long. They are read back with the same wrapping cursor as
            // the task columns.
            int noteColumnCount = Settings.NOTE_COLUMN_COUNT;
            w.WriteStartElement("NoteColumnCount");
            w.WriteValue(noteColumnCount);
            w.WriteEndElement();

            for (int i = 0; i < noteColumnCount; i++)
            {
                w.WriteStartElement("NoteColumnIndex");
                w.WriteValue(this.NoteColumnIndexes[i]);
                w.WriteEndElement();
            }
            for (int i = 0; i < noteColumnCount; i++)
            {
                w.WriteStartElement("NoteColumnVisibility");
                w.WriteValue(this.NoteColumnVisibilities[i]);
                w.WriteEndElement();
            }
            for (int i = 0; i < noteColumnCount; i++)
            {
                w.WriteStartElement("NoteColumnPrintVisibility");
                w.WriteValue(this.NoteColumnPrintVisibilities[i]);
                w.WriteEndElement();
            }
            for (int i = 0; i < noteColumnCount; i++)
            {
                w.WriteStartElement("NoteColumnWidth");
                w.WriteValue(this.NoteColumnWidths[i]);
                w.WriteEndElement();
            }
            // Like SortAscending, this is written only when false.
            if(this.NoteSortAscending == false)
            {
                w.WriteStartElement("NoteSortAscending");
                w.WriteValue(this.NoteSortAscending);
                w.WriteEndElement();
            }
            w.WriteStartElement("NoteSortColumn");
            w.WriteValue(this.NoteSortColumn);
            w.WriteEndElement();

            if (!string.IsNullOrEmpty(this.NoteTextFilter)) { w.WriteElementString("NoteTextFilter", this.NoteTextFilter); }
            if (!string.IsNullOrEmpty(this.NoteMainFilter)) { w.WriteElementString("NoteMainFilter", this.NoteMainFilter); }
            if (!string.IsNullOrEmpty(this.NoteSubFilter)) { w.WriteElementString("NoteSubFilter", this.NoteSubFilter); }
            if (!string.IsNullOrEmpty(this.NoteFilter)) { w.WriteElementString("NoteFilter", this.NoteFilter); }

            // The three note panel sizes are written on every save.
            w.WriteStartElement("NotePanelWidth");
            w.WriteValue(this.NotePanelWidth);
            w.WriteEndElement();

            w.WriteStartElement("NB_NotePanelWidth");
            w.WriteValue(this.NB_NotePanelWidth);
            w.WriteEndElement();

            w.WriteStartElement("NB_NotePanelHeight");
            w.WriteValue(this.NB_NotePanelHeight);
            w.WriteEndElement();

            if(this.ShowNotebook)
            {
                w.WriteStartElement("ShowNotebook");
                w.WriteValue(this.ShowNotebook);
                w.WriteEndElement();
            }

            // The two layouts are written only when they differ from their defaults: 0 for the
            // task view and 1 for the notebook.
            if(this.TaskViewLayout != 0)
            {
                w.WriteStartElement("TaskViewLayout");
                w.WriteValue(this.TaskViewLayout);
                w.WriteEndElement();
            }
            if(this.NotebookLayout != 1)
            {
                w.WriteStartElement("NotebookLayout");
                w.WriteValue(this.NotebookLayout);
                w.WriteEndElement();
            }
            if(this.NotesHaveSynced)
            {
                w.WriteStartElement("NotesHaveSynced");
                w.WriteValue(this.NotesHaveSynced);
                w.WriteEndElement();
            }
            
            // The task dialog's version and split are written only together with a non-empty
            // rectangle. Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero.
            if(!this.TaskDialogRect.IsEmpty)
            {
                w.WriteStartElement("TaskDialogVersion");
                // Writes the constant TASK_DIALOG_VERSION, not the TaskDialogVersion property, so
                // every save stamps the current dialog version.
                w.WriteValue(TASK_DIALOG_VERSION);
                w.WriteEndElement();

                WriteRectangle(w, "TaskDialogRect", this.TaskDialogRect);

                w.WriteStartElement("TaskDialogSplit");
                w.WriteValue(this.TaskDialogSplit);
                w.WriteEndElement();
            }

            // The note and goal dialog rectangles are written only when non-empty; their elements
            // hold four integer children read by ReadRectangle.
            if (!this.NoteDialogRect.IsEmpty)
            {
                WriteRectangle(w, "NoteDialogRect", this.NoteDialogRect);
            }

            if(!this.GoalDialogRect.IsEmpty)
            {
                WriteRectangle(w, "GoalDialogRect", this.GoalDialogRect);
            }
            w.WriteEndElement();
        }
        /// <summary>
        /// Reads the XML that Serialize produces in one forward pass. Each start element whose name
        /// matches a case is consumed and stored, and every other node, including wrappers and
        /// unknown elements, is stepped over with one Read, so its children are visited next. Names
        /// are matched without regard to nesting, and anything absent keeps the value from the
        /// default Settings. A value that cannot be converted throws to the caller.
        /// </summary>
        public static Settings Deserialize(XmlReader r)
        {
            Settings s = new Settings();

            // Parts of the main window rectangle, gathered from separate elements and combined
            // after the loop. They are read as doubles and truncated to int, so a stored 10.7
            // becomes 10.
            double x = 0, y = 0, w = 0, h = 0;

            // These counts start at the compiled sizes and are replaced by the counts stored in
            // the file; propertiesCount is also capped at PROPERTIES_COUNT.
            int columnCount = Settings.COLUMN_COUNT;
            int propertiesCount = PROPERTIES_COUNT;
            int noteColumnCount = NOTE_COLUMN_COUNT;
            // One cursor is shared by all nine column runs, five for tasks and four for notes.
            // Each case resets it to 0 once it reaches the stored count. With a count of 23, the
            // 23rd ColumnIndex leaves it at 23, so the first ColumnVisibility resets it and lands
            // in slot 0.
            int index = 0;
            int propertyIndex = 0;

            // Runs until the reader reaches end of file; each branch must move the reader forward
            // at least one node.
            while (r.EOF == false)
            {
                // MoveToContent skips whitespace, comments and processing instructions, and
                // returns the type of the node it stops on.
                XmlNodeType nodeType = r.MoveToContent();
                if (nodeType == XmlNodeType.Element && nodeType != XmlNodeType.EndElement)
                {
                    switch (r.Name)
                    {
                        case "Settings":
                            // The root is read before any child, so Version is set by the time the
                            // later cases compare with it. Read then moves from the attribute to
                            // the root's first child.
                            if (r.MoveToAttribute("Version")) { s.Version = r.ReadContentAsInt(); }
                            r.Read();
                            break;
                        case "TaskFilePath":
                            // ReadElementString returns the text and moves past the end tag; an
                            // empty element gives an empty string.
                            s.TaskFilePath = r.ReadElementString();
                            break;
                        case "TaskFileName":
                            s.TaskFileName = r.ReadElementString();
                            break;
                        case "TaskBackupFileName":
                            s.TaskBackupFileName = r.ReadElementString();
                            break;
                        case "AutoSave":
                            s.AutoSave = r.ReadElementContentAsBoolean();
                            break;
                        case "UseSystemTray":
                            s.UseSystemTray = r.ReadElementContentAsBoolean();
                            break;
                        case "UseProjects":
                            s.UseProjects = r.ReadElementContentAsBoolean();
                            break;
                        case "ShowFilterPanel":
                            s.ShowFilterPanel = r.ReadElementContentAsBoolean();
                            break;
                        case "ShowNotePanel":
                            s.ShowNotePanel = r.ReadElementContentAsBoolean();
                            break;
                        case "UseGoalHierarchy":
                            s.UseGoalHierarchy = r.ReadElementContentAsBoolean();
                            break;
                        case "SerialNumber":
                            s.LicenseKey = r.ReadElementString();
                            break;
                        case "InstallationDate":
                            s.InstallationDate = r.ReadElementContentAsDateTime();
                            break;
                        case "ActivationDate":
                            s.RegistrationDate = r.ReadElementContentAsDateTime();
                            break;
                        case "ExpiryDate":
                            s.ExpiryDate = r.ReadElementContentAsDateTime();
                            break;
                        case "ToodledoURL":
                            s.ToodledoURL = r.ReadElementString();
                            break;
                        case "UpdateURL":
                            s.UpdateURL = r.ReadElementString();
                            break;
                        case "ToodledoUsername":
                            s.ToodledoUsername = r.ReadElementString();
                            break;
                        case "ToodledoPassword":
                            s.ToodledoPassword = r.ReadElementString();
                            break;
                        case "ToodledoUserID":
                            s.ToodledoUserID = r.ReadElementString();
                            break;
                        case "ProxyUsername":
                            s.ProxyUsername = r.ReadElementString();
                            break;
                        case "ProxyPassword":
                            s.ProxyPassword = r.ReadElementString();
                            break;
                        case "ProxyAddress":
                            s.ProxyAddress = r.ReadElementString();
                            break;
                        case "AllowSSL":
                            s.AllowSSL = r.ReadElementContentAsBoolean();
                            break;
                        case "ProAccount":
                            s.ProAccount = r.ReadElementContentAsBoolean();
                            break;
                        case "ProxyAuthentication":
                            s.ProxyAuthentication = r.ReadElementContentAsBoolean();
                            // This upgrade depends on Version, so it works only because the root
                            // attribute is read before this element.
                            if(s.ProxyAuthentication && s.Version < 6)
                                s.UseProxy = true;
                            break;
                        case "UseProxy":
                            s.UseProxy = r.ReadElementContentAsBoolean();
                            break;
                        case "UseDefaultProxy":
                            s.UseDefaultProxy = r.ReadElementContentAsBoolean();
                            break;
                        case "AutoSync":
                            s.AutoSync = r.ReadElementContentAsBoolean();
                            break;
                        case "InstantSync":
                            s.InstantSync = r.ReadElementContentAsBoolean();
                            break;
                        case "WhenTokenExpires":
                            s.WhenTokenExpires = r.ReadElementContentAsDateTime();
                            break;
                        case "SessionToken":
                            s.SessionToken = r.ReadElementContentAsString();
                            break;
                        case "MainWindowState":
                            s.MainWindowState = (FormWindowState)r.ReadElementContentAsInt();
                            break;
                        case "MainWindowLeft":
                            // The window position parts go into the locals, not into the property;
                            // the rectangle is built after the loop.
                            x = r.ReadElementContentAsDouble();
                            break;
                        case "MainWindowTop":
                            y = r.ReadElementContentAsDouble();
                            break;
                        case "MainWindowWidth":
                            w = r.ReadElementContentAsDouble();
                            break;
                        case "MainWindowHeight":
                            h = r.ReadElementContentAsDouble();
                            break;
                        case "FilterPanelWidth":
                            s.FilterPanelWidth = r.ReadElementContentAsInt();
                            break;
                        case "NotePanelHeight":
                            s.NotePanelHeight = r.ReadElementContentAsInt();
                            break;
                        case "NotePanelWidth":
                            s.NotePanelWidth = r.ReadElementContentAsInt();
                            break;
                        case "NB_NotePanelHeight":
                            s.NB_NotePanelHeight = r.ReadElementContentAsInt();
                            break;
                        case "NB_NotePanelWidth":
                            s.NB_NotePanelWidth = r.ReadElementContentAsInt();
                            break;
                        case "AutoWidths":
                            s.AutoWidths = r.ReadElementContentAsBoolean();
                            break;
                        // Must appear before the ColumnIndex run for the wrap to use the stored
                        // count; until then the cursor wraps at COLUMN_COUNT.
                        case "ColumnCount":
                            columnCount = r.ReadElementContentAsInt();
                            break;
                        // The COLUMN_COUNT check guards the array bound. When the stored count is
                        // smaller, say 20, each run fills slots 0 to 19 and the later slots keep
                        // their constructor values. A skipped entry's Read moves only onto its
                        // text, and the loop then passes over the text and end tag.
                        case "ColumnIndex": 
                            if (index >= columnCount)
                                index = 0;
                            if (index < Settings.COLUMN_COUNT)
                                s.ColumnIndexes[index++] = r.ReadElementContentAsInt();
                            else
                                r.Read();//skip it.
                            break;
                        case "ColumnVisibility": 
                            if (index >= columnCount)
                                index = 0;
                            if (index < Settings.COLUMN_COUNT)
                                s.ColumnVisibilities[index++] = r.ReadElementContentAsBoolean();
                            else
                                r.Read();//skip it.
                            break;
                        case "ColumnPrintVisibility":
                            if (index >= columnCount)
                                index = 0;
                            if (index < Settings.COLUMN_COUNT)
                                s.ColumnPrintVisibilities[index++] = r.ReadElementContentAsBoolean();
                            else
                                r.Read();//skip it.
                            break;
                        case "ColumnWidth": 
                            if (index >= columnCount)
                                index = 0;
                            if (index < Settings.COLUMN_COUNT)
                            {
                                // The width is read as a double and truncated. A result of zero or
                                // less is discarded, and the cursor stays where it is.
                                int width = (int)r.ReadElementContentAsDouble();
                                if (width > 0)
                                    s.ColumnWidths[index++] = width;
                            }
                            else
                                r.Read();//skip it.
                            break;
                        case "ColumnFillWeight":
                            if (index >= columnCount)
                                index = 0;
                            if (index < Settings.COLUMN_COUNT)
                            {
                                // As with widths, a weight of zero or less is discarded without
                                // moving the cursor.
                                int weight = r.ReadElementContentAsInt();
                                if (weight > 0)
                                    s.ColumnFillWeights[index++] = weight;
                            }
                            else
                                r.Read();//skip it.
                            break;
                        // Resets the property cursor and caps the stored count; for example, a
                        // stored 20 becomes PROPERTIES_COUNT. The two property runs then each wrap
                        // after that many entries.
                        case "TaskPropertiesCount": 
                            propertyIndex = 0;
                            propertiesCount = r.ReadElementContentAsInt();
                            if (propertiesCount > PROPERTIES_COUNT)
                                propertiesCount = PROPERTIES_COUNT;
                            break;
                        case "TaskProperties": 
                            // Stores the names as read, in file order, without checking them
                            // against the current enum names.
                            if (propertyIndex >= propertiesCount)
                                propertyIndex = 0;
                            if (propertyIndex < PROPERTIES_COUNT)
                                s.TaskProperties[propertyIndex++] = r.ReadElementString();
                            else
                                r.Read();//skip it.
                            break;
                        case "TaskPropertiesShowing": 
                            if (propertyIndex >= propertiesCount)
                                propertyIndex = 0;
                            if (propertyIndex < PROPERTIES_COUNT)
                                s.TaskPropertiesShowing[propertyIndex++] = r.ReadElementContentAsBoolean();
                            else
                                r.Read();//skip it.
                            break;
                        case "SortAscending": 
                            s.SortAscending = r.ReadElementContentAsBoolean();
                            break;
                        case "SortColumn":
                            s.SortColumn = r.ReadElementContentAsInt();
                            break;
                        case "SortSubtasks": 
                            s.SortSubtasks = r.ReadElementContentAsBoolean();
                            break;
                        case "TaskSortDescriptions":
                            // ReadSortDescriptions is called with the reader on this start element
                            // and leaves it past the matching end tag. It returns null for Count
                            // 0.
                            s.TaskSortDescriptions = ReadSortDescriptions(r, "TaskSortDescriptions");
                            break;
                        case "NoteSortDescriptions":
                            s.NoteSortDescriptions = ReadSortDescriptions(r, "NoteSortDescriptions");
                            break;
                        case "FilterSubtasksWithParents":
                            s.FilterSubtasksWithParents = r.ReadElementContentAsBoolean();
                            break;
                        case "TextFilter": 
                            s.TextFilter = r.ReadElementString();
                            break;
                        case "MainFilter": 
                            s.MainFilter = r.ReadElementString();
                            break;
                        case "SubFilter": 
                            s.SubFilter = r.ReadElementString();
                            break;
                        case "Filter": 
                            s.Filter = r.ReadElementString();
                            // Upgrades run in version order. A file below version 5 first has "
                            // AND " replaced by FilteredBindingList<Task>.AND, and any file below
                            // version 7 then goes through ConvertInclusionFilter, so a version-4
                            // filter gets both steps.
                            if(s.Version < 5)
                            {
                                s.Filter = s.Filter.Replace(" AND ", FilteredBindingList<Task>.AND);
                            }
                            if(s.Version < 7)
                            {
                                s.Filter = ConvertInclusionFilter(s.Filter);
                            }
                            break;
                        case "ShowComplete": 
                            s.ShowComplete = r.ReadElementContentAsBoolean();
                            break;
                        case "ShowNegative": 
                            s.ShowNegative = r.ReadElementContentAsBoolean();
                            break;
                        case "ShowFutureStarts":
                            s.ShowFutureStarts = r.ReadElementContentAsBoolean();
                            break;
                        case "ShowNotebook":
                            s.ShowNotebook = r.ReadElementContentAsBoolean();
                            break;
                        case "MainExpanded": 
                            s.MainExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "DueExpanded": 
                            s.DueExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "StartExpanded": 
                            s.StartExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "PriorityExpanded": 
                            s.PriorityExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "StatusExpanded": 
                            s.StatusExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "ProjectsExpanded": 
                            s.ProjectsExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "ContextsExpanded": 
                            s.ContextsExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "TagsExpanded": 
                            s.TagsExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "CustomExpanded": 
                            s.CustomExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "GoalsExpanded":
                            s.GoalsExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "LongtermExpanded": 
                            s.LongtermExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "LifetimeExpanded": 
                            s.LifetimeExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "ShorttermExpanded": 
                            s.ShorttermExpanded = r.ReadElementContentAsBoolean();
                            break;
                        case "AutoCollapse": 
                            s.AutoCollapse = r.ReadElementContentAsBoolean();
                            break;
                        // Reads the stored value into IconHeight; a file without the element keeps
                        // 0.
                        case "IconHeight":
                            s.IconHeight = r.ReadElementContentAsInt();
                            break;
                        case "FontFamily":
                            s.FontFamily = r.ReadElementString();
                            break;
                        case "FontSize":
                            s.FontSize = r.ReadElementContentAsFloat();
                            break;
                        case "FontStyle1":
                            s.FontStyle1 = (FontStyle)r.ReadElementContentAsInt();
                            break;
                        case "Landscape":
                            s.Landscape = r.ReadElementContentAsBoolean();
                            break;
                        case "Inches":
                            s.Inches = r.ReadElementContentAsBoolean();
                            break;
                        case "PrintListView":
                            s.PrintListView = r.ReadElementContentAsBoolean();
                            break;
                        case "LeftMargin":
                            s.LeftMargin = r.ReadElementContentAsDouble();
                            break;
                        case "TopMargin":
                            s.TopMargin = r.ReadElementContentAsDouble();
                            break;
                        case "RightMargin":
                            s.RightMargin = r.ReadElementContentAsDouble();
                            break;
                        case "BottomMargin":
                            s.BottomMargin = r.ReadElementContentAsDouble();
                            break;
                        case "PrintFontFamily":
                            s.PrintFontFamily = r.ReadElementString();
                            break;
                        case "PrintFontSize":
                            s.PrintFontSize = r.ReadElementContentAsFloat();
                            break;
                        case "PrintFontStyle1":
                            s.PrintFontStyle1 = (FontStyle)r.ReadElementContentAsInt();
                            break;
                        case "HeaderFontFamily":
                            s.HeaderFontFamily = r.ReadElementString();
                            break;
                        case "HeaderFontSize":
                            s.HeaderFontSize = r.ReadElementContentAsFloat();
                            break;
                        case "HeaderFontStyle":
                            s.HeaderFontStyle = (FontStyle)r.ReadElementContentAsInt();
                            break;
                        case "FooterFontFamily":
                            s.FooterFontFamily = r.ReadElementString();
                            break;
                        case "FooterFontSize":
                            s.FooterFontSize = r.ReadElementContentAsFloat();
                            break;
                        case "FooterFontStyle":
                            s.FooterFontStyle = (FontStyle)r.ReadElementContentAsInt();
                            break;
                        case "OpenHotKeyCode":
                            s.OpenHotKeyCode = (Keys)r.ReadElementContentAsInt();
                            break;
                        case "OpenHotKeyMods":
                            s.OpenHotKeyMods = r.ReadElementContentAsInt();
                            break;
                        case "OpenHotKeyDisplay":
                            s.OpenHotKeyDisplay = r.ReadElementContentAsString();
                            break;
                        case "NewHotKeyCode":
                            s.NewHotKeyCode = (Keys)r.ReadElementContentAsInt();
                            break;
                        case "NewHotKeyMods":
                            s.NewHotKeyMods = r.ReadElementContentAsInt();
                            break;
                        case "NewHotKeyDisplay":
                            s.NewHotKeyDisplay = r.ReadElementContentAsString();
                            break;
                        // Read before the NoteColumnIndex run so that the note runs wrap at the
                        // stored note count.
                        case "NoteColumnCount":
                            noteColumnCount = r.ReadElementContentAsInt();
                            break;
                        // Reuses the cursor left by the task runs. After a 23-entry task run the
                        // cursor is at 23, at or above the note count, so the first note entry
                        // resets it to 0.
                        case "NoteColumnIndex":
                            if (index >= noteColumnCount)
                                index = 0;
                            if (index < NOTE_COLUMN_COUNT)
                                s.NoteColumnIndexes[index++] = r.ReadElementContentAsInt();
                            else
                                r.Read();//skip it.
                            break;
                        case "NoteColumnVisibility":
                            if (index >= noteColumnCount)
                                index = 0;
                            if (index < NOTE_COLUMN_COUNT)
                                s.NoteColumnVisibilities[index++] = r.ReadElementContentAsBoolean();
                            else
                                r.Read();//skip it.
                            break;
                        case "NoteColumnPrintVisibility":
                            if (index >= noteColumnCount)
                                index = 0;
                            if (index < NOTE_COLUMN_COUNT)
                                s.NoteColumnPrintVisibilities[index++] = r.ReadElementContentAsBoolean();
                            else
                                r.Read();//skip it.
                            break;
                        case "NoteColumnWidth":
                            if (index >= noteColumnCount)
                                index = 0;
                            if (index < NOTE_COLUMN_COUNT)
                            {
                                // As with the task columns, a width that truncates to zero or less
                                // is discarded and the cursor stays where it is.
                                int width = (int)r.ReadElementContentAsDouble();
                                if (width > 0)
                                    s.NoteColumnWidths[index++] = width;
                            }
                            else
                                r.Read();//skip it.
                            break;
                        case "NoteSortAscending":
                            s.NoteSortAscending = r.ReadElementContentAsBoolean();
                            break;
                        case "NoteSortColumn":
                            s.NoteSortColumn = r.ReadElementContentAsInt();
                            break;
                        case "NoteTextFilter":
                            s.NoteTextFilter = r.ReadElementString();
                            break;
                        case "NoteMainFilter":
                            s.NoteMainFilter = r.ReadElementString();
                            break;
                        case "NoteSubFilter":
                            s.NoteSubFilter = r.ReadElementString();
                            break;
                        case "NoteFilter":
                            s.NoteFilter = r.ReadElementString();
                            break;
                        case "NotebookLayout":
                            s.NotebookLayout = r.ReadElementContentAsInt();
                            break;
                        case "TaskViewLayout":
                            s.TaskViewLayout = r.ReadElementContentAsInt();
                            break;
                        case "NotesHaveSynced":
                            s.NotesHaveSynced = r.ReadElementContentAsBoolean();
                            break;
                        // ReadRectangle consumes the whole element, including its four children,
                        // and stops on the end tag, which the main loop then steps over.
                        case "TaskDialogRect":
                            s.TaskDialogRect = ReadRectangle(r);
                            break;
                        // The stored dialog version lands here, while the constant
                        // TASK_DIALOG_VERSION stays unchanged; code that reads the rectangle can
                        // compare the two.
                        case "TaskDialogVersion":
                            s.TaskDialogVersion = r.ReadElementContentAsInt();
                            break;
                        case "TaskDialogSplit":
                            s.TaskDialogSplit = r.ReadElementContentAsInt();
                            break;
                        case "NoteDialogRect":
                            s.NoteDialogRect = ReadRectangle(r);
                            break;
                        case "GoalDialogRect":
                            s.GoalDialogRect = ReadRectangle(r);
                            break;
                        // Unknown elements and wrappers such as MainWindowPosition are entered
                        // rather than skipped whole, so their children are matched by name like
                        // top-level elements.
                        default:
                            r.Read();//skip it.
                            break;
                    }
                }
                else
                {
                    // End tags, text and other non-element nodes are passed over one at a time.
                    r.Read();//skip it.
                }
            }

            // When the file held fewer task columns than COLUMN_COUNT, the whole stored display
            // order is replaced with DefaultDisplayIndexes, so positions from the shorter file are
            // not mixed with defaults for the added columns.
            if (columnCount < Settings.COLUMN_COUNT)
            {
                for (int i = 0; i < Settings.COLUMN_COUNT; i++)
                {
                    s.ColumnIndexes[i] = Settings.DefaultDisplayIndexes[i];
                }
            }

            // The rectangle is built after the loop, from whatever parts were found; missing parts
            // stay 0.
            s.MainWindowPosition = new Rectangle((int)x, (int)y, (int)w, (int)h);

            return s;
        }

        /// <summary>
        /// Rewrites filter text by plain string replacement. For the four names GoalHierarchy,
        /// GoalTitleString, GoalLevelString and TagString, a following " |" becomes " =" and a
        /// following " }" becomes " !". For example, "TagString | work" becomes "TagString = work".
        /// Exactly one space must separate the name from the symbol, other names are left alone,
        /// and filter must not be null.
        /// </summary>
        public static string ConvertInclusionFilter(string filter)
        {
            return filter
                .Replace("GoalHierarchy |", "GoalHierarchy =")
                .Replace("GoalHierarchy }", "GoalHierarchy !")
                .Replace("GoalTitleString |", "GoalTitleString =")
                .Replace("GoalTitleString }", "GoalTitleString !")
                .Replace("GoalLevelString |", "GoalLevelString =")
                .Replace("GoalLevelString }", "GoalLevelString !")
                .Replace("TagString |", "TagString =")
                .Replace("TagString }", "TagString !");
        }

        /// <summary>
        /// Expects the reader on the wrapper start tag that WriteRectangle writes. It reads four
        /// integer children strictly in Left, Top, Width, Height order without checking their
        /// names. The last MoveToContent leaves the reader on the wrapper's end tag.
        /// </summary>
        static Rectangle ReadRectangle(XmlReader r)
        {
            r.ReadStartElement();
            r.MoveToContent();
            int l = r.ReadElementContentAsInt();
            r.MoveToContent();
            int t = r.ReadElementContentAsInt();
            r.MoveToContent();
            int w = r.ReadElementContentAsInt();
            r.MoveToContent();
            int h = r.ReadElementContentAsInt();
            r.MoveToContent();
            return new Rectangle(l,t,w,h);
        }
        /// <summary>
        /// Writes the four parts as text children in the order ReadRectangle reads them; changing
        /// the order here requires the same change there.
        /// </summary>
        void WriteRectangle(XmlWriter w, string name, Rectangle rect)
        {
            w.WriteStartElement(name);
            w.WriteElementString("Left", rect.Left.ToString());
            w.WriteElementString("Top", rect.Top.ToString());
            w.WriteElementString("Width", rect.Width.ToString());
            w.WriteElementString("Height", rect.Height.ToString());
            w.WriteEndElement();
        }
        /// <summary>
        /// Writes a Count attribute followed by one SortDescription per entry. Each entry holds the
        /// property name and its direction as the word "Descending" or "Ascending".
        /// </summary>
        void WriteSortDescriptions(XmlWriter w, string name, ListSortDescriptionCollection sorts)
        {
            w.WriteStartElement(name);
            w.WriteStartAttribute("Count");
            w.WriteValue(sorts.Count);
            w.WriteEndAttribute();

            foreach(ListSortDescription sort in sorts)
            {
                w.WriteStartElement("SortDescription");
                    w.WriteElementString("Property", sort.PropertyDescriptor.Name);
                    w.WriteElementString("Direction", sort.SortDirection == ListSortDirection.Descending ? "Descending" : "Ascending");
                w.WriteEndElement();
            }

            w.WriteEndElement();
        }
        /// <summary>
        /// Called with the reader on the start element named name; returns null if the reader is
        /// not there or Count is 0. Otherwise it gathers each SortDescription child until the
        /// matching end tag, steps past that tag so the main loop continues after it, and returns
        /// the collection. It returns null if end of file comes first.
        /// </summary>
        static ListSortDescriptionCollection ReadSortDescriptions(XmlReader r, string name)
        {
            r.MoveToContent();
            if (r.Name != name) return null;

            // The reader is now on the Count attribute. For a count of zero, Read moves on from
            // the element so the main loop continues after it.
            r.MoveToAttribute("Count");
            if(r.ReadContentAsInt() == 0) { r.Read(); return null; }

            List<ListSortDescription> l = new List<ListSortDescription>();

            while(r.EOF == false)
            {
                if(r.MoveToContent() == XmlNodeType.EndElement)
                {
                    if(r.Name == name)
                    {
                        r.Read();
                        return new ListSortDescriptionCollection(l.ToArray());
                    }
                }
                else if(r.MoveToContent() == XmlNodeType.Element)
                {
                    switch(r.Name)
                    {
                        case "SortDescription":
                            // Picks the type whose properties the stored names are looked up
                            // against: Task for TaskSortDescriptions and Note for any other name.
                            ListSortDescription sort = ReadSortDescription(r,
                                (name == "TaskSortDescriptions") ?
                                typeof(Task) :
                                typeof(Note));
                            // Entries whose property can no longer be found are dropped, so the
                            // collection can be shorter than the stored Count.
                            if(sort != null) l.Add(sort);
                            break;
                        default:
                            r.Read();
                            break;
                    }
                }
                else
                {
                    r.Read();
                }
            }
            return null;
        }
        /// <summary>
        /// Starts on a SortDescription start tag and reads Property and Direction children in any
        /// order until the SortDescription end tag. It then looks up the property by name on type
        /// through TypeDescriptor and returns null when no property matches. Any direction other
        /// than exactly "Ascending", including a missing one, gives Descending.
        /// </summary>
        static ListSortDescription ReadSortDescription(XmlReader r, Type type)
        {
            string property = "";
            string direction = "";
            while(r.EOF == false)
            {
                if (r.MoveToContent() == XmlNodeType.EndElement)
                {
                    if (r.Name == "SortDescription") 
                    {
                        r.Read();
                        PropertyDescriptor pd = TypeDescriptor.GetProperties(type)[property];
                        if (pd == null) return null;
                        return new ListSortDescription(pd, direction == "Ascending" ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    }
                    // Other end tags inside the entry are stepped over so the loop can reach the
                    // SortDescription end tag.
                    r.Read(); 
                }
                else if (r.MoveToContent() == XmlNodeType.Element)
                {
                    switch (r.Name)
                    {
                        case "Property":
                            property = r.ReadElementString();
                            break;
                        case "Direction":
                            direction = r.ReadElementString();
                            break;
                        default:
                            r.Read();
                            break;
                    }
                }
                else
                {
                    r.Read();
                }
            }
            return null;
        }
        /// <summary>
        /// Worked out on each access from App.AppFilePath, using the same expression as the
        /// constructor's default TaskFileName.
        /// </summary>
        public static string DefaultTaskFile { get { return Path.Combine(App.AppFilePath, TASK_FILE); } }
        /// <summary>
        /// Default display position for each task column, indexed by column number. Each position
        /// from 0 to 22 appears once, so column 16 is shown first and column 0 second. The
        /// constructor uses these values, and Deserialize restores them after reading a shorter
        /// file.
        /// </summary>
        public static readonly int[] DefaultDisplayIndexes = new int[Settings.COLUMN_COUNT] {
            1, 2, 3, 4, 5, 6, 7, 10, 12, 16, 17, 18, 19, 20, 21, 22, 0, 11, 13, 14, 15, 9, 8
        };

        private static readonly CultureInfo culture = new CultureInfo("en-US", false);
    }
}
