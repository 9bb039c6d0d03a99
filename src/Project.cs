/*
 * Holds one project's ID, title and archived and private flags, and raises PropertyChanged through
 * a PropertyChangedManager whenever one of them really changes. Projects made locally get negative
 * IDs counted down from the shared static maxOwnID, ID 0 is the Inbox, and IDs from the sync
 * service are taken as given. Changing an ID moves every task and note in App.Tasks and App.Notes
 * to the new value. A project converts to and from a Net.Toodledo.Folder, writes and reads itself
 * as a Project XML element, and sorts by title.
 */
using System;
using System.ComponentModel;
using System.Xml;

namespace EldeTec
{
    /// <summary>
    /// A project (a folder on the sync service) that tasks and notes belong to.
    /// </summary>
    [TypeConverter(typeof(TitleTypeConverter))]
    public class Project : INotifyPropertyChanged, IComparable, IDefault
    {
        #region Public Static Fields

        /// <summary>
        /// The lowest local ID handed out so far, never above 0. Each new local project
        /// pre-decrements it, so from 0 the next IDs are -1, then -2.
        /// </summary>
        public static int maxOwnID = 0;
        /// <summary>
        /// ID 0 marks the null project, the Inbox of tasks and notes that have none.
        /// </summary>
        public static Project NullProject = new Project("Inbox", 0);
        #endregion Public Static Fields
        #region Private Fields
        /// <summary>
        /// Every constructor creates the manager, so the PropertyChanged accessors never meet a
        /// null field.
        /// </summary>
        private PropertyChangedManager<Project> propertyChanged;

        int id;
        string title;
        bool archived;
        bool isPrivate;

        #endregion Private Fields
        #region Public Properties
        /// <summary>
        /// The Inbox is the default project.
        /// </summary>
        public bool IsDefault { get { return IsNull; } }
        public bool IsNull { get { return id == 0; } }

        public int ID
        {
            get { return id; }
            // Every task and note with the old ID is moved to the new one, e.g. -3 becoming 412.
            set
            {
                // The lists scanned below are the OriginalLists, so items hidden by a filter move
                // too; an unchanged value neither scans nor notifies.
                if (value != id)
                {
                    int oldid = id;
                    id = value;
                    foreach (Task t in App.Tasks.OriginalList)
                        if (t.ProjectID == oldid)
                            t.ProjectID = id;
                    foreach (Note n in App.Notes.OriginalList)
                        if (n.ProjectID == oldid)
                            n.ProjectID = id;
                    OnPropertyChanged(new PropertyChangedEventArgs("ID"));
                }
            }
        }
        public string Title
        {
            get { return title; }
            set
            {
                // Strings compare by value here, so assigning an equal title raises no
                // PropertyChanged.
                if (value != title)
                {
                    title = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Title"));
                }
            }
        }
        public bool Archived
        {
            get { return archived; }
            set
            {
                if (value != archived)
                {
                    archived = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Archived"));
                }
            }
        }
        public bool Private
        {
            get { return isPrivate; }
            set
            {
                if (value != isPrivate)
                {
                    isPrivate = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Private"));
                }
            }
        }
        #endregion Public Properties
        #region Constructors

        /// <summary>
        /// Deserialize also starts from this constructor, so each loaded project first takes a
        /// fresh ID before its stored one replaces it. Loading three projects with IDs 5, 6 and 7
        /// from a counter of 0 leaves maxOwnID at -3.
        /// </summary>
        public Project()
        {
            propertyChanged = new PropertyChangedManager<Project>(this);
            id = --maxOwnID;
        }

