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
		Button pickButton = new Button();

		public TagsPropertyControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// pickButton
			// 
			this.pickButton.Name = "pickButton";
			this.pickButton.Text = "...";
			this.pickButton.Width = 40;
			this.pickButton.Click += new System.EventHandler(this.pickButton_Click);
			// 
			// TagsPropertyControl
			// 
			this.Controls.Add(this.pickButton);
			this.LabelText = "Tags";
			this.Name = "TagsPropertyControl";
			this.ResumeLayout(false);
			this.PerformLayout();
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
