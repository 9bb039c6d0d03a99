/*
 * Shows a tree of note filters: SetContents builds the roots "All Notes" and either "Projects" or
 * "Folders", then fills the second root with one child per non-archived project, each tagged with
 * its Project, and restores the saved selection. RefreshProjects and RefreshProjectCounts later
 * rebuild or relabel those children. CalcFilter turns the selected node into a filter string, and
 * FilterDisplayString turns it into a short label. Dropping notes on a project node moves them
 * there, and editing a project node's label renames that project. Nodes are recognised by their
 * Project tag and by exact root texts, so those texts must match every string check below.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using EldeTec.Properties;

namespace EldeTec {

	internal class NotebookFilterView : FilterTreeView {
		#region Populate NotebookFilterView

		public override void SetContents() {
			BeginUpdate();
			Nodes.Clear();

			Projects = App.Projects;
			UseProjects = App.Settings.UseProjects;

			// Images are added in order, so each trailing number is the index that the ImageIndex
			// settings below refer to: 1 for All Notes, 2 for Projects and 12 for Folders.
			ImageList = new ImageList();
			ImageList.ColorDepth = ColorDepth.Depth32Bit;
			ImageList.Images.Add(Resources.FilterBullet16_bright);	// 0
			ImageList.Images.Add(Resources.Home16_bright);			// 1 
			ImageList.Images.Add(Resources.ManAtWork16_bright);		// 2
			ImageList.Images.Add(Resources.Context16_bright);		// 3
			ImageList.Images.Add(Resources.Date16_bright);			// 4
			ImageList.Images.Add(Resources.Flag_Red16_bright);		// 5
			ImageList.Images.Add(Resources.Talk16_bright);			// 6
			ImageList.Images.Add(Resources.Burn16_bright);			// 7
			ImageList.Images.Add(Resources.Star16_bright);			// 8
			ImageList.Images.Add(Resources.Right16_bright);			// 9
			ImageList.Images.Add(Resources.HotCheckbox16_bright);	// 10
			ImageList.Images.Add(Resources.BlueHand16_bright);		// 11
			ImageList.Images.Add(Resources.Folder16_bright);		// 12
			ImageList.Images.Add(Resources.Heart16_bright);			// 13

			StateImageList = new ImageList();
			StateImageList.Images.Add(Resources.ColdCheckbox16);
			StateImageList.Images.Add(Resources.GreenWhiteCheckbox16);
			StateImageList.Images.Add(Resources.BlockCheckbox16);

			// All Notes is added first, so it is Nodes[0], which ContextMenuStrip_ItemClicked and
			// AllNotesCommand rely on.
			var allNotesNode = Nodes.Add("All Notes");
			allNotesNode.ImageIndex = 1;
			allNotesNode.SelectedImageIndex = 1;

			projectTree = Nodes.Add(UseProjects ? "Projects" : "Folders");
			projectTree.ImageIndex = UseProjects ? 2 : 12;
			projectTree.SelectedImageIndex = UseProjects ? 2 : 12;

			if (App.Settings.ProjectsExpanded) {
				projectTree.Expand();
			} else {
				projectTree.Collapse();
			}
			// The NullProject node is added before the real projects, so it is always the first
			// child and gives notes without a project a node of their own.
			noProjectNode = projectTree.Nodes.Add(Project.NullProject.ToStringWithNoteCounts());
			noProjectNode.Tag = Project.NullProject;

			// Insert the project nodes into the projectTree
			foreach (var p in Projects) {
				if (!p.Archived) {
					projectTree.Nodes.Add(p.ToStringWithNoteCounts()).Tag = p;
				}
			}
			// The selection is restored from the two saved filter settings; EndUpdate comes before
			// RefreshNodeCounts.
			SelectedNode = FindNodeByName(App.Settings.NoteMainFilter, App.Settings.NoteSubFilter);
			App.Projects.ListChanged += new System.ComponentModel.ListChangedEventHandler(Projects_ListChanged);
			EndUpdate();
			RefreshNodeCounts();
		}

		/// <summary>
		/// Rebuilds only the project children, in the same way as SetContents; the roots and image
		/// lists are left as they are.
		/// </summary>
		public override void RefreshProjects() {
			BeginUpdate();
			projectTree.Nodes.Clear();
			noProjectNode = projectTree.Nodes.Add(Project.NullProject.ToStringWithNoteCounts());
			noProjectNode.Tag = Project.NullProject;

			foreach (var p in projects) {
				if (!p.Archived) {
					projectTree.Nodes.Add(p.ToStringWithNoteCounts()).Tag = p;
				}
			}
			SelectedNode = FindNodeByName(App.Settings.NoteMainFilter, App.Settings.NoteSubFilter);
			EndUpdate();
		}

		public override void RefreshProjectCounts() {
			BeginUpdate();
			foreach (TreeNode node in projectTree.Nodes) {
				// The cast relies on every child of projectTree carrying a Project tag, which
				// holds because both builders tag the NullProject node too.
				node.Text = ((Project)node.Tag).ToStringWithNoteCounts();
			}
			EndUpdate();
		}
		#endregion

		#region Events

		protected override void OnDragDrop(DragEventArgs e) {
			// The flag is cleared before the early returns, so a drop that misses a node still
			// ends the drag.
			isDragging = false;
			// Drop coordinates are screen-based and must be converted to client coordinates before
			// the hit test.
			Point pt = PointToClient(new Point(e.X, e.Y));
			TreeViewHitTestInfo info = HitTest(pt);
			if (info == null) {
				return;
			}
			TreeNode destinationNode = info.Node;
			if (destinationNode == null) {
				return;
			}
			var notes = (System.Collections.Generic.List<Note>)e.Data.GetData(typeof(System.Collections.Generic.List<Note>));
			if (notes == null || notes.Count == 0) {
				return;
			}

			// A drop on a root node changes no note, but the saved selection is still put back.
			if (destinationNode.Tag is Project) {
				var target = (Project)destinationNode.Tag;
				foreach (var n in notes) {
					n.Project = target;
				}
			}
			SelectedNode = dragSavedSelection;

			base.OnDragDrop(e);
		}

		/// <summary>
		/// Only project nodes, including the NullProject node, accept a drop.
		/// </summary>
		protected override bool CanDrop(TreeNode node, DragEventArgs e) {
			if (node == null) {
				return false;
			}
			if (node.Tag is Project) {
				return true;
			}
			return false;
		}

		protected override void OnDragEnter(DragEventArgs e) {
			if (e.Data.GetDataPresent(typeof(System.Collections.Generic.List<Note>))) {
				// The selection is saved here so that OnDragDrop can put it back afterwards.
				dragSavedSelection = SelectedNode;
				e.Effect = DragDropEffects.Move;
			} else {
				e.Effect = DragDropEffects.None;
			}
		}
		#endregion

		/// <summary>
		/// For example, a selected project child builds AND + "ProjectTitleString = " + the tag
		/// text, and the leading AND is then stripped. "All Notes" gives "p = 0", and the
		/// "Projects" or "Folders" root gives an empty string.
		/// </summary>
		public override string CalcFilter(bool virtualDates) {
			TreeNode node = SelectedNode;
			if (node == null) {
				return null;
			}
			StringBuilder sb = new StringBuilder();

			if (node.Parent == null) {		// A root node, either "All Notes", "Projects" or "Folders"
				if (node.Text == "All Notes") {
					sb.Append("p = 0");
				}
			} else {
				if (node.Parent.Text == "Projects" ||
					node.Parent.Text == "Folders") {
					sb.Append(FilteredBindingList<Task>.AND);
					sb.Append("ProjectTitleString = ");
					if (node.Tag == null) {
						sb.Append("None");
					} else {
						sb.Append(node.Tag.ToString());
					}
				}
			} // if (node.Parent == null)
			string filterString = sb.ToString();
			// Stripping only works if AND is exactly 7 characters long, since only the first 7
			// characters are compared and removed.
			if (filterString.Length >= 7 && filterString.Substring(0, 7) == FilteredBindingList<Task>.AND) {
				filterString = filterString.Remove(0, 7);
			}
			return filterString;
		}


		#region ContextMenuStrip events

		/// <summary>
		/// The menu is rebuilt on every opening from the selected node, so its items always match
		/// that node.
		/// </summary>
		protected override void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			ContextMenuStrip.Font = this.Font;
			ContextMenuStrip.ImageScalingSize = App.IconSize;
			TreeNode node = SelectedNode;
			if (node == null) {
				return;
			}
			var items = ContextMenuStrip.Items;
			items.Clear();

			if (node.Text != "All Notes") {
				items.Add("&All Notes", Resources.Home_256);
				items.Add("-");
			}
			if (node.Parent == null) {
				if (node.Text == "Projects") {
					items.Add("&New Project");
				} else if (node.Text == "Folders") {
					items.Add("&New Folder");
				}
			}
			if (node.Tag != null && node.Tag is Project) {
				bool IsNoProject = (node.Tag == Project.NullProject);
				if (UseProjects) {
					items.Add("&New Project");
					// Rename and Delete are disabled for the NullProject node.
					items.Add("&Rename Project").Enabled = !IsNoProject;
					items.Add("&Delete Project").Enabled = !IsNoProject;
				}
				else{
					items.Add("&New Folder");
					items.Add("&Rename Folder").Enabled = !IsNoProject;
					items.Add("&Delete Folder").Enabled = !IsNoProject;
				}
			}

			// Expand or Collapse is offered only for nodes that have children.
			if (node.Nodes.Count > 0) {
				if (node.IsExpanded) {
					items.Add("&Collapse");
				} else {
					items.Add("&Expand");
				}
			}
		}



		protected override void ContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			// activeNode will be null if no node was right-clicked before the context menu was shown
			if (activeNode == null) {
				return;
			}
			base.ContextMenuStrip_ItemClicked(sender, e);

			string text = e.ClickedItem.Text;

			if (text == "&All Notes") {
				SelectedNode = Nodes[0];
			}
		}

		#endregion

		#region FilterString property

		/// <summary>
		/// Returns an empty string when the view is inactive or nothing is selected. A child node
		/// yields its text with the count removed, and a root node yields its text only if it has
		/// no children and is not All Notes. The trailing ", " is trimmed.
		/// </summary>
		public override string FilterDisplayString {
			get {
				StringBuilder sb = new StringBuilder();
				if (IsActive) {
					TreeNode node = SelectedNode;
					if (node != null) {
						string dispText = RemoveCountFromText(node.Text);
						if (node.Parent == null) {		// Root node
							if (node.Nodes.Count == 0 && dispText != "All Notes") {
								sb.Append(dispText);
								sb.Append(", ");
							}
						} else { 
							sb.Append(dispText);
							sb.Append(", ");
						}
					}
				}
				if (sb.Length > 2) {
					sb.Remove(sb.Length - 2, 2);
				}
				return sb.ToString();
			}
		}
		#endregion
		public void AllNotesCommand() {
			SelectedNode = Nodes[0];
			ApplyFilter();
		}

		#region Editing
		/// <summary>
		/// Runs only for edits started with isEditing set, and it switches LabelEdit off again.
		/// </summary>
		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e) {
			if (!isEditing) {
				return;
			}
			LabelEdit = false;
			Trace.WriteLine("AfterLabelEdit " + e.Node.Text + " -> " + e.Label);
			isEditing = false;

			// Label first contains the edited value - whatever the user typed
			string newText = e.Label;
			// Validate the new text
			if (string.IsNullOrEmpty(newText) || string.IsNullOrEmpty(newText.Trim())) {
				e.CancelEdit = true;
				// restore the old text to the node label
				e.Node.Text = originalText;
				return;
			}
			newText = newText.Trim();
			// Cancel the edit so the tree node label will show the original value
			e.CancelEdit = true;
			// Update the tree node label
			e.Node.Text = newText;

			if (e.Node.Tag is Project) {
				string s = App.Settings.UseProjects ? "Project " : "Folder ";
				// If a project with the new title already exists, an error is shown and the old
				// label is restored.
				if (projects.Find(newText) != null) {
					Forms.MessageForm.Show(s + newText + " already exists", "EldeTec",
						MessageBoxButtons.OK, MessageBoxIcon.Error, false);
					e.CancelEdit = true;
					// restore the old text to the node label
					e.Node.Text = originalText;
					return;
				}
				Project project = e.Node.Tag as Project;
				project.Title = newText;
				Trace.WriteLine("Renamed " + s + newText + ": id " + project.ID.ToString());
				// After sorting, the renamed node is looked up by parent text and new title so
				// that the selection follows it.
				projects.Sort();
				var tn = FindNodeByName(projectTree.Text, newText);
				if (tn != null) {
					SelectedNode = tn;
				}
			}
			// The filter-changed event is raised for every accepted rename, whether or not the
			// node is a project.
			OnFilterChanged(this, new FilterChangedEventArgs(App.Notes.Filter));
		}
		#endregion
	}
}
