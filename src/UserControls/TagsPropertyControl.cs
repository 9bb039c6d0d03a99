using System;
using System.Windows.Forms;

namespace EldeTec.UserControls
{
	/// <summary>
	/// The tags as typed text ("a, b"), with a button that opens the tag picker.
	/// </summary>
	public class TagsPropertyControl : TitlePropertyControl
	{
		// Made before the base constructor, whose layout passes already place it.
		Button pickButton = new Button { Name = "pickButton", Text = "...", Width = 40 };

		public TagsPropertyControl()
		{
			LabelText = "Tags";
			pickButton.Click += pickButton_Click;
			Controls.Add(pickButton);
		}

		public string SelectedTags
		{
			get { return Title; }
			set { Title = value; }
		}

		void pickButton_Click(object sender, EventArgs e)
		{
			using (TagPickerForm picker = new TagPickerForm())
			{
				picker.SelectedTags = SelectedTags;
				picker.Location = ExtensionMethods.GetBestLocationForPopupForm(box, picker);
				// Set as typing would be, so the choice counts as an edit.
				if (picker.ShowDialog() == DialogResult.OK)
					box.Text = picker.SelectedTags;
			}
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			box.Width -= pickButton.Width + 5;
			pickButton.Left = box.Right + 5;
			pickButton.Top = box.Top;
		}
	}
}
