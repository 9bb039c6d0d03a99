/*
 * Loads the proxy settings from App.Settings when it is built, decrypting the saved password.
 * Every check box change runs EnableFields, so each text box is enabled only while the boxes above
 * it make it apply. The getters return the current values without saving them.
 */
using System;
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
		Button okButton;
		Button cancelButton;
		FlowLayoutPanel buttons;
		Label addressLabel;
		Label usernameLabel;
		Label passwordLabel;
		TableLayoutPanel table;

		public bool UseProxy { get { return useProxyBox.Checked; } }
		public bool UseDefaultProxy { get { return useDefaultBox.Checked; } }
		public bool ProxyAuthentication { get { return authenticationBox.Checked; } }
		/// <summary>
		/// The address is returned even when disabled, so UseProxy and UseDefaultProxy decide
		/// whether it applies.
		/// </summary>
		public string ProxyAddress { get { return addressBox.Text.Trim(); } }
		public string Username { get { return usernameBox.Text.Trim(); } }
		public string Password { get { return passwordBox.Text; } }

		public ProxyDialog()
		{
			InitializeComponent();
			useProxyBox.Checked = App.Settings.UseProxy;
			useDefaultBox.Checked = App.Settings.UseDefaultProxy;
			authenticationBox.Checked = App.Settings.ProxyAuthentication;
			addressBox.Text = App.Settings.ProxyAddress;
			usernameBox.Text = App.Settings.ProxyUsername;
			// An empty saved password skips Decrypt and leaves the box empty.
			if (!string.IsNullOrEmpty(App.Settings.ProxyPassword))
				passwordBox.Text = ToodleSyncManager.Decrypt(App.Settings.ProxyPassword);
			// Needed because a saved false equals the starting value and raises no CheckedChanged,
			// which would leave every field at its default enabled state.
			EnableFields();
		}

		private void InitializeComponent()
		{
			this.useProxyBox = new System.Windows.Forms.CheckBox();
			this.useDefaultBox = new System.Windows.Forms.CheckBox();
			this.authenticationBox = new System.Windows.Forms.CheckBox();
			this.addressBox = new System.Windows.Forms.TextBox();
			this.usernameBox = new System.Windows.Forms.TextBox();
			this.passwordBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.buttons = new System.Windows.Forms.FlowLayoutPanel();
			this.addressLabel = new System.Windows.Forms.Label();
			this.usernameLabel = new System.Windows.Forms.Label();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.table = new System.Windows.Forms.TableLayoutPanel();
			this.buttons.SuspendLayout();
			this.table.SuspendLayout();
			this.SuspendLayout();
			// 
			// useProxyBox
			// 
			this.useProxyBox.AutoSize = true;
			this.useProxyBox.Name = "useProxyBox";
			this.useProxyBox.Text = "Use a proxy server";
			this.useProxyBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// useDefaultBox
			// 
			this.useDefaultBox.AutoSize = true;
			this.useDefaultBox.Name = "useDefaultBox";
			this.useDefaultBox.Text = "Use the system's proxy";
			this.useDefaultBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// authenticationBox
			// 
			this.authenticationBox.AutoSize = true;
			this.authenticationBox.Name = "authenticationBox";
			this.authenticationBox.Text = "The proxy needs a user name and password";
			this.authenticationBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// addressBox
			// 
			this.addressBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.addressBox.Name = "addressBox";
			// 
			// usernameBox
			// 
			this.usernameBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.usernameBox.Name = "usernameBox";
			// 
			// passwordBox
			// 
			this.passwordBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.passwordBox.Name = "passwordBox";
			this.passwordBox.UseSystemPasswordChar = true;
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
			// addressLabel
			// 
			this.addressLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.addressLabel.AutoSize = true;
			this.addressLabel.Name = "addressLabel";
			this.addressLabel.Text = "Proxy address";
			// 
			// usernameLabel
			// 
			this.usernameLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.usernameLabel.AutoSize = true;
			this.usernameLabel.Name = "usernameLabel";
			this.usernameLabel.Text = "User name";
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
			this.table.ColumnCount = 2;
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.table.Controls.Add(this.useProxyBox, 0, 0);
			this.table.Controls.Add(this.useDefaultBox, 0, 1);
			this.table.Controls.Add(this.addressLabel, 0, 2);
			this.table.Controls.Add(this.addressBox, 1, 2);
			this.table.Controls.Add(this.authenticationBox, 0, 3);
			this.table.Controls.Add(this.usernameLabel, 0, 4);
			this.table.Controls.Add(this.usernameBox, 1, 4);
			this.table.Controls.Add(this.passwordLabel, 0, 5);
			this.table.Controls.Add(this.passwordBox, 1, 5);
			this.table.Controls.Add(this.buttons, 0, 6);
			this.table.Dock = System.Windows.Forms.DockStyle.Fill;
			this.table.Name = "table";
			this.table.Padding = new System.Windows.Forms.Padding(10);
			this.table.SetColumnSpan(this.useProxyBox, 2);
			this.table.SetColumnSpan(this.useDefaultBox, 2);
			this.table.SetColumnSpan(this.authenticationBox, 2);
			this.table.SetColumnSpan(this.buttons, 2);
			// 
			// ProxyDialog
			// 
			this.Controls.Add(this.table);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(460, 260);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProxyDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Proxy Settings";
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

		/// <summary>
		/// The address is needed only for a proxy of one's own, and the user name and password only
		/// for a proxy that asks for them.
		/// </summary>
		void EnableFields()
		{
			// Unchecking useProxyBox disables the other two boxes but keeps their checks, which
			// their getters still report.
			useDefaultBox.Enabled = authenticationBox.Enabled = useProxyBox.Checked;
			// For example, proxy on with the system proxy off enables the address; turning the
			// system proxy on disables it.
			addressBox.Enabled = useProxyBox.Checked && !useDefaultBox.Checked;
			usernameBox.Enabled = passwordBox.Enabled = useProxyBox.Checked && authenticationBox.Checked;
		}

		void checkBox_CheckedChanged(object sender, EventArgs e)
		{
			EnableFields();
		}
	}
}
