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
			listView = new ListView { Dock = DockStyle.Fill, CheckBoxes = true, View = View.List };
			listView.ItemChecked += listView_ItemChecked;
			listView.PreviewKeyDown += (sender, e) => e.IsInputKey |= e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape;
			listView.KeyDown += listView_KeyDown;
			Controls.Add(listView);
			Size = new System.Drawing.Size(150, 200);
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
			listView.ItemChecked -= listView_ItemChecked;
			listView.Items.Clear();
			foreach (string tag in App.TagManager.Tags)
			{
				if (tag != "None" && tag != "")
					listView.Items.Add(tag).Checked = TagManager.IsInTagList(tag, initialText);
			}
			listView.ItemChecked += listView_ItemChecked;
		}

		void listView_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			string tags = "";
			foreach (ListViewItem item in listView.CheckedItems)
				tags = TagManager.AddTagToString(item.Text, tags);
			DisplayText = tags == "" ? "None" : tags;
		}

		void listView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Return && e.KeyCode != Keys.Escape)
				return;
			e.Handled = e.SuppressKeyPress = true;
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
