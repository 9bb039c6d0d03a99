/*
 * A fixed-size dialog whose Register button passes the trimmed key to eSeller and sets the OK
 * result only when it answers "SUCCESS"; Enter presses Register, while Escape or Cancel closes the
 * dialog with Cancel.
 */
using System;
using System.Windows.Forms;

namespace EldeTec.Forms
{
	/// <summary>
	/// Asks for a licence key and registers it with eSeller. It closes with OK only when the key
	/// is accepted; otherwise the licence manager's message is shown and the dialog stays open.
	/// </summary>
	public class Register : Form
	{
		/// <summary>
		/// Must be assigned before Register is clicked, because the click handler calls it without
		/// a null check.
		/// </summary>
		public LicenseManager eSeller;
		TextBox keyBox;
		Button okButton;
		Button cancelButton;
		FlowLayoutPanel buttons;
		Label keyLabel;
		TableLayoutPanel table;

		public Register()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.keyBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.buttons = new System.Windows.Forms.FlowLayoutPanel();
			this.keyLabel = new System.Windows.Forms.Label();
			this.table = new System.Windows.Forms.TableLayoutPanel();
			this.buttons.SuspendLayout();
			this.table.SuspendLayout();
			this.SuspendLayout();
			// 
			// keyBox
			// 
			this.keyBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.keyBox.Name = "keyBox";
			// 
			// okButton
			// 
			this.okButton.Name = "okButton";
			this.okButton.Text = "Register";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Text = "Cancel";
			// 
			// buttons
			// 
			this.buttons.AutoSize = true;
			this.buttons.Controls.Add(this.cancelButton);
			this.buttons.Controls.Add(this.okButton);
			this.buttons.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.buttons.Name = "buttons";
			// 
			// keyLabel
			// 
			this.keyLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.keyLabel.AutoSize = true;
			this.keyLabel.Name = "keyLabel";
			this.keyLabel.Text = "Licence key";
			// 
			// table
			// 
			this.table.ColumnCount = 2;
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.table.Controls.Add(this.keyLabel, 0, 0);
			this.table.Controls.Add(this.keyBox, 1, 0);
			this.table.Controls.Add(this.buttons, 0, 1);
			this.table.Dock = System.Windows.Forms.DockStyle.Fill;
			this.table.Name = "table";
			this.table.Padding = new System.Windows.Forms.Padding(10);
			this.table.SetColumnSpan(this.buttons, 2);
			// 
			// Register
			// 
			this.Controls.Add(this.table);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(460, 100);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Register";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Register EldeTec";
			this.buttons.ResumeLayout(false);
			this.buttons.PerformLayout();
			this.table.ResumeLayout(false);
			this.table.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			App.SetFontsIn(this, App.Font, null);
		}

		void okButton_Click(object sender, EventArgs e)
		{
			if (eSeller.Register(keyBox.Text.Trim()) == "SUCCESS")
				DialogResult = DialogResult.OK;
		}
	}
}
