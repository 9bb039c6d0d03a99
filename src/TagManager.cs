/*
 * Keeps a master list of tag names, ordered ignoring case, built from the comma-separated tag
 * strings on tasks, plus a selection of tags used to filter tasks. Initialise hooks the task list
 * and sync events, so new or edited tasks feed ParseTags and AddTag. Deleting or renaming a tag
 * edits the master list, the selection and each affected task's tag string through the static
 * string helpers, then raises TagChanged with the tasks it touched. Serialize and Deserialize
 * write and read the master list as XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace EldeTec
{
	public class TagManager
	{
		/// <summary>
		/// AddTag keeps this in ascending order ignoring case, and it refuses a name already
		/// present in any case.
		/// </summary>
		private TagList tags = null;
		public TagList Tags { get { return tags; } }

		public event TagEventHandler TagChanged;

		public bool NotifyChanges { get; set; }

		/// <summary>
		/// A task must carry all of these to pass MatchesSelectedTags; SelectTag adds entries
		/// trimmed.
		/// </summary>
		private TagList selectedTags = null;
		public TagList SelectedTags { get { return selectedTags; } }

		#region "Initialisation"
		public TagManager()
		{
			tags = new TagList();
			selectedTags = new TagList();
		}

		/// <summary>
		/// Must run after App.Tasks exists, because the constructor wires no events; until then
		/// task edits do not reach the tag list. Each call subscribes the handlers again.
		/// </summary>
		public void Initialise()
		{
			App.Tasks.ListChanged += new System.ComponentModel.ListChangedEventHandler(Tasks_ListChanged);
			App.Tasks.AddingNew += new System.ComponentModel.AddingNewEventHandler(Tasks_AddingNew);
			Sync.ToodleSyncManager.SyncComplete += new Sync.ToodleSyncManager.SyncCompleteHandler(ToodleSyncManager_SyncComplete);
			NotifyChanges = true;
		}

		/// <summary>
		/// Reparse tags after a synchronisation
		/// </summary>
		void ToodleSyncManager_SyncComplete(object sender, SyncEventArgs e)
		{
			// Only a sync that altered local data triggers a rebuild; passing true clears the list
			// first, so tags that no task still uses disappear.
			if (e.HasChangedLocalData) ResetTags(true);
		}
		void Tasks_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			// Added and edited tasks are reparsed through NewIndex; deletions and moves leave the
			// tag list alone, so a tag can outlive its last task until ResetTags runs.
			switch (e.ListChangedType)
			{
				case System.ComponentModel.ListChangedType.ItemAdded:
				case System.ComponentModel.ListChangedType.ItemChanged:
					ParseTags(App.Tasks[e.NewIndex].Tag);
					break;
				default:
					break;
			}
		}

		public virtual void OnTagChanged(TagEventArgs e)
		{
			if (TagChanged != null)
			{
				TagChanged(this, e);
			}
		}
		/// <summary>
		/// Parses the new object's tags before it reaches the list, so the later ItemAdded parse
		/// finds them known, and AddTag returns false there without raising TagChanged.
		/// </summary>
		void Tasks_AddingNew(object sender, System.ComponentModel.AddingNewEventArgs e)
		{
			Task task = e.NewObject as Task;
			ParseTags(task.Tag);
		}
		#endregion

		#region Tag lists (Match, Parse, Add, Remove, Make etc)
		/// <summary>
		/// A task matches only when it carries every selected tag, comparing trimmed lower-case
		/// names; e.g. selecting Work and Home against "work, errands" fails on Home.
		/// </summary>
		public bool MatchesSelectedTags(string tagString)
		{
			// If no tags are selected, always match
			if (selectedTags.Count == 0)
				return true;
			// If this task has no tags, then don't match
			if (string.IsNullOrEmpty(tagString))
				return false;

			// Compare the selected tags with the tags for this task.
			string[] list = tagString.Split(',');
			List<string> taskTags = new List<string>();
			foreach (string s in list)
			{
				taskTags.Add(s.Trim().ToLower());
			}
			foreach (string selTag in selectedTags)
			{
				if (!taskTags.Contains(selTag.ToLower()))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Parses a string containing a comma-separated list of tags, and returns an array of strings
		/// </summary>
		public static string[] ParseTagString(string tagString)
		{
			// Gives null rather than an empty array, which IsInTagList tests for.
			if (string.IsNullOrEmpty(tagString)) return null;
			string[] list = tagString.Split(',');
			for(int i = 0; i < list.Length; i++)
			{
				list[i] = list[i].Trim();
			}
			return list;
		}

		/// <summary>
		/// A tag already present, ignoring case, returns tagString unchanged; otherwise the new tag
		/// is appended and the whole array sorted, e.g. "b" into "c, a" gives "a, b, c".
		/// </summary>
		public static string AddTagToString(string tag, string tagString)
		{
			if (string.IsNullOrEmpty(tag)) return tagString;
			string ts = tag.Trim();
			if (string.IsNullOrEmpty(tagString)) return ts;
			string[] tags = ParseTagString(tagString);
			foreach(string aTag in tags)
			{
				if (ts.ToLower() == aTag.ToLower()) return tagString;
			}
			Array.Resize(ref tags, tags.Length + 1);
			tags[tags.Length-1] = ts;
			Array.Sort(tags);
			return MakeTagString(tags);
		}

		/// <summary>
		/// Matches are blanked rather than removed, and MakeTagString skips blanks; "a, B, c" minus
		/// "b" gives "a, c" with the original order kept.
		/// </summary>
		public static string RemoveTagFromString(string tag, string tagString)
		{
			if (string.IsNullOrEmpty(tag)) return tagString;
			if (string.IsNullOrEmpty(tagString)) return tagString;
			string[] tags = ParseTagString(tagString);
			for(int i = 0; i < tags.Length; i++)
			{
				if (tag.ToLower() == tags[i].ToLower())
				{
					tags[i] = string.Empty;
				}
			}
			return MakeTagString(tags);
		}
		/// <summary>
		/// E.g. renaming "a" to "c" in "a, b, c" blanks the existing "c", writes "c" into the first
		/// slot, sorts to "", "b", "c" and yields "b, c".
		/// </summary>
		public static string RenameTagInString(string tag, string tagString, string newTag)
		{
			if (string.IsNullOrEmpty(tag)) return tagString;
			if (string.IsNullOrEmpty(tagString)) return tagString;
			string[] tags = ParseTagString(tagString);
			for (int i = 0; i < tags.Length; i++)
			{
				if (tag.ToLower() == tags[i].ToLower())
				{
					tags[i] = newTag;
				}
				// A tag that the string already carries under the new name is kept once.
				else if (newTag.ToLower() == tags[i].ToLower())
				{
					tags[i] = string.Empty;
				}
			}
			Array.Sort(tags);
			return MakeTagString(tags);
		}

		/// <summary>
		/// The separator depends on count, not position, so skipped blanks leave no stray commas;
		/// an all-blank array gives the empty string.
		/// </summary>
		public static string MakeTagString(string[] tags)
		{
			StringBuilder sb = new StringBuilder();
			int count = 0;
			foreach (string s in tags)
			{
				if (!string.IsNullOrEmpty(s))
				{
					if (++count > 1) sb.Append(", ");
					sb.Append(s);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Parses without per-tag events and raises one "Reset" instead; with clear false, tags are
		/// only ever added.
		/// </summary>
		public void ResetTags(bool clear)
		{
			if (clear) tags.Clear();
			foreach (Task task in App.Tasks.OriginalList)
			{
				ParseTags(task.Tag, false);
			}
			OnTagChanged(new TagEventArgs("Reset", null, null, null));
		}

		/// <summary>
		/// Parses a string and adds all the tags it finds. Raises TagChanged for each added tag when notify is true
		/// </summary>
		public void ParseTags(string tagString, bool notify = true)
		{
			if (string.IsNullOrEmpty(tagString)) return;
			string[] strings = tagString.Split(',');
			foreach(string s in strings)
			{
				string ts = s.Trim();
				// An empty entry, as a doubled or trailing comma leaves, is no tag.
				if (ts.Length > 0)
					AddTag(ts, notify);
			}
		}

		/// <summary>
		/// The first entry not less than tag decides: equal means known, so it returns false and
		/// keeps the stored spelling; greater means insert before it. E.g. "Home" into [garden,
		/// work] is inserted at index 1. Running off the end appends.
		/// </summary>
		public bool AddTag(string tag, bool notify = true)
		{
			for (int i = 0; i < tags.Count; i++)
			{
				int compare = string.Compare(tags[i], tag, true);
				if (compare >= 0)
				{
					if (compare != 0)
					{
						tags.Insert(i, tag);
						if (notify) OnTagChanged(new TagEventArgs("Added", null, tag));
						return true;
					}
					else
						return false;
				}
			}
			tags.Add(tag);
			if (notify) OnTagChanged(new TagEventArgs("Added", null, tag));
			return true;
		}

		/// <summary>
		/// Finds the stored spelling first, because the selection and the tasks are edited with it;
		/// an unknown tag returns before any event.
		/// </summary>
		public void DeleteTag(string tag)
		{
			string t = null;
			for (int i = 0; i < tags.Count; i++)
			{
				if (string.Compare(tags[i], tag, true) == 0)
				{
					t = tags[i];
					tags.RemoveAt(i);
					break;
				}
			}

			if (string.IsNullOrEmpty(t))
				return;

			selectedTags.Remove(t);

			// Each task holding the tag loses it, and the task is collected for the "Deleted"
			// event.
			List<Task> changedTasks = new List<Task>();
			for (int i = 0; i < App.Tasks.OriginalList.Count; i++)
			{
				Task task = App.Tasks.OriginalList[i];
				if (IsInTagList(t, task.Tag))
				{
					task.Tag = RemoveTagFromString(t, task.Tag);
					changedTasks.Add(task);
				}
			}
			OnTagChanged(new TagEventArgs("Deleted", t, null, changedTasks.ToArray()));
		}

		/// <summary>
		/// The entry is overwritten in place, then moved so the order holds; an unknown tag changes
		/// nothing and raises no event.
		/// </summary>
		public void RenameTag(string tag, string newTag)
		{
			// Find the tag in tags
			string oldTag = string.Empty;
			int oldIndex = 0;
			for (int i = 0; i < tags.Count; i++)
			{
				if (string.Compare(tags[i], tag, true) == 0)
				{
					oldIndex = i;
					oldTag = tags[i];
					tags[i] = newTag;
					break;
				}
			}

			if (string.IsNullOrEmpty(oldTag))
				return;

			// Keep them in order
			int newIndex = tags.Count - 1;
			for (int i = 0; i < tags.Count; i++)
			{
				// The search still sees the renamed entry itself; an equal compare at its own slot
				// is skipped so it does not pick that slot.
				int compare = string.Compare(tags[i], newTag, true);
				if (compare >= 0)
				{
					if (compare != 0)
					{
						// Index i still counts the renamed entry at oldIndex, so past it the
						// target shifts down by one. E.g. renaming a to "cc" in [a, b, c, d] stops
						// at d, i = 3, giving newIndex 2.
						newIndex = i > oldIndex ? i - 1 : i;
						break;
					}
					else if (i != oldIndex)
					{
						// The new name is already known: the two tags merge into that entry.
						tags.RemoveAt(oldIndex);
						// After removal the indexes match, so no move follows and the existing
						// entry keeps its spelling.
						newIndex = oldIndex;
						break;
					}
				}				
			}
			if (oldIndex != newIndex) tags.MoveItem(oldIndex, newIndex);

			// Edit the task filter
			for (int i = 0; i < selectedTags.Count; i++)
			{
				if (string.Compare(selectedTags[i], tag, true) == 0)
				{
					selectedTags[i] = newTag;
					break;
				}
			}

			// Update any tasks that use it
			List<Task> changedTasks = new List<Task>();
			// Tasks are matched by the stored spelling, and each task changed goes into the
			// "Renamed" event.
			for (int i = 0; i < App.Tasks.OriginalList.Count; i++)
			{
				Task task = App.Tasks.OriginalList[i];
				if (IsInTagList(oldTag, task.Tag))
				{
					task.Tag = RenameTagInString(oldTag, task.Tag, newTag);
					changedTasks.Add(task);
				}
			}
			OnTagChanged(new TagEventArgs("Renamed", oldTag, newTag, changedTasks.ToArray()));
		}

		public void SelectTag(string tag)
		{
			selectedTags.Add(tag.Trim());
		}

		public void SelectNone()
		{
			selectedTags.Clear();
		}

		/// <summary>
		/// Whole-tag match ignoring case, so "work" is not found in "homework"; an empty list gives
		/// false.
		/// </summary>
		public static bool IsInTagList(string tag, string tagList)
		{
			string[] tags = ParseTagString(tagList);
			if (tags == null)
				return false;
			foreach(string t in tags)
			{
				if (tag.ToLower() == t.ToLower()) return true;
			}
			return false;
		}

		public bool IsKnownTag(string tag)
		{
			foreach (string s in Tags)
			{
				if (string.Compare(s, tag, true) == 0)
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region "Save and Load Tags"
		/// <summary>
		/// Writes a Count attribute first; Deserialize reads it to detect an empty list without
		/// scanning children.
		/// </summary>
		public void Serialize(XmlWriter w)
		{
			w.WriteStartElement("Tags");
			w.WriteStartAttribute("Count");
			w.WriteValue(tags.Count);
			w.WriteEndAttribute();
			foreach(string tag in tags)
			{
				w.WriteElementString("Tag", tag);
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// If the reader is not at a Tags element, it returns with the list cleared and the reader
		/// not advanced.
		/// </summary>
		public void Deserialize(XmlReader r)
		{
			tags.Clear();
			r.MoveToContent();
			if (r.Name != "Tags") return;
			r.MoveToAttribute("Count");
			// A zero count means no Tag children, so the reader just steps past the element.
			if (r.ReadContentAsInt() == 0)
			{
				r.Read();
				return;
			}
			while (!r.EOF)
			{
				// Reads children until the Tags end element, which is consumed so the caller
				// resumes after it; other nodes are skipped one read at a time.
				switch (r.MoveToContent())
				{
					case XmlNodeType.EndElement:
						if (r.Name == "Tags")
						{
							r.Read();
							return;
						}
						r.Read();
						break;
					case XmlNodeType.Element:
						switch (r.Name)
						{
							case "Tag":
								string tn = r.ReadElementString();
								// "None" and "No Tag" are dropped; AddTag with default notify
								// raises "Added" for each loaded tag and puts unordered input into
								// order.
								if (tn != "None" && tn != "No Tag") AddTag(tn);
								break;
							default:
								r.Read();
								break;
						}
						break;
					default:
						r.Read();
						break;
				}
			}
		}
		#endregion
	}
}
