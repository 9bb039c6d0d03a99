using System;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec.Forms
{
	/// <summary>
	/// Shows the version and the licence state: the registration date, or the trial days left.
	/// Its Register button closes it with OK and UserAction "Register".
	/// </summary>
	public class About : Form
	{
		public LicenseManager eSeller;
		Label versionLabel;
		Label licenceLabel;
		Button registerButton;

		public string UserAction { get; private set; }

		public About()
		{
			versionLabel = new Label { Name = "versionLabel", AutoSize = true };
			licenceLabel = new Label { Name = "licenceLabel", AutoSize = true };
			registerButton = new Button { Name = "registerButton", Text = "Register...", AutoSize = true, DialogResult = DialogResult.OK };
			registerButton.Click += (sender, e) => UserAction = "Register";
			Button okButton = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK };
			FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
			buttons.Controls.Add(okButton);
			buttons.Controls.Add(registerButton);

			TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, Padding = new Padding(10) };
			table.Controls.Add(versionLabel, 0, 0);
			table.Controls.Add(licenceLabel, 0, 1);
			table.Controls.Add(buttons, 0, 2);

			Controls.Add(table);
			AcceptButton = okButton;
			CancelButton = okButton;
			ClientSize = new Size(400, 130);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "About EldeTec";
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			App.SetFontsIn(this, App.Font, null);
			versionLabel.Text = "EldeTec version " + typeof(About).Assembly.GetName().Version;
			bool registered = eSeller.IsRegistered;
			registerButton.Visible = !registered;
			if (registered)
				licenceLabel.Text = "Registered on " + eSeller.RegistrationDate.ToShortDateString();
			else if (eSeller.TrialDaysLeft >= 0)
				licenceLabel.Text = "Trial version: " + eSeller.TrialDaysLeft + " days left";
			else
				licenceLabel.Text = "The trial has ended";
		}
	}
}
