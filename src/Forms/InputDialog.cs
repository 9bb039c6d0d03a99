using System;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec.Forms
{
	/// <summary>
	/// Asks one question beside a picture and returns the typed answer.
	/// </summary>
	public class InputDialog : Form
	{
		PictureBox pictureBox;
		Label questionLabel;
		TextBox answerBox;

		public string Question
		{
			set { questionLabel.Text = value; }
		}

		public Image Picture
		{
			set { pictureBox.Image = value; }
		}

		public string Answer
		{
			get { return answerBox.Text; }
		}

		public InputDialog()
		{
			pictureBox = new PictureBox { Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom };
			questionLabel = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
			answerBox = new TextBox { Name = "answerBox", Dock = DockStyle.Fill };
			Button okButton = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK };
			Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);

			TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			table.Controls.Add(pictureBox, 0, 0);
			table.SetRowSpan(pictureBox, 2);
			table.Controls.Add(questionLabel, 1, 0);
			table.Controls.Add(answerBox, 1, 1);
			table.Controls.Add(buttons, 0, 2);
			table.SetColumnSpan(buttons, 2);

			Controls.Add(table);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ActiveControl = answerBox;
			ClientSize = new Size(400, 130);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "EldeTec";
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			App.SetFontsIn(this, App.Font, null);
		}
	}
}
