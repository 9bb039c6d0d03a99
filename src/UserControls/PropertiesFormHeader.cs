/*
 * Provides a header strip with a bold title on the left and save and cancel image buttons at the
 * right edge. Clicks on the two buttons are passed on as the Save and Cancel events, and their
 * inner buttons are exposed so a host form can use them for Enter and Escape. DoLayout runs on
 * every layout and resize. It sizes the buttons to App.IconSize when one is set and makes the
 * strip tall enough for the taller of the title and the buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec.UserControls
{
	public partial class PropertiesFormHeader : UserControl
	{
		public PropertiesFormHeader()
		{
			InitializeComponent();
			saveButton.HighlightFocus = true;
			saveButton.ToolTip = "Save";
			cancelButton.ToolTip = "Cancel";
		}

		#region Properties

		public string Title
		{
			get { return _title; }
			set { _title = value; label.Text = _title; }
		}

		/// <summary>
		/// Returns the save image button's Button member, for use as a form's AcceptButton.
		/// </summary>
		public IButtonControl AcceptButton
		{
			get { return saveButton.Button; }
		}

		public IButtonControl CancelButton
		{
			get { return cancelButton.Button; }
		}

		#endregion

		#region Callbacks

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			
			DoLayout();
		}

		private void DoLayout()
		{
			int margin = 10;

			if (!App.IconSize.IsEmpty)
			{
				cancelButton.Size = App.IconSize;
				saveButton.Size = App.IconSize;
			}

			// The buttons are placed right to left from the control's width, with 10 pixels from
			// the edge and between them.
			cancelButton.Left = Width - margin - cancelButton.Width;
			saveButton.Left = cancelButton.Left - margin - saveButton.Width;

			// The taller of title and buttons sets the height, with 10 pixels above and below, and
			// the shorter one is centred. Example: a 20-pixel label and 77-pixel buttons give a
			// height of 97, a label top of 38 and a button top of 10.
			if (label.Height > saveButton.Height)
			{
				int height = label.Height + 2 * margin;
				int diff = (height - saveButton.Height) / 2;

				label.Top = margin;
				label.Left = margin;
				saveButton.Top = cancelButton.Top = diff;

				Height = height;
			}
			else
			{
				int height = saveButton.Height + 2 * margin;
				int diff = (height - label.Height) / 2;

				label.Top = diff;
				label.Left = margin;
				saveButton.Top = cancelButton.Top = margin;

				Height = height;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			DoLayout();
		}

		#endregion

		#region Events

		public event EventHandler Save;
		public event EventHandler Cancel;

		protected void OnSave()
		{
			// With no subscribers the click does nothing further.
			if (Save != null)
				Save(this, EventArgs.Empty);
		}

		protected void OnCancel()
		{
			if (Cancel != null)
				Cancel(this, EventArgs.Empty);
		}

		#endregion

		#region Overrides

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;

				// label is null until InitializeComponent has run, so a font set before then
				// changes only the base font; after that, each set makes a new bold copy for the
				// title.
				if (label != null)
				{
					_titleFont = new Font(base.Font, FontStyle.Bold);
					label.Font = _titleFont;
				}
			}
		}

		#endregion

		#region Callbacks

		private void saveButton_Click(object sender, EventArgs e)
		{
			OnSave();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			OnCancel();
		}

		#endregion

		private string _title;
		private Font _titleFont;

		#region ContractMember

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}



		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.saveButton = new EldeTec.UserControls.MyImageButton();
			this.cancelButton = new EldeTec.UserControls.MyImageButton();
			this.label = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// saveButton
			// 
			this.saveButton.HighlightFocus = false;
			this.saveButton.Image = global::EldeTec.Properties.Resources.Save_256;
			this.saveButton.Location = new System.Drawing.Point(932, 0);
			this.saveButton.Margin = new System.Windows.Forms.Padding(0);
			this.saveButton.Name = "saveButton";
			this.saveButton.Size = new System.Drawing.Size(75, 77);
			this.saveButton.TabIndex = 0;
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.HighlightFocus = false;
			this.cancelButton.Image = global::EldeTec.Properties.Resources.Cancel_256;
			this.cancelButton.Location = new System.Drawing.Point(1030, -5);
			this.cancelButton.Margin = new System.Windows.Forms.Padding(0);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 77);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// label
			// 
			this.label.AutoSize = true;
			this.label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label.Location = new System.Drawing.Point(21, 22);
			this.label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(51, 20);
			this.label.TabIndex = 3;
			this.label.Text = "label1";
			// 
			// PropertiesFormHeader
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.cancelButton);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "PropertiesFormHeader";
			this.Size = new System.Drawing.Size(1116, 105);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private UserControls.MyImageButton saveButton;
		private UserControls.MyImageButton cancelButton;
		private System.Windows.Forms.Label label;

        #endregion
    }
}
