using System;
using System.Windows.Forms;

namespace EldeTec.UserControls
{
	/// <summary>
	/// A caption over a text box. HasChanged is set by the user's edits only, not by setting
	/// Title.
	/// </summary>
	public class TitlePropertyControl : UserControl
	{
		protected Label label;
		protected TextBoxBase box;
		// Set while code changes the box's contents, which is not an edit.
		protected bool settingText;

		public TitlePropertyControl() : this(new MyTextBox())
		{
		}

		protected TitlePropertyControl(TextBoxBase box)
		{
			this.box = box;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.AutoSize = true;
			this.label.Left = 10;
			this.label.Name = "label";
			// 
			// box
			// 
			this.box.Left = 13;
			this.box.Name = "box";
			this.box.TextChanged += new System.EventHandler(this.box_TextChanged);
			// 
			// TitlePropertyControl
			// 
			this.Controls.Add(this.label);
			this.Controls.Add(this.box);
			this.Name = "TitlePropertyControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public bool HasChanged { get; private set; }

		public string LabelText
		{
			set { label.Text = value; }
		}

		public string Title
		{
			get { return box.Text; }
			set
			{
				settingText = true;
				box.Text = value;
				settingText = false;
			}
		}

		void box_TextChanged(object sender, EventArgs e)
		{
			if (!settingText)
				HasChanged = true;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			box.Top = label.Bottom + 3;
			box.Width = Width - box.Left * 2;
			Height = box.Bottom + 10;
		}
	}
}
