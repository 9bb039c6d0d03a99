/*
 * Shows a title row with an optional add icon before the title and an optional cancel icon
 * anchored to the right. ShowAdd and ShowCancel switch each icon's visibility and tab stop.
 * OnLayout sizes the icons to App.IconSize, starts the label after a visible add icon and fits the
 * control's height around the label and icons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec.UserControls
{
	public partial class PropertyHeader : UserControl
	{
		public PropertyHeader()
		{
			InitializeComponent();
		}
		
		#region Properties

		public string Title
		{
			get { return _title; }
			set { _title = value; label.Text = _title; }
		}

		public bool ShowAdd
		{
			get { return _showAdd; }
			set 
			{
				_showAdd = value;

				addButton.Visible = _showAdd;
				addButton.TabStop = _showAdd;
			}
		}

		public bool ShowCancel
		{
			get { return _showCancel; }
			set 
			{
				_showCancel = value;

				cancelButton.Visible = _showCancel;
				cancelButton.TabStop = _showCancel;
			}
		}

		#endregion

		#region Callbacks

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			// Vertical centring compares the label only with addButton, even when only the cancel
			// icon is shown.
			bool hasIcon = (_showCancel || _showAdd);

			if (App.IconSize.Height != 0)
			{
				addButton.Size = App.IconSize;
				cancelButton.Size = App.IconSize;
			}

			// With the add icon hidden, the label moves to the left edge.
			label.Left = addButton.Visible ? addButton.Right + 5 : 0;

			if (!hasIcon)
			{
				Height = label.Bottom;
			}
			else
			{
				if (addButton.Height > label.Height)
				{
					// Example: a 50-pixel icon and a 20-pixel label give a label top of 15 and a
					// height equal to the icon's bottom.
					int diff = (addButton.Height - label.Height) / 2;
					label.Top = diff;
					Height = addButton.Bottom;
				}
				else
				{
					// When the label is taller, both icons are moved down so they sit centred
					// against it.
					int diff = (label.Height - addButton.Height) / 2;
                    addButton.Top = diff;
                    cancelButton.Top = diff;
					Height = label.Bottom;
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}
		#endregion

		private string _title;
		// Both icons are shown until told otherwise, as the designer places them.
		private bool _showAdd = true;
		private bool _showCancel = true;
		
		#region ContractMember
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.addButton = new System.Windows.Forms.PictureBox();
			this.cancelButton = new System.Windows.Forms.PictureBox();
			this.label = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.addButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
			this.SuspendLayout();
			// 
			// addButton
			// 
			this.addButton.Image = global::EldeTec.Properties.Resources.Plus_Gray_256;
			this.addButton.Location = new System.Drawing.Point(3, 0);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(50, 50);
			this.addButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.addButton.TabIndex = 0;
			this.addButton.TabStop = true;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.Image = global::EldeTec.Properties.Resources.Cancel_256;
			this.cancelButton.Location = new System.Drawing.Point(285, 0);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(47, 50);
			this.cancelButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.cancelButton.TabIndex = 2;
			this.cancelButton.TabStop = true;
			// 
			// label
			// 
			this.label.AutoEllipsis = true;
			this.label.AutoSize = true;
			this.label.Location = new System.Drawing.Point(59, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(42, 20);
			this.label.TabStop = false;
			this.label.TabIndex = 1;
			this.label.Text = "label";
			// 
			// PropertyHeader
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.cancelButton);
			this.Name = "PropertyHeader";
			this.Size = new System.Drawing.Size(335, 52);
			((System.ComponentModel.ISupportInitialize)(this.addButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.PictureBox addButton;
		private System.Windows.Forms.PictureBox cancelButton;
		private System.Windows.Forms.Label label;
		#endregion
	}
}
