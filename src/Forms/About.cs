/*
 * Shows the program version and the licence state read from eSeller when the form loads. Both
 * buttons close it with DialogResult.OK, so the caller learns which one was pressed only from
 * UserAction.
 */
using System;
using System.Windows.Forms;

namespace EldeTec.Forms
{
	/// <summary>
	/// Shows the version and the licence state: the registration date, or the trial days left.
	/// Its Register button closes it with OK and UserAction "Register".
	/// </summary>
	public class About : Form
	{
		/// <summary>
		/// OnLoad reads this, so it must be assigned before the form is shown.
		/// </summary>
		public LicenseManager eSeller;
		Label versionLabel;
		Label licenceLabel;
		Button registerButton;
		Button okButton;
		FlowLayoutPanel buttons;
		TableLayoutPanel table;

		/// <summary>
		/// Stays null after OK or Escape, because Escape also presses the OK button.
		/// </summary>
		public string UserAction { get; private set; }

		public About()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.versionLabel = new System.Windows.Forms.Label();
			this.licenceLabel = new System.Windows.Forms.Label();
			this.registerButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.buttons = new System.Windows.Forms.FlowLayoutPanel();
			this.table = new System.Windows.Forms.TableLayoutPanel();
			this.buttons.SuspendLayout();
			this.table.SuspendLayout();
			this.SuspendLayout();
			// 
			// versionLabel
			// 
			this.versionLabel.AutoSize = true;
			this.versionLabel.Name = "versionLabel";
			// 
			// licenceLabel
			// 
			this.licenceLabel.AutoSize = true;
			this.licenceLabel.Name = "licenceLabel";
			// 
			// registerButton
			// 
			this.registerButton.AutoSize = true;
			this.registerButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.registerButton.Name = "registerButton";
			this.registerButton.Text = "Register...";
			this.registerButton.Click += new System.EventHandler(this.registerButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			// 
			// buttons
			// 
			this.buttons.AutoSize = true;
			this.buttons.Controls.Add(this.okButton);
			this.buttons.Controls.Add(this.registerButton);
			this.buttons.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.buttons.Name = "buttons";
			// 
			// table
			// 
			this.table.ColumnCount = 1;
			this.table.Controls.Add(this.versionLabel, 0, 0);
			this.table.Controls.Add(this.licenceLabel, 0, 1);
			this.table.Controls.Add(this.buttons, 0, 2);
			this.table.Dock = System.Windows.Forms.DockStyle.Fill;
			this.table.Name = "table";
			this.table.Padding = new System.Windows.Forms.Padding(10);
			// 
			// About
			// 
			this.Controls.Add(this.table);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(400, 130);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About EldeTec";
			this.buttons.ResumeLayout(false);
			this.buttons.PerformLayout();
			this.table.ResumeLayout(false);
			this.table.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		void registerButton_Click(object sender, EventArgs e)
		{
			UserAction = "Register";
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			App.SetFontsIn(this, App.Font, null);
			versionLabel.Text = "EldeTec version " + typeof(About).Assembly.GetName().Version;
			bool registered = eSeller.IsRegistered;
			registerButton.Visible = !registered;
			// Zero days still counts as trial and shows "0 days left"; only a negative count
			// reports the end.
			if (registered)
				licenceLabel.Text = "Registered on " + eSeller.RegistrationDate.ToShortDateString();
			else if (eSeller.TrialDaysLeft >= 0)
				licenceLabel.Text = "Trial version: " + eSeller.TrialDaysLeft + " days left";
			else
				licenceLabel.Text = "The trial has ended";
		}
	}
}
