/*
 * Keeps custom filters ordered by Name and reads and writes them as a CustomFilters element with a
 * Count attribute. Deserialize clears the list, adds each CustomFilter child and then sorts, which
 * FindSortedPosition relies on.
 */
using System;
using System.Xml;

namespace EldeTec {
	public class CustomFilterList : FilteredBindingList<CustomFilter> {
		public CustomFilter Find(string name) {
			foreach (CustomFilter filter in this) {
				if (filter.Name == name) {
					return filter;
				}
			}
			return null;
		}
		
		public void Serialize(XmlWriter w) {
			w.WriteStartElement("CustomFilters");
			w.WriteStartAttribute("Count");
			w.WriteValue(Count);
			w.WriteEndAttribute();
			foreach (CustomFilter filter in this) {
				filter.Serialize(w);
			}
			w.WriteEndElement();
		}
		
		public void Deserialize(XmlReader r) {
			Clear();
			r.MoveToContent();
			if (r.Name != "CustomFilters") {
				return;
			}
			r.MoveToAttribute("Count");
			// A zero Count means there are no children, so the reader steps past the element and
			// the list stays empty.
			if (r.ReadContentAsInt() == 0) {
				r.Read();
				return;
			}
			while (!r.EOF) {
				if (r.MoveToContent() == XmlNodeType.EndElement) {
					if (r.Name == "CustomFilters") {
						r.Read();
						Sort();
						return;
					}
					else {
						r.Read();
					}
				}
				else if (r.MoveToContent() == XmlNodeType.Element) {
					switch (r.Name) {
						case "CustomFilter":
							CustomFilter filter = CustomFilter.Deserialize(r);
							if (filter != null) Add(filter);
							break;
						default:
							r.Read();
							break;
					}
				}
				else r.Read();
			}
			Sort();
		}
		
		public void Sort() {
			// Straight insertion sort.
			int I, J, K = Count;
			CustomFilter P;
			for (I = 1; I < K; I++) {
				P = this[I];
				// Larger items shift one slot right until P's place is found; equal names keep
				// their order because only CompareTo > 0 moves them.
				for (J = I-1; J >= 0 && this[J].CompareTo(P) > 0; J--) {
					this[J+1] = this[J];
				}
				this[J+1] = P;
			}
		}

		/// <summary>
		/// Gives the first index from start whose Name sorts after name; with names A, C, E and
		/// name C this is 2, and Count if none does.
		/// </summary>
		public int FindSortedPosition(string name, int start = 0) {
			for (int I = start; I < Count; I++) {
				if (this[I].Name.CompareTo(name) > 0) {
					return I;
				}
			}
			return Count;
		}
	}
}
