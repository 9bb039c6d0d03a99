/*
 * Holds a named filter string that reports changes for binding and reads and writes itself as a
 * CustomFilter XML element. Setters notify through a PropertyChangedManager that stores the
 * handlers added via PropertyChanged. Deserialize fills Name and Filter up to the closing tag,
 * first converting filters from files older than version 2.
 */
using System;
using System.ComponentModel;
using System.Xml;

namespace EldeTec {
	public class CustomFilter : IComparable, INotifyPropertyChanged {
		private string name;
		private string filter;
		PropertyChangedManager<CustomFilter> propertyChanged;
		
		public string Name {
			get { return name; }
			set {
				name = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Name"));
			}
		}
		public string Filter {
			get { return filter; }
			set {
				filter = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Filter"));
			}
		}
		
		public CustomFilter(string name, string filter) {
			propertyChanged = new PropertyChangedManager<CustomFilter>(this);
			Name = name;
			Filter = filter;
		}
		/// <summary>
		/// The manager must exist before any setter runs, since every setter notifies through it.
		/// </summary>
		public CustomFilter() {
			propertyChanged = new PropertyChangedManager<CustomFilter>(this);
		}
		
		public static CustomFilter Deserialize(XmlReader r) {
			CustomFilter cf = new CustomFilter();
			// Unknown elements and other nodes are passed with Read, so each pass advances until
			// the closing CustomFilter tag or the end of input.
			while (!r.EOF) {
				if (r.MoveToContent() == XmlNodeType.EndElement) {
					if(r.Name == "CustomFilter") {
						r.Read();
						return cf;
					}
					else {
						r.Read();
					}
				}
				else if (r.MoveToContent() == XmlNodeType.Element) {
					switch (r.Name) {
						case "Name":
							cf.Name = r.ReadElementString();
							break;
						case "Filter":
							string f = r.ReadElementString();
							// Files older than version 2 store operators as words. They are
							// converted to the symbol form of later files, then as those are.
							if (App.FileVersion < 2) {
								f = f.Replace(" AND ", FilteredBindingList<Task>.AND);
								cf.Filter = Settings.ConvertInclusionFilter(FromFriendlyFilter(f));
							}
							else {
								cf.Filter = Settings.ConvertInclusionFilter(f);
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
			return cf;
		}
		
		public void Serialize(XmlWriter w) {
			w.WriteStartElement("CustomFilter");
			w.WriteElementString("Name", Name);
			w.WriteElementString("Filter", Filter);
			w.WriteEndElement();
		}
		
		public int CompareTo(object arg) {
			if (arg == null) return 1;
			// Anything that is not a CustomFilter is compared by its ToString text, so a filter
			// can be compared with a plain name; null sorts first.
			if (arg is CustomFilter) return Name.CompareTo(((CustomFilter)arg).Name);
			return Name.CompareTo(arg.ToString());
		}
		
		private static string FromFriendlyFilter(string filter) {
			// The NOT forms are replaced before the plain INCLUDES, because " NOT INCLUDES "
			// contains " INCLUDES " and would otherwise become " NOT | ".
			return filter.Replace(" NOT = ", " ! ").Replace(" NOT < ", " { ").Replace(" NOT > ", " } ").
				Replace(" NOT INCLUDES ", " } ").Replace(" INCLUDES ", " | ");
		}
		
		public event PropertyChangedEventHandler PropertyChanged {
			add { propertyChanged.AddHandler(value); }
			remove { propertyChanged.RemoveHandler(value); }
		}
		public void OnPropertyChanged(PropertyChangedEventArgs e) {
			propertyChanged.NotifyChanged(e);
		}
	}
}
