namespace EldeTec
{
    partial class HotKeyDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HotKeyDialog));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.openShiftCheckbox = new System.Windows.Forms.CheckBox();
            this.openAltCheckbox = new System.Windows.Forms.CheckBox();
            this.openCtrlCheckbox = new System.Windows.Forms.CheckBox();
            this.openWinCheckbox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.openKeyTextbox = new EldeTec.MyTextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.newShiftCheckbox = new System.Windows.Forms.CheckBox();
            this.newAltCheckbox = new System.Windows.Forms.CheckBox();
            this.newCtrlCheckbox = new System.Windows.Forms.CheckBox();
            this.newWinCheckbox = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.newKeyTextbox = new EldeTec.MyTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.openShiftCheckbox);
            this.groupBox1.Controls.Add(this.openAltCheckbox);
            this.groupBox1.Controls.Add(this.openCtrlCheckbox);
            this.groupBox1.Controls.Add(this.openWinCheckbox);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.openKeyTextbox);
            this.groupBox1.Location = new System.Drawing.Point(36, 121);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.groupBox1.Size = new System.Drawing.Size(1152, 163);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Open EldeTec";
            // 
            // openShiftCheckbox
            // 
            this.openShiftCheckbox.AutoSize = true;
            this.openShiftCheckbox.Location = new System.Drawing.Point(999, 71);
            this.openShiftCheckbox.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.openShiftCheckbox.Name = "openShiftCheckbox";
            this.openShiftCheckbox.Size = new System.Drawing.Size(111, 36);
            this.openShiftCheckbox.TabIndex = 5;
            this.openShiftCheckbox.Text = "Shift";
            this.openShiftCheckbox.UseVisualStyleBackColor = true;
            this.openShiftCheckbox.CheckedChanged += new System.EventHandler(this.openCheckbox_CheckedChanged);
            // 
            // openAltCheckbox
            // 
            this.openAltCheckbox.AutoSize = true;
            this.openAltCheckbox.Checked = true;
            this.openAltCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.openAltCheckbox.Location = new System.Drawing.Point(882, 71);
            this.openAltCheckbox.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.openAltCheckbox.Name = "openAltCheckbox";
            this.openAltCheckbox.Size = new System.Drawing.Size(87, 36);
            this.openAltCheckbox.TabIndex = 4;
            this.openAltCheckbox.Text = "Alt";
            this.openAltCheckbox.UseVisualStyleBackColor = true;
            this.openAltCheckbox.CheckedChanged += new System.EventHandler(this.openCheckbox_CheckedChanged);
            // 
            // openCtrlCheckbox
            // 
            this.openCtrlCheckbox.AutoSize = true;
            this.openCtrlCheckbox.Checked = true;
            this.openCtrlCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.openCtrlCheckbox.Location = new System.Drawing.Point(757, 71);
            this.openCtrlCheckbox.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.openCtrlCheckbox.Name = "openCtrlCheckbox";
            this.openCtrlCheckbox.Size = new System.Drawing.Size(97, 36);
            this.openCtrlCheckbox.TabIndex = 3;
            this.openCtrlCheckbox.Text = "Ctrl";
            this.openCtrlCheckbox.UseVisualStyleBackColor = true;
            this.openCtrlCheckbox.CheckedChanged += new System.EventHandler(this.openCheckbox_CheckedChanged);
            // 
            // openWinCheckbox
            // 
            this.openWinCheckbox.AutoSize = true;
            this.openWinCheckbox.Location = new System.Drawing.Point(622, 71);
            this.openWinCheckbox.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.openWinCheckbox.Name = "openWinCheckbox";
            this.openWinCheckbox.Size = new System.Drawing.Size(102, 36);
            this.openWinCheckbox.TabIndex = 2;
            this.openWinCheckbox.Text = "Win";
            this.openWinCheckbox.UseVisualStyleBackColor = true;
            this.openWinCheckbox.CheckedChanged += new System.EventHandler(this.openCheckbox_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(46, 74);
            this.label1.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "Key:";
            // 
            // openKeyTextbox
            // 
            this.openKeyTextbox.Location = new System.Drawing.Point(135, 67);
            this.openKeyTextbox.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.openKeyTextbox.Name = "openKeyTextbox";
            this.openKeyTextbox.ReadOnly = true;
            this.openKeyTextbox.Size = new System.Drawing.Size(427, 38);
            this.openKeyTextbox.TabIndex = 1;
            this.openKeyTextbox.Text = "T";
            this.openKeyTextbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.openKeyTextbox_KeyPress);
            this.openKeyTextbox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.openKeyTextbox_PreviewKeyDown);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.newShiftCheckbox);
            this.groupBox2.Controls.Add(this.newAltCheckbox);
            this.groupBox2.Controls.Add(this.newCtrlCheckbox);
            this.groupBox2.Controls.Add(this.newWinCheckbox);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.newKeyTextbox);
            this.groupBox2.Location = new System.Drawing.Point(36, 327);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.groupBox2.Size = new System.Drawing.Size(1152, 172);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "New Task";
            // 
            // newShiftCheckbox
            // 
            this.newShiftCheckbox.AutoSize = true;
            this.newShiftCheckbox.Location = new System.Drawing.Point(999, 71);
            this.newShiftCheckbox.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.newShiftCheckbox.Name = "newShiftCheckbox";
            this.newShiftCheckbox.Size = new System.Drawing.Size(111, 36);
            this.newShiftCheckbox.TabIndex = 5;
            this.newShiftCheckbox.Text = "Shift";
            this.newShiftCheckbox.UseVisualStyleBackColor = true;
            this.newShiftCheckbox.CheckedChanged += new System.EventHandler(this.newCheckbox_CheckedChanged);
            // 
            // newAltCheckbox
            // 
            this.newAltCheckbox.AutoSize = true;
            this.newAltCheckbox.Checked = true;
            this.newAltCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.newAltCheckbox.Location = new System.Drawing.Point(882, 71);
            this.newAltCheckbox.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.newAltCheckbox.Name = "newAltCheckbox";
            this.newAltCheckbox.Size = new System.Drawing.Size(87, 36);
            this.newAltCheckbox.TabIndex = 4;
            this.newAltCheckbox.Text = "Alt";
            this.newAltCheckbox.UseVisualStyleBackColor = true;
            this.newAltCheckbox.CheckedChanged += new System.EventHandler(this.newCheckbox_CheckedChanged);
            // 
            // newCtrlCheckbox
            // 
            this.newCtrlCheckbox.AutoSize = true;
            this.newCtrlCheckbox.Checked = true;
            this.newCtrlCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.newCtrlCheckbox.Location = new System.Drawing.Point(757, 71);
            this.newCtrlCheckbox.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.newCtrlCheckbox.Name = "newCtrlCheckbox";
            this.newCtrlCheckbox.Size = new System.Drawing.Size(97, 36);
            this.newCtrlCheckbox.TabIndex = 3;
            this.newCtrlCheckbox.Text = "Ctrl";
            this.newCtrlCheckbox.UseVisualStyleBackColor = true;
            this.newCtrlCheckbox.CheckedChanged += new System.EventHandler(this.newCheckbox_CheckedChanged);
            // 
            // newWinCheckbox
            // 
            this.newWinCheckbox.AutoSize = true;
            this.newWinCheckbox.Location = new System.Drawing.Point(622, 71);
            this.newWinCheckbox.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.newWinCheckbox.Name = "newWinCheckbox";
            this.newWinCheckbox.Size = new System.Drawing.Size(102, 36);
            this.newWinCheckbox.TabIndex = 2;
            this.newWinCheckbox.Text = "Win";
            this.newWinCheckbox.UseVisualStyleBackColor = true;
            this.newWinCheckbox.CheckedChanged += new System.EventHandler(this.newCheckbox_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(46, 74);
            this.label2.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 32);
            this.label2.TabIndex = 0;
            this.label2.Text = "Key:";
            // 
            // newKeyTextbox
            // 
            this.newKeyTextbox.Location = new System.Drawing.Point(135, 67);
            this.newKeyTextbox.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.newKeyTextbox.Name = "newKeyTextbox";
            this.newKeyTextbox.ReadOnly = true;
            this.newKeyTextbox.Size = new System.Drawing.Size(427, 38);
            this.newKeyTextbox.TabIndex = 1;
            this.newKeyTextbox.Text = "N";
            this.newKeyTextbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.newKeyTextbox_KeyPress);
            this.newKeyTextbox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.newKeyTextbox_PreviewKeyDown);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(36, 53);
            this.label3.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(323, 32);
            this.label3.TabIndex = 0;
            this.label3.Text = "Customise your hot keys";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(604, 570);
            this.okButton.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(144, 59);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(800, 570);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(144, 59);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // HotKeyDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(1220, 685);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.Name = "HotKeyDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Hot Key";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox openShiftCheckbox;
        private System.Windows.Forms.CheckBox openAltCheckbox;
        private System.Windows.Forms.CheckBox openCtrlCheckbox;
        private System.Windows.Forms.CheckBox openWinCheckbox;
        private System.Windows.Forms.Label label1;
        private MyTextBox openKeyTextbox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox newShiftCheckbox;
        private System.Windows.Forms.CheckBox newAltCheckbox;
        private System.Windows.Forms.CheckBox newCtrlCheckbox;
        private System.Windows.Forms.CheckBox newWinCheckbox;
        private System.Windows.Forms.Label label2;
        private MyTextBox newKeyTextbox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
