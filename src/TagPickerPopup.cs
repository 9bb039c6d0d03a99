/*
 * Lists the tags from App.TagManager with check boxes, ticking those found in InitialText. Every
 * tick or untick rebuilds DisplayText from all ticked items and raises PropertyChanged. Return and
 * Escape close the picker, through ClosePickerDelegate when it is set, otherwise by raising
 * TagPicked or Cancelled.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EldeTec
{
	/// <summary>
	/// Drop-down list of tags with check boxes. Each tick sets DisplayText to the ticked tags,
	/// joined by ", " ("None" when none is ticked); Return picks, Escape cancels.
	/// </summary>
	public class TagPickerPopup : UserControl, INotifyPropertyChanged, IPicker
	{
		ListView listView;
		string initialText;
		string displayText;

		public TagPickerPopup()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.listView = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.CheckBoxes = true;
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.Name = "listView";
			this.listView.View = System.Windows.Forms.View.List;
			this.listView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView_ItemChecked);
			this.listView.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.listView_PreviewKeyDown);
			this.listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_KeyDown);
			// 
			// TagPickerPopup
			// 
			this.Controls.Add(this.listView);
			this.Name = "TagPickerPopup";
			this.Size = new System.Drawing.Size(150, 200);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public event EventHandler TagPicked;
		public event EventHandler Cancelled;
		public event PropertyChangedEventHandler PropertyChanged;

		public ClosePickerHandler ClosePickerDelegate { get; set; }

		/// <summary>
		/// The tags the picker opens with, ticked in the list; kept to be restored on cancel.
		/// </summary>
		public string InitialText
		{
			get { return initialText; }
			set
			{
				// Sets both texts without raising PropertyChanged, then re-ticks the list to
				// match.
				initialText = displayText = value;
				Populate();
			}
		}

		public string DisplayText
		{
			get { return displayText; }
			set
			{
				displayText = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("DisplayText"));
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Populate();
		}

		void Populate()
		{
			// Detached while filling, so setting Checked on each item does not rebuild DisplayText
			// from a half-filled list.
			listView.ItemChecked -= listView_ItemChecked;
			listView.Items.Clear();
			foreach (string tag in App.TagManager.Tags)
			{
				// "None" and empty entries are not offered as tags, so they can never be ticked.
				if (tag != "None" && tag != "")
					listView.Items.Add(tag).Checked = TagManager.IsInTagList(tag, initialText);
			}
			listView.ItemChecked += listView_ItemChecked;
		}

		void listView_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			// Rebuilt from every ticked item in list order on each change, not patched with the
			// one item that changed.
			string tags = "";
			foreach (ListViewItem item in listView.CheckedItems)
				tags = TagManager.AddTagToString(item.Text, tags);
			DisplayText = tags == "" ? "None" : tags;
		}

		void listView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Marks Return and Escape as input keys, so they reach KeyDown instead of the form's
			// accept or cancel handling.
			e.IsInputKey |= e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape;
		}

		void listView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Return && e.KeyCode != Keys.Escape)
				return;
			e.Handled = e.SuppressKeyPress = true;
			// When the delegate is set, both keys call it, and neither TagPicked nor Cancelled is
			// raised.
			if (ClosePickerDelegate != null)
				ClosePickerDelegate();
			else if (e.KeyCode == Keys.Return)
			{
				if (TagPicked != null)
					TagPicked(this, EventArgs.Empty);
			}
			else if (Cancelled != null)
				Cancelled(this, EventArgs.Empty);
		}
	}
}
