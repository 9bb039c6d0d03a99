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
		bool settingText;

		public TitlePropertyControl() : this(new MyTextBox())
		{
		}

		protected TitlePropertyControl(TextBoxBase box)
		{
			label = new Label { AutoSize = true, Left = 10 };
			this.box = box;
			box.Left = 13;
			box.TextChanged += (sender, e) => { if (!settingText) HasChanged = true; };
			Controls.Add(label);
			Controls.Add(box);
		}

		public bool HasChanged { get; private set; }

		public string LabelText
		{
			set { label.Text = value; }
		}

		public string Title
		{
			get { return box.Text; }
			set { SetText(() => box.Text = value); }
		}

		/// <summary>
		/// Changes the box's contents without counting it as an edit.
		/// </summary>
		protected void SetText(Action set)
		{
			settingText = true;
			set();
			settingText = false;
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
