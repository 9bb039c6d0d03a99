/*
 * Models a goal that can contribute to a parent goal, raises change notifications through a
 * per-instance manager, and converts to and from the Net.Toodledo goal type and a compact XML
 * form. Goals created locally get negative IDs from the shared counter maxOwnID, and ID 0 marks
 * the null goal. Parent links are stored only as ContributesID and are resolved by scanning
 * App.Goals. Changing an ID rewrites matching references in App.Tasks.OriginalList and App.Goals,
 * so links survive renumbering.
 */
using System;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Xml.Serialization;

namespace EldeTec
{
    [TypeConverter(typeof(TitleTypeConverter))]
    public class Goal : INotifyPropertyChanged, System.IComparable, IDefault
    {
        /// <summary>
        /// A goal counts as the default exactly when it is the null goal, that is, when its ID is
        /// 0.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return IsNull;
            }
        }
        #region Properties
        public bool Archived
        {
            get { return archived; }
            set
            {
                if (archived != value)
                {
                    archived = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Archived"));
                }
            }
        }

        public int ID
        {
            get { return id; }
            // When the ID changes, every task whose GoalID and every goal whose ContributesID held
            // the old value is repointed. For example, changing -3 to 42 turns each reference to
            // -3 into 42, so no child is left pointing at a missing goal.
            set
            {
                if (value != id)
                {
                    int oldID = id;
                    id = value;
                    foreach (Task task in App.Tasks.OriginalList)
                    {
                        if (task.GoalID == oldID)
                            task.GoalID = id;
                    }
                    foreach (Goal goal in App.Goals)
                    {
                        if (goal.ContributesID == oldID)
                            goal.ContributesID = id;
                    }
                    OnPropertyChanged(new PropertyChangedEventArgs("ID"));
                }
            }
        }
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
        public string Note
        {
            get { return note; }
            set
            {
                if (value != note)
                {
                    note = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Note"));
                }
            }
        }
        public GoalType Level
        {
            get { return level; }
            // Unlike Title and Note, this setter and the ContributesID setter raise
            // PropertyChanged even when the value is unchanged.
            set
            {
                level = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Level"));
            }
        }
        public int ContributesID
        {
            get { return contributesID; }
            set
            {
                contributesID = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ContributesID"));
            }
        }
        public Goal Self
        {
            get { return this; }
        }
        /// <summary>
        /// Resolves the parent by scanning App.Goals linearly. It returns null both for
        /// ContributesID 0 and for an ID that matches no goal.
        /// </summary>
        public Goal ContributesTo
        {
            get
            {
                if (contributesID == 0)
                    return null;

                foreach (Goal goal in App.Goals)
                {
                    if (goal.id == contributesID)
                        return goal;
                }
                return null;
            }
        }
        /// <summary>
        /// Builds a comma-separated chain by recursing through each parent. For example, "Run"
        /// contributing to "Health", which contributes to nothing, yields "Run,Health". A parent
        /// that App.Goals.Find does not return ends the chain there.
        /// </summary>
        public string HierarchyString
        {
            get
            {
                StringBuilder retVal = new StringBuilder(title);

                if (contributesID != 0)
                {
                    Goal containing = App.Goals.Find(contributesID);
                    if (containing != null)
                    {
                        retVal.Append(",");
                        retVal.Append(containing.HierarchyString);
                    }
                }
                return retVal.ToString();
            }
        }
        #endregion

        #region ID Generation
        /// <summary>
        /// Shared counter for locally created IDs. It only decreases, so new goals take -1, -2, and
        /// so on, and never collide with 0 or with a positive ID.
        /// </summary>
        public static int maxOwnID = 0;
        #endregion

        #region PropertyChanged Management
        private PropertyChangedManager<Goal> propertyChanged;
        #endregion

        private int id;
        private string title;
        private GoalType level;
        private int contributesID;
        private bool archived;
        private string note;

        public Goal()
        {
            // Each constructor creates the manager first, because the PropertyChanged accessors
            // and OnPropertyChanged call it directly.
            propertyChanged = new PropertyChangedManager<Goal>(this);
            id = --maxOwnID;
        }
        public Goal(string title)
        {
            propertyChanged = new PropertyChangedManager<Goal>(this);
            this.title = title;
            this.id = --maxOwnID;
        }
        /// <summary>
        /// Copies every field except Note, matching ToToodleGoal, which also sends no note.
        /// </summary>
        public Goal(Net.Toodledo.Goal toodleGoal)
        {
            propertyChanged = new PropertyChangedManager<Goal>(this);
            this.id = toodleGoal.ID;
            this.title = toodleGoal.Title;
            this.contributesID = toodleGoal.ContributesID;
            this.level = (GoalType)toodleGoal.Level;
            this.archived = toodleGoal.Archived;
        }
        /// <summary>
        /// Takes the ID as given and leaves maxOwnID untouched. NullGoal relies on this to keep ID
        /// 0.
        /// </summary>
        public Goal(string title, int id)
        {
            propertyChanged = new PropertyChangedManager<Goal>(this);
            this.title = title;
            this.id = id;
        }

        #region Misc
        /// <summary>
        /// Shared sentinel with ID 0, so IsNull and IsDefault are true for it.
        /// </summary>
        public static Goal NullGoal = new Goal("None", 0);
        public override string ToString()
        {
            if (title != null)
                return title;
            return "";
        }

        public bool IsNull { get{ return id == 0;}}
        #endregion

        public Net.Toodledo.Goal ToToodleGoal()
        {
            return new Net.Toodledo.Goal() { Title = this.title, ContributesID = this.contributesID,
            Level = (int)this.level, ID = this.id, Archived = this.archived };
        }

        #region INotifyPropertyChanged Members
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

        /// <summary>
        /// Always writes ID and Title. Level, ContributesID, Note and Archived are written only
        /// when they differ from their defaults. Deserialize leaves missing elements at those
        /// defaults, so a round trip restores the same values.
        /// </summary>
        public void Serialize(XmlWriter w)
        {
            w.WriteStartElement("Goal");

            w.WriteStartElement("ID");
            w.WriteValue(this.id);
            w.WriteEndElement();

            w.WriteElementString("Title", this.title);

            if (this.level != GoalType.Null)
            {
                w.WriteStartElement("Level");
                w.WriteValue((int)this.level);
                w.WriteEndElement();
            }

            if (this.contributesID != 0)
            {
                w.WriteStartElement("ContributesID");
                w.WriteValue(this.contributesID);
                w.WriteEndElement();
            }

            if (!String.IsNullOrEmpty(this.note))
                w.WriteElementString("Note", this.note);

            if (this.archived)
            {
                w.WriteStartElement("Archived");
                w.WriteValue(this.archived);
                w.WriteEndElement();
            }

            w.WriteEndElement();
        }

        /// <summary>
        /// Reads child elements until the closing Goal tag, consumes that tag, and returns. The new
        /// Goal() call draws a fresh local ID, and the ID element then overwrites it. If the reader
        /// reaches EOF first, the partly filled goal is returned.
        /// </summary>
        public static Goal Deserialize(XmlReader r)
        {
            Goal retVal = new Goal();
            while (!r.EOF)
            {
                XmlNodeType nType = r.MoveToContent();
                // End tags of other elements are stepped over. Only the Goal end tag finishes this
                // goal.
                if (nType == XmlNodeType.EndElement)
                {
                    if (r.Name == "Goal")
                    {
                        r.Read();
                        return retVal;
                    }
                    r.Read();
                    continue;
                }

                if (nType == XmlNodeType.Element)
                {
                    switch (r.Name)
                    {
                        // The ReadElement calls in these cases move the reader past the whole
                        // element, so each case continues without an extra Read.
                        case "ID":
                            retVal.id = r.ReadElementContentAsInt();
                            // New goals are numbered below every loaded local ID.
                            if (retVal.id < maxOwnID)
                                maxOwnID = retVal.id;
                            continue;
                        case "ContributesID":
                            retVal.contributesID = r.ReadElementContentAsInt();
                            continue;
                        case "Title":
                            retVal.title = r.ReadElementString();
                            continue;
                        case "Level":
                            retVal.level = (GoalType)r.ReadElementContentAsInt();
                            continue;
                        case "Note":
                            string tempString = r.ReadElementString();
                            if (!String.IsNullOrEmpty(tempString))
                            {
                                // XML parsing normalizes line breaks to "\n", so this restores the
                                // platform newline for display.
                                retVal.note = tempString.Replace("\n", Environment.NewLine);
                                continue;
                            }
                            retVal.note = "";
                            continue;
                        case "Archived":
                            retVal.archived = r.ReadElementContentAsBoolean();
                            continue;
                        default:
                            // An unknown element is skipped one node at a time. Its children then
                            // pass through this same loop, so a child named like a known field
                            // would still be read.
                            r.Read();
                            continue;
                    }
                }

                r.Read();
            }

            return retVal;
        }

        #region IComparable Members

        /// <summary>
        /// Orders goals by title, using culture-sensitive string comparison. Null sorts first
        /// because it returns 1, and a non-goal is compared through its ToString text.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj is Goal)
                return this.title.CompareTo(((Goal)obj).Title);
            else
                return this.title.CompareTo(obj.ToString());
        }

        #endregion
    }
}
