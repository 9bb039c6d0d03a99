using System;
using System.Windows.Forms;

namespace EldeTec.Forms
{
	partial class MessageForm
	{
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.label = new System.Windows.Forms.Label();
			this.cancelButton2 = new System.Windows.Forms.Button();
			this.icon = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.icon)).BeginInit();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.okButton.Location = new System.Drawing.Point(34, 182);
			this.okButton.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(126, 51);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cancelButton.Location = new System.Drawing.Point(174, 182);
			this.cancelButton.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(126, 51);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// label
			// 
			this.label.AutoSize = true;
			this.label.Location = new System.Drawing.Point(199, 34);
			this.label.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(77, 32);
			this.label.TabIndex = 3;
			this.label.Text = "label";
			// 
			// cancelButton2
			// 
			this.cancelButton2.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.cancelButton2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cancelButton2.Location = new System.Drawing.Point(314, 182);
			this.cancelButton2.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
			this.cancelButton2.Name = "cancelButton2";
			this.cancelButton2.Size = new System.Drawing.Size(128, 51);
			this.cancelButton2.TabIndex = 4;
			this.cancelButton2.Text = "Cancel";
			this.cancelButton2.UseVisualStyleBackColor = true;
			this.cancelButton2.Click += new System.EventHandler(this.cancelButton2_Click);
			// 
			// icon
			// 
			this.icon.Image = global::EldeTec.Properties.Resources.EldeTec256;
			this.icon.Location = new System.Drawing.Point(34, 34);
			this.icon.Name = "icon";
			this.icon.Size = new System.Drawing.Size(132, 128);
			this.icon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.icon.TabIndex = 5;
			this.icon.TabStop = false;
			// 
			// MessageForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(651, 292);
			this.ControlBox = false;
			this.Controls.Add(this.icon);
			this.Controls.Add(this.label);
			this.Controls.Add(this.cancelButton2);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
			this.Name = "MessageForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EldeTec";
			((System.ComponentModel.ISupportInitialize)(this.icon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private Button okButton;
		private Button cancelButton;
		private Label label;
		private Button cancelButton2;
		private PictureBox icon;
	}
}
