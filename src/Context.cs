/*
 * Context is a named category that tasks refer to by ID. It converts to and from a Toodledo
 * context and a Context XML element, and it raises property-change events through a shared
 * manager. Contexts created locally get negative IDs counting down from maxOwnID, and ID 0 marks
 * the "None" context. When a context's ID changes, every task in App.Tasks.OriginalList that holds
 * the old ID is moved to the new one. CheckedToolStripMenuItem is a menu item that shows a
 * checkmark image in place of the usual check glyph.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Xml;
using EldeTec.Properties;
namespace EldeTec
{ 
    internal class CheckedToolStripMenuItem : ToolStripMenuItem
    {
        bool _checked = false;
        /// <summary>
        /// Hides the base property, so only this item's image changes and base.Checked stays false,
        /// as the constructor sets it; code that holds the item as a plain ToolStripMenuItem reads
        /// and writes the base property instead.
        /// </summary>
        public new bool Checked
        {
            get { return _checked; }
            set 
            {

                _checked = value;
                this.Image = _checked ? EldeTec.Properties.Resources.Checkmark_256 : null;
            }
        }
        public CheckedToolStripMenuItem() : base() 
        {
            base.Checked = false;
        }
    }

    [TypeConverter(typeof(TitleTypeConverter))]
    public class Context : INotifyPropertyChanged, IComparable, IDefault
    {
        #region Public Static Fields

        /// <summary>
        /// Holds the last ID handed out locally. The parameterless constructor decrements it before
        /// use, so starting from 0 the first new context gets -1 and the next gets -2.
        /// </summary>
        public static int maxOwnID = 0;
        /// <summary>
        /// Its ID of 0 makes IsNull and IsDefault true.
        /// </summary>
        public static Context NullContext = new Context("None", 0);
        #endregion Public Static Fields
        #region Private Fields
        private PropertyChangedManager<Context> propertyChanged;

        /// <summary>
        /// Unique ID
        /// </summary>
        int id;

        string title;

        #endregion Private Fields
        #region Public Properties
        public bool IsDefault { get { return IsNull; } }
        public int ID
        {
            get { return id; }
            set
            {
                if (value != id)
                {
                    // The old ID is kept so that tasks still pointing at it can be moved to the
                    // new ID before listeners are notified.
                    int oldid = id;
                    id = value;
                    // Loop through and update all
                    foreach (Task t in App.Tasks.OriginalList)
                        if (t.ContextID == oldid)
                            t.ContextID = id;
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
        public Context Self { get { return this; } }
        #endregion Public Properties
        #region Constructors

        public Context()
        {
            propertyChanged = new PropertyChangedManager<Context>(this);
            id = --maxOwnID;
        }

        public Context(string title) : this()
        {
            this.title = title;
        }
        /// <summary>
        /// Uses the given ID as it is and leaves maxOwnID unchanged.
        /// </summary>
        public Context(string title, int id)
        {
            propertyChanged = new PropertyChangedManager<Context>(this);
            this.title = title;
            this.id = id;
        }

        /// <summary>
        /// Takes the server's ID and title directly, without touching maxOwnID.
        /// </summary>
        public Context(Net.Toodledo.Context c)
        {
            this.propertyChanged = new PropertyChangedManager<Context>(this);
            this.id = c.ID;
            this.title = c.Title;
        }
        #endregion Constructors
        #region Public Methods

        public Net.Toodledo.Context ToToodleContext()
        {
            return new Net.Toodledo.Context()
            {
                Title = title,
                ID = id
            };
        }
        public override string ToString()
        {
            if (title != null)
                return title;
            else 
                return "None";
        }

        #endregion Public Methods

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
        /// A "null" context
        /// </summary>
        public bool IsNull
        {
            get { return id == 0; }
        }

        #region XML
        /// <summary>
        /// Writes
        /// &lt;Context&gt;&lt;ID&gt;n&lt;/ID&gt;&lt;Title&gt;text&lt;/Title&gt;&lt;/Context&gt;,
        /// the shape that Deserialize reads back.
        /// </summary>
        public void Serialize(XmlWriter w)
        {
            w.WriteStartElement("Context");

            w.WriteStartElement("ID");
            w.WriteValue(this.id);
            w.WriteEndElement();

            w.WriteElementString("Title", title);
            w.WriteEndElement();
        }
        public static Context Deserialize(XmlReader r)
        {
            // The parameterless constructor still uses up one local ID, even when an ID element
            // later replaces it.
            Context c = new Context();


            // ID and Title elements are read through their content, and any other node is stepped
            // over one read at a time. The closing Context tag is consumed before returning, which
            // leaves the reader just past this element. If the input ends first, whatever fields
            // were read are returned.
            while (!r.EOF)
            {

                switch (r.MoveToContent())
                {
                    case System.Xml.XmlNodeType.Element:
                        if (r.Name == "ID")
                        {
                            // For example, loading ID -5 while maxOwnID is -2 lowers maxOwnID to
                            // -5, so the next new context gets -6. Positive server IDs leave
                            // maxOwnID unchanged.
                            c.id = r.ReadElementContentAsInt();
                            // New contexts are numbered below every loaded local ID.
                            if (c.id < maxOwnID)
                                maxOwnID = c.id;
                        }
                        else if (r.Name == "Title")
                            c.title = r.ReadElementString();
                        else
                            r.Read();
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        if (r.Name == "Context")
                        {
                            r.Read();
                            return c;
                        }
                        r.Read();
                        break;
                    default:
                        r.Read();
                        break;
                }

            }
            return c;
        }
        #endregion
        #region IComparable Members

        /// <summary>
        /// Orders contexts by title, and a null argument sorts before this one. Any object that is
        /// not a Context is compared by its ToString text.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj is Context)
                return title.CompareTo(((Context)obj).Title);
            else
                return title.CompareTo(obj.ToString());
        }

        #endregion
    }
}
