/*
 * Keeps the notes as a filtered binding list: it decides which notes pass a filter, reads and
 * writes the whole set as XML, finds notes by title or ID, and relays note events to subscribers.
 * Loading and refiltering switch off list change events and rebuild the contents. They then
 * restore the setting and reset bindings once, so bound views refresh a single time. After
 * loading, IDs are checked so each note has a nonzero ID and duplicates are dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace EldeTec
{
    using Net.Toodledo;

    #region NotesEventArgs

    public class NotesEventArgs : EventArgs
    {
        public Note[] Notes { get; set; }
        public NotesEventArgs(Note[] notes) { Notes = notes; }
    }

    #endregion


    #region Notebook



    public class Notebook : FilteredBindingList<Note>
    {
        #region events

        public event EventHandler<NotesEventArgs> NotesEdited;
        public event EventHandler<NoteEventArgs> NoteAdded;
        public event EventHandler<NotesEventArgs> NotesWillDelete;
        public event EventHandler NotesDidDelete;
        #endregion


        #region Constructor

        public Notebook()
            : base() { }

        #endregion

        #region Filtering

        public override bool IsFiltered(Note item, List<SingleFilterInfo> allFilters)
        {
            // Returning true keeps the item. Notes in archived projects are hidden unless the
            // filter is a Title or AllText search, so searches reach archived notes; with no
            // filter list, every other note passes.
            if (item == null)
                return false;
            bool searching = !string.IsNullOrEmpty(Filter) && (Filter.Contains("Title>") || Filter.Contains("AllText>")); // don't include archived
            if (!searching && item.Project != null && item.Project.Archived)
                return false;
            if( allFilters == null )
            {
                return true;
            }  
            return base.IsFiltered(item, allFilters);
        }

        public override void ApplyFilter(List<SingleFilterInfo> filters)
        {
            // Change events are suppressed while the list is rebuilt, so bound controls see one
            // reset instead of a remove and an add per note.
            bool save = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            List<Note> v = new List<Note>();
            // Candidates are the notes currently in the list, and the passing ones keep their
            // order when re-added.
            foreach (Note n in this)
            {
                if (IsFiltered(n, filters))
                    v.Add(n);
            }
            ClearItems();
            foreach (Note n in v)
            {
                _Add(n);
            }
            RaiseListChangedEvents = save;
            if (save) ResetBindings();
        }

        public void RefreshFilter(Note t)
        {
            // Refilters through the application-wide App.Notes instance, whichever notebook this
            // is called on.
            App.Notes.Refilter(t);
        }

        #endregion


        #region Serialization

        public void Serialize(XmlWriter w)
        {
            w.WriteStartElement("Notes");
            w.WriteStartAttribute("Count");
            // The count and the written notes come from OriginalList, so notes hidden by the
            // current filter are saved too.
            w.WriteValue(OriginalList.Count);
            w.WriteEndAttribute();
            foreach (Note t in OriginalList)
                t.Serialize(w);
            w.WriteEndElement();
        }

        public void Deserialize(XmlReader r)
        {
            bool save = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            Clear();
            r.MoveToContent();
            // Any root other than Notes leaves the list cleared and the rest of the input unread.
            if (r.Name != "Notes")
            {
                RaiseListChangedEvents = save;
                return;
            }
            r.MoveToAttribute("Count");
            int count = r.ReadContentAsInt();
            // Count is read only to spot an empty notebook, which is finished without scanning for
            // Note elements.
            if (count == 0)
            {
                r.Read();
                RaiseListChangedEvents = save;
                return;
            }
            // Each Note element goes to Note.Deserialize, which consumes it through its end tag;
            // the closing Notes tag or the end of input ends the load.
            while (!r.EOF)
            {
                if (r.MoveToContent() == XmlNodeType.EndElement)
                {
                    if (r.Name == "Notes")
                    {
                        r.Read();
                        CheckIDs();
                        RaiseListChangedEvents = save;
                        if (save) ResetBindings();
                        return;
                    }
                    else
                        r.Read();
                }
                else if (r.MoveToContent() == XmlNodeType.Element)
                {
                    switch (r.Name)
                    {
                        case "Note":
                            Note t = Note.Deserialize(r);
                            if (t != null)
                                this.Add(t);
                            break;
                        default:
                            r.Read();
                            break;
                    }
                }
                else
                    r.Read();
            }
            CheckIDs();
            RaiseListChangedEvents = save;
            if (save) ResetBindings();
        }


        /// <summary>
        /// Ensure that a note has a unique ID.  If one is 0, a unique negative id is assigned for temporary use; duplicates are removed.
        /// </summary>
        private void CheckIDs()
        {
            if (OriginalList.Count == 0)
                return;
            // Walking backward means a removal at i leaves the indices still to visit unchanged.
            // Of notes sharing an ID the last is kept, so IDs 5, 8, 5 leave 8, 5. Zero IDs get
            // fresh negative IDs and are not compared.
            for (int i = OriginalList.Count - 1; i >= 0; i--)
            {
                Note t = OriginalList[i];
                if (t.ID == 0)
                    t.ID = --Note.maxOwnID;
                else if (i < OriginalList.Count - 1)
                {
                    int id = t.ID;
                    for (int j = i + 1; j < OriginalList.Count; j++)
                    {
                        if (id == OriginalList[j].ID)
                        {
                            Remove(t);
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Find

        /// <summary>
        /// Searches only the notes currently in the list and returns the first whose title matches
        /// exactly, case included, or null.
        /// </summary>
        public Note Find(string title)
        {
            foreach (Note n in this)
            {
                if (n.Title == title)
                    return n;
            }
            return null;
        }

        public Note Find(int id)
        {
            foreach (Note n in this)
            {
                if (n.ID == id)
                    return n;
            }
            return null;
        }

        /// <summary>
        /// Unlike Find, this also reaches notes hidden by the filter.
        /// </summary>
        public Note FindUnfiltered(int id)
        {
            for (int i = 0; i < OriginalList.Count; i++)
            {
                if (OriginalList[i].ID == id)
                    return OriginalList[i];
            }
            return null;
        }


        #endregion

        #region Sorting

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            base.ApplySortCore(prop, direction);
        }

        #endregion

        #region info

        /// <summary>
        /// Filter is set to display search items
        /// </summary>
        public bool IsSearching
        {
            get
            {
                // No filter means no search; otherwise this is the same Title or AllText test that
                // IsFiltered uses.
                if (Filter == null)
                    return false;
                return Filter.Contains("Title>") || Filter.Contains("AllText>");
            }
        }


        #endregion

        #region Event Relay

        /// <summary>
        /// Wraps one note in an array so single and multiple edits share the NotesEdited event.
        /// </summary>
        public void OnNoteEdited(Note n)
        {
            OnNotesEdited(new Note[] { n });
        }

        protected virtual void OnNoteAdded(NoteEventArgs e)
        {
            // Each raiser checks for subscribers first, so raising with none attached does
            // nothing.
            if (NoteAdded != null)
                NoteAdded(this, e);
        }

        public void OnNoteAdded(Note n)
        {
            OnNoteAdded(new NoteEventArgs(n));
        }

        protected virtual void OnNotesWillDelete(NotesEventArgs e)
        {
            if (NotesWillDelete != null)
                NotesWillDelete(this, e);
        }

        public void OnNotesWillDelete(Note[] Notes)
        {
            OnNotesWillDelete(new NotesEventArgs(Notes));
        }

        protected virtual void OnNotesEdited(NotesEventArgs e)
        {
            if (NotesEdited != null)
                NotesEdited(this, e);
        }

        /// <summary>
        /// Called from items in the Notes list to trigger additional actions in response to an item's change.
        /// </summary>
        /// <param name="Notes"></param>
        public void OnNotesEdited(Note[] Notes)
        {
            OnNotesEdited(new NotesEventArgs(Notes));
        }

        public virtual void OnNotesDidDelete()
        {
            if (this.NotesDidDelete != null)
                NotesDidDelete(this, EventArgs.Empty);
        }

        #endregion
    }
}
#endregion
