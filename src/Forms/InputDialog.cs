/*
 * Asks a question beside a picture and returns the typed answer. The setters write straight into
 * the controls, and Answer returns the text untrimmed whatever button closed the dialog.
 */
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
		Button okButton;
		Button cancelButton;
		FlowLayoutPanel buttons;
		TableLayoutPanel table;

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
			// Unlike LoginDialog.Email, the answer is not trimmed.
			get { return answerBox.Text; }
		}

		public InputDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.questionLabel = new System.Windows.Forms.Label();
			this.answerBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.buttons = new System.Windows.Forms.FlowLayoutPanel();
			this.table = new System.Windows.Forms.TableLayoutPanel();
			this.buttons.SuspendLayout();
			this.table.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(48, 48);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			// 
			// questionLabel
			// 
			this.questionLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.questionLabel.AutoSize = true;
			this.questionLabel.Name = "questionLabel";
			// 
			// answerBox
			// 
			this.answerBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.answerBox.Name = "answerBox";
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
			// table
			// 
			this.table.ColumnCount = 2;
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.table.Controls.Add(this.pictureBox, 0, 0);
			this.table.Controls.Add(this.questionLabel, 1, 0);
			this.table.Controls.Add(this.answerBox, 1, 1);
			this.table.Controls.Add(this.buttons, 0, 2);
			this.table.Dock = System.Windows.Forms.DockStyle.Fill;
			this.table.Name = "table";
			this.table.Padding = new System.Windows.Forms.Padding(10);
			this.table.SetRowSpan(this.pictureBox, 2);
			this.table.SetColumnSpan(this.buttons, 2);
			// 
			// InputDialog
			// 
			this.Controls.Add(this.table);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ActiveControl = this.answerBox;
			this.ClientSize = new System.Drawing.Size(400, 130);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "EldeTec";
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
	}
}
