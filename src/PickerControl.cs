/*
 * A text box with a picture button that shows or hides a popup holding the control placed in
 * Content. Callers assign Content, which must implement IPicker, and only then call Initialize.
 * Initialize builds the child controls, wraps Content in a Popup and gives Content a delegate that
 * closes it. F4 in the text box or a click on the picture toggles the popup, and leaving the
 * control hides it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PopupControl;

namespace EldeTec
{
	public class PickerControl : UserControl
	{
		protected Popup popup;
		private ClosePickerHandler closePicker;
		private bool collapsed = true;
		private Size collapsedSize;
		private string selectedText;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public PictureBox Picture;
		public bool MatchWidths { get; set; }

		public UserControl Content;
		public MyTextBox TextBox;

		//------------------------------------------------------------

		public PickerControl()
		{
			MatchWidths = false;
		}

		public void Initialize()
		{
			// Content must already be set here, because InitializeComponent styles it and would
			// fail on null.
			InitializeComponent();

			popup = new Popup(Content);
			Content.Visible = true;

			closePicker = new ClosePickerHandler(ClosePopup);
			((IPicker) Content).ClosePickerDelegate = closePicker;

			TextBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
			TextBox.Validated += new EventHandler(TextBox_Validated);
		}

		public Image Image
		{
			get { return Picture.Image; }
			set { Picture.Image = value; }
		}

		public string SelectedText
		{
			get { return selectedText; }
			set 
			{
				selectedText = value;
				TextBox.Text = selectedText;
			}
		}

		private void TextBox_Validated(object sender, EventArgs e)
		{
			// Typed text reaches selectedText only on validation, so SelectedText returns the
			// previous value while an edit is still in progress.
			selectedText = TextBox.Text;
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F4)
			{
				TogglePopup ();
			}
		}
		
		protected override void OnLayout (LayoutEventArgs e)
		{
			if (MatchWidths)
			{
				// With MatchWidths set, the popup content takes this control's width.
				Content.Width = this.Width;
			}

			if (collapsed)
			{
				collapsedSize = this.Size;
				TextBox.Width = this.Width;

				Picture.Size = App.IconSize;
				// Keeps the picture inside the text box's right end, 5 pixels from its edge; for
				// example, a width of 116 and a 16-pixel icon give Left 95.
				Picture.Left = TextBox.Width - Picture.Width - 5;
			}

			base.OnLayout (e);
		}
		
		protected void TogglePopup()
		{
			if (!popup.Visible)
				popup.Show (TextBox);
			else
				popup.Hide();
		}
		
		private void pic_Click(object sender, EventArgs e)
		{
			TogglePopup();
		}

		public void ClosePopup()
		{
			popup.Hide();
		}

		protected override void OnLeave(EventArgs e)
		{
			ClosePopup();
			base.OnLeave (e);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				// The popup is no child of this control, so it and its content are released here.
				if (popup != null)
				{
					popup.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TextBox = new MyTextBox();
			this.Picture = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.Picture)).BeginInit();
			this.SuspendLayout();
			// 
			// Popup
			// 
			this.Content.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Content.Location = new System.Drawing.Point(-1, 20);
			this.Content.Name = "Popup";
			this.Content.TabIndex = 2;
			// 
			// TextBox
			// 
			this.TextBox.Location = new System.Drawing.Point(0, 0);
			this.TextBox.Name = "TextBox";
			this.TextBox.Size = new System.Drawing.Size(100, 20);
			this.TextBox.TabIndex = 3;
			// 
			// Picture
			// 
			this.Picture.BackColor = System.Drawing.SystemColors.Window;
			this.Picture.Location = new System.Drawing.Point(84, 2);
			this.Picture.Name = "Picture";
			this.Picture.Size = new System.Drawing.Size(16, 16);
			this.Picture.TabIndex = 1;
			this.Picture.TabStop = false;
			this.Picture.SizeMode = PictureBoxSizeMode.StretchImage;
			this.Picture.Click += new System.EventHandler(this.pic_Click);
			// 
			// PickerControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Controls.Add(this.Picture);
			this.Controls.Add(this.TextBox);
			this.Name = "PickerControl";
			this.Size = new System.Drawing.Size(116, 20);
			((System.ComponentModel.ISupportInitialize)(this.Picture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
