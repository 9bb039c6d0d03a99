/*
 * Holds one note, with its title, text, project and dates, and raises property change
 * notifications so bound views refresh. It also converts the note to and from a Toodledo note and
 * to and from XML. Locally created notes take negative IDs from a shared static counter, and
 * deserialization lowers that counter below every loaded ID. Setters compare before assigning, and
 * a static switch can silence every note's notifications at once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

namespace EldeTec
{
    using Net.Toodledo;

    #region Note

    public class Note : IEditableObject, INotifyPropertyChanged
    {
        #region data

        // data
        static public int maxOwnID = 0;

        private PropertyChangedManager<Note> propertyChanged;

        private int id;				        // unique id , negative for locally created notes
        private string title;       // title of the note
        private int projectID = 0;	// id of project , main table
        private DateTime added;			// when the note was added
        private DateTime modified;		// last modification

        private string text;

        /// <summary>
        /// Cached project for projectID; the ProjectID setter refreshes it and the Project getter
        /// fills it when it is null.
        /// </summary>
        private Project project;		// from ProjectID

        static Bitmap docImage = EldeTec.Properties.Resources.Doc_Edit16_bright;
        static Bitmap greyDoc = EldeTec.Properties.Resources.GreyDoc;
        #endregion

        #region Properties


        /// <summary>
        /// Changing ID raises no change notification.
        /// </summary>
        public int ID { get { return id; } set { if (id != value) { id = value; } } }

        public string Title
        {
            get { return title; }
            set
            {
                if (value != title)
                {
                    title = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Title"));
                }
            }
        }



        public int ProjectID
        {
            get
            {
                return projectID;
            }
            set
            {
                // Zero means no project and clears the cache, and any other value is looked up in
                // App.Projects. The notification names Project, not ProjectID, so bindings to
                // Project refresh.
                if (value != projectID)
                {
                    if (value == 0)
                    {
                        projectID = 0;
                        project = null;
                    }
                    else
                    {
                        projectID = value;
                        project = App.Projects.Find(value);
                    }
                    OnPropertyChanged(new PropertyChangedEventArgs("Project"));
                }
            }
        }

        public DateTime Added
        {
            get { return added; }
            set
            {
                if (added != value)
                {
                    added = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Added"));
                }
            }
        }

        public DateTime Modified
        {
            get { return modified; }
            set
            {
                if (value != modified)
                {
                    modified = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Modified"));
                }
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (value != text)
                {
                    string old = text;
                    text = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Text"));
                    // HasNote and IconImage depend only on whether the text is empty, so they are
                    // raised only when that flips: null to "a" raises them, but "a" to "b" does
                    // not.
                    if ((string.IsNullOrEmpty(value)) != (string.IsNullOrEmpty(old)))
                    {
                        OnPropertyChanged(new PropertyChangedEventArgs("HasNote"));
                        OnPropertyChanged(new PropertyChangedEventArgs("IconImage"));
                    }
                }
            }
        }

        /// <summary>
        /// Title and text joined with nothing between; Notebook treats a filter naming AllText as a
        /// search.
        /// </summary>
        public string AllText { get { return title + text; } }

        public Project Project
        {
            get
            {
                // Zero maps to the shared NullProject rather than null. Otherwise the cached
                // project is returned, and it is looked up in App.Projects first when none is
                // cached.
                if (ProjectID == 0)
                    return Project.NullProject;
                if (project == null || project.ID != ProjectID)
                {
                    if (project == null)
                    {
                        project = App.Projects.Find(ProjectID);
                        return project;
                    }
                    return project;
                }
                return project;
            }
            set
            {
                if (value != project)
                {
                    // Setting ProjectID also looks up and caches a project, which the next line
                    // replaces with the given object.
                    ProjectID = (value == null) ? 0 : value.ID;
                    project = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Project"));
                }
            }
        }

        public string ProjectTitleString { get { return (this.Project == null) ? "Inbox" : this.Project.Title; } }
        public int p { get { return 0; } }

        #endregion

        #region Constructors

        public Note()
        {
            propertyChanged = new PropertyChangedManager<Note>(this);
            // Each local note takes the next lower negative ID: starting from 0, the first gets -1
            // and the second -2.
            id = --maxOwnID;
        }

        public Note(string title)
        {
            propertyChanged = new PropertyChangedManager<Note>(this);
            id = --maxOwnID;
            Title = title;
        }

        public Note(Note t)
        {
            propertyChanged = new PropertyChangedManager<Note>(this);
            id = --maxOwnID;
            // The copy keeps its own fresh negative ID; only the data properties are copied.
            CopyProperties(t, false, true);
        }

        public Note(Net.Toodledo.Note t)
        {
            propertyChanged = new PropertyChangedManager<Note>(this);
            // The ID comes from the Toodledo note, and the shared counter is not touched.
            LoadPropertiesFromToodleNote(t, true);
        }

        public Net.Toodledo.Note ToToodleNote()
        {
            // A missing project is stored as 0 straight into the field, with no notification,
            // before the values are copied out.
            if (this.Project == null)
                projectID = 0;
            Net.Toodledo.Note tt = new EldeTec.Net.Toodledo.Note();
            SavePropertiesToToodleNote(tt);
            return tt;
        }

        /// <summary>
        /// Copies dates, project, title and text through the setters, each only when it differs;
        /// the ID is never copied.
        /// </summary>
        public void CopyProperties(Note t, bool copyParentID, bool copyCompleted)
        {
            if (this.Added != t.Added)
                this.Added = t.Added;
            if (this.Modified != t.Modified)
                this.Modified = t.Modified;
            if (this.ProjectID != t.ProjectID)
                this.ProjectID = t.ProjectID;
            if (this.Title != t.Title)
                this.Title = t.Title;
            if (this.Text != t.Text)
                this.Text = t.Text;
        }

        public void LoadPropertiesFromToodleNote(Net.Toodledo.Note t, bool copyID)
        {
            if (copyID)
                this.ID = t.ID;
            // Added keeps only the UTC calendar date of the timestamp and is assigned only when
            // that date differs.
            DateTime added = Toodledo.ConvertFromUnixTimestamp(t.Added, DateTimeKind.Utc);
            if (this.added.Date != added.Date)
                this.Added = added.Date;
            // Modified is held in local time and converted back to UTC when saved.
            this.Modified = Toodledo.ConvertFromUnixTimestamp(t.Modified, DateTimeKind.Utc).ToLocalTime();
            this.ProjectID = t.FolderID;
            this.Title = t.Title;
            string ts = t.Text;
            if (!string.IsNullOrEmpty(ts))
            {
                // Non-breaking space entities become plain spaces; null or empty text is stored as
                // an empty string.
                ts = ts.Replace("&nbsp;", " ");
                this.Text = ts;
            }
            else
                this.Text = "";
            return;
        }

        public void SavePropertiesToToodleNote(Net.Toodledo.Note tt)
        {
            // Added goes out without time zone conversion, while Modified is converted from local
            // time to UTC, mirroring how each was loaded.
            tt.Added = Toodledo.ConvertToUnixTimestamp(Added);
            tt.Modified = Toodledo.ConvertToUnixTimestamp(Modified.ToUniversalTime());
            tt.FolderID = this.ProjectID;
            tt.ID = this.id;
            tt.Title = this.ToToodleString(Title, 255);
            tt.Text = this.Text;
            // A local note sends its ID negated as Ref, so -7 becomes 7; server IDs send 0.
            tt.Ref = (this.id < 0) ? -this.id :0;
        }

        #endregion

        #region ToodleString

        /// <summary>
        /// Handle null strings and trim to specified length.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        private string ToToodleString(string s, int maxLength)
        {
            // Null and empty strings pass through, and a maxLength of 0 or less disables trimming.
            // E.g. 300 characters with maxLength 255 yields the first 255.
            if (string.IsNullOrEmpty(s))
                return s;
            if (maxLength > 0 && s.Length > maxLength)
                return s.Substring(0, maxLength);
            return s;
        }
        #endregion

        #region IEditable

        public void BeginEdit() { } // do nothing

        /// <summary>
        /// Committing an edit raises the static EditCompleted event, which all notes share, so one
        /// subscriber hears every note.
        /// </summary>
        public void EndEdit()
        {
            this.OnEditCompleted(this, EventArgs.Empty);
        }

        public void CancelEdit() { } // do nothing

        static public event EventHandler EditCompleted; // OnEditCompleted
        /// <summary>
        /// The sender parameter is not forwarded; the note itself is passed as sender.
        /// </summary>
        protected virtual void OnEditCompleted(object sender, EventArgs e)
        {
            if (EditCompleted != null)
                EditCompleted(this, e);
        }

        #endregion

        #region Notify Property Change

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged.AddHandler(value); }
            remove { propertyChanged.RemoveHandler(value); }
        }
        /// <summary>
        /// Static, so setting it false silences property notifications from every note, not just
        /// one.
        /// </summary>
        public static bool NotifyChanges = true;

        public bool HasNote
        {
            get { return !string.IsNullOrEmpty(text); }
            // Assignments are ignored; the value comes from the text.
            set {}
        }

        public System.Drawing.Bitmap IconImage
        {
            get
            {
                // Both images are static and shared by all notes; a note with null or empty text
                // gets the grey one.
                if (!HasNote)
                    return greyDoc;
                return docImage;
            }
        }

        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (NotifyChanges)
                propertyChanged.NotifyChanged(e);
        }

        #endregion

        #region Serialization

        public void Serialize(XmlWriter w)
        {
            w.WriteStartElement("Note");
            w.WriteStartElement("ID"); w.WriteValue(id); w.WriteEndElement();
            w.WriteElementString("Title", title);
            // Optional elements are left out when they hold defaults (ProjectID 0, an unset
            // Modified, empty text), and on loading those stay at their defaults.
            if (this.ProjectID != 0)
            {
                w.WriteStartElement("ProjectID"); w.WriteValue(ProjectID); w.WriteEndElement();
            }
            w.WriteStartElement("Added"); w.WriteValue(added); w.WriteEndElement();

            if (modified != DateTime.MinValue)
            {
                w.WriteStartElement("Modified"); w.WriteValue(modified); w.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(text))
                w.WriteElementString("Text", text);
            w.WriteEndElement();
        }

        public static Note Deserialize(XmlReader r)
        {
            // The constructor draws a fresh negative ID, which an ID element, if present,
            // replaces.
            Note t = new Note();
            while (!r.EOF)
            {
                // Reads child elements until the closing Note tag, which is consumed so the reader
                // sits past this note for the caller's loop. Other nodes and unknown elements are
                // stepped over one Read at a time.
                if (r.MoveToContent() == XmlNodeType.EndElement)
                {
                    if (r.Name == "Note")
                    {
                        r.Read();
                        return t;
                    }
                    else
                        r.Read();
                }
                else if (r.MoveToContent() == XmlNodeType.Element)
                {
                    switch (r.Name)
                    {
                        case "ID":
                            t.ID = r.ReadElementContentAsInt();
                            // New notes are numbered below every loaded local ID.
                            if (t.ID < maxOwnID)
                                maxOwnID = t.ID;
                            break;
                        case "Title":
                            // Title and text are written to the fields directly, so no change
                            // notifications fire for them while loading.
                            t.title = (r.ReadElementString());
                            break;
                        case "Added":
                            t.Added = r.ReadElementContentAsDateTime();
                            break;
                        case "Modified":
                            t.Modified = r.ReadElementContentAsDateTime();
                            break;
                        case "ProjectID":
                            t.ProjectID = r.ReadElementContentAsInt();
                            break;
                        case "Text":
                            string ts = r.ReadElementString();
                            if (!string.IsNullOrEmpty(ts))
                                t.text = (ts.Replace("\n", Environment.NewLine));
                            else
                                t.text = "";
                            break;
                        default:
                            r.Read();
                            break;
                    }
                }
                else
                    r.Read();
            }
            return t;
        }
        #endregion

    }

    #endregion

    #region NoteEventArgs

    public class NoteEventArgs : EventArgs
    {
        public Note Note { get; set; }
        public NoteEventArgs(Note note)
        {
            this.Note = note;
        }
    }
    #endregion


}
