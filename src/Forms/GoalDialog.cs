/*
 * Edits the Goal, which must be set before the form is shown. In OnLoad, setting the level index
 * fires the level handler, which rebuilds the parent list; only then can the current parent be
 * selected. The goal is written back in the OK handler, and the bounds are saved on every close.
 */
using System;
using System.Windows.Forms;

namespace EldeTec.Forms
{
	/// <summary>
	/// Edits a goal's title, level and, with the goal hierarchy in use, the goal it contributes
	/// to. The goal is changed only on OK. The dialog keeps its bounds in the settings.
	/// </summary>
	public class GoalDialog : Form
	{
		TextBox titleBox;
		ComboBox levelCombo;
		ComboBox contributesCombo;
		Button okButton;
		Button cancelButton;
		FlowLayoutPanel buttons;
		Label titleLabel;
		Label levelLabel;
		Label contributesLabel;
		TableLayoutPanel table;

		public Goal Goal { get; set; }

		public GoalDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.titleBox = new System.Windows.Forms.TextBox();
			this.levelCombo = new System.Windows.Forms.ComboBox();
			this.contributesCombo = new System.Windows.Forms.ComboBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.buttons = new System.Windows.Forms.FlowLayoutPanel();
			this.titleLabel = new System.Windows.Forms.Label();
			this.levelLabel = new System.Windows.Forms.Label();
			this.contributesLabel = new System.Windows.Forms.Label();
			this.table = new System.Windows.Forms.TableLayoutPanel();
			this.buttons.SuspendLayout();
			this.table.SuspendLayout();
			this.SuspendLayout();
			// 
			// titleBox
			// 
			this.titleBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.titleBox.Name = "titleBox";
			// 
			// levelCombo
			// 
			this.levelCombo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.levelCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.levelCombo.Items.AddRange(new object[] {
			"Lifetime",
			"Long-term",
			"Short-term"});
			this.levelCombo.Name = "levelCombo";
			this.levelCombo.SelectedIndexChanged += new System.EventHandler(this.levelCombo_SelectedIndexChanged);
			// 
			// contributesCombo
			// 
			this.contributesCombo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contributesCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.contributesCombo.Name = "contributesCombo";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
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
			// titleLabel
			// 
			this.titleLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.titleLabel.AutoSize = true;
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Text = "Title";
			// 
			// levelLabel
			// 
			this.levelLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.levelLabel.AutoSize = true;
			this.levelLabel.Name = "levelLabel";
			this.levelLabel.Text = "Level";
			// 
			// contributesLabel
			// 
			this.contributesLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.contributesLabel.AutoSize = true;
			this.contributesLabel.Name = "contributesLabel";
			this.contributesLabel.Text = "Contributes to";
			// 
			// table
			// 
			this.table.ColumnCount = 2;
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.table.Controls.Add(this.titleLabel, 0, 0);
			this.table.Controls.Add(this.titleBox, 1, 0);
			this.table.Controls.Add(this.levelLabel, 0, 1);
			this.table.Controls.Add(this.levelCombo, 1, 1);
			if (App.Settings.UseGoalHierarchy)
			{
				this.table.Controls.Add(this.contributesLabel, 0, 2);
				this.table.Controls.Add(this.contributesCombo, 1, 2);
			}
			this.table.Controls.Add(this.buttons, 0, 3);
			this.table.Dock = System.Windows.Forms.DockStyle.Fill;
			this.table.Name = "table";
			this.table.Padding = new System.Windows.Forms.Padding(10);
			this.table.SetColumnSpan(this.buttons, 2);
			// 
			// GoalDialog
			// 
			this.Controls.Add(this.table);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ActiveControl = this.titleBox;
			this.ClientSize = new System.Drawing.Size(420, 170);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GoalDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Goal";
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
			if (!App.Settings.GoalDialogRect.IsEmpty)
				Bounds = App.Settings.GoalDialogRect;
			titleBox.Text = Goal.Title;
			// The index is the offset from GoalType.Lifetime, and a level below Lifetime is
			// clamped to 0.
			levelCombo.SelectedIndex = Math.Max(0, Goal.Level - GoalType.Lifetime);
			// If no listed goal has this ID, NullGoal stays selected by the handler.
			foreach (Goal g in contributesCombo.Items)
			{
				if (g.ID == Goal.ContributesID)
					contributesCombo.SelectedItem = g;
			}
		}

		/// <summary>
		/// A goal can contribute to an active goal one level up, or to none.
		/// </summary>
		void levelCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			contributesCombo.Items.Clear();
			contributesCombo.Items.Add(Goal.NullGoal);
			foreach (Goal g in App.ActiveGoals)
			{
				// The parent must be exactly one level up. At index 0 this is Lifetime - 1, so no
				// goal matches and only NullGoal is offered.
				if (g != Goal && g.Level == GoalType.Lifetime + levelCombo.SelectedIndex - 1)
					contributesCombo.Items.Add(g);
			}
			contributesCombo.SelectedIndex = 0;
		}

		void okButton_Click(object sender, EventArgs e)
		{
			Goal.Title = titleBox.Text.Trim();
			Goal.Level = GoalType.Lifetime + levelCombo.SelectedIndex;
			// With the hierarchy off, the box is hidden but still filled, so the parent loaded in
			// OnLoad is kept.
			Goal.ContributesID = ((Goal)contributesCombo.SelectedItem).ID;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Saved on Cancel too; OnLoad restores it unless it is empty.
			App.Settings.GoalDialogRect = Bounds;
			base.OnFormClosed(e);
		}
	}
}
