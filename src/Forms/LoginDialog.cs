using System;
using System.Drawing;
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

		public string Email
		{
			get { return emailBox.Text.Trim(); }
			set { emailBox.Text = value; }
		}

		public string Password
		{
			get { return passwordBox.Text; }
			set { passwordBox.Text = value; }
		}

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
			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.ColumnCount = 2;
			table.Padding = new Padding(10);
			table.AutoSize = true;
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

			emailBox = new TextBox { Name = "emailBox", Dock = DockStyle.Fill };
			passwordBox = new TextBox { Name = "passwordBox", Dock = DockStyle.Fill, UseSystemPasswordChar = true };
			rememberBox = new CheckBox { Name = "rememberBox", Text = "Remember my password", AutoSize = true };
			Button okButton = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK };
			Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);

			table.Controls.Add(new Label { Text = "Email address", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
			table.Controls.Add(emailBox, 1, 0);
			table.Controls.Add(new Label { Text = "Password", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
			table.Controls.Add(passwordBox, 1, 1);
			table.Controls.Add(rememberBox, 1, 2);
			table.Controls.Add(buttons, 0, 3);
			table.SetColumnSpan(buttons, 2);

			Controls.Add(table);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(420, 170);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Sign in to Toodledo";
		}
	}
}
