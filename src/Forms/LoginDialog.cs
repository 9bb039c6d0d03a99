/*
 * Each property reads or writes its control directly. The caller therefore fills them before
 * showing the dialog and reads them back after OK.
 */
using System;
using System.Windows.Forms;

namespace EldeTec.Forms
{
	/// <summary>
	/// Asks for the e-mail address and password of the sync account, and whether to remember the
	/// password.
	/// </summary>
	public class LoginDialog : Form
	{
		TextBox emailBox;
		TextBox passwordBox;
		CheckBox rememberBox;
		Button okButton;
		Button cancelButton;
		FlowLayoutPanel buttons;
		Label emailLabel;
		Label passwordLabel;
		TableLayoutPanel table;

		public string Email
		{
			// Spaces around the address are dropped, but the password is returned exactly as
			// typed.
			get { return emailBox.Text.Trim(); }
			set { emailBox.Text = value; }
		}

		public string Password
		{
			get { return passwordBox.Text; }
			set { passwordBox.Text = value; }
		}

		/// <summary>
		/// Only reports the check box; this dialog stores nothing itself.
		/// </summary>
		public bool Remember
		{
			get { return rememberBox.Checked; }
			set { rememberBox.Checked = value; }
		}

		public LoginDialog()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			App.SetFontsIn(this, App.Font, null);
		}

		private void InitializeComponent()
		{
			this.emailBox = new System.Windows.Forms.TextBox();
			this.passwordBox = new System.Windows.Forms.TextBox();
			this.rememberBox = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.buttons = new System.Windows.Forms.FlowLayoutPanel();
			this.emailLabel = new System.Windows.Forms.Label();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.table = new System.Windows.Forms.TableLayoutPanel();
			this.buttons.SuspendLayout();
			this.table.SuspendLayout();
			this.SuspendLayout();
			// 
			// emailBox
			// 
			this.emailBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.emailBox.Name = "emailBox";
			// 
			// passwordBox
			// 
			this.passwordBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.passwordBox.Name = "passwordBox";
			this.passwordBox.UseSystemPasswordChar = true;
			// 
			// rememberBox
			// 
			this.rememberBox.AutoSize = true;
			this.rememberBox.Name = "rememberBox";
			this.rememberBox.Text = "Remember my password";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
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
			// emailLabel
			// 
			this.emailLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.emailLabel.AutoSize = true;
			this.emailLabel.Name = "emailLabel";
			this.emailLabel.Text = "Email address";
			// 
			// passwordLabel
			// 
			this.passwordLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.passwordLabel.AutoSize = true;
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Text = "Password";
			// 
			// table
			// 
			this.table.AutoSize = true;
			this.table.ColumnCount = 2;
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.table.Controls.Add(this.emailLabel, 0, 0);
			this.table.Controls.Add(this.emailBox, 1, 0);
			this.table.Controls.Add(this.passwordLabel, 0, 1);
			this.table.Controls.Add(this.passwordBox, 1, 1);
			this.table.Controls.Add(this.rememberBox, 1, 2);
			this.table.Controls.Add(this.buttons, 0, 3);
			this.table.Dock = System.Windows.Forms.DockStyle.Fill;
			this.table.Name = "table";
			this.table.Padding = new System.Windows.Forms.Padding(10);
			this.table.SetColumnSpan(this.buttons, 2);
			// 
			// LoginDialog
			// 
			this.Controls.Add(this.table);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(420, 170);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LoginDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Sign in to Toodledo";
			this.buttons.ResumeLayout(false);
			this.buttons.PerformLayout();
			this.table.ResumeLayout(false);
			this.table.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
