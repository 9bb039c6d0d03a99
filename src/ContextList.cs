using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace EldeTec {
	public class ContextList : FilteredBindingList<Context> {
		public string[] Titles {
			get {
				List<string> titles = new System.Collections.Generic.List<string>();
				foreach (Context context in Items) {
					titles.Add(context.Title);
				}
				return titles.ToArray();
			}
		}
		
		public void Sort() {
			ApplySort("Title", ListSortDirection.Ascending);
		}
		
		/// <summary>
		/// Returns the existing context when the title is already present, so titles stay unique.
		/// Matching is exact and case-sensitive.
		/// </summary>
		public Context Add(string title) {
			Context context = Find(title);
			if (context != null) {
				return context;
			}
			Context newContext = new Context(title);
			Add(newContext);
			return newContext;
		}
		
		public Context Find(string title) {
			foreach (Context context in this) {
				if (context.Title == title) {
					return context;
				}
			}
			return null;
		}
		
		public Context Find(int id) {
			foreach (Context context in this) {
				if (context.ID == id) {
					return context;
				}
			}
			return null;
		}
		
		// This requires the list to have been sorted by Title!
		public int FindSortedPosition(string title, int start = 0) {
			// Returns the first index from start whose title sorts after the given one, so an
			// equal title goes after its matches. Returns Count when none does.
			for (int I = start; I < Count; I++) {
				if (this[I].Title.CompareTo(title) > 0) {
					return I;
				}
			}
			return Count;
		}
		
		public void Serialize(XmlWriter w) {
			w.WriteStartElement("Contexts");
			w.WriteStartAttribute("Count");
			w.WriteValue(OriginalList.Count);
			w.WriteEndAttribute();
			// Saves OriginalList rather than the current view, so contexts hidden by a filter are
			// still written.
			foreach (Context context in OriginalList) {
				context.Serialize(w);
			}
			w.WriteEndElement();
		}
		
		public void Deserialize(XmlReader r) {
			// The list is cleared before the element name is checked, so input that doesn't start
			// with Contexts leaves it empty.
			Clear();
			r.MoveToContent();
			if (r.Name != "Contexts") {
				return;
			}
			r.MoveToAttribute("Count");
			// A Count of zero skips past the element and returns without reading children, so
			// CheckIDs does not run.
			if (r.ReadContentAsInt() == 0) {
				r.Read();
				return;
			}
			while (!r.EOF) {
				if (r.MoveToContent() == XmlNodeType.EndElement) {
					if (r.Name == "Contexts") {
						r.Read();
						CheckIDs();
						return;
					}
					else {
						r.Read();
					}
				}
				else if (r.MoveToContent() == XmlNodeType.Element) {
					switch (r.Name) {
						case "Context":
							Context context = Context.Deserialize(r);
							if (context != null) {
								Add(context);
							}
							break;
						default:
							r.Read();
							break;
					}
				}
				else {
					r.Read();
				}
			}
			CheckIDs();
			return;
		}
		
		// If a file is corrupt then two IDs might be the same.
		// This is a rearguard action to deal with this so that the whole file 
		// isn't lost. Also note that some tasks might have duplicate IDs. There's no 
		// general way of dealing with that since we can't tell which duplicate 
		// ID was the one used by the task, so we just leave them be.
		private void CheckIDs() {
			if (OriginalList.Count == 0) {	// No use for this if the list is empty.
				return;
			}
			for (int I = OriginalList.Count - 1; I >= 0; I--) {		// We start from the end because
				// new items are added at the end, so an ID collision is
				// much more likely to happen there.
				Context context = this.OriginalList[I];
				if (context.ID == 0) {
					// A missing ID gets a new negative value from the decremented counter, so each
					// repaired context gets a distinct ID.
					context.ID = --Context.maxOwnID;
				}
				else if (I < OriginalList.Count - 1) {
					int cID = context.ID;
					for (int J = I+1; J < OriginalList.Count; J++) {
						if (cID == OriginalList[J].ID) {
							Remove(context);
							break;
						}
					}
				}
			}
		}
	}
}
