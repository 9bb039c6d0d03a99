using System;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec.Forms
{
	/// <summary>
	/// Asks for a licence key and registers it with eSeller. It closes with OK only when the key
	/// is accepted; otherwise the licence manager's message is shown and the dialog stays open.
	/// </summary>
	public class Register : Form
	{
		public LicenseManager eSeller;
		TextBox keyBox;

		public Register()
		{
			keyBox = new TextBox { Name = "keyBox", Dock = DockStyle.Fill };
			Button okButton = new Button { Name = "okButton", Text = "Register" };
			okButton.Click += okButton_Click;
			Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);

			TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			table.Controls.Add(new Label { Text = "Licence key", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
			table.Controls.Add(keyBox, 1, 0);
			table.Controls.Add(buttons, 0, 1);
			table.SetColumnSpan(buttons, 2);

			Controls.Add(table);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(460, 100);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Register EldeTec";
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
