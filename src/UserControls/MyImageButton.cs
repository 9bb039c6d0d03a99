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
			button = new Button();
			button.Dock = DockStyle.Fill;
			button.FlatStyle = FlatStyle.Flat;
			button.FlatAppearance.BorderColor = SystemColors.ControlDark;
			button.Click += (sender, e) => OnClick(e);
			button.GotFocus += (sender, e) => { if (HighlightFocus) button.FlatAppearance.BorderColor = SystemColors.Highlight; };
			button.LostFocus += (sender, e) => button.FlatAppearance.BorderColor = SystemColors.ControlDark;
			toolTip = new ToolTip();
			Controls.Add(button);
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

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				toolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
