/*
 * Keeps the projects in a filterable binding list with lookup by title or ID and an insert
 * position for a title-sorted list. It writes them under a Projects element carrying a Count
 * attribute and reads them back, then drops repeated IDs and numbers any project whose ID is 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace EldeTec {
	public class ProjectList : FilteredBindingList<Project> {
		public void Sort() {
			ApplySort("Title", ListSortDirection.Ascending);
		}
		
		/// <summary>
		/// Returns the first match in list order, or null when none matches.
		/// </summary>
		public Project Find(string title) {
			foreach (Project project in this) {
				if (project.Title == title) {
					return project;
				}
			}
			return null;
		}
		
		public Project Find(int id) {
			foreach (Project project in this) {
				if (project.ID == id) {
					return project;
				}
			}
			return null;
		}
		
		// This requires the list to have been sorted by Title!
		public int FindSortedPosition(string title, int start = 0) {
			// Returns the first index whose title sorts after the given one, so with titles A, C,
			// E a search for "C" gives 2, after the equal entry; Count when none is greater.
			for (int I = start; I < Count; I++) {
				if (this[I].Title.CompareTo(title) > 0) {
					return I;
				}
			}
			return Count;
		}
		
		public void Serialize(XmlWriter w) {
			w.WriteStartElement("Projects");
			w.WriteStartAttribute("Count");
			w.WriteValue(OriginalList.Count);
			w.WriteEndAttribute();
			foreach (Project project in OriginalList) {
				project.Serialize(w);
			}
			w.WriteEndElement();
		}
		
		public void Deserialize(XmlReader r) {
			Clear();
			r.MoveToContent();
			if (r.Name != "Projects") {
				return;
			}
			r.MoveToAttribute("Count");
			// A Count of 0 skips reading any Project elements and steps past the Projects element.
			if (r.ReadContentAsInt() == 0) {
				r.Read();
				return;
			}
			while (!r.EOF) {
				if (r.MoveToContent() == XmlNodeType.EndElement) {
					if (r.Name == "Projects") {
						r.Read();
						CheckIDs();
						return;
					}
					r.Read();
				}
				else if (r.MoveToContent() == XmlNodeType.Element) {
					if (r.Name == "Project") {
						Add(Project.Deserialize(r));
					}
					else {
						r.Read();
					}
				}
				else {
					r.Read();
				}
			}
			CheckIDs();
		}
		
		// A corrupt file may repeat an ID: the later project is kept, and a missing ID gets a new
		// local one.
		private void CheckIDs() {
			for (int I = OriginalList.Count - 1; I >= 0; I--) {
				Project project = OriginalList[I];
				if (project.ID == 0) {
					project.ID = --Project.maxOwnID;
				}
				else {
					for (int J = I+1; J < OriginalList.Count; J++) {
						if (project.ID == OriginalList[J].ID) {
							Remove(project);
							break;
						}
					}
				}
			}
		}
	}
}
