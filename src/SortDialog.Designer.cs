namespace EldeTec
{
	partial class SortDialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.RadioButton ascending1;
		private System.Windows.Forms.RadioButton descending1;
		private System.Windows.Forms.RadioButton descending2;
		private System.Windows.Forms.RadioButton ascending2;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.RadioButton descending3;
		private System.Windows.Forms.RadioButton ascending3;
		private System.Windows.Forms.ComboBox comboBox3;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.ascending1 = new System.Windows.Forms.RadioButton();
			this.descending1 = new System.Windows.Forms.RadioButton();
			this.descending2 = new System.Windows.Forms.RadioButton();
			this.ascending2 = new System.Windows.Forms.RadioButton();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.descending3 = new System.Windows.Forms.RadioButton();
			this.ascending3 = new System.Windows.Forms.RadioButton();
			this.comboBox3 = new System.Windows.Forms.ComboBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBox1
			// 
			this.comboBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Location = new System.Drawing.Point(25, 70);
			this.comboBox1.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(772, 39);
			this.comboBox1.TabIndex = 1;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// ascending1
			// 
			this.ascending1.AutoSize = true;
			this.ascending1.Location = new System.Drawing.Point(21, 138);
			this.ascending1.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.ascending1.Name = "ascending1";
			this.ascending1.Size = new System.Drawing.Size(186, 36);
			this.ascending1.TabIndex = 2;
			this.ascending1.TabStop = true;
			this.ascending1.Text = "&Ascending";
			this.ascending1.UseVisualStyleBackColor = true;
			// 
			// descending1
			// 
			this.descending1.AutoSize = true;
			this.descending1.Location = new System.Drawing.Point(236, 138);
			this.descending1.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.descending1.Name = "descending1";
			this.descending1.Size = new System.Drawing.Size(203, 36);
			this.descending1.TabIndex = 3;
			this.descending1.TabStop = true;
			this.descending1.Text = "&Descending";
			this.descending1.UseVisualStyleBackColor = true;
			// 
			// descending2
			// 
			this.descending2.AutoSize = true;
			this.descending2.Location = new System.Drawing.Point(236, 138);
			this.descending2.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.descending2.Name = "descending2";
			this.descending2.Size = new System.Drawing.Size(203, 36);
			this.descending2.TabIndex = 7;
			this.descending2.TabStop = true;
			this.descending2.Text = "&Descending";
			this.descending2.UseVisualStyleBackColor = true;
			// 
			// ascending2
			// 
			this.ascending2.AutoSize = true;
			this.ascending2.Location = new System.Drawing.Point(25, 138);
			this.ascending2.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.ascending2.Name = "ascending2";
			this.ascending2.Size = new System.Drawing.Size(186, 36);
			this.ascending2.TabIndex = 6;
			this.ascending2.TabStop = true;
			this.ascending2.Text = "&Ascending";
			this.ascending2.UseVisualStyleBackColor = true;
			// 
			// comboBox2
			// 
			this.comboBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox2.FormattingEnabled = true;
			this.comboBox2.Location = new System.Drawing.Point(25, 70);
			this.comboBox2.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(772, 39);
			this.comboBox2.TabIndex = 5;
			this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
			// 
			// descending3
			// 
			this.descending3.AutoSize = true;
			this.descending3.Location = new System.Drawing.Point(236, 138);
			this.descending3.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.descending3.Name = "descending3";
			this.descending3.Size = new System.Drawing.Size(203, 36);
			this.descending3.TabIndex = 11;
			this.descending3.TabStop = true;
			this.descending3.Text = "&Descending";
			this.descending3.UseVisualStyleBackColor = true;
			// 
			// ascending3
			// 
			this.ascending3.AutoSize = true;
			this.ascending3.Location = new System.Drawing.Point(21, 138);
			this.ascending3.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.ascending3.Name = "ascending3";
			this.ascending3.Size = new System.Drawing.Size(186, 36);
			this.ascending3.TabIndex = 10;
			this.ascending3.TabStop = true;
			this.ascending3.Text = "&Ascending";
			this.ascending3.UseVisualStyleBackColor = true;
			// 
			// comboBox3
			// 
			this.comboBox3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox3.FormattingEnabled = true;
			this.comboBox3.Location = new System.Drawing.Point(25, 70);
			this.comboBox3.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.comboBox3.Name = "comboBox3";
			this.comboBox3.Size = new System.Drawing.Size(772, 39);
			this.comboBox3.TabIndex = 9;
			this.comboBox3.SelectedIndexChanged += new System.EventHandler(this.comboBox3_SelectedIndexChanged);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(48, 767);
			this.okButton.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(236, 57);
			this.okButton.TabIndex = 12;
			this.okButton.Text = "&OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(306, 767);
			this.cancelButton.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(213, 57);
			this.cancelButton.TabIndex = 13;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Location = new System.Drawing.Point(540, 780);
			this.linkLabel1.Margin = new System.Windows.Forms.Padding(11, 0, 11, 0);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(120, 32);
			this.linkLabel1.TabIndex = 14;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "&Clear all";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox1.Controls.Add(this.comboBox1);
			this.groupBox1.Controls.Add(this.ascending1);
			this.groupBox1.Controls.Add(this.descending1);
			this.groupBox1.Location = new System.Drawing.Point(48, 43);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.groupBox1.Size = new System.Drawing.Size(832, 217);
			this.groupBox1.TabIndex = 15;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Sort by";
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox2.Controls.Add(this.comboBox2);
			this.groupBox2.Controls.Add(this.ascending2);
			this.groupBox2.Controls.Add(this.descending2);
			this.groupBox2.Location = new System.Drawing.Point(48, 285);
			this.groupBox2.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Padding = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.groupBox2.Size = new System.Drawing.Size(832, 222);
			this.groupBox2.TabIndex = 16;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Then by";
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox3.Controls.Add(this.comboBox3);
			this.groupBox3.Controls.Add(this.ascending3);
			this.groupBox3.Controls.Add(this.descending3);
			this.groupBox3.Location = new System.Drawing.Point(48, 532);
			this.groupBox3.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Padding = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.groupBox3.Size = new System.Drawing.Size(832, 211);
			this.groupBox3.TabIndex = 17;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Then by";
			// 
			// SortDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(928, 877);
			this.ControlBox = false;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
			this.Name = "SortDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Sort";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