        public Project(string title) : this()
        {
            this.title = title;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so it leaves maxOwnID alone;
        /// NullProject is built this way with ID 0.
        /// </summary>
        public Project(string title, int id)
        {
            propertyChanged = new PropertyChangedManager<Project>(this);
            this.title = title;
            this.id = id;
        }

        /// <summary>
        /// Fields are set directly, so building from a folder raises no events and relabels no
        /// tasks.
        /// </summary>
        public Project(Net.Toodledo.Folder f)
        {
            propertyChanged = new PropertyChangedManager<Project>(this);
            id = f.ID;
            title = f.Title;
            archived = f.Archived;
            isPrivate = f.Private;
        }
        #endregion Constructors
        #region Public Methods

        /// <summary>
        /// The reverse of the Folder constructor: the same four fields, copied one by one.
        /// </summary>
        public Net.Toodledo.Folder ToToodleFolder()
        {
            return new Net.Toodledo.Folder()
            {
                ID = id,
                Title = title,
                Archived = archived,
                Private = isPrivate
            };
        }

        public override string ToString()
        {
            // A null title shows and sorts as an empty string.
            return title ?? "";
        }

        /// <summary>
        /// "Title (n)", n the number of tasks in this project (for the null project, in none).
        /// </summary>
        public string ToStringWithTaskCounts()
        {
            // A full scan on every call; a project titled "Work" with 3 tasks gives "Work (3)".
            int count = 0;
            foreach (Task t in App.Tasks.OriginalList)
                if (t.ProjectID == id)
                    count++;
            return ToString() + " (" + count + ")";
        }

        /// <summary>
        /// Same format as the task count, here counting notes.
        /// </summary>
        public string ToStringWithNoteCounts()
        {
            int count = 0;
            foreach (Note n in App.Notes.OriginalList)
                if (n.ProjectID == id)
                    count++;
            return ToString() + " (" + count + ")";
        }

        #endregion Public Methods

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Handlers are kept by the manager, which raises them with this project as the sender.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged.AddHandler(value); }
            remove { propertyChanged.RemoveHandler(value); }
        }

        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            propertyChanged.NotifyChanged(e);
        }

        #endregion

        #region XML
        /// <summary>
        /// Archived and Private are written only when set.
        /// </summary>
        public void Serialize(XmlWriter w)
        {
            w.WriteStartElement("Project");

            w.WriteStartElement("ID");
            w.WriteValue(id);
            w.WriteEndElement();

            w.WriteElementString("Title", title);

            if (archived)
            {
                w.WriteStartElement("Archived");
                w.WriteValue(archived);
                w.WriteEndElement();
            }
            if (isPrivate)
            {
                w.WriteStartElement("Private");
                w.WriteValue(isPrivate);
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        /// <summary>
        /// Reads forward until the closing Project tag and returns there, or returns what it has at
        /// end of input. Archived and Private stay false when their elements are absent.
        /// </summary>
        public static Project Deserialize(XmlReader r)
        {
            Project p = new Project();
            while (!r.EOF)
            {
                // The Project start tag itself matches no name below, so the else branch steps
                // past it with Read.
                switch (r.MoveToContent())
                {
                    case XmlNodeType.Element:
                        // Writes the fields directly, so no tasks are relabelled while loading.
                        if (r.Name == "ID")
                        {
                            // ReadElementContentAsInt throws on content that is not an integer,
                            // which ends the load.
                            p.id = r.ReadElementContentAsInt();
                            // New projects are numbered below every loaded local ID.
                            if (p.id < maxOwnID)
                                maxOwnID = p.id;
                        }
                        else if (r.Name == "Title")
                            p.title = r.ReadElementString();
                        else if (r.Name == "Archived")
                            p.archived = r.ReadElementContentAsBoolean();
                        else if (r.Name == "Private")
                            p.isPrivate = r.ReadElementContentAsBoolean();
                        else
                            r.Read();
                        break;
                    // The Read* calls above consume their own end tags, so only Project's end tag
                    // or that of an unknown child reaches this case.
                    case XmlNodeType.EndElement:
                        if (r.Name == "Project")
                        {
                            r.Read();
                            return p;
                        }
                        r.Read();
                        break;
                    default:
                        r.Read();
                        break;
                }
            }
            return p;
        }
        #endregion
        #region IComparable Members

        /// <summary>
        /// A null argument sorts before this project. Other objects compare by their ToString, so
        /// two projects with equal titles compare as 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj is Project)
                return ToString().CompareTo(((Project)obj).ToString());
            return ToString().CompareTo(obj.ToString());
        }

        #endregion
    }
}
