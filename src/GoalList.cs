using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace EldeTec {
	public class GoalList : FilteredBindingList<Goal> {
		public void Sort() {
			ApplySort("Title", ListSortDirection.Ascending);
		}
		
		public Goal Find(string title) {
			foreach (Goal goal in this) {
				if (goal.Title == title) {
					return goal;
				}
			}
			return null;
		}
		
		public Goal Find(int id) {
			foreach (Goal goal in this) {
				if (goal.ID == id) {
					return goal;
				}
			}
			return null;
		}
		
		/// <summary>
		/// The goals that contribute directly to the given goal.
		/// </summary>
		public List<Goal> Children(Goal parent) {
			return OriginalList.FindAll(goal => goal.ContributesID == parent.ID && goal.ContributesID != 0);
		}
		
		/// <summary>
		/// The goals below the given goal at any depth.
		/// </summary>
		public List<Goal> Contributors(Goal parent) {
			List<Goal> result = new List<Goal>();
			for (int i = -1; i < result.Count; i++) {
				foreach (Goal child in Children(i < 0 ? parent : result[i])) {
					if (child != parent && !result.Contains(child)) {
						result.Add(child);
					}
				}
			}
			return result;
		}
		
		// This requires the list to have been sorted by Title!
		public int FindSortedPosition(string title, int start = 0) {
			for (int I = start; I < Count; I++) {
				if (this[I].Title.CompareTo(title) > 0) {
					return I;
				}
			}
			return Count;
		}
		
		public void Serialize(XmlWriter w) {
			w.WriteStartElement("Goals");
			w.WriteStartAttribute("Count");
			w.WriteValue(OriginalList.Count);
			w.WriteEndAttribute();
			foreach (Goal goal in OriginalList) {
				goal.Serialize(w);
			}
			w.WriteEndElement();
		}
		
		public void Deserialize(XmlReader r) {
			Clear();
			r.MoveToContent();
			if (r.Name != "Goals") {
				return;
			}
			r.MoveToAttribute("Count");
			if (r.ReadContentAsInt() == 0) {
				r.Read();
				return;
			}
			while (!r.EOF) {
				if (r.MoveToContent() == XmlNodeType.EndElement) {
					if (r.Name == "Goals") {
						r.Read();
						CheckIDs();
						return;
					}
					r.Read();
				}
				else if (r.MoveToContent() == XmlNodeType.Element) {
					if (r.Name == "Goal") {
						Add(Goal.Deserialize(r));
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
		
		// A corrupt file may repeat an ID: the later goal is kept, and a missing ID gets a new
		// local one.
		private void CheckIDs() {
			for (int I = OriginalList.Count - 1; I >= 0; I--) {
				Goal goal = OriginalList[I];
				if (goal.ID == 0) {
					goal.ID = --Goal.maxOwnID;
				}
				else {
					for (int J = I+1; J < OriginalList.Count; J++) {
						if (goal.ID == OriginalList[J].ID) {
							Remove(goal);
							break;
						}
					}
				}
			}
		}
	}
}
