using System;
using System.Drawing;
using System.Windows.Forms;
using EldeTec.Sync;

namespace EldeTec.Forms
{
	/// <summary>
	/// Edits the proxy settings used to reach the sync service. It opens with the saved values;
	/// the caller stores what it returns.
	/// </summary>
	public class ProxyDialog : Form
	{
		CheckBox useProxyBox;
		CheckBox useDefaultBox;
		CheckBox authenticationBox;
		TextBox addressBox;
		TextBox usernameBox;
		TextBox passwordBox;

		public bool UseProxy { get { return useProxyBox.Checked; } }
		public bool UseDefaultProxy { get { return useDefaultBox.Checked; } }
		public bool ProxyAuthentication { get { return authenticationBox.Checked; } }
		public string ProxyAddress { get { return addressBox.Text.Trim(); } }
		public string Username { get { return usernameBox.Text.Trim(); } }
		public string Password { get { return passwordBox.Text; } }

		public ProxyDialog()
		{
			useProxyBox = new CheckBox { Name = "useProxyBox", Text = "Use a proxy server", AutoSize = true, Checked = App.Settings.UseProxy };
			useDefaultBox = new CheckBox { Name = "useDefaultBox", Text = "Use the system's proxy", AutoSize = true, Checked = App.Settings.UseDefaultProxy };
			authenticationBox = new CheckBox { Name = "authenticationBox", Text = "The proxy needs a user name and password", AutoSize = true, Checked = App.Settings.ProxyAuthentication };
			addressBox = new TextBox { Name = "addressBox", Dock = DockStyle.Fill, Text = App.Settings.ProxyAddress };
			usernameBox = new TextBox { Name = "usernameBox", Dock = DockStyle.Fill, Text = App.Settings.ProxyUsername };
			passwordBox = new TextBox { Name = "passwordBox", Dock = DockStyle.Fill, UseSystemPasswordChar = true };
			if (!string.IsNullOrEmpty(App.Settings.ProxyPassword))
				passwordBox.Text = ToodleSyncManager.Decrypt(App.Settings.ProxyPassword);
			useProxyBox.CheckedChanged += (sender, e) => EnableFields();
			useDefaultBox.CheckedChanged += (sender, e) => EnableFields();
			authenticationBox.CheckedChanged += (sender, e) => EnableFields();
			Button okButton = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK };
			Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);

			TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			table.Controls.Add(useProxyBox, 0, 0);
			table.SetColumnSpan(useProxyBox, 2);
			table.Controls.Add(useDefaultBox, 0, 1);
			table.SetColumnSpan(useDefaultBox, 2);
			table.Controls.Add(new Label { Text = "Proxy address", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
			table.Controls.Add(addressBox, 1, 2);
			table.Controls.Add(authenticationBox, 0, 3);
			table.SetColumnSpan(authenticationBox, 2);
			table.Controls.Add(new Label { Text = "User name", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 4);
			table.Controls.Add(usernameBox, 1, 4);
			table.Controls.Add(new Label { Text = "Password", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 5);
			table.Controls.Add(passwordBox, 1, 5);
			table.Controls.Add(buttons, 0, 6);
			table.SetColumnSpan(buttons, 2);

			Controls.Add(table);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(460, 260);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Proxy Settings";
			EnableFields();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			App.SetFontsIn(this, App.Font, null);
		}

		/// <summary>
		/// The address is needed only for a proxy of one's own, and the user name and password only
		/// for a proxy that asks for them.
		/// </summary>
		void EnableFields()
		{
			useDefaultBox.Enabled = authenticationBox.Enabled = useProxyBox.Checked;
			addressBox.Enabled = useProxyBox.Checked && !useDefaultBox.Checked;
			usernameBox.Enabled = passwordBox.Enabled = useProxyBox.Checked && authenticationBox.Checked;
		}
	}
}
