/*
 * Builds a tree of task filters and turns the selected node into a filter string. The tree holds
 * fixed views, projects or folders, contexts, goals, tags, start and due ranges, priorities,
 * statuses and saved custom filters. A selection reaches ApplyFilter through OnAfterSelect;
 * ApplyFilter sends a real-date filter in the FilterChanged event and saves the relative-date form
 * and the selected root and child labels in App.Settings, which FindNodeByName uses to restore the
 * selection after each rebuild. The Refresh methods rebuild one branch from the App lists, and the
 * ListChanged handlers patch single nodes by index. Menus, F2, label editing and drag and drop
 * edit the underlying objects, and RefreshNodeCounts recounts every node on a BackgroundWorker,
 * using static flags that all instances share so only one count runs at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using EldeTec.Forms;
using EldeTec.Properties;
using EldeTec.Sync;

namespace EldeTec {
	/// <summary>
	/// Tree of task filters: views, projects, contexts, goals, tags, dates, priority and status.
	/// </summary>
	public class FilterTreeView : MyTreeView {
		/// <summary>
		/// When false, the project branch is labelled Folders and uses image 12 instead of 2;
		/// CalcFilterForNode, the context menu and the dialogs also choose their wording from it.
		/// </summary>
		protected bool useProjects = true;
		/// <summary>
		/// Set from App.Projects in SetContents; RefreshProjects lists its non-archived entries,
		/// and renames, duplicate checks and deletes act on it.
		/// </summary>
		protected ProjectList projects;
		/// <summary>
		/// The flat goal layout and the duplicate-title checks read this list, while the hierarchy
		/// layout in RefreshGoals reads App.Goals directly.
		/// </summary>
		private GoalList goals;
		private ContextList contexts;
		/// <summary>
		/// True nests goals under the goal named by their ContributesID; false groups them under
		/// three level nodes. Filters, drops, new-goal levels and click handling all branch on it.
		/// </summary>
		private bool useGoalHierarchy;

		/// <summary>
		/// The Goals root. It stays null until SetContents creates it, and RefreshGoals and the
		/// UseGoalHierarchy setter leave the goal branch alone while it is null.
		/// </summary>
		protected TreeNode goalTree;
		/// <summary>
		/// The level group nodes are built only by the flat layout; after a switch to the hierarchy
		/// these fields still point at the detached nodes of the last flat build, or are null if
		/// none was built.
		/// </summary>
		protected TreeNode lifetimeGoalTree;
		protected TreeNode longtermGoalTree;
		protected TreeNode shorttermGoalTree;
		/// <summary>
		/// Root of the projects or folders; its first child is always noProjectNode, both after
		/// SetContents and after RefreshProjects.
		/// </summary>
		protected TreeNode projectTree;
		private TreeNode contextTree;
		private TreeNode dueTree;
		private TreeNode startTree;
		private TreeNode priorityTree;
		private TreeNode statusTree;
		private TreeNode tagTree;
		/// <summary>
		/// Root of My Filters. Unlike the other list branches it has no trailing null node, so each
		/// child index equals the filter's index in App.CustomFilters.
		/// </summary>
		protected TreeNode customTree;
		/// <summary>
		/// Node under the pointer at the last mouse-down, or null when the press hit no node; the
		/// context menu commands act on it, while the menu itself is built from SelectedNode.
		/// </summary>
		protected TreeNode activeNode;
		private TreeNode completedNode;
		private TreeNode negNode;
		protected TreeNode noProjectNode;
		private TreeNode editingNode;
		/// <summary>
		/// Set by the Rename commands and cleared in OnAfterLabelEdit, which ignores any edit it
		/// did not start; while set, a second rename and all the Can properties are refused.
		/// </summary>
		protected bool isEditing;
		/// <summary>
		/// The full label, count suffix included, saved before a rename strips the count; it is
		/// written back when the edit is blank or rejected.
		/// </summary>
		protected string originalText;
		/// <summary>
		/// True while a drag hovers over a valid target. OnDragOver moves the selection to that
		/// node, and OnAfterSelect must not apply a filter for those hover selections.
		/// </summary>
		protected bool isDragging;
		/// <summary>
		/// Selection saved when a drag enters; it is restored when the drag leaves or after a task
		/// drop.
		/// </summary>
		protected TreeNode dragSavedSelection;
		
		/// <summary>
		/// SetContents sets the three show flags from App.Settings through these fields rather than
		/// the properties, so loading them does not call ApplyFilter in the middle of a build.
		/// </summary>
		private bool showComplete;
		private bool showNegative;
		private bool showFutureStarts;
		private Rectangle beforeEditNodeBounds;
		
		/// <summary>
		/// Raised through OnFilterChanged with a filter that uses real dates, after ApplyFilter or
		/// a finished rename.
		/// </summary>
		public event FilterChangedEventHandler FilterChanged;
		
		#region Properties
		
		public ProjectList Projects {
			get { return projects; }
			set { projects = value; }
		}
		
		public GoalList Goals {
			get { return goals; }
			set { goals = value; }
		}
		
		public ContextList Contexts {
			get { return contexts; }
			set { contexts = value; }
		}
		
		public bool UseProjects {
			get { return useProjects; }
			set {
				useProjects = value;
				// projectTree is null before SetContents has run; the value is still stored, and
				// SetContents chooses the label and icon from it when it creates the node.
				if (projectTree != null) {
					if (useProjects) {
						projectTree.Text = "Projects";
						projectTree.ImageIndex = 2;
						projectTree.SelectedImageIndex = 2;
					} else {
						projectTree.Text = "Folders";
						projectTree.ImageIndex = 12;
						projectTree.SelectedImageIndex = 12;
					}
				}
			}
		}

		public bool UseGoalHierarchy {
			get { return useGoalHierarchy; }
			set {
				// Whether a goal was selected is read before the rebuild, because RefreshGoals
				// clears the goal nodes; the selection then moves to the first child of Goals.
				bool wasSelected = (SelectedNode != null && SelectedNode.Tag is Goal);
				
				useGoalHierarchy = value;
				if (goalTree != null) {
					RefreshGoals();
					if (wasSelected && goalTree.Nodes.Count > 0) {
						SelectedNode = goalTree.Nodes[0];
					}
					
					// setting the grouping shouldn't change the filter,
					// so we don't need to update the filter data
					RefreshNodeCounts();
				}
			}
		}
		
		/// <summary>
		/// Set by OnFilterChanged. Until it is set, FilterDisplayString shows only the show-flag
		/// terms and leaves out the selected node's name.
		/// </summary>
		public bool IsActive { get; set; }
		
		/// <summary>
		/// Use to block the selection event when formatting the tree
		/// </summary>
		public bool IgnoreSelectionEvents { get; set; }
		
		/// <summary>
		/// When unchecked, only incomplete tasks will be included in the filter
		/// </summary>
		public bool ShowComplete {
			get { return showComplete; }
			set {
				showComplete = value;
				// Changing any show flag applies the current selection's filter again at once,
				// which raises FilterChanged and stores the selection in App.Settings.
				ApplyFilter();
			}
		}
		
		/// <summary>
		/// When unchecked, tasks of priority Negative will not be included.
		/// </summary>
		public bool ShowNegative {
			get { return showNegative; }
			set {
				showNegative = value;
				ApplyFilter();
			}
		}
		
		/// <summary>
		/// When unchecked, only tasks with no future start date or no start date will be included.
		/// </summary>
		public bool ShowFutureStarts {
			get { return showFutureStarts; }
			set {
				showFutureStarts = value;
				ApplyFilter();
			}
		}
		
		/// <summary>
		/// Returns the Goal type of the currently selected Goals node
		/// </summary>
		public GoalType GoalTypeSelected {
			get {
				if (SelectedNode != null) {
					// The node itself is checked first, then its parent, so a level group or a
					// goal directly under one gives a level; a goal nested deeper, or any goal in
					// the hierarchy layout, gives None.
					if (SelectedNode == lifetimeGoalTree) return GoalType.Lifetime;
					else if (SelectedNode == longtermGoalTree) return GoalType.LongTerm;
					else if (SelectedNode == shorttermGoalTree) return GoalType.ShortTerm;
					else if (SelectedNode.Parent != null) {
						if (SelectedNode.Parent == lifetimeGoalTree) return GoalType.Lifetime;
						else if (SelectedNode.Parent == longtermGoalTree) return GoalType.LongTerm;
						else if (SelectedNode.Parent == shorttermGoalTree) return GoalType.ShortTerm;
					}
				}
				return GoalType.None;
			}
		}
		
		/// <summary>
		/// The string that is to be displayed in the list filter control
		/// </summary>
		public virtual string FilterDisplayString {
			get {
				// Builds a comma list of the selected name plus one 'not ...' term for each show
				// flag that is off, then cuts the final ', '. Example: High under Priority,
				// ShowComplete off, ShowNegative off; the Priority case blanks the negative term,
				// giving 'High, ' + 'not Completed, ', which ends as 'High, not Completed'.
				StringBuilder filter = new StringBuilder();
				string completeVal = showComplete ? "" : "not Completed, ";
				string negativeVal = showNegative ? "" : "not Negative, ";
				string futureVal = showFutureStarts ? "" : "not Future, ";

				if (IsActive) {
					if (SelectedNode != null) {
						string textName = FilterTreeView.RemoveCountFromText(SelectedNode.Text);
						// Root nodes: group headers with children and All Tasks add no name, and
						// Completed replaces the 'not Completed' term instead of adding its own
						// name.
						if (SelectedNode.Parent == null) {
							if (SelectedNode.Nodes.Count == 0 && textName != "All Tasks") {
								if (textName == "Completed") {
									completeVal = "Completed, ";
								} else {
									filter.Append(textName);
									filter.Append(", ");
								}
							}
						} else {
							string parentName = FilterTreeView.RemoveCountFromText(SelectedNode.Parent.Text);
							// A child's name is always added. The parent decides only which
							// show-flag terms the selection already covers, and Due by children
							// other than Overdue and Undated read as 'by 1 Week' and the like.
							switch (parentName) {
								case "Priority":
									negativeVal = "";
									break;
								case "Start by":
									futureVal = "";
									break;
								case "Due by":
									if (textName != "Overdue" && textName != "Undated")
										filter.Append("by ");
									break;
								// These are plain substring tests on the saved filter text, so any
								// mention of negative priority, completion or a Start term drops
								// the matching 'not ...' term.
								case "My Filters":
									CustomFilter filt = SelectedNode.Tag as CustomFilter;
									if (filt != null) {	
										if (filt.Filter.Contains("Priority = Negative"))
											negativeVal = "";
										if (filt.Filter.Contains("Completed = true"))
											completeVal = "";
										if (filt.Filter.Contains("Start"))
											futureVal = "";
									}
									break;
							}
							
							filter.Append(textName);
							filter.Append(", ");
						}
					}
				}
				
				filter.Append(negativeVal);
				filter.Append(completeVal);
				filter.Append(futureVal);
				// With all three flags on and no name added the builder is empty, and the guard
				// skips the cut, so an empty string is returned.
				if (filter.Length > 2)
					filter.Remove(filter.Length - 2, 2);
				return filter.ToString();
			}
		}
		#endregion
		
		#region Constructors
		/// <summary>
		/// Text is owner-drawn in OnDrawNode and the plus/minus glyphs are hidden; OnNodeMouseClick
		/// expands and collapses nodes on click instead.
		/// </summary>
		public FilterTreeView() {
			SetStyle(ControlStyles.AllPaintingInWmPaint |
			        ControlStyles.OptimizedDoubleBuffer, true);
			
			DrawMode = TreeViewDrawMode.OwnerDrawText;
			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;
			ShowPlusMinus = false;

			// One ContextMenuStrip is reused: its items are rebuilt from the selected node on
			// every Opening and dispatched by their text in ItemClicked.
			ContextMenuStrip = new ContextMenuStrip();
			ContextMenuStrip.Opening += ContextMenuStrip_Opening;
			ContextMenuStrip.ItemClicked += ContextMenuStrip_ItemClicked;
			
			// The sync events are static, so every instance subscribes; tag change notifications
			// are switched off for the duration of a sync.
			ToodleSyncManager.SyncStarting += ToodleSyncManager_SyncStarting;
			ToodleSyncManager.SyncComplete += new ToodleSyncManager.SyncCompleteHandler(ToodleSyncManager_SyncComplete);
		}
		#endregion

		/// <summary>
		/// Fires the FilterChanged event.
		/// </summary>
		public void OnFilterChanged(Object sender, FilterChangedEventArgs e) {
			// The view is marked active before listeners are notified, so FilterDisplayString
			// includes the selected name from the first filter change on.
			IsActive = true;
			if (FilterChanged != null) {
				FilterChanged(sender, e);
			}
		}

		#region Event Responders
		/// <summary>
		/// Any change to the project list, of any kind, rebuilds the whole project branch instead
		/// of patching one node.
		/// </summary>
		protected void Projects_ListChanged(object sender, ListChangedEventArgs e) {
			RefreshProjects();
		}
		
		void ToodleSyncManager_SyncStarting(object sender, EventArgs e) {
			App.TagManager.NotifyChanges = false;
		}

		void ToodleSyncManager_SyncComplete(object sender, SyncEventArgs e) {
			App.TagManager.NotifyChanges = true;
			// update changes
			if (Visible && e.HasChangedLocalData) {
				SelectedNode = FindNodeByName(App.Settings.MainFilter, App.Settings.SubFilter);
				RefreshNodeCounts();
			}
		}
		
		#endregion

		/// <summary>
		/// Row height is 120% of the font height plus 5 pixels in integer math: a 15-pixel font
		/// gives 15*12/10 + 5 = 23.
		/// </summary>
		private void SetItemHeights() {
			ItemHeight = FontHeight * 12/10 + 5;
		}
		
		private void SetImageLists() {
			
			// Icons are 80% of the font height, so a 15-pixel font gives 12-pixel icons. Every
			// ImageIndex in this class is a position in this list, so a new image must be appended
			// at the end to keep those indexes valid.
			int iconSize = (FontHeight * 80) / 100;
			ImageList il = new ImageList();
			il.ColorDepth = ColorDepth.Depth32Bit;
			il.ImageSize = new Size(iconSize, iconSize);
			il.Images.Add(Resources.Forward_256); // 0
			il.Images.Add(Resources.Home_256);	// 1 All Tasks
			il.Images.Add(Resources.Digger_256);	// 2 Projects
			il.Images.Add(Resources.Location_256);	// 3 Contexts
			il.Images.Add(Resources.Calendar_256);	// 4 Due
			il.Images.Add(Resources.High_Priority_256);	// 5 Priority
			il.Images.Add(Resources.Temperature_256);	// 6 Status (Temperature)
			il.Images.Add(Resources.RadioActive_256);	// 7 Hotlist
			il.Images.Add(Resources.Star_Filled_256);	// 8 Starred
			il.Images.Add(Resources.Arrow_256);	// 9 Next Action
			il.Images.Add(Resources.Checked_Checkbox_256);	// 10 Completed
			il.Images.Add(Resources.Tag_256);	// 11 Tags
			il.Images.Add(Resources.Folder_256);	// 12 Folders
			il.Images.Add(Resources.Heart_256);	// 13 My Filters
			il.Images.Add(Resources.Goal_256);	// 14 Goals
			il.Images.Add(Resources.DoubleRight_256);	// 15 Goals Hierarchy
			ImageList = il;
		}

		#region Common functions
		/// <summary>
		/// Fills the filter tree with all structures.
		/// </summary>
		public virtual void SetContents() {
			// Rebuilds every branch from scratch inside one BeginUpdate/EndUpdate pair. The root
			// order matters: FindNodeByName falls back to Nodes[0], so All Tasks must stay first.
			BeginUpdate();
			Nodes.Clear();
			
			// just to make sure we're all synced up
			this.Projects = App.Projects;
			this.Contexts = App.Contexts;
			this.Goals = App.Goals;
			this.UseProjects = App.Settings.UseProjects;
			showComplete = App.Settings.ShowComplete;
			showNegative = App.Settings.ShowNegative;
			showFutureStarts = App.Settings.ShowFutureStarts;
			// Set through the property. On the first call goalTree is still null, so the setter
			// only stores the value, and the goal branch is built further down by RefreshGoals.
			UseGoalHierarchy = App.Settings.UseGoalHierarchy;
			
			SetImageLists();
			SetItemHeights();
			
			// These roots are views rather than groups. They have no children, so
			// MakeDataArrayForNode gives each of them a count suffix.
			TreeNode node = Nodes.Add("All Tasks");
			node.ImageIndex = 1;
			node.SelectedImageIndex = 1;
			node = Nodes.Add("Hotlist");
			node.ImageIndex = 7;
			node.SelectedImageIndex = 7;
			node = Nodes.Add("Today");
			node.ImageIndex = 4;
			node.SelectedImageIndex = 4;
			node = Nodes.Add("Starred");
			node.ImageIndex = 8;
			node.SelectedImageIndex = 8;
			node = Nodes.Add("Next Action");
			node.ImageIndex = 9;
			node.SelectedImageIndex = 9;
			node = Nodes.Add("Completed");
			node.ImageIndex = 10;
			node.SelectedImageIndex = 10;
			completedNode = node;
			node = Nodes.Add("My Filters");
			node.ImageIndex = 13;
			node.SelectedImageIndex = 13;
			customTree = node;
			// Each group's expanded state comes from settings here, and OnNodeMouseClick writes it
			// back.
			if (App.Settings.CustomExpanded) customTree.Expand(); else customTree.Collapse();
			
			projectTree = Nodes.Add(useProjects? "Projects" : "Folders");
			projectTree.ImageIndex = useProjects ? 2 : 12;
			projectTree.SelectedImageIndex = useProjects? 2 : 12;
			if (App.Settings.ProjectsExpanded) projectTree.Expand(); else projectTree.Collapse();
			
			contextTree = Nodes.Add("Contexts");
			contextTree.ImageIndex = 3;
			contextTree.SelectedImageIndex = 3;
			if (App.Settings.ContextsExpanded) contextTree.Expand(); else contextTree.Collapse();
			
			// Goals gets no expand call here; RefreshGoals sets its state from settings once its
			// children exist.
			goalTree = Nodes.Add("Goals");
			goalTree.ImageIndex = 14;
			goalTree.SelectedImageIndex = 14;
			
			tagTree = Nodes.Add("Tags");
			tagTree.ImageIndex = 11;
			tagTree.SelectedImageIndex = 11;
			if (App.Settings.TagsExpanded) tagTree.Expand(); else tagTree.Collapse();
			
			startTree = Nodes.Add("Start by");
			startTree.ImageIndex = 4;
			startTree.SelectedImageIndex = 4;
			if (App.Settings.StartExpanded) startTree.Expand(); else startTree.Collapse();
			
			dueTree = Nodes.Add("Due by");
			dueTree.ImageIndex = 4;
			dueTree.SelectedImageIndex = 4;
			if (App.Settings.DueExpanded) dueTree.Expand(); else dueTree.Collapse();
			
			priorityTree = Nodes.Add("Priority");
			priorityTree.ImageIndex = 5;
			priorityTree.SelectedImageIndex = 5;
			if (App.Settings.PriorityExpanded) priorityTree.Expand(); else priorityTree.Collapse();
			
			statusTree = Nodes.Add("Status");
			statusTree.ImageIndex = 6;
			statusTree.SelectedImageIndex = 6;
			if (App.Settings.StatusExpanded) statusTree.Expand(); else statusTree.Collapse();
			
			// my filters
			foreach (CustomFilter cf in App.CustomFilters) {
				node = customTree.Nodes.Add(cf.Name);
				node.Tag = cf;
			}
			// The null project is always the first project child, and No Context and No Tag are
			// always the last child of their branch; the context and tag ListChanged handlers rely
			// on that to map list indexes to node indexes.
			noProjectNode = projectTree.Nodes.Add(Project.NullProject.ToStringWithTaskCounts());
			noProjectNode.Tag = Project.NullProject;
			
			// project/folders
			foreach (Project proj in projects) {
				// Archived projects get no node; RefreshProjects uses the same rule.
				if (!proj.Archived) {
					node = projectTree.Nodes.Add(proj.ToStringWithTaskCounts());
					node.Tag = proj;
				}
			}
			
			// contexts
			foreach (Context con in contexts) {
				node = contextTree.Nodes.Add(con.Title);
				node.Tag = con;
			}
			node = contextTree.Nodes.Add("No Context");
			node.Tag = Context.NullContext;
			
			// goals
			RefreshGoals();
						
			// tags
			foreach (string tag in App.TagManager.Tags) {
				node = tagTree.Nodes.Add(tag);
				// Tag nodes carry the marker string 'Tag' and the null node the string 'No Tag';
				// the menus, F2, drops and filters tell them apart by this value.
				node.Tag = "Tag";
			}
			node = tagTree.Nodes.Add("No Tag");
			node.Tag = "No Tag";
			App.TagManager.TagChanged += TagManager_TagChanged;
			
			// start
			startTree.Nodes.Add("Past");
			startTree.Nodes.Add("Today");
			startTree.Nodes.Add("Tomorrow");
			startTree.Nodes.Add("1 Week");
			startTree.Nodes.Add("1 Month");
			startTree.Nodes.Add("3 Months");
			startTree.Nodes.Add("1 Year");
			startTree.Nodes.Add("Undated");
			
			// due
			dueTree.Nodes.Add("Overdue");
			dueTree.Nodes.Add("Today");
			dueTree.Nodes.Add("Tomorrow");
			dueTree.Nodes.Add("1 Week");
			dueTree.Nodes.Add("1 Month");
			dueTree.Nodes.Add("3 Months");
			dueTree.Nodes.Add("1 Year");
			dueTree.Nodes.Add("Undated");
			
			// priority
			priorityTree.Nodes.Add("Top");
			priorityTree.Nodes.Add("High");
			priorityTree.Nodes.Add("Medium");
			priorityTree.Nodes.Add("Low");
			negNode = priorityTree.Nodes.Add("Negative");
			
			// status
			statusTree.Nodes.Add("Next Action");
			statusTree.Nodes.Add("Active");
			statusTree.Nodes.Add("Planning");
			statusTree.Nodes.Add("Delegated");
			statusTree.Nodes.Add("Waiting");
			statusTree.Nodes.Add("Hold");
			statusTree.Nodes.Add("Postponed");
			statusTree.Nodes.Add("Someday");
			statusTree.Nodes.Add("Canceled");
			statusTree.Nodes.Add("Reference");
			statusTree.Nodes.Add("No Status");
									
			// Restores the selection saved by ApplyFilter; a label that no longer exists falls
			// back to All Tasks.
			SelectedNode = FindNodeByName(App.Settings.MainFilter, App.Settings.SubFilter);

			App.Projects.ListChanged += new ListChangedEventHandler(Projects_ListChanged);
			App.Contexts.ListChanged += new ListChangedEventHandler(Contexts_ListChanged);
			App.TagManager.Tags.ListChanged += new ListChangedEventHandler(Tags_ListChanged);
			App.CustomFilters.ListChanged += new ListChangedEventHandler(CustomFilters_ListChanged);
			App.Goals.ListChanged += new ListChangedEventHandler(Goals_ListChanged);
			// The counts are only started here; they arrive later from the background worker.
			RefreshNodeCounts();
			EndUpdate();
		}

		void Goals_ListChanged(object sender, ListChangedEventArgs e) {
			// Not sweating the small stuff; this can take a long time and list changes are rare
			RefreshGoals();
		}

		void Tags_ListChanged(object sender, ListChangedEventArgs e) {
			// A reset is always handled; other events whose index is outside the current tag nodes
			// are ignored.
			if (e.ListChangedType == ListChangedType.Reset || e.NewIndex >= 0 && e.NewIndex < tagTree.Nodes.Count) {
				string tagName;
				TreeNode node;
				
				switch (e.ListChangedType) {
					// List indexes map directly to node indexes because every tag has a node and
					// No Tag comes last, so an added tag is inserted at its list position.
					case ListChangedType.ItemAdded:
						tagName = App.TagManager.Tags[e.NewIndex];
						TreeNode addNode = tagTree.Nodes.Insert(e.NewIndex, tagName);
						addNode.Tag = "Tag";
						break;
					case ListChangedType.ItemDeleted:
						// the node may have been removed already
						tagTree.Nodes[e.NewIndex].Remove();
						break;
					// After a rename the list may have been resorted: the node's current label is
					// searched for in the tag list and the node moved to the index found, and a
					// label not found leaves the node where it is.
					case ListChangedType.ItemChanged:
						tagName = tagTree.Nodes[e.NewIndex].Text;
						int pos = App.TagManager.Tags.Find(tagName);
						if (pos >= 0) {
							node = tagTree.Nodes[e.NewIndex];
							tagTree.Nodes.Remove(node);
							tagTree.Nodes.Insert(pos, node);
						}
						break;
					// A move takes the node from the old index and reinserts it at the new one,
					// leaving the order of the other nodes unchanged.
					case ListChangedType.ItemMoved:
						node = tagTree.Nodes[e.OldIndex];
						tagTree.Nodes.Remove(node);
						tagTree.Nodes.Insert(e.NewIndex, node);
						break;
					case ListChangedType.Reset:
						RefreshTags();
						break;
				}
			}
		}
		
		protected void CustomFilters_ListChanged(object sender, ListChangedEventArgs e) {
			// Same index mapping as the tag handler; My Filters has no trailing null node, so here
			// node and list indexes match for every entry.
			if (e.ListChangedType == ListChangedType.Reset || e.NewIndex >= 0 && e.NewIndex <=customTree.Nodes.Count) {
				CustomFilter fi;
				TreeNode node;
				
				switch (e.ListChangedType) {
					case ListChangedType.ItemAdded:
						fi = App.CustomFilters[e.NewIndex];
						TreeNode addNode = customTree.Nodes.Insert(e.NewIndex, fi.Name);
						addNode.Tag = fi;
						break;
					case ListChangedType.ItemDeleted:
						// the node may have been removed already
						customTree.Nodes[e.NewIndex].Remove();
						break;
					// The node's Tag holds its CustomFilter, so the new name is read from it and
					// the node moved to the filter's current index in App.CustomFilters; IndexOf
					// returns -1 for a filter no longer in the list, and then the node stays in
					// place.
					case ListChangedType.ItemChanged:
						fi = customTree.Nodes[e.NewIndex].Tag as CustomFilter;
						customTree.Nodes[e.NewIndex].Text = fi.Name;
						int pos = App.CustomFilters.IndexOf(fi);
						if (pos >= 0) {
							node = customTree.Nodes[e.NewIndex];
							customTree.Nodes.Remove(node);
							customTree.Nodes.Insert(pos, node);
						}
						break;
					case ListChangedType.ItemMoved:
						node = customTree.Nodes[e.OldIndex];
						customTree.Nodes.Remove(node);
						customTree.Nodes.Insert(e.NewIndex, node);
						break;
					case ListChangedType.Reset:
						RefreshCustomFilters();
						break;
				}
			}
		}

		void Contexts_ListChanged(object sender, ListChangedEventArgs e) {
			if (e.ListChangedType == ListChangedType.Reset || e.NewIndex >= 0 && e.NewIndex < contextTree.Nodes.Count) {
				Context con;
				TreeNode node;
				switch (e.ListChangedType) {
					case ListChangedType.ItemAdded:
						con = App.Contexts[e.NewIndex];
						TreeNode conNode = contextTree.Nodes.Insert(e.NewIndex, con.Title);
						conNode.Tag = con;
						break;
					case ListChangedType.ItemDeleted:
						// the node may have been removed already
						contextTree.Nodes[e.NewIndex].Remove();
						break;
					case ListChangedType.ItemChanged:
						// The new label is taken from the Context in the node's Tag, and the node
						// is then moved to the index App.Contexts.Find reports, because
						// OnAfterLabelEdit resorts the contexts after a rename.
						con = contextTree.Nodes[e.NewIndex].Tag as Context;
						contextTree.Nodes[e.NewIndex].Text = con.Title;
						int pos = App.Contexts.Find(con);
						if (pos >= 0) {
							node = contextTree.Nodes[e.NewIndex];
							contextTree.Nodes.Remove(node);
							contextTree.Nodes.Insert(pos, node);
						}
						break;
					case ListChangedType.ItemMoved:
						node = contextTree.Nodes[e.OldIndex];
						contextTree.Nodes.Remove(node);
						contextTree.Nodes.Insert(e.NewIndex, node);
						break;
					case ListChangedType.Reset:
						RefreshContexts();
						break;
				}
			}
		}

		/// <summary>
		/// Replace all strings in a filter that indicate dates as a number of days
		/// with the actual date.
		/// </summary>
		/// <param name="virtualFilter">The filter to convert</param>
		/// <returns>A copy of the filter with all date fields expanded (this should be in Task!)</returns>
		private static string ConvertVirtualToRealDates(string virtualFilter) {
			string filter = virtualFilter;
			
			if (filter.Contains("DueText = Undated"))
				filter = filter.Replace("DueText = Undated", "DueText = '"+DateTime.MaxValue.ToString("u")+"'");
			if (filter.Contains("DueText < Undated"))
				filter = filter.Replace("DueText < Undated", "DueText = '"+DateTime.MaxValue.ToString("u")+"'");
			if (filter.Contains("DueText ! Undated"))
				filter = filter.Replace("DueText ! Undated", "DueText ! '"+DateTime.MaxValue.ToString("u")+"'");
			if (filter.Contains("DueText { Undated"))
				filter = filter.Replace("DueText { Undated", "DueText ! '"+DateTime.MaxValue.ToString("u")+"'");

			if (filter.Contains("DueText < Overdue"))
				filter = filter.Replace("DueText < Overdue", "DueText < '"+DateTime.Today.ToString("u")+"'");
			if (filter.Contains("DueText { Overdue"))
				filter = filter.Replace("DueText { Overdue", "DueText { '"+DateTime.Today.ToString("u")+"'");

			// Example: 'DueText < Today' becomes DueText < 'Z', where Z is tomorrow's midnight
			// written in the 'u' format.
			if (filter.Contains("DueText < Today"))
				filter = filter.Replace("DueText < Today", "DueText < '" + DateTime.Today.AddDays(1.0).ToString("u")+"'");
			if (filter.Contains("DueText { Today"))
				filter = filter.Replace("DueText { Today", "DueText { '" + DateTime.Today.AddDays(1.0).ToString("u")+"'");

			if (filter.Contains("DueText < Tomorrow"))
				filter = filter.Replace("DueText < Tomorrow", "DueText < '" + DateTime.Today.AddDays(2.0).ToString("u")+"'");
			if (filter.Contains("DueText { Tomorrow"))
				filter = filter.Replace("DueText { Tomorrow", "DueText { '" + DateTime.Today.AddDays(2.0).ToString("u")+"'");

			if (filter.Contains("DueText < 1Week"))
				filter = filter.Replace("DueText < 1Week", "DueText < '" + DateTime.Today.AddDays(8.0).ToString("u")+"'");
			if (filter.Contains("DueText { 1Week"))
				filter = filter.Replace("DueText { 1Week", "DueText { '" + DateTime.Today.AddDays(8.0).ToString("u")+"'");

			if (filter.Contains("DueText < 1Month"))
				filter = filter.Replace("DueText < 1Month", "DueText < '" + DateTime.Today.AddDays(1.0).AddMonths(1).ToString("u")+"'");
			if (filter.Contains("DueText { 1Month"))
				filter = filter.Replace("DueText { 1Month", "DueText { '" + DateTime.Today.AddDays(1.0).AddMonths(1).ToString("u")+"'");

			if (filter.Contains("DueText < 3Months"))
				filter = filter.Replace("DueText < 3Months", "DueText < '" + DateTime.Today.AddDays(1.0).AddMonths(3).ToString("u")+"'");
			if (filter.Contains("DueText { 3Months"))
				filter = filter.Replace("DueText { 3Months", "DueText { '" + DateTime.Today.AddDays(1.0).AddMonths(3).ToString("u")+"'");

			if (filter.Contains("DueText < 1Year"))
				filter = filter.Replace("DueText < 1Year", "DueText < '" + DateTime.Today.AddDays(1.0).AddYears(1).ToString("u")+"'");
			if (filter.Contains("DueText { 1Year"))
				filter = filter.Replace("DueText { 1Year", "DueText { '" + DateTime.Today.AddDays(1.0).AddYears(1).ToString("u")+"'");

			if (filter.Contains("StartText = Undated"))
				filter = filter.Replace("StartText = Undated", "StartText = '" + DateTime.MaxValue.ToString("u")+"'");
			if (filter.Contains("StartText < Undated"))
				filter = filter.Replace("StartText < Undated", "StartText = '" + DateTime.MaxValue.ToString("u")+"'");
			if (filter.Contains("StartText ! Undated"))
				filter = filter.Replace("StartText ! Undated", "StartText ! '" + DateTime.MaxValue.ToString("u")+"'");
			if (filter.Contains("StartText { Undated"))
				filter = filter.Replace("StartText { Undated", "StartText ! '" + DateTime.MaxValue.ToString("u")+"'");

			if (filter.Contains("StartText < Past"))
				filter = filter.Replace("StartText < Past", "StartText < '" + DateTime.Today.ToString("u")+"'");
			if (filter.Contains("StartText { Past"))
				filter = filter.Replace("StartText { Past", "StartText { '" + DateTime.Today.ToString("u")+"'");

			if (filter.Contains("StartText < Today"))
				filter = filter.Replace("StartText < Today", "StartText < '" + DateTime.Today.AddDays(1.0).ToString("u")+"'");
			if (filter.Contains("StartText { Today"))
				filter = filter.Replace("StartText { Today", "StartText { '" + DateTime.Today.AddDays(1.0).ToString("u")+"'");

			if (filter.Contains("StartText < Tomorrow"))
				filter = filter.Replace("StartText < Tomorrow", "StartText < '" + DateTime.Today.AddDays(2.0).ToString("u")+"'");
			if (filter.Contains("StartText { Tomorrow"))
				filter = filter.Replace("StartText { Tomorrow", "StartText { '" + DateTime.Today.AddDays(2.0).ToString("u")+"'");

			if (filter.Contains("StartText < 1Week"))
				filter = filter.Replace("StartText < 1Week", "StartText < '" + DateTime.Today.AddDays(8.0).ToString("u")+"'");
			if (filter.Contains("StartText { 1Week"))
				filter = filter.Replace("StartText { 1Week", "StartText { '" + DateTime.Today.AddDays(8.0).ToString("u")+"'");

			if (filter.Contains("StartText < 1Month"))
				filter = filter.Replace("StartText < 1Month", "StartText < '" + DateTime.Today.AddDays(1.0).AddMonths(1).ToString("u")+"'");
			if (filter.Contains("StartText { 1Month"))
				filter = filter.Replace("StartText { 1Month", "StartText { '" + DateTime.Today.AddDays(1.0).AddMonths(1).ToString("u")+"'");

			if (filter.Contains("StartText < 3Months"))
				filter = filter.Replace("StartText < 3Months", "StartText < '" + DateTime.Today.AddDays(1.0).AddMonths(3).ToString("u")+"'");
			if (filter.Contains("StartText { 3Months"))
				filter = filter.Replace("StartText { 3Months", "StartText { '" + DateTime.Today.AddDays(1.0).AddMonths(3).ToString("u")+"'");

			if (filter.Contains("StartText < 1Year"))
				filter = filter.Replace("StartText < 1Year", "StartText < '" + DateTime.Today.AddDays(1.0).AddYears(1).ToString("u")+"'");
			if (filter.Contains("StartText { 1Year"))
				filter = filter.Replace("StartText { 1Year", "StartText { '" + DateTime.Today.AddDays(1.0).AddYears(1).ToString("u")+"'");
			
			Trace.WriteLine("Convert Virtual To Real: " + filter);
			return filter;
		}
				
		/// <summary>
		/// Sets the state image (check box) of a node given its filter properties
		/// </summary>
		/// <param name="nodeName">the name of the node</param>
		/// <param name="op">the filter operator</param>
		/// <param name="compareValue">the value the filter compares against</param>
		private void SetNodeFromBoolFilter(string nodeName, FilterOperator op, bool compareValue) {
			TreeNode node = FindNodeByName(nodeName, null);
			if ((op == FilterOperator.EqualTo && compareValue == true) ||
			   (op == FilterOperator.Not && compareValue == false))
				node.StateImageIndex = 1;
			else
				node.StateImageIndex = 2;
		}
		
		private void SetNodeFromStringFilter(string nodeName, string subName, FilterOperator op) {
			TreeNode node = FindNodeByName(nodeName, subName);
			if (op == FilterOperator.EqualTo)
				node.StateImageIndex = 1;
			else
				node.StateImageIndex = 2;
		}
		
		/// <summary>
		/// Any tag change event rebuilds the whole tag branch.
		/// </summary>
		private void TagManager_TagChanged(object sender, TagEventArgs e) {
			RefreshTags();
		}

		/// <summary>
		/// Returns the node found with the given names, starting at the root node.
		/// </summary>
		/// <param name="main">The name of the root node to seek</param>
		/// <param name="sub">The name of the child node to seek</param>
		/// <returns>The found node, or All Tasks if none is found</returns>
		protected TreeNode FindNodeByName(string main, string sub) {
			// Finds a root by label, then a child or grandchild under it, ignoring count suffixes;
			// Nodes[0] is the fallback, so the tree must not be empty. A childless root is
			// returned only when sub is non-null: ('Hotlist', '') gives Hotlist, ('Projects',
			// 'Work') gives Work or All Tasks if it is missing, and a null sub always gives the
			// first root.
			TreeNode n = Nodes[0];
			
			TreeNode parentNode = FindNode(null, main);
			if (parentNode != null) {
				if (parentNode.Nodes.Count > 0 || sub == null) {
					TreeNode childNode = FindNode(parentNode, sub);
					if (childNode != null) n = childNode;
				} else {
					return parentNode;
				}
			}
			return n;
		}

		/// <summary>
		/// Rebuilds the project branch with the null project first and archived projects left out,
		/// then reselects the stored filter, because clearing the nodes removes the selected node
		/// if it was one of them.
		/// </summary>
		public virtual void RefreshProjects() {
			BeginUpdate();
			projectTree.Nodes.Clear();
			
			noProjectNode = projectTree.Nodes.Add(Project.NullProject.ToStringWithTaskCounts());
			noProjectNode.Tag = Project.NullProject;
			foreach (Project proj in projects) {
				if (!proj.Archived) {
					TreeNode node = projectTree.Nodes.Add(proj.ToStringWithTaskCounts());
					node.Tag = proj;
				}
			}
			SelectedNode = FindNodeByName(App.Settings.MainFilter, App.Settings.SubFilter);
			EndUpdate();
		}
		
		// public for the NotebookFilterView
		public virtual void RefreshProjectCounts() {
		}
		
		/// <summary>
		/// Same rebuild for contexts, with No Context last so that list and node indexes stay
		/// aligned for Contexts_ListChanged.
		/// </summary>
		private void RefreshContexts() {
			BeginUpdate();
			
			contextTree.Nodes.Clear();
			foreach (Context con in contexts) {
				TreeNode node = contextTree.Nodes.Add(con.Title);
				node.Tag = con;
			}
			TreeNode nullNode = contextTree.Nodes.Add("No Context");
			nullNode.Tag = Context.NullContext;
			SelectedNode = FindNodeByName(App.Settings.MainFilter, App.Settings.SubFilter);
			EndUpdate();
		}

		/// <summary>
		/// Rebuilds the goal branch in one of two layouts and reselects the stored filter. The flat
		/// layout files each non-archived goal under its level group. The hierarchy layout starts
		/// from goals with ContributesID 0 and nests their children and grandchildren from
		/// App.Goals.Children. No Goal is added last in both layouts.
		/// </summary>
		private void RefreshGoals() {
			if (goalTree == null) return;
			BeginUpdate();
			goalTree.Nodes.Clear();

			if (!useGoalHierarchy) {
				lifetimeGoalTree = goalTree.Nodes.Add("Lifetime Goals");
				lifetimeGoalTree.ImageIndex = goalTree.ImageIndex;
				lifetimeGoalTree.SelectedImageIndex = goalTree.SelectedImageIndex;
                
				longtermGoalTree = goalTree.Nodes.Add("Long-term Goals");
				longtermGoalTree.ImageIndex = goalTree.ImageIndex;
				longtermGoalTree.SelectedImageIndex = goalTree.SelectedImageIndex;
                
				shorttermGoalTree = goalTree.Nodes.Add("Short-term Goals");
				shorttermGoalTree.ImageIndex = goalTree.ImageIndex;
				shorttermGoalTree.SelectedImageIndex = goalTree.SelectedImageIndex;
                
				// goals by level
				foreach (Goal goal in goals) {
					if (!goal.Archived) {
						switch (goal.Level) {
							case GoalType.Lifetime:
								TreeNode node = lifetimeGoalTree.Nodes.Add(goal.Title);
								node.Tag = goal;
								break;
							case GoalType.LongTerm:
								node = longtermGoalTree.Nodes.Add(goal.Title);
                        		node.Tag = goal;
                        		break;
                            case GoalType.ShortTerm:
                                node = shorttermGoalTree.Nodes.Add(goal.Title);
                                node.Tag = goal;
                                break;
						}
					}
				}
                
				TreeNode nullNode = goalTree.Nodes.Add("No Goal");
				nullNode.Tag = Goal.NullGoal;
                
				// The flat layout keeps separate expanded settings for Goals and for each level
				// group; OnNodeMouseClick writes them back.
				if (App.Settings.GoalsExpanded) goalTree.Expand(); else goalTree.Collapse();
				if (App.Settings.LifetimeExpanded) lifetimeGoalTree.Expand(); else lifetimeGoalTree.Collapse();
				if (App.Settings.LongtermExpanded) longtermGoalTree.Expand(); else longtermGoalTree.Collapse();
				if (App.Settings.ShorttermExpanded) shorttermGoalTree.Expand(); else shorttermGoalTree.Collapse();
			} else {
				// savedGoals starts with every goal and loses each one placed in the nesting, so
				// whatever remains had no place in the three levels shown. Example: in a chain A,
				// B, C, D where each contributes to the one before, D is still in the list and is
				// added at root level below.
				List<Goal> savedGoals = new List<Goal>(App.Goals);
				
				foreach (Goal goal in App.Goals) {
					if (goal.ContributesID == 0 && !goal.Archived) {
						TreeNode node1 = goalTree.Nodes.Add(goal.Title); 
						node1.Tag = goal;
						savedGoals.Remove(goal);
						
						List<Goal> children1 = App.Goals.Children(goal);
						if (children1 != null &&  children1.Count > 0) {
							// Image 15 marks a goal whose children list is non-empty; it is set
							// before the children are checked for being archived.
							node1.SelectedImageIndex = 15;
							node1.ImageIndex = 15;
							foreach (Goal child1 in children1) {
								if (!child1.Archived) {
									TreeNode node2 = node1.Nodes.Add(child1.Title);
									node2.Tag = child1;
									savedGoals.Remove(child1);
									List<Goal> children2 = App.Goals.Children(child1);
									if (children2 != null &&  children2.Count > 0) {
										node2.SelectedImageIndex = 15;
										node2.ImageIndex = 15;
										foreach (Goal child2 in children2) {
											if (!child2.Archived) {
												node2.Nodes.Add(child2.Title).Tag = child2;
												savedGoals.Remove(child2);
											}
										}
									}
								}
							}
						}
					}
				}
				
				// add the leftovers
				if (savedGoals.Count > 0) {
					foreach (Goal goal in savedGoals) {
						if (!goal.Archived) goalTree.Nodes.Add(goal.Title).Tag = goal;
					}
				}
				
				TreeNode nullNode1 = goalTree.Nodes.Add("No Goal");
				nullNode1.Tag = Goal.NullGoal;

				// The hierarchy layout has no per-level settings, so the single Goals setting
				// expands the whole branch or collapses it.
				if (App.Settings.GoalsExpanded) goalTree.ExpandAll(); else goalTree.Collapse();
			}			
			
			SelectedNode = FindNodeByName(App.Settings.MainFilter, App.Settings.SubFilter);

			EndUpdate();
		}
		
		/// <summary>
		/// Rebuilds the tag nodes from App.TagManager.Tags with No Tag last, then reselects the
		/// stored filter.
		/// </summary>
		private void RefreshTags() {
			BeginUpdate();
			
			tagTree.Nodes.Clear();
			foreach (string tag in App.TagManager.Tags) {
				TreeNode node = tagTree.Nodes.Add(tag);
				node.Tag = "Tag";
			}
			TreeNode nullNode = tagTree.Nodes.Add("No Tag");
			nullNode.Tag = "No Tag";
			SelectedNode = FindNodeByName(App.Settings.MainFilter, App.Settings.SubFilter);
			EndUpdate();
		}
		
		/// <summary>
		/// Rebuilds My Filters in App.CustomFilters order, each node holding its CustomFilter in
		/// Tag.
		/// </summary>
		private void RefreshCustomFilters() {
			BeginUpdate();
			
			customTree.Nodes.Clear();
			foreach (CustomFilter filter in App.CustomFilters) {
				TreeNode node = customTree.Nodes.Add(filter.Name);
				node.Tag = filter;
			}
			SelectedNode = FindNodeByName(App.Settings.MainFilter, App.Settings.SubFilter);
			EndUpdate();
		}

		#endregion	Common functions
		
		/// <summary>
		/// A left click on a node with children toggles it, records its state and returns without
		/// calling the base handler; goal nodes in the hierarchy layout are not toggled here. Right
		/// clicks show the context menu, and all other clicks go to the base handler.
		/// </summary>
		protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e) {
			if (e.Node.Nodes.Count>0 && e.Button == MouseButtons.Left) {
				// we expand goal nodes to list their contributers
				if (e.Node.Tag == null || !useGoalHierarchy || !(e.Node.Tag is Goal))
				{
					// Expanding uses ExpandAll, so one click opens every level below the clicked
					// node.
					if (e.Node.IsExpanded) e.Node.Collapse();
					else e.Node.ExpandAll();
				}
				// The raw label is compared: group headers always have children, and
				// MakeDataArrayForNode gives such roots no count, so their text stays exact.
				switch (e.Node.Text) {
					case "Projects":
					case "Folders":
						App.Settings.ProjectsExpanded = e.Node.IsExpanded;
						break;
					case "Contexts":
						App.Settings.ContextsExpanded = e.Node.IsExpanded;
						break;					
					case "Tags":
						App.Settings.TagsExpanded = e.Node.IsExpanded;
						break;
					case "Due by":
						App.Settings.DueExpanded = e.Node.IsExpanded;
						break;
					case "Start by":
						App.Settings.StartExpanded = e.Node.IsExpanded;
						break;
					case "Status":
						App.Settings.StatusExpanded = e.Node.IsExpanded;
						break;
					case "Priority":
						App.Settings.PriorityExpanded = e.Node.IsExpanded;
						break;
					case "My Filters":
						App.Settings.CustomExpanded = e.Node.IsExpanded;
						break;
					case "Goals":
						App.Settings.GoalsExpanded = e.Node.IsExpanded;
						break;
					case "Lifetime Goals":
						App.Settings.LifetimeExpanded = e.Node.IsExpanded;
						break;
					case "Long-term Goals":
						App.Settings.LongtermExpanded = e.Node.IsExpanded;
						break;
					case "Short-term Goals":
						App.Settings.ShorttermExpanded = e.Node.IsExpanded;
						break;
				}	

				return;
			}
			if (e.Button == MouseButtons.Right) {
				ContextMenuStrip.Show();
			} else
				base.OnNodeMouseClick(e);
		}

		/// <summary>
		/// Returns a filter string corresponding to the selected node.
		/// <param name="virtualDates">if true, use relative dates such as Tomorrow; if false, the filter will use real dates, substituting the current system calendar</param>
		/// </summary>
		public virtual string CalcFilter(bool virtualDates) {
			// Returns null when nothing is selected, and ApplyFilter then raises no event.
			return CalcFilterForNode(SelectedNode, virtualDates);
		}

		/// <summary>
		/// Builds a filter from the node's label without its count and from its parent's label,
		/// appending clauses that each start with FilteredBindingList&lt;Task&gt;.AND. With
		/// virtualDates, dates are written as words such as Today or 1Week, which
		/// ConvertVirtualToRealDates resolves later; without it they are quoted 'u' timestamps
		/// computed from DateTime.Today. All Tasks and unknown labels give an empty string, not
		/// null.
		/// </summary>
		public virtual string CalcFilterForNode(TreeNode node, bool virtualDates) {
			if (node == null)
				return null; // null is supposed to be an acceptable value
			
			string nodeText = FilterTreeView.RemoveCountFromText(node.Text);
			StringBuilder filter = new StringBuilder();
			string f;
			
			if (node.Parent == null) {

				switch (nodeText) {
					case "All Tasks":
						break;
					// Today joins a '{' bound at today's midnight with a '<' bound at the next
					// midnight; the virtual form writes the words Today and Tomorrow for the two
					// bounds.
					case "Today":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("HasDueDate = true");
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("DueText { ");
						if (virtualDates) {
							filter.Append("Today");
						} else {
							filter.Append('\'');
							filter.Append(DateTime.Today.ToString("u"));
							filter.Append('\'');
						}
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("DueText < ");
						if (virtualDates) {
							filter.Append("Tomorrow");
						} else {
							filter.Append('\'');
							filter.Append(DateTime.Today.AddDays(1.0).ToString("u"));
							filter.Append('\'');
						}
						break;
					case "Starred":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("Star = true");
						break;
					case "Next Action":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("IsNextAction = true");
						break;
					case "Hotlist":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("IsHotlisted = true");
						break;
					case "Completed":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("IsComplete = true");
						break;
				}
			} else {
				string parent = FilterTreeView.RemoveCountFromText(node.Parent.Text);
				
				// Children of the Goals root are No Goal, goals in the hierarchy layout, or the
				// three level groups in the flat layout; a level group filters on GoalLevelString
				// with its label, e.g. 'Lifetime Goals'.
				if (node.Parent == goalTree) {
					if (nodeText == "No Goal") {
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("GoalTitleString = None");
					} else {
                        if (useGoalHierarchy && node.Tag is Goal) {
                            // hierarchy
                            filter.Append(FilteredBindingList<Task>.AND);
						    filter.Append("GoalHierarchy = ");
						    filter.Append(nodeText);
                        } else {
						    filter.Append(FilteredBindingList<Task>.AND);
						    filter.Append("GoalLevelString = ");
						    filter.Append(nodeText);
                        }
					}
				} else if (useGoalHierarchy && node.Tag is Goal) {
					// if you select a goal under another goal, show all
					// tasks for that goal and all the children of that goal
					filter.Append(FilteredBindingList<Task>.AND);
					filter.Append("GoalHierarchy = ");
					filter.Append(nodeText);
				} else {
					switch (parent) {
						case "My Filters":
							// The saved filter text is used as it stands; only its relative dates
							// are expanded when real dates are requested.
							CustomFilter filt = node.Tag as CustomFilter;
							if (filt != null) {
								filter.Append(FilteredBindingList<Task>.AND);
								if (virtualDates)
									filter.Append(filt.Filter);
								else
									filter.Append(ConvertVirtualToRealDates(filt.Filter));
							}
							break;
						case "Projects":
						case "Folders":
							filter.Append(FilteredBindingList<Task>.AND);
							filter.Append("ProjectTitleString = ");
							// The project name comes from the Tag, not the label, so the count
							// suffix never enters the filter; only a node without a Tag gives
							// None.
							if (node.Tag == null) {
								filter.Append("None");
							} else {
								filter.Append(node.Tag.ToString());
							}
							break;
						case "Contexts":
							filter.Append(FilteredBindingList<Task>.AND);
							filter.Append("ContextTitleString = ");
							if (nodeText == "No Context") {
								filter.Append("None");
							} else {
								filter.Append(nodeText);
							}
							break;
						case "Lifetime Goals":
						case "Long-term Goals":
						case "Short-term Goals":
							filter.Append(FilteredBindingList<Task>.AND);
							filter.Append("GoalTitleString = ");
							filter.Append(nodeText);
							break;
						case "Tags":
							// Computing this filter also clears the tag manager's selection,
							// whether the filter is for display or for the saved setting.
							App.TagManager.SelectNone();
							// Nodes under Tags always hold a string Tag, either 'Tag' or 'No Tag',
							// which this cast reads.
							if ((string)node.Tag == "No Tag") {
								filter.Append(FilteredBindingList<Task>.AND);
								filter.Append("TagString = None");
							} else {
								filter.Append(FilteredBindingList<Task>.AND);
								filter.Append("TagString = ");
								filter.Append(nodeText);
							}
							break;
						case "Due by":

							if (nodeText == "Undated") {
								filter.Append(FilteredBindingList<Task>.AND);
								filter.Append("HasDueDate = false");
							} else {
								filter.Append(FilteredBindingList<Task>.AND);
								filter.Append("HasDueDate = true");
								switch (nodeText) {
									case "Overdue":
										// When ShowComplete is on, Overdue adds IsComplete =
										// false, so completed tasks never appear under Overdue.
										if (showComplete) {
											filter.Append(FilteredBindingList<Task>.AND);
											filter.Append("IsComplete = false");
										}
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("DueText < ");
										if (virtualDates) {
											filter.Append(nodeText);
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.ToString("u"));
											filter.Append('\'');
										}
										break;
									case "Today":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("DueText < ");
										if (virtualDates) {
											filter.Append(nodeText);
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddDays(1.0).ToString("u"));
											filter.Append('\'');
										}
										break;
									case "Tomorrow":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("DueText < ");
										if (virtualDates) {
											filter.Append(nodeText);
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddDays(2.0).ToString("u"));
											filter.Append('\'');
										}
										break;
									// Real-date bounds count whole days, months or years from
									// today's midnight: on day 10 of a month, 1 Week gives day 17
									// at midnight, and 1 Month gives day 10 of the next month.
									case "1 Week":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("DueText < ");
										if (virtualDates) {
											filter.Append("1Week");
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddDays(7.0).ToString("u"));
											filter.Append('\'');
										}
										break;
									case "1 Month":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("DueText < ");
										if (virtualDates) {
											filter.Append("1Month");
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddMonths(1).ToString("u"));
											filter.Append('\'');
										}
										break;
									case "3 Months":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("DueText < ");
										if (virtualDates) {
											filter.Append("3Months");
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddMonths(3).ToString("u"));
											filter.Append('\'');
										}
										break;
									case "1 Year":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("DueText < ");
										if (virtualDates) {
											filter.Append("1Year");
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddYears(1).ToString("u"));
											filter.Append('\'');
										}
										break;
								}							
							}
							break;
						case "Start by":

							if (nodeText == "Undated") {
								filter.Append(FilteredBindingList<Task>.AND);
								filter.Append("HasStartDate = false");
							} else {
								filter.Append(FilteredBindingList<Task>.AND);
								filter.Append("HasStartDate = true");
								switch (nodeText) {
									// Past works like Overdue for start dates, with the same
									// open-tasks clause when completed tasks are shown.
									case "Past":
										if (showComplete) {
											filter.Append(FilteredBindingList<Task>.AND);
											filter.Append("IsComplete = false");
										}
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("StartText < ");
										if (virtualDates) {
											filter.Append(nodeText);
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.ToString("u"));
											filter.Append('\'');
										}
										break;
									case "Today":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("StartText < ");
										if (virtualDates) {
											filter.Append(nodeText);
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddDays(1.0).ToString("u"));
											filter.Append('\'');
										}
										break;
									case "Tomorrow":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("StartText < ");
										if (virtualDates) {
											filter.Append(nodeText);
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddDays(2.0).ToString("u"));
											filter.Append('\'');
										}
										break;
									case "1 Week":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("StartText < ");
										if (virtualDates) {
											filter.Append("1Week");
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddDays(7.0).ToString("u"));
											filter.Append('\'');
										}
										break;
									case "1 Month":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("StartText < ");
										if (virtualDates) {
											filter.Append("1Month");
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddMonths(1).ToString("u"));
											filter.Append('\'');
										}
										break;
									case "3 Months":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("StartText < ");
										if (virtualDates) {
											filter.Append("3Months");
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddMonths(3).ToString("u"));
											filter.Append('\'');
										}
										break;
									case "1 Year":
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("StartText < ");
										if (virtualDates) {
											filter.Append("1Year");
										} else {
											filter.Append('\'');
											filter.Append(DateTime.Today.AddYears(1).ToString("u"));
											filter.Append('\'');
										}
										break;
								}
							}
							break;
						case "Priority":
							filter.Append(FilteredBindingList<Task>.AND);
							// The label becomes the value directly, e.g. 'Priority = High'.
							filter.Append("Priority = ");
							filter.Append(nodeText);
							break;
						case "Status":
							// The Next Action status child filters on IsNextAction, the same flag
							// as the Next Action root view, rather than on a Status value; No
							// Status maps to None.
							if (nodeText == "Next Action") {
								filter.Append(FilteredBindingList<Task>.AND);
								filter.Append("IsNextAction = true");
							} else {
								filter.Append(FilteredBindingList<Task>.AND);
								filter.Append("Status = ");
								switch (nodeText) {
									case "Next Action":
										filter.Append("NextAction");
										break;
									case "No Status":
										filter.Append("None");
										break;
									default:
										filter.Append(nodeText);
										break;
								}
							}
							break;
					}
				}
			}
			
			f = filter.ToString();

			// Every clause was appended with a leading AND, so the first one is cut off here. The
			// test compares the first seven characters, so it matches only an AND of that length.
			if (f.Length >= 7 && f.Substring(0,7) == FilteredBindingList<Task>.AND) {
				f = f.Remove(0,7);
			}

			return f;
		}
		
		/// <summary>
		/// Sends listeners the real-date filter and stores the virtual-date form in settings, so a
		/// saved 'Today' still means the current day when it is read on a later day. The selection
		/// is then stored as a pair of labels: a root stores its own name and an empty child, and a
		/// child stores its parent and itself, which FindNodeByName resolves later.
		/// </summary>
		public void ApplyFilter() {
			string filter = CalcFilter(false);
			// The notebook tree keeps its own selection in the Note settings.
			bool isNotebook = this is NotebookFilterView;
			// With no selection there is no filter, no event and no stored filter, and the stored
			// selection labels keep their old values.
			if (filter != null) {
				if (isNotebook)
					App.Settings.NoteFilter = CalcFilter(true);
				else
					App.Settings.Filter = CalcFilter(true);
				Trace.WriteLine("FilterTreeView: ApplyFilter " + FilterDisplayString);
				OnFilterChanged(this, new FilterChangedEventArgs(filter));
			}
			TreeNode node = SelectedNode;
			if (node != null) {
				string text = FilterTreeView.RemoveCountFromText(node.Text);
				string mainFilter, subFilter;
				
				if (node.Parent == null) {
					// root node
					mainFilter = text;
					subFilter = "";
				} else {
					string parent = FilterTreeView.RemoveCountFromText(node.Parent.Text);
					mainFilter = parent;
					subFilter = text;
				}
				if (isNotebook) {
					App.Settings.NoteMainFilter = mainFilter;
					App.Settings.NoteSubFilter = subFilter;
				} else {
					App.Settings.MainFilter = mainFilter;
					App.Settings.SubFilter = subFilter;
				}
			}
		} // ApplyFilter
		
		/// <summary>
		/// Applies the filter directly instead of relying on OnAfterSelect, which skips the apply
		/// while the view is hidden or selection events are ignored.
		/// </summary>
		public void AllTasksCommand () {
			SelectedNode = Nodes[0];
			ApplyFilter();
		}
		
		/// <summary>
		/// Only nodes that stand for a filter apply one: leaves, children of Goals, and any goal
		/// node. Selecting a group header such as Projects changes nothing. Hover selections during
		/// a drag are skipped, as are all selections while the view is hidden or
		/// IgnoreSelectionEvents is set.
		/// </summary>
		protected override void OnAfterSelect(TreeViewEventArgs e) {
			if (IgnoreSelectionEvents) return;
			if (!Visible) return;
			
			if (!isDragging) {
				Trace.WriteLine("After Select " + e.Node.Text);
				if (e.Node.Nodes.Count == 0 || e.Node.Parent == goalTree || e.Node.Tag is Goal) {
					ApplyFilter();
				}
			}
			base.OnAfterSelect (e);
		}
		
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// FilterTreeView
			// 
			this.LabelEdit = true;
			this.LineColor = Color.Black;
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// A press on a node's state image cycles its include/block state. The node under the
		/// pointer, or null, becomes both activeNode and the selection before the base handler
		/// runs, so the menu built on Opening matches the clicked node.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			TreeViewHitTestInfo info = this.HitTest(e.X, e.Y);
			if (info.Node != null) {
				if (info.Location.ToString() == "StateImage") {
					OnStateCheck(info.Node, TreeViewAction.ByMouse);
				}
			}
			
			activeNode = GetNodeAt(e.X, e.Y);
			SelectedNode = activeNode;
			base.OnMouseDown(e);
		}
		
		/// <summary>
		/// State images cycle 0 to 1 to 2 and back to 0, the same values the Clear, Include and
		/// Block menu items set; any other index is left alone. The filter is then applied again.
		/// </summary>
		private void OnStateCheck(TreeNode node, TreeViewAction action) {
			// cycle states
			switch (node.StateImageIndex) {
				case 0: node.StateImageIndex = 1;	break;
				case 1: node.StateImageIndex = 2;	break;
				case 2: node.StateImageIndex = 0;	break;
			}
			Trace.WriteLine("Filter: " + FilterDisplayString);
			ApplyFilter();
		}
		
		/// <summary>
		/// Clears the state image of activeNode and all its siblings and applies the filter again;
		/// a root node has no parent group, so nothing changes and nothing is applied.
		/// </summary>
		public void ClearGroupCommand() {
			if (activeNode == null) return;
			
			if (activeNode.Parent != null) {
				for (int i=0; i<activeNode.Parent.Nodes.Count; i++)
					activeNode.Parent.Nodes[i].StateImageIndex = 0;
				ApplyFilter();
			}
		}
		
		/// <summary>
		/// Implement the autoExpand features. In this case, when a node is expaded
		/// all nodes at the same level are collapsed. If used with OnBeforeExpand and e.Cancel,
		/// it will collapse all nodes first and then do the expand, interfering with
		/// the intended operation.
		/// </summary>
		public void AutoCollapse(TreeNode exceptNode) {
			// The reference node is exceptNode when it is a root, otherwise its parent. Every
			// other root that has children and is not related to it through IsDescendantOf is
			// collapsed, and only when the AutoCollapse setting is on.
			if (exceptNode == null) return;
			
			TreeNode parentNode = null;
			if (exceptNode.Parent == null) {
				parentNode = exceptNode;
			} else {
				parentNode = exceptNode.Parent;
			}
			
			if (parentNode == null) return;
			
			if (App.Settings.AutoCollapse) {
				for (int i = 0; i < Nodes.Count; i++) {
					if (Nodes[i].Nodes != null && Nodes[i].Nodes.Count > 0 &&
						Nodes[i] != parentNode && !IsDescendantOf(parentNode, Nodes[i])) {
						Nodes[i].Collapse();
					}
				} // for
			} // if
		}
		
		/// <summary>
		/// Uses the node under the last mouse-down, or the selection when that press hit no node.
		/// </summary>
		public void AutoCollapseCommand() {
			if (activeNode != null) {
				AutoCollapse(activeNode);
			} else {
				if (SelectedNode != null) AutoCollapse(SelectedNode);
			}
		}
		
		/// <summary>
		/// Every expansion, whether from a click or from code, collapses the other roots when the
		/// setting is on.
		/// </summary>
		protected override void OnAfterExpand(TreeViewEventArgs e) {
			base.OnAfterExpand(e);
			
			if (App.Settings.AutoCollapse) {
				AutoCollapse(e.Node);
			}
		}
		
		protected virtual void ContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			// The menu is closed before its command runs, so that it is not left open behind a
			// dialog the command shows.
			ContextMenuStrip.Close();
			if (activeNode == null) return;
			// Dispatch uses the item's text, mnemonic ampersand included, so each string here must
			// match the text ContextMenuStrip_Opening gave the item.
			switch (e.ClickedItem.Text) {
				case "&Collapse": activeNode.Collapse();	break;
				case "&Expand": activeNode.Expand();	break;	
				case "&Collapse All": CollapseAll(); break;
				case "&Expand All": ExpandAll(); break;

				// The project and folder wordings run the same commands; useProjects only decides
				// which text the menu shows.
				case "&New Project": NewProjectCommand (); break;
				case "&New Folder": NewProjectCommand (); break;
				case "&New Goal": NewGoalCommand(); break;
				case "&New Context": NewContextCommand(); break;
				case "&New Tag": NewTagCommand(); break;

				case "&Rename Project": RenameProjectCommand();	break;
				case "&Rename Folder": RenameProjectCommand();	break;
				case "&Rename Goal": RenameGoalCommand();	break;
				case "&Rename Context": RenameContextCommand();	break;
				
				case "&Delete Project": DeleteProjectCommand(); break;
				case "&Delete Folder": DeleteProjectCommand(); break;
				case "Project &Archive...": ProjectArchiveCommand(); break;
				case "Folder &Archive...": ProjectArchiveCommand(); break;
				
				case "Goal &Archive...": GoalArchiveCommand(); break;
				case "Goal &Properties": EditGoalCommand(); break;
				case "&Delete Goal": DeleteGoalCommand(); break;
				
				case "&Delete Context": DeleteContextCommand();	break;

				case "Delete &Unused Tags": DeleteUnusedTagsCommand(); break;
				case "&Rename Tag": RenameTagCommand();	break;
				case "&Delete Tag": DeleteTagCommand(); break;

				case "&Delete all completed tasks": MainForm.DeleteAllCompletedCommand(); break;

				// This only moves the selection; the filter follows through OnAfterSelect.
				case "&All Tasks": SelectedNode = Nodes[0];	break;

				case "&Include":
					activeNode.StateImageIndex = 1;
					ApplyFilter();
					break;
				case "&Block":
					activeNode.StateImageIndex = 2;
					ApplyFilter();
					break;
				case "&Clear":
					activeNode.StateImageIndex = 0;
					ApplyFilter();
					break;
				case "Clear &Group":
					ClearGroupCommand();
					break;
				case "&Auto Collapse":
					AutoCollapseCommand();
					break;

				case "&New Filter":
					NewCustomFilterCommand();
					break;
				case "&Edit Filter":
					EditCustomFilterCommand();
					break;
				case "&Delete Filter":
					DeleteCustomFilterCommand();
					break;
			}
		}
		
		/// <summary>
		/// Resets the tag manager's tags with true, then rebuilds the tag branch from the resulting
		/// list.
		/// </summary>
		public void DeleteUnusedTagsCommand() {
			App.TagManager.ResetTags(true);
			RefreshTags();
		}
		
		/// <summary>
		/// Only a Yes answer deletes, by passing the label without its count to DeleteTag; this
		/// method does not change the tree itself.
		/// </summary>
		public void DeleteTagCommand() {
			if (SelectedNode == null) return;
			string tag = FilterTreeView.RemoveCountFromText(SelectedNode.Text);
			if (DialogResult.Yes == MessageForm.Show("Really delete tag " + tag + "?", "Delete Tag", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, false)) {
				App.TagManager.DeleteTag(tag);
			}
		}
		
		/// <summary>
		/// Starts an in-place rename: LabelEdit is switched on, the label is shown without its
		/// count, and originalText keeps the full label so OnAfterLabelEdit can put it back if the
		/// edit is blank or rejected.
		/// </summary>
		public void RenameTagCommand() {
			if (isEditing) return;
			
			if (SelectedNode == null) return;

			LabelEdit = true;
			isEditing = true;
			editingNode = SelectedNode;
			originalText = editingNode.Text;
			editingNode.Text = FilterTreeView.RemoveCountFromText(originalText);
			editingNode.BeginEdit();
		}
		
		/// <summary>
		/// Calls the new project dialog and adds a node to the filter tree if the project is added.
		/// </summary>
		public void NewProjectCommand() {
			// The trimmed name is inserted at its sorted position in App.Projects, and the new
			// node is then looked up by name to select it.
			using (InputDialog idialog = new InputDialog()) {
				if (useProjects) {
					idialog.Question = "New Project Name:";
					idialog.Picture = Resources.Worker_256;
				} else {
					idialog.Question = "New Folder Name";
					idialog.Picture = Resources.Folder_256;
				}
				if (DialogResult.OK == idialog.ShowDialog ()) {
					String pName = idialog.Answer.Trim();
					// If no node with the new name exists yet, FindNodeByName gives All Tasks,
					// which then becomes the selection.
					int pos = App.Projects.FindSortedPosition(pName);
					App.Projects.Insert(pos, new Project(pName));
					TreeNode tn = FindNodeByName(useProjects ? "Projects" : "Folders", pName);
					if (tn != null) SelectedNode = tn;
					RefreshNodeCounts();
				}
			}
		}
		
		/// <summary>
		/// Calls the new context dialog and adds a node to the filter tree if the context is added.
		/// </summary>
		public void NewContextCommand () {
			// Same flow as NewProjectCommand, using App.Contexts and the Contexts branch.
			using (InputDialog idialog = new InputDialog()) {
				idialog.Question = "New Context Name:";
				idialog.Picture = Resources.Location_256;
				if (DialogResult.OK == idialog.ShowDialog ()) {
					String pName = idialog.Answer.Trim();
					int pos = App.Contexts.FindSortedPosition(pName);
					App.Contexts.Insert(pos, new Context(pName));
					TreeNode tn = FindNodeByName("Contexts", pName);
					if (tn != null) SelectedNode = tn;
					RefreshNodeCounts();
				}
			}
		}
		
		public void NewGoalCommand() {
			using (GoalDialog idialog = new GoalDialog()) {
				idialog.Goal = new Goal();

                // In the hierarchy layout a new goal goes one level below the selected goal and
                // contributes to it, so a Lifetime selection gives a LongTerm goal; the +1 assumes
                // the levels are consecutive values in that order. Otherwise, and in the flat
                // layout, the level comes from the selected group or defaults to Lifetime.
                if (this.useGoalHierarchy && this.SelectedNode != null) {
                    Goal selectedGoal = this.SelectedNode.Tag as Goal;
                    if (selectedGoal != null && !selectedGoal.IsNull && selectedGoal.Level != GoalType.ShortTerm) {
                        // goal node is not a No Goal node or a short-term goal
                        idialog.Goal.Level = (GoalType)((int)selectedGoal.Level + 1);
                        idialog.Goal.ContributesID = selectedGoal.ID;
                    } else {
                        idialog.Goal.Level = GoalType.Lifetime;
                    }
                } else {
				    idialog.Goal.Level = GoalTypeSelected == GoalType.None ? GoalType.Lifetime : GoalTypeSelected;
                }
				if (DialogResult.OK == idialog.ShowDialog()) {
					String goalName = idialog.Goal.Title;
					if (!String.IsNullOrEmpty(goalName)) {
						// An empty title adds nothing; a title that another goal already uses
						// shows a message and adds nothing.
						if (goals.Find(goalName) != null) {
							MessageForm.Show("Goal " + goalName + " already exists", "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Hand, false);
							return;
						}
						int pos = App.Goals.FindSortedPosition(goalName);
						App.Goals.Insert(pos, idialog.Goal);
                        // RefreshGoals runs before the lookup so that the new goal has a node to
                        // select.
                        this.RefreshGoals();
						TreeNode tn = FindNodeByName("Goals", goalName);
						if (tn != null) SelectedNode = tn;
						RefreshNodeCounts();
					}
				}
			}
		}
		
		public void EditGoalCommand() {
			if (SelectedNode == null) return;
			
			Goal selectedGoal = SelectedNode.Tag as Goal;
			if (selectedGoal == null) return;
			if (selectedGoal.IsNull) return;
			
			using (GoalDialog idialog = new GoalDialog()) {
				idialog.Text = "Goal Properties";
				// The dialog receives the goal object itself, and the values saved before are
				// compared afterwards; only a changed title, level or parent rebuilds the branch,
				// reselects the goal and reports the change through App.Goals.OnItemChanged.
				idialog.Goal = selectedGoal;
				string oldTitle = selectedGoal.Title;
				GoalType oldLevel = selectedGoal.Level;
				int oldContributes = selectedGoal.ContributesID;
				
				if (DialogResult.OK == idialog.ShowDialog ()) {
					if (oldTitle != selectedGoal.Title || oldLevel != selectedGoal.Level ||
					    oldContributes != selectedGoal.ContributesID) {
						RefreshGoals();
						TreeNode tn = FindNodeByName("Goals", selectedGoal.Title);
						if (tn != null) SelectedNode = tn;
						App.Goals.OnItemChanged(selectedGoal);
						RefreshNodeCounts();
					}
				}
			}
		}
		/// <summary>
		/// Calls the new tag dialog and adds a node to the filter tree if the tag is added.
		/// </summary>
		public void NewTagCommand () {
			using (InputDialog idialog = new InputDialog()) {
				idialog.Question = "New Tag Name:";
				idialog.Picture = Resources.Tag_256;
				if (DialogResult.OK == idialog.ShowDialog ()) {
					String tagName = idialog.Answer.Trim();
					// the tag manager doesn't like commas
					tagName = tagName.Replace(',','.');
					// A typed 'home,work' is added as 'home.work'.
					App.TagManager.AddTag(tagName, true);
					TreeNode tn = FindNodeByName("Tags", tagName);
					if (tn != null) SelectedNode = tn;
					RefreshNodeCounts();
				}
			}
		}
		
		public void NewCustomFilterCommand() {
			// form starts without a filter in the filter view
			using (Forms.CustomFilterForm cfidialog = new Forms.CustomFilterForm()) {
				cfidialog.FormTitle = "New Custom Filter";
				if (DialogResult.OK == cfidialog.ShowDialog()) {
					CustomFilter cf = cfidialog.CustomFilter;
					// The filter is inserted at its sorted position, then selected by name under
					// My Filters.
					int pos = App.CustomFilters.FindSortedPosition(cf.Name);
					App.CustomFilters.Insert(pos, cf);
					TreeNode tn = FindNodeByName("My Filters", cf.Name);
					if (tn != null) SelectedNode = tn;
					RefreshNodeCounts();
				}
			}
		}
		
		public void EditCustomFilterCommand() {
			if (SelectedNode == null) return;
			CustomFilter cf = SelectedNode.Tag as CustomFilter;
			if (cf == null) return;
			
			using (Forms.CustomFilterForm cfidialog = new Forms.CustomFilterForm()) {
				cfidialog.CustomFilter = cf;
				cfidialog.FormTitle = "Edit Custom Filter";
				if (DialogResult.OK == cfidialog.ShowDialog()) {
					// The old entry is removed and the dialog's filter inserted at the sorted
					// position of its name, which may have changed, so a renamed filter lands in
					// order; the selection then follows that name.
					App.CustomFilters.Remove(cf);
					cf = cfidialog.CustomFilter;
					int pos = App.CustomFilters.FindSortedPosition(cf.Name);
					App.CustomFilters.Insert(pos, cf);
					TreeNode tn = FindNodeByName("My Filters", cf.Name);
					SelectedNode = tn;
					RefreshNodeCounts();
				}
			}
		}
		
		public void DeleteCustomFilterCommand() {
			if (SelectedNode == null) return;
			CustomFilter cf = SelectedNode.Tag as CustomFilter;
			if (cf == null) return;			
			
			
			// After a Yes, the filter is removed from App.CustomFilters; this method does not
			// change the tree directly.
			if (DialogResult.Yes == MessageForm.Show("Really delete filter " + cf.Name + "?", "Delete My Filter", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, false)) {
				App.CustomFilters.Remove (cf);
			}
		}

		/// <summary>
		/// Implements the rename filter NodeMenu function
		/// </summary>
		public void RenameFilterCommand() {
			// Same setup as RenameTagCommand, except that the edit starts from the Tag object's
			// text instead of the label without its count.
			if (isEditing) return;
			
			if (SelectedNode == null) return;

			LabelEdit = true;
			isEditing = true;
			editingNode = SelectedNode;
			originalText = editingNode.Text;
			editingNode.Text = editingNode.Tag.ToString();
			editingNode.BeginEdit();
		}
		
		/// <summary>
		/// Implements the rename project NodeMenu function
		/// </summary>
		public void RenameProjectCommand() {
			// Same setup as RenameFilterCommand, for project and folder nodes.
			if (isEditing) return;
			
			if (SelectedNode == null) return;
			LabelEdit = true;
			isEditing = true;
			editingNode = SelectedNode;
			originalText = editingNode.Text;
			editingNode.Text = editingNode.Tag.ToString();
			editingNode.BeginEdit();
		}
		
		/// <summary>
		/// Same setup as RenameFilterCommand, for goal nodes.
		/// </summary>
		public void RenameGoalCommand() {
			if (isEditing) return;
			
			if (SelectedNode == null) return;
			LabelEdit = true;
			isEditing = true;
			editingNode = SelectedNode;
			originalText = editingNode.Text;
			editingNode.Text = editingNode.Tag.ToString();
			editingNode.BeginEdit();
		}
		
		/// <summary>
		/// These Can properties decide whether commands and menu items are offered. None is true
		/// during an open rename or with no selection, each needs the matching Tag type, and the
		/// Inbox project and the No Context and No Goal nodes are excluded by their count-free
		/// labels.
		/// </summary>
		public bool CanRenameProject {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is Project && RemoveCountFromText(SelectedNode.Text) != "Inbox";
			}
		}

		public bool CanRenameContext {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is Context && RemoveCountFromText(SelectedNode.Text) != "No Context";
			}
		}
		
		public bool CanRenameGoal {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is Goal && RemoveCountFromText(SelectedNode.Text) != "No Goal";
			}
		}

		public bool CanEditGoal {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is Goal && RemoveCountFromText(SelectedNode.Text) != "No Goal";
			}
		}
		
		public bool CanDeleteProject {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is Project && RemoveCountFromText(SelectedNode.Text) != "Inbox";
			}
		}
		
		public bool CanDeleteContext {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is Context && RemoveCountFromText(SelectedNode.Text) != "No Context";
			}
		}

		public bool CanDeleteGoal {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is Goal && RemoveCountFromText(SelectedNode.Text) != "No Goal";
			}
		}
		
		/// <summary>
		/// Tag nodes are recognised by their 'Tag' marker string, which the No Tag node does not
		/// carry.
		/// </summary>
		public bool CanRenameTag {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is string && (string)SelectedNode.Tag == "Tag" && SelectedNode.Text != "No Tag";
			}
		}
		
		public bool CanDeleteTag {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is string && (string)SelectedNode.Tag == "Tag" && SelectedNode.Text != "No Tag";
			}
		}
		
		public bool CanRenameFilter {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is CustomFilter;
			}
		}
		
		public bool CanDeleteFilter {
			get { return !isEditing && SelectedNode != null &&
					SelectedNode.Tag is CustomFilter;
			}
		}
			

		/// <summary>
		/// Implements the rename context NodeMenu function
		/// </summary>
		public void RenameContextCommand() {
			// Same setup as RenameFilterCommand, for context nodes.
			if (isEditing) return;
			
			if (SelectedNode == null) return;

			LabelEdit = true;
			isEditing = true;
			editingNode = SelectedNode;
			originalText = editingNode.Text;
			editingNode.Text = editingNode.Tag.ToString();
			Trace.WriteLine("Rename Project command " + originalText);
			editingNode.BeginEdit();
		}
		
		/// <summary>
		/// Implements the Delete Project NodeMenu function
		/// </summary>
		public void DeleteProjectCommand() {
			// Asks two questions: first whether to delete at all, then, if tasks use the project,
			// whether to delete them (Yes), detach them (No) or stop (Cancel, which changes
			// nothing). The project is then removed, the selection moves to All Tasks and the
			// counts are redone. The null project is never deleted.
			if (SelectedNode == null) return;
			Project proj = SelectedNode.Tag as Project;
			if (proj == null) return;
			if (proj.IsNull) return;
			
			string projectType = useProjects ? "Project " : "Folder ";
			if (DialogResult.Yes == MessageForm.Show("Really delete " + projectType + proj.Title + "?",
				                                    "Delete " + (useProjects ? "Project" : "Folder"),
				    								MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, false)) {
				if (CountTasksInProject(proj) > 0) {
					switch (MessageForm.Show("Delete all tasks in " + projectType + proj.Title + "?",
					                   "Delete " + (useProjects ? "Project " : "Folder"), MessageBoxButtons.YesNoCancel,
                                       MessageBoxIcon.Question, false)) {
						case DialogResult.Yes:
							DeleteTasksInProject(proj);
							break;
						case DialogResult.Cancel:
							return;
						case DialogResult.No:
							RemoveProjectFromTasks(proj);
							break;
						default:
							break;
					} // switch
				} // if
				projects.Remove(proj);
				SelectedNode = FindNodeByName("All Tasks", null);
				RefreshNodeCounts();
			} // if yes
		}
		
		/// <summary>
		/// Implements the Delete Goal NodeMenu function
		/// </summary>
		public void DeleteGoalCommand() {
			if (SelectedNode == null) return;
			Goal goal = SelectedNode.Tag as Goal;
			if (goal == null) return;
			if (goal.IsNull) return;
			
			if (DialogResult.Yes == MessageForm.Show("Really delete Goal " + goal.Title + "?",
			                                         "Delete Goal",
			                                         MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, false)) {
                // Goals that contribute to this one are detached first, then tasks in
                // App.Tasks.OriginalList that point to it, before the goal leaves the list.
                RemoveGoalFromGoals(goal);
				RemoveGoalFromTasks(goal);
				goals.Remove(goal);
				SelectedNode = FindNodeByName("All Tasks", null);
			} // if yes
		}

		/// <summary>
		/// Count the number of tasks in a project (but if the project is Null, all tasks with none)
		/// </summary>
		private int CountTasksInProject(Project p) {
			int i = 0;
			if (p.IsNull) { // "None" project in filter is null, so tasks with none have null for project
				foreach (Task t in App.Tasks.OriginalList) {
					if (t.Project == null) i++;
				}
			} else { // tasks with a project reference it
				foreach (Task t in App.Tasks.OriginalList) {
					if (t.Project == p) i++;
				}
			}
			return i;
		}
	
		private void DeleteTasksInProject(Project p) {
			// Matches are gathered into a separate list before any removal, so App.Tasks is not
			// changed while OriginalList is being enumerated.
			List<Task> l = new List<Task>();
			foreach (Task t in App.Tasks.OriginalList) {
				if (t.Project == p) {
					l.Add(t);
				}
			}
			foreach (Task t in l) {
				App.Tasks.Remove(t);
			}
		}

		/// <summary>
		/// Tasks that used the project get no project but stay in the task list.
		/// </summary>
		private void RemoveProjectFromTasks(Project p) {
			foreach (Task t in App.Tasks.OriginalList) {
				if (t.Project == p) {
					t.Project = null;
				}
			}
		}
		
		private void RemoveGoalFromTasks(Goal g) {
			foreach (Task t in App.Tasks.OriginalList) {
				if (t.Goal == g) {
					t.Goal = null;
				}
			}
		}

        /// <summary>
        /// Every goal whose ContributesID equals this goal's ID is reset to 0, which makes it a
        /// top-level goal in the hierarchy layout.
        /// </summary>
        private void RemoveGoalFromGoals(Goal goal) {
            foreach (Goal g in App.Goals) {
                if (g.ContributesID == goal.ID) {
                    g.ContributesID = 0;
                }
            }
        }
		/// <summary>
		/// Implements the Delete Context NodeMenu function
		/// </summary>
		public void DeleteContextCommand() {
			if (SelectedNode == null) return;
			Context con = SelectedNode.Tag as Context;
			if (con == null) return;
			if (con.IsNull) return;
			
			if (DialogResult.Yes == MessageForm.Show("Really delete Context " + con.Title + "?",
			                                         "Delete Context", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, false)) {
				RemoveContextFromTasks(con);
				Contexts.Remove(con);
				SelectedNode = FindNodeByName("All Tasks", null);
				RefreshNodeCounts();
			} // if yes
		}
		
		/// <summary>
		/// After OK in the archive dialog, the project branch is rebuilt, which leaves out archived
		/// projects, and the filter and counts are redone. The dialog's wording follows the saved
		/// UseProjects setting.
		/// </summary>
		public void ProjectArchiveCommand() {
			using (ArchiveDialog p = new ArchiveDialog()) {
				if (App.Settings.UseProjects) {
					p.ArchiveType = "Project";
				} else {
					p.ArchiveType = "Folder";
				}
				if (p.ShowDialog() == DialogResult.OK) {
					RefreshProjects();
					ApplyFilter();
					RefreshNodeCounts();
				}
			}
		}
		
		/// <summary>
		/// Same as ProjectArchiveCommand for goals; RefreshGoals leaves out archived goals in both
		/// layouts.
		/// </summary>
		public void GoalArchiveCommand() {
			using (ArchiveDialog p = new ArchiveDialog()) {
				p.ArchiveType = "Goal";
				if (p.ShowDialog() == DialogResult.OK) {
					RefreshGoals();
					ApplyFilter();
					RefreshNodeCounts();
				}
			}
		}

        public void ExpandGoals() {
            if (goalTree != null) goalTree.ExpandAll();
        }
		
		/// <summary>
		/// Same detach as RemoveProjectFromTasks, for contexts.
		/// </summary>
		private void RemoveContextFromTasks(Context c) {
			foreach (Task t in App.Tasks.OriginalList) {
				if (t.Context == c) {
					t.Context = null;
				}
			}
		}

		protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e) {
			beforeEditNodeBounds = e.Node.Bounds;
			base.OnBeforeLabelEdit (e);
		}

		/// <summary>
		/// Finishes a rename started by a Rename command. Blank input puts originalText back.
		/// Otherwise the trimmed text goes on the node, is checked against names of the same kind,
		/// and is applied to the object behind the node; that list is then resorted, the node
		/// reselected by name, the counts redone and FilterChanged raised.
		/// </summary>
		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e) {
			if (!isEditing) return;
			// LabelEdit and isEditing are reset first, so every return path below leaves the tree
			// out of edit mode.
			LabelEdit = false;
			string labelNoCount = FilterTreeView.RemoveCountFromText(e.Node.Text);
			Trace.WriteLine("AfterLabelEdit " + labelNoCount + " -> " + e.Label);
			isEditing = false;
			
			// if the user enters an empty string, it's a cancel edit
			string validatedLabel = e.Label;
			// Whitespace-only input counts as blank.
			if (String.IsNullOrEmpty(validatedLabel) || String.IsNullOrEmpty(validatedLabel.Trim())) {
				e.CancelEdit = true;
				e.Node.Text = originalText;
				return;
			} else {
				validatedLabel = validatedLabel.Trim();
				e.CancelEdit = true; // Explicitly cancel the edit -- otherwise the node's text label is reset to the old value!
				// This is our only chance to change the text to its validated value
				e.Node.Text = validatedLabel;

			}

			if (e.Node.Tag is Project) {
				string type = App.Settings.UseProjects ? "Project " : "Folder ";
				// A duplicate name shows a message for projects and goals and is refused without a
				// message for contexts and custom filters; each case puts back the original label
				// with its count.
				if (projects.Find(validatedLabel) != null) {
					MessageForm.Show(type + validatedLabel + " already exists", "EldeTec",
					                 MessageBoxButtons.OK, MessageBoxIcon.Hand, false);
					e.CancelEdit = true;
					e.Node.Text = originalText;
					return;
				}
				Project p = e.Node.Tag as Project;
				p.Title = validatedLabel;
				Trace.WriteLine("Renamed " + type + validatedLabel + ": id " +  p.ID);
				projects.Sort();
				projects.OnItemChanged(p);				
				TreeNode tn = FindNodeByName(projectTree.Text, validatedLabel);
				// The renamed node is found again by name; FindNode ignores any count on the root
				// label.
				if (tn != null) SelectedNode = tn;
			} else if (e.Node.Tag is Context) {
				if (contexts.Find(validatedLabel) != null) {
					e.CancelEdit = true;
					e.Node.Text = originalText;
					return;
				}
				Context cn = e.Node.Tag as Context;
				cn.Title = validatedLabel;
				contexts.Sort();
				contexts.OnItemChanged(cn);
				TreeNode tn = FindNodeByName(contextTree.Text, validatedLabel);
				if (tn != null) SelectedNode = tn;
			} else if (e.Node.Tag is string &&  (string)e.Node.Tag == "Tag") {
				// Tags are renamed through the tag manager, starting from the old label without
				// its count.
				string oldTag = FilterTreeView.RemoveCountFromText(originalText);
				App.TagManager.RenameTag(oldTag, validatedLabel);
				TreeNode tn = FindNodeByName(tagTree.Text, validatedLabel);
				if (tn != null) SelectedNode = tn;
			} else if (e.Node.Tag is CustomFilter) {
				if (App.CustomFilters.Find(validatedLabel) != null) {
					e.CancelEdit = true;
					e.Node.Text = originalText;
					return;
				}
				CustomFilter cf = e.Node.Tag as CustomFilter;
				cf.Name = validatedLabel;
				// Custom filters are only resorted; no item-changed notification is sent for them
				// here.
				App.CustomFilters.Sort();
				TreeNode tn = FindNodeByName(customTree.Text, validatedLabel);
				if (tn != null) SelectedNode = tn;
			} else if (e.Node.Tag is Goal) {
				if (goals.Find(validatedLabel) != null) {
					MessageForm.Show("Goal " + validatedLabel + " already exists",
					                 "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.Hand, false);

					e.CancelEdit = true;
					e.Node.Text = originalText;
					return;
				}
				Goal goal = e.Node.Tag as Goal;
				goal.Title = validatedLabel;
				Trace.WriteLine("Renamed Goal " + validatedLabel + ": id " +  goal.ID);
				goals.Sort();
				goals.OnItemChanged(goal);
				TreeNode tn = FindNodeByName(goalTree.Text, validatedLabel);
				if (tn != null) SelectedNode = tn;
			}

			RefreshNodeCounts();
			// FilterChanged carries the task list's current filter rather than a newly computed
			// one, so listeners are notified without the filter changing.
			OnFilterChanged(this, new FilterChangedEventArgs(App.Tasks.Filter));
		}
		
		#region All things Folders, because .Net library can't see past the first level
		
		/// <summary>
		/// Returns the tooltip version of a node's name (counts removed)
		/// </summary>
		private string StripCountsFromTitle(string title) {
			// Cuts at the first '(' and trims trailing spaces: 'Work (12)' gives 'Work', and 'Plan
			// (A) (3)' gives 'Plan'.
			int i = title.IndexOf('(');
			return (i < 0 ? title : title.Remove(i)).TrimEnd();
		}
		
		/// <summary>
		/// Finds a node with a given label in the subtree of the given root (defaults to first level), recursing to 2nd level
		/// Because the TreeView built-in Find function is useless!
		/// </summary>
		private TreeNode FindNode(TreeNode root, string label) {
			// A null or empty label finds nothing. With no root only the top level is searched;
			// with a root, each child is checked and then that child's own children. Roots and
			// children are compared with counts stripped from both sides, while grandchildren are
			// compared by their full text against the stripped label.
			if (String.IsNullOrEmpty(label)) {
				return null;
			}

			string titleNoCount = StripCountsFromTitle(label);

			if (root == null) {
				foreach (TreeNode rootNode in Nodes) {
					if (StripCountsFromTitle(rootNode.Text) == titleNoCount)
						return rootNode;
				}
				return null;
			} else {
				foreach (TreeNode n1 in root.Nodes) {
					if(StripCountsFromTitle(n1.Text) == titleNoCount)
						return n1;
					if (n1.Nodes.Count > 0) {
						foreach (TreeNode n2 in n1.Nodes) {
							if (n2.Text == titleNoCount)
								return n2;
						}
					}
				}
				return null;
			}
		}
		#endregion
		
		/// <summary>
		/// Rebuilds the menu from scratch on each opening, in sections: All Tasks; a New item when
		/// a root header is selected; commands for the kind of object in the node's Tag; then
		/// expand and collapse items and the Auto Collapse toggle.
		/// </summary>
		protected virtual void ContextMenuStrip_Opening(object sender, CancelEventArgs e) {
			ContextMenuStrip.Font = this.Font;
			
			// Need to resize the icons to fit the menu bounds
			ContextMenuStrip.ImageScalingSize = App.IconSize;
			
			TreeNode node = SelectedNode;
			if (node == null) return;
			
			ToolStripItemCollection sysItems = ContextMenuStrip.Items;
			sysItems.Clear();
			sysItems.Add("&All Tasks", Resources.Home_256);
			sysItems.Add("-");
			// Headers such as Projects and Tags always have children, so they never carry a count
			// and are compared directly. Completed, and My Filters when it is empty, do get a
			// count, so their labels are stripped first.
			if (node.Parent == null) {
				if (node.Text == "Projects") {
					sysItems.Add("&New Project");
				} else if (node.Text == "Contexts") {
					sysItems.Add("&New Context");
				} else if (node.Text == "Tags") {
					sysItems.Add("&New Tag");
					sysItems.Add("Delete &Unused Tags");
                } else if (RemoveCountFromText(node.Text) == "Completed") {
                    sysItems.Add("&Delete all completed tasks");
                } else if (node.Text == "Folders") {
                    sysItems.Add("&New Folder");
				} else if (RemoveCountFromText(node.Text) == "My Filters") {
					sysItems.Add("&New Filter");
				} else if (node.Text == "Goals") {
					sysItems.Add("&New Goal");
				}
			}
			
			if (node.Tag != null) {
				if (node.Tag is Project) {
					// The null project, context, tag and goal nodes show Rename and Delete
					// disabled rather than hidden.
					bool isNull = node.Tag == Project.NullProject;

					if (useProjects) {
						sysItems.Add("&New Project");
						sysItems.Add("&Rename Project").Enabled = !isNull;
						sysItems.Add("&Delete Project").Enabled = !isNull;
						sysItems.Add("-");
						sysItems.Add("Project &Archive...");
					} else {
						sysItems.Add("&New Folder");
						sysItems.Add("&Rename Folder").Enabled = !isNull;
						sysItems.Add("&Delete Folder").Enabled = !isNull;
						sysItems.Add("-");
						sysItems.Add("Folder &Archive...");
					}
				} else if (node.Tag is Context) {
					sysItems.Add("&New Context");
					bool isNull = node.Tag == Context.NullContext;
					sysItems.Add("&Rename Context").Enabled = !isNull;
					sysItems.Add("&Delete Context").Enabled = !isNull;
                } else if (node.Tag is String) {
                    if ((string)node.Tag == "Tag") {
						sysItems.Add("&New Tag");
						bool isNull = node.Text == "No Tag";
                        sysItems.Add("&Rename Tag").Enabled = !isNull;
                        sysItems.Add("&Delete Tag").Enabled = !isNull;
                        sysItems.Add("-");
						sysItems.Add("Delete &Unused Tags");
                    }
				} else if (node.Tag is CustomFilter) {
					sysItems.Add("&New Filter");
					sysItems.Add("&Edit Filter");
					sysItems.Add("&Delete Filter");
				} else if (node.Tag is Goal) {
					bool isNull = node.Tag == Goal.NullGoal;
					sysItems.Add("&New Goal");
					sysItems.Add("&Rename Goal").Enabled = !isNull;
					sysItems.Add("&Delete Goal").Enabled = !isNull;
					sysItems.Add("Goal &Properties").Enabled = !isNull;
					sysItems.Add("-");
					sysItems.Add("Goal &Archive...");
				}				
			} else {
				// Level group nodes carry no Tag, so they are recognised by reference to offer New
				// Goal.
				if (node == lifetimeGoalTree || node == longtermGoalTree || node == shorttermGoalTree)
					sysItems.Add("&New Goal");
			}
			
			// A separator is added only when the last item is not one already, so two never appear
			// in a row.
			if (ContextMenuStrip.Items.Count>0 && !(ContextMenuStrip.Items[ContextMenuStrip.Items.Count-1] is ToolStripSeparator))
				sysItems.Add("-");
			
			if (node.Nodes.Count > 0) {
				if (node.IsExpanded) sysItems.Add("&Collapse"); else sysItems.Add("&Expand");
			}
			
			sysItems.Add("&Expand All");
			sysItems.Add("&Collapse All");
			ToolStripMenuItem autoCheck = new ToolStripMenuItem("&Auto Collapse");
			// The check mark shows the setting at opening time; choosing the item runs
			// AutoCollapseCommand and leaves the setting as it is.
			autoCheck.Checked = App.Settings.AutoCollapse;
			sysItems.Add(autoCheck);
		}
		
		/// <summary>
		/// F2 starts the rename that fits the kind of object in the selected node's Tag. With no
		/// selection the key goes no further; otherwise it is passed on to the base handler.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			switch (e.KeyCode) {
				case Keys.F2:
					if (SelectedNode == null) return;
					if (SelectedNode.Tag is Project) {
						RenameProjectCommand();
					} else if (SelectedNode.Tag is Context) {
						RenameContextCommand();
					} else if (SelectedNode.Tag is CustomFilter) {
						RenameFilterCommand();
					} else if (SelectedNode.Tag as string == "Tag") {
						RenameTagCommand();
					} else if (SelectedNode.Tag is Goal) {
						RenameGoalCommand();
					}
					break;
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Only goal nodes can be dragged inside the tree. The node itself is the drag data, which
		/// CanDrop and OnDragDrop read back as a TreeNode.
		/// </summary>
		protected override void OnItemDrag(ItemDragEventArgs e) {
			TreeNode node = e.Item as TreeNode;
			if (node != null && node.Tag is Goal) {
				DoDragDrop(node, DragDropEffects.Move);
			}
			
			base.OnItemDrag(e);
		}

		/// <summary>
		/// The selection is saved first because OnDragOver moves it to each hovered target. Task
		/// lists and goal nodes are accepted; anything else shows no drop effect.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e) {
			bool canDrop = false;
			dragSavedSelection = SelectedNode;
			
			// only taskview can drag tasks; the notebookview doesn't have TaskLists
			if (e.Data.GetDataPresent(typeof(List<Task>))) {
				canDrop = true;
			} else if (e.Data.GetDataPresent(typeof(TreeNode))) {
				TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
				if (node.Tag is Goal) canDrop = true;
			}
			e.Effect = canDrop ? DragDropEffects.Move : DragDropEffects.None;
			
			base.OnDragEnter(e);
		}
		
		
		/// <summary>
		/// Determines if dragging the current node can drop on the target node
		/// </summary>
		/// <param name="node"> the target node</param>
		/// <returns>true if it can drop, false if not</returns>
		protected virtual bool CanDrop(TreeNode node, DragEventArgs e) {
			// Tasks may drop on projects, contexts, goals, tags, No Tag, Status and Priority
			// children, and the Starred, Next Action and Goals roots. A goal may drop on another
			// goal, on a level group in the flat layout, or on the Goals root in the hierarchy
			// layout, but never on itself, and never from or onto No Goal.
			if (node == null) return false;
			
			if (node.Tag is CustomFilter) return false;

			if (e.Data.GetDataPresent(typeof(List<Task>))) {
                if (node.Tag is Project || node.Tag is Context || node.Tag is Goal || (string)node.Tag == "Tag" || (string)node.Tag == "No Tag") {
					return true;
				} else {
					string nodeText;
					if (node.Parent != null) {
						nodeText = node.Parent.Text;
						// Drag to Status or Priority nodes but not Start by, Due by, or My Filters nodes
						if (nodeText == "Status" || nodeText == "Priority")
							return true;
					} else {
						// Root targets are compared without counts, because Starred and Next
						// Action are leaves that carry one.
						nodeText = RemoveCountFromText(node.Text);
						if (nodeText == "Starred" || nodeText == "Next Action" || nodeText == "Goals")
							return true;
					}
				}
			} else if (e.Data.GetDataPresent(typeof(TreeNode))) {
				TreeNode fromNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
				if (fromNode.Tag == Goal.NullGoal) return false;
				if (node.Tag == Goal.NullGoal) return false;
				if (node == fromNode) return false;
				
				if (useGoalHierarchy) {
					Goal fromGoal = fromNode.Tag as Goal;
					if (fromGoal == null) return false;
					if (node == goalTree) return true; // drop on Goals root means no contributors
					
					Goal toGoal = node.Tag as Goal;
					// A short-term goal takes no contributors, the same rule NewGoalCommand
					// follows when it refuses to nest under one.
					if (toGoal == null || toGoal.IsNull || toGoal.Level == GoalType.ShortTerm) return false;
					
					// already has the contributor
					if (fromGoal.ContributesID == toGoal.ID) return false;
					
					// already a contributor
					List<Goal> contributes = App.Goals.Contributors(fromGoal);
					if (contributes != null && contributes.IndexOf(toGoal) >= 0) return false;
					
					// don't sweat the contribution loop case -- it can't be saved
					
					return true;
				} else {
					if (node == lifetimeGoalTree || node == longtermGoalTree || node == shorttermGoalTree) return true;
					if (node.Tag is Goal) return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Each move hit-tests the pointer again. A valid target becomes the selection and sets
		/// isDragging so that this selection applies no filter; an invalid target shows no effect
		/// and keeps the last selection.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e) {
			Point target = PointToClient(new Point(e.X, e.Y));
			TreeViewHitTestInfo hit = HitTest(target);
			e.Effect = DragDropEffects.None;
			if (hit != null) {
				TreeNode node = hit.Node;
				if (node != null && CanDrop(node, e)) {
					e.Effect = DragDropEffects.Move;
					isDragging = true;
					SelectedNode = node;
				}
			}

			base.OnDragOver(e);
		}
		
		/// <summary>
		/// Leaving the control ends the drag and puts back the selection saved in OnDragEnter.
		/// </summary>
		protected override void OnDragLeave(EventArgs e) {
			isDragging = false;
			SelectedNode = dragSavedSelection;
			base.OnDragLeave(e);
		}
		
		/// <summary>
		/// A task drop writes the target's value into every dragged task and then restores the
		/// saved selection. A goal drop changes the goal's level or parent, rebuilds the goal
		/// branch, recounts and returns before the base handler.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e) {
			isDragging = false;
			Point target = PointToClient(new Point(e.X, e.Y));
			TreeViewHitTestInfo hit = HitTest(target);
			if (hit == null) return;
			TreeNode node = hit.Node;
			if (node == null) return;
			
			if (e.Data.GetDataPresent(typeof(List<Task>))) {
				List<Task> tasks = (List<Task>)e.Data.GetData(typeof(List<Task>));
				if (tasks == null || tasks.Count == 0) return;
	
				if (node.Tag is Project) {
					Project p = (Project)node.Tag;
					foreach (Task t in tasks) {
						t.Project = p;
					}
				} else if (node.Tag is Context) {
					Context c = (Context)node.Tag;
					foreach (Task t in tasks) {
						t.Context = c;
					}
				} else if (node.Tag is Goal) {
					Goal go = (Goal)node.Tag;
					foreach (Task t in tasks) {
						t.Goal = go;
					}
                } else if ((string)node.Tag == "Tag") {
                    foreach (Task t in tasks) {
                        // The label without its count is added to each task's tag string through
                        // TagManager.AddTagToString, keeping the task's other tags.
                        t.Tag = TagManager.AddTagToString(RemoveCountFromText(node.Text), t.Tag);
                    }
                } else if ((string)node.Tag == "No Tag") {
                    foreach (Task t in tasks) {
                        // Dropping on No Tag clears all of a task's tags.
                        t.Tag = null;
                    }
				} else if (node.Parent != null) {
					string nodeText = node.Parent.Text;
					switch (nodeText) {
						case "Status":
							// Index plus one gives the status: Active, at index 1, gives value 2;
							// No Status gives None.
							StatusType newStatus = RemoveCountFromText(node.Text) == "No Status" ? StatusType.None : (StatusType)node.Index+1;
							foreach (Task t in tasks) {
								t.Status = newStatus;
							}
							break;
						case "Priority":
							// Priority counts down from 3: Top at index 0 gives 3, Low gives 0 and
							// Negative gives -1.
							PriorityType newPriority = (PriorityType)(3-node.Index);
							foreach (Task t in tasks) {
								t.Priority = newPriority;
							}
							break;
					}
				} else {
					string nodeText = RemoveCountFromText(node.Text);
					switch (nodeText) {
						// The Next Action and Starred roots toggle each task separately, so a
						// mixed selection ends up mixed the other way round.
						case "Next Action":
							foreach (Task t in tasks) {
								if (t.Status == StatusType.NextAction)
									t.Status = StatusType.None;
								else
									t.Status = StatusType.NextAction;
							}
							break;
						case "Starred":
							foreach (Task t in tasks) {
								t.Star = !t.Star;
							}
							break;
					}
				}
				// The selection goes back to where it was before the drag, so the drop does not
				// leave the target selected.
				SelectedNode = dragSavedSelection;
			} else if (e.Data.GetDataPresent(typeof(TreeNode))) {
				TreeNode fromNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
				if (CanDrop(node, e)) {
					Goal fromGoal = fromNode.Tag as Goal;
					if (fromGoal != null) {
						// Dropping on a level group sets the goal's level from the group's label.
						if (node == lifetimeGoalTree || node == longtermGoalTree || node == shorttermGoalTree) {
							string nodeText = RemoveCountFromText(node.Text);
							switch (nodeText) {
								case "Lifetime Goals":
									fromGoal.Level = GoalType.Lifetime;
									break;
								case "Long-term Goals":
									fromGoal.Level = GoalType.LongTerm;
									break;
								case "Short-term Goals":
									fromGoal.Level = GoalType.ShortTerm;
									break;
							}
						} else {
							Goal toGoal = node.Tag as Goal;
							if (useGoalHierarchy) {
								// The contribution is set or cleared first. The level test below
								// runs only with a non-zero ContributesID, and a drop on the Goals
								// root has just set it to zero, so toGoal is never null there.
								if (node == goalTree || (toGoal != null && !toGoal.IsNull && toGoal.Level != GoalType.ShortTerm && toGoal != fromGoal)) {
									// drop on Goals root means no contributors
									if (node == goalTree) {
										fromGoal.ContributesID = 0;
									} else {
										fromGoal.ContributesID = toGoal.ID;
									}
									
									// is this goal contributed to by anything?
									if (fromGoal.ContributesID != 0 && fromGoal.Level <= toGoal.Level) {
										fromGoal.Level = (GoalType)(toGoal.Level + 1);
									}
								    
									// does this goal contribute by anything?
									// the fromGoal cannot have a child of higher level -- it might contribute
									// to something else and create a contribution loop
									List<Goal> children = App.Goals.Children(fromGoal);
									// Only direct children are checked: a goal just moved to
									// ShortTerm detaches its ShortTerm children, so each remaining
									// child sits deeper than it.
									if (children != null && children.Count > 0) {
										foreach (Goal child in children) {
											if (child.Level <= fromGoal.Level) child.ContributesID = 0;
										}
									}
								}
							} else {
								// In the flat layout a goal dropped on another goal takes that
								// goal's level and so moves into its group.
								if (toGoal != null)
									fromGoal.Level = toGoal.Level;
							}
						}
                        // The goal path returns here, skipping the base handler and the recount at
                        // the end.
                        this.RefreshGoals();
						RefreshNodeCounts();
						return;
					}
				}
			}
			
			// What was dropped has changed the counts (the notebook's drops come here too).
			RefreshNodeCounts();
			base.OnDragDrop(e);
		}
		
		private void SelectGoal(Goal g) {
			switch (g.Level) {
				case GoalType.Lifetime:
					foreach (TreeNode n in lifetimeGoalTree.Nodes)
						if (n.Tag == g) {
							SelectedNode = n;
							return;
						}
					break;
				case GoalType.LongTerm:
					foreach (TreeNode n in longtermGoalTree.Nodes)
						if (n.Tag == g) {
							SelectedNode = n;
							return;
						}
					break;
				case GoalType.ShortTerm:
					foreach (TreeNode n in shorttermGoalTree.Nodes)
						if (n.Tag == g) {
							SelectedNode = n;
							return;
						}
					break;
			}
		}
		
		/// <summary>
		/// The control is hidden while the base handler runs and the icon size and row height are
		/// computed again from the new font; afterwards its earlier visibility is restored.
		/// </summary>
		protected override void OnFontChanged(EventArgs e) {
			bool visible = Visible;
			Visible = false;
			
			base.OnFontChanged(e);
			SetImageLists();
			SetItemHeights();
			
			Visible = visible;
		}
		
		/// <summary>
		/// Paints only the label, since the draw mode is OwnerDrawText; the rectangle is the node's
		/// bounds, enlarged to fit the measured text. The selected node gets highlight colours with
		/// focus, slate grey without it, and a focus rectangle; other nodes get window colours.
		/// </summary>
		protected override void OnDrawNode(DrawTreeNodeEventArgs e) {
			if (e.Node == null) return;
			if (Font == null) return;
            if (e.Graphics == null) return;
            if (e.Bounds.X == -1) return; // overrun .Net sometimes draws the root node before setting it up

			Font font = Font;
			
			Color textBack = SystemColors.WindowText;
			Color back = SystemColors.Window;
			
			Size textSize = TextRenderer.MeasureText(e.Node.Text, font, e.Bounds.Size,
			                                         TextFormatFlags.NoClipping |
			                                         TextFormatFlags.NoPrefix |
			                                         TextFormatFlags.VerticalCenter);
			
			Rectangle textRect = new Rectangle(e.Bounds.Left, e.Bounds.Top,
			                                 (textSize.Width > e.Bounds.Width ) ?
			                                 textSize.Width : e.Bounds.Width,
			                                 (textSize.Height > e.Bounds.Height) ?
			                                 textSize.Height : e.Bounds.Height);
			
			string txt = e.Node.Text + "                                                   "; // padding to paint over the old text
			
			if (e.Node == SelectedNode) {
				if (ContainsFocus) {
					textBack = SystemColors.HighlightText;
					back = SystemColors.Highlight;
				} else {
					textBack = SystemColors.HighlightText;
					back = Color.SlateGray;
				}
				
				e.Graphics.FillRectangle(new SolidBrush(back), textRect);
				ControlPaint.DrawFocusRectangle(e.Graphics, textRect, textBack, SystemColors.Highlight);
				
				TextRenderer.DrawText(e.Graphics, txt, font, textRect, textBack,
			                         TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
				return;
			}
			
			e.Graphics.FillRectangle(new SolidBrush(back), textRect);
			TextRenderer.DrawText(e.Graphics, txt, font, textRect, textBack,
			                         TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
		}
		
		#region Node Counting
		
		/// <summary>
		/// These fields are static, so the task view and the notebook view share a single count at
		/// a time. A request made while any count runs is recorded, one pending request per kind of
		/// view, and started from CountThread_Completed.
		/// </summary>
		private static bool _isBackgroundRunning = false;
		private static bool _isNoteViewDeferred = false;
		private static bool _isTaskViewDeferred = false;
		private static bool _hasDataChanged = false; // only needed if count values are unused
		private static FilterTreeView _deferredTaskView = null;
		private static NotebookFilterView _deferredNoteView = null;
		
		/// <summary>
		/// Starts a background recount unless one is already running; in that case this view is
		/// remembered and recounted afterwards, so repeated requests while busy collapse into one.
		/// The data array is built on the calling thread, and _hasDataChanged is reset so the
		/// completion handler can tell whether any count moved.
		/// </summary>
		public void RefreshNodeCounts() {
			if (_isBackgroundRunning) {
				// defer the recount until the running one completes
				if (this is NotebookFilterView) {
					_isNoteViewDeferred = true;
					_deferredNoteView = (NotebookFilterView)this;
				} else {
					_isTaskViewDeferred = true;
					_deferredTaskView = this;
				}
				return;
			}
			_isBackgroundRunning = true;
			
			_hasDataChanged = false;
			NodeData[] args = MakeNodeDataArray();
			RunBackgroundThread(args);
		}
		
		/// <summary>
		/// Each recount uses a new BackgroundWorker: DoWork runs off the UI thread, and
		/// RunWorkerCompleted is raised through the synchronization context of the starting thread,
		/// which is the UI thread's.
		/// </summary>
		internal void RunBackgroundThread(NodeData[] data) {
			if (data.Length < 1) return;
			
			BackgroundWorker bgworker = new BackgroundWorker();
			bgworker.WorkerReportsProgress = true;

			bgworker.DoWork += CountThread_DoWork;
			bgworker.RunWorkerCompleted += CountThread_Completed;
			
			bgworker.RunWorkerAsync(data);
		}
		
		private void CountThread_Completed(object sender, RunWorkerCompletedEventArgs e) {
			// The flag is cleared only here, so no other count starts (and resets _hasDataChanged)
			// before this one is shown, and a recount requested below starts a new worker.
			_isBackgroundRunning = false;
			NodeData[] data = (NodeData[])e.Result;
			// New counts are written to the labels only if at least one differs from the shown
			// number. A pending notebook recount starts before a pending task recount; starting
			// one sets the running flag again, so the other keeps waiting and runs after that
			// count completes.
			if (_hasDataChanged)
				ShowAllNodeCounts(data);
			if (_isNoteViewDeferred) {
				_isNoteViewDeferred = false;
				if (_deferredNoteView != null)
					_deferredNoteView.RefreshNodeCounts();
			} else if (_isTaskViewDeferred) {
				_isTaskViewDeferred = false;
				if (_deferredTaskView != null)
					_deferredTaskView.RefreshNodeCounts();
			}
		}
		
		/// <summary>
		/// Replaces any ' (n)' suffix with the new count, e.g. 'Work (3)' with 5 gives 'Work (5)';
		/// the label is assigned only when it changes.
		/// </summary>
		private void ShowCountForNode(TreeNode node, int count) {
			string t = node.Text;
			t = RemoveCountFromText(t);
			t = t + " (" + count + ")";
			if (node.Text != t) {
				node.Text = t;
			}
		}
		
		private void ShowAllNodeCounts(NodeData[] data) {
			BeginUpdate();
			foreach (NodeData nd in data) ShowCountForNode(nd.Node, nd.Count);
			EndUpdate();
		}
		
		private void CountThread_ProgressChanged(object sender, ProgressChangedEventArgs e) {
			NodeData nd = (NodeData)e.UserState;
			if (String.IsNullOrEmpty(nd.ParentText)) {
				// root node
				TreeNode ndp = FindNodeByName(nd.NodeText, null);
				if (ndp != null) ShowCountForNode(ndp, nd.Count);
			} else {
				TreeNode ndp = FindNodeByName(nd.ParentText, nd.NodeText);
				if (ndp != null) ShowCountForNode(ndp, nd.Count);
			}
		}

		/// <summary>
		/// Runs on the worker thread. For each entry it rebuilds the filter from the stored label
		/// strings rather than from the TreeNode, counts matching notes or tasks using real dates,
		/// and sets _hasDataChanged when the result differs from the count parsed from the label.
		/// The array with the new counts becomes the result for CountThread_Completed.
		/// </summary>
		private void CountThread_DoWork(object sender, DoWorkEventArgs e) {
			Trace.WriteLine("Starting node count update at " + DateTime.Now);
			BackgroundWorker bgworker = (BackgroundWorker)sender;
			NodeData[] data = (NodeData[])e.Argument;
			int pos = 0;
			int max = data.Length;
			bool isNotebook = this is NotebookFilterView;
			while (!bgworker.CancellationPending && pos < data.Length) {
				NodeData nd = data[pos];
				string filter = CalcFilterForNodeStrings(nd.NodeText, nd.ParentText, false);
				int c;
				c = isNotebook ? App.Notes.CountFilteredItemsFor(filter) : App.Tasks.CountFilteredItemsFor(filter);
				
				if (nd.Count != c) {
					if (!_hasDataChanged) _hasDataChanged = true;
					nd.Count = c;
				}
				
				data[pos].Count = c; // restore the count to prevent some out-of-synchrony when rebuilding the lists
				int pct = (pos * 100) / max;
				
				bgworker.ReportProgress (pct, nd);
				pos++;
			}
			e.Result = data;
			Trace.WriteLine("Completing node count update at " + DateTime.Now);
		}
		#endregion
		
		#region Static Utility (String) Functions
		
		/// <summary>
		/// Static utility function to return the text of a node without the count (" (n)")
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string RemoveCountFromText(string text) {	
			// Cuts from the last ' (' onward: 'Work (12)' gives 'Work', 'Plan (A) (3)' gives 'Plan
			// (A)', and text without ' (' comes back unchanged. A name that itself ends in '
			// (...)' loses that part even when it has no count.
			int pos = text.LastIndexOf(" (", StringComparison.Ordinal);
			if (pos >= 0) return text.Remove(pos);
			return text;
		}

		/// <summary>
		/// Static utility function to return the count as an int from " (n)" (return zero if there isn't one)
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static int GetCountFromText(string text) {
			// Parses the text after the last ' (' with the parentheses trimmed: 'Work (12)' gives
			// 12, while 'Work' and 'Plan (draft)' give 0.
			int count;
			char [] toTrim = {'(', ')'};
			int pos = text.LastIndexOf(" (", StringComparison.Ordinal);
			if (pos >= 0) {
				if (Int32.TryParse(text.Substring(pos+1).Trim(toTrim), out count)) return count;
			}
			return 0;
		}
		  
		/// <summary>
		/// Walks a subtree depth-first and lists every node that gets a count: all non-root nodes
		/// and root leaves, but not root headers with children, which is why headers never show a
		/// count. Each entry keeps the node, its label and parent label without counts, and the
		/// count now shown. A goal nested under another goal reports Goals as its parent, so it
		/// gets the hierarchy goal filter.
		/// </summary>
		private NodeData[] MakeDataArrayForNode(TreeNode node) {		
			List<NodeData> ta = new List<NodeData>();
			string parentText = "";
			if (node.Parent != null) {
				if (node.Tag is Goal && node.Parent.Tag is Goal) {
					parentText = "Goals";
				} else {
					parentText = RemoveCountFromText(node.Parent.Text);
				}
			}
			
			if (node.Parent != null || node.Nodes.Count == 0) {
				ta.Add(new NodeData {Node = node, NodeText = RemoveCountFromText(node.Text),
				               ParentText = parentText,
				               Count = GetCountFromText(node.Text)});
			}
			
			// Add recursively
			foreach(TreeNode child in node.Nodes) {
				NodeData[] ndChild = MakeDataArrayForNode(child);
				ta.AddRange(ndChild);
			}
			return ta.ToArray();
		}
		
		private NodeData[] MakeNodeDataArray() {		
			List<NodeData> nodes = new List<NodeData>();
			foreach (TreeNode root in Nodes) {
				NodeData[] ta = MakeDataArrayForNode(root);
				nodes.AddRange(ta);
			}
			return nodes.ToArray();
		}
		
		/// <summary>
		/// Builds the same kind of filter as CalcFilterForNode from labels alone and reads
		/// App.Settings instead of this instance's fields, so the static method can serve the count
		/// worker without touching tree nodes. Projects are named by label here, and custom filters
		/// are looked up by name in App.CustomFilters.
		/// </summary>
		public static string CalcFilterForNodeStrings(string nodeText, string parentText, bool virtualDates) {
			StringBuilder filter = new StringBuilder();
			if (String.IsNullOrEmpty(parentText)) {
				// root level nodes
				switch (nodeText) {
					case "All Tasks":
						break;
					case "Today":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("HasDueDate = true");
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("DueText { ");
						if (virtualDates) {
							filter.Append("Today");
						} else {
							filter.Append('\'');
							filter.Append(DateTime.Today.ToString("u"));
							filter.Append('\'');
						}

						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("DueText < ");
						if (virtualDates) {
							filter.Append("Tomorrow");
						} else {
							filter.Append('\'');
							filter.Append(DateTime.Today.AddDays(1.0).ToString("u"));
							filter.Append('\'');
						}
						break;
					case "Starred":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("Star = true");
						break;
					case "Next Action":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("IsNextAction = true");
						break;
					case "Hotlist":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("IsHotlisted = true");
						break;
					case "Completed":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("IsComplete = true");
						break;
				} //switch node
			} else {
				// second level nodes
				switch (parentText) {
					// Under Goals the saved setting decides: in the hierarchy layout the labels
					// are goal titles, and in the flat layout they are level group names such as
					// 'Lifetime Goals'.
					case "Goals":
						if (nodeText == "No Goal") {
							filter.Append(FilteredBindingList<Task>.AND);
							filter.Append("GoalTitleString = None");
						} else {
							if (App.Settings.UseGoalHierarchy) {
								filter.Append(FilteredBindingList<Task>.AND);
								filter.Append("GoalHierarchy = ");
								filter.Append(nodeText);
							} else {
								filter.Append(FilteredBindingList<Task>.AND);
								filter.Append("GoalLevelString = ");
								filter.Append(nodeText);
							}
						}
						break;
					case "My Filters":
						CustomFilter filt = App.CustomFilters.Find(nodeText);
						if (filt != null) {
							filter.Append(FilteredBindingList<Task>.AND);
							if (virtualDates) {
								filter.Append(filt.Filter);
							} else {
								filter.Append(ConvertVirtualToRealDates(filt.Filter));
							}
						}
						break;
					case "Projects":
					case "Folders":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("ProjectTitleString = ");
						if (String.IsNullOrEmpty(nodeText)) {
							filter.Append("None");
						} else {
							filter.Append(nodeText);
						}
						break;
					case "Contexts":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("ContextTitleString = ");
						if (nodeText == "No Context") {
							filter.Append("None");
						} else {
							filter.Append(nodeText);
						}
						break;
					case "Lifetime Goals":
					case "Long-term Goals":
					case "Short-term Goals":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("GoalTitleString = ");
						filter.Append(nodeText);
						break;
					case "Tags":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("TagString = ");
						// No Tag maps to None; unlike CalcFilterForNode, this path leaves the tag
						// manager's selection alone.
						filter.Append(nodeText == "No Tag" ? "None" : nodeText);
						break;
					case "Due by":
						
						if (nodeText == "Undated") {
							filter.Append(FilteredBindingList<Task>.AND);
							filter.Append("HasDueDate = false");
						} else {
							filter.Append(FilteredBindingList<Task>.AND);
							filter.Append("HasDueDate = true");
							switch (nodeText) {
								case "Overdue":
									// Reads the saved ShowComplete setting, the same value
									// SetContents loads into this class's flag.
									if (App.Settings.ShowComplete) {
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("IsComplete = false");
									}
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("DueText < ");
									if (virtualDates) {
										filter.Append(nodeText);
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.ToString("u"));
										filter.Append('\'');
										}
									break;
								case "Today":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("DueText < ");
									if (virtualDates) {
										filter.Append(nodeText);
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddDays(1.0).ToString("u"));
										filter.Append('\'');
									}
									break;
								case "Tomorrow":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("DueText < ");
									if (virtualDates) {
										filter.Append(nodeText);
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddDays(2.0).ToString("u"));
										filter.Append('\'');
									}
									break;
								case "1 Week":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("DueText < ");
									if (virtualDates) {
										filter.Append("1Week");
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddDays(7.0).ToString("u"));
										filter.Append('\'');
									}
									break;
								case "1 Month":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("DueText < ");
									if (virtualDates) {
										filter.Append("1Month");
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddMonths(1).ToString("u"));
										filter.Append('\'');
									}
									break;
								case "3 Months":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("DueText < ");
									if (virtualDates) {
										filter.Append("3Months");
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddMonths(3).ToString("u"));
										filter.Append('\'');
									}
									break;
								case "1 Year":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("DueText < ");
									if (virtualDates) {
										filter.Append("1Year");
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddYears(1).ToString("u"));
										filter.Append('\'');
										}
									break;
							}
						}
						break;
					case "Start by":
						if (nodeText == "Undated") {
							filter.Append(FilteredBindingList<Task>.AND);
							filter.Append("HasStartDate = false");
						} else {
							filter.Append(FilteredBindingList<Task>.AND);
							filter.Append("HasStartDate = true");
							switch (nodeText) {
								case "Past":
									if (App.Settings.ShowComplete) {
										filter.Append(FilteredBindingList<Task>.AND);
										filter.Append("IsComplete = false");
									}
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("StartText < ");
									if (virtualDates) {
										filter.Append(nodeText);
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.ToString("u"));
										filter.Append('\'');
										}
									break;
								case "Today":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("StartText < ");
									if (virtualDates) {
										filter.Append(nodeText);
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddDays(1.0).ToString("u"));
										filter.Append('\'');
									}
									break;
								case "Tomorrow":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("StartText < ");
									if (virtualDates) {
										filter.Append(nodeText);
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddDays(2.0).ToString("u"));
										filter.Append('\'');
									}
									break;
								case "1 Week":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("StartText < ");
									if (virtualDates) {
										filter.Append("1Week");
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddDays(7.0).ToString("u"));
										filter.Append('\'');
									}
									break;
								case "1 Month":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("StartText < ");
									if (virtualDates) {
										filter.Append("1Month");
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddMonths(1).ToString("u"));
										filter.Append('\'');
									}
									break;
								case "3 Months":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("StartText < ");
									if (virtualDates) {
										filter.Append("3Months");
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddMonths(3).ToString("u"));
										filter.Append('\'');
									}
									break;
								case "1 Year":
									filter.Append(FilteredBindingList<Task>.AND);
									filter.Append("StartText < ");
									if (virtualDates) {
										filter.Append("1Year");
									} else {
										filter.Append('\'');
										filter.Append(DateTime.Today.AddYears(1).ToString("u"));
										filter.Append('\'');
										}
									break;
							}
						}
						break;
					case "Priority":
						filter.Append(FilteredBindingList<Task>.AND);
						filter.Append("Priority = ");
						filter.Append(nodeText);
						break;
					case "Status":
						if (nodeText == "Next Action") {
							filter.Append(FilteredBindingList<Task>.AND);
							filter.Append("IsNextAction = true");
						} else {
							filter.Append(FilteredBindingList<Task>.AND);
							filter.Append("Status = ");
							switch (nodeText) {
								case "Next Action":
									filter.Append("NextAction");
									break;
								case "No Status":
									filter.Append("None");
									break;
								default:
									filter.Append(nodeText);
									break;
							}
						}
						break;
				} // switch parent
			} // else

			return filter.ToString();
		} // CalcFilterForNodeStrings
		#endregion
				
		#region Events
		/// <summary>
		/// Handler type for FilterChanged. It is nested in this class, so outside code names it
		/// FilterTreeView.FilterChangedEventHandler.
		/// </summary>
		public delegate void FilterChangedEventHandler (object sender, FilterChangedEventArgs e);
		#endregion

	}
}
