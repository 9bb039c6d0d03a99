using System;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec.UserControls
{
	/// <summary>
	/// A flat button showing an image scaled to the control's size. Its Click is the inner
	/// button's, and the inner button can serve as a form's AcceptButton or CancelButton.
	/// </summary>
	public class MyImageButton : UserControl
	{
		Button button;
		ToolTip toolTip;
		Image image;

		public MyImageButton()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.button = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip();
			this.SuspendLayout();
			// 
			// button
			// 
			this.button.Dock = System.Windows.Forms.DockStyle.Fill;
			this.button.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button.Name = "button";
			this.button.Click += new System.EventHandler(this.button_Click);
			this.button.GotFocus += new System.EventHandler(this.button_GotFocus);
			this.button.LostFocus += new System.EventHandler(this.button_LostFocus);
			// 
			// MyImageButton
			// 
			this.Controls.Add(this.button);
			this.Name = "MyImageButton";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Draws a highlighted border while the button has the focus.
		/// </summary>
		public bool HighlightFocus { get; set; }

		public Button Button
		{
			get { return button; }
		}

		public Image Image
		{
			get { return image; }
			set
			{
				image = value;
				ScaleImage();
			}
		}

		public string ToolTip
		{
			set { toolTip.SetToolTip(button, value); }
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			ScaleImage();
		}

		/// <summary>
		/// The image fills the button inside a 4-pixel margin.
		/// </summary>
		void ScaleImage()
		{
			if (image != null && Width > 8 && Height > 8)
				button.Image = new Bitmap(image, Width - 8, Height - 8);
		}

		void button_Click(object sender, EventArgs e)
		{
			OnClick(e);
		}

		void button_GotFocus(object sender, EventArgs e)
		{
			if (HighlightFocus)
				button.FlatAppearance.BorderColor = SystemColors.Highlight;
		}

		void button_LostFocus(object sender, EventArgs e)
		{
			button.FlatAppearance.BorderColor = SystemColors.ControlDark;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				toolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
