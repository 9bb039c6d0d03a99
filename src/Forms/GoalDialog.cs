using System;
using System.Drawing;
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

		public Goal Goal { get; set; }

		public GoalDialog()
		{
			titleBox = new TextBox { Name = "titleBox", Dock = DockStyle.Fill };
			levelCombo = new ComboBox { Name = "levelCombo", Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
			levelCombo.Items.AddRange(new object[] { "Lifetime", "Long-term", "Short-term" });
			levelCombo.SelectedIndexChanged += levelCombo_SelectedIndexChanged;
			contributesCombo = new ComboBox { Name = "contributesCombo", Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
			Button okButton = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK };
			okButton.Click += okButton_Click;
			Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);

			TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			table.Controls.Add(new Label { Text = "Title", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
			table.Controls.Add(titleBox, 1, 0);
			table.Controls.Add(new Label { Text = "Level", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
			table.Controls.Add(levelCombo, 1, 1);
			if (App.Settings.UseGoalHierarchy)
			{
				table.Controls.Add(new Label { Text = "Contributes to", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
				table.Controls.Add(contributesCombo, 1, 2);
			}
			table.Controls.Add(buttons, 0, 3);
			table.SetColumnSpan(buttons, 2);

			Controls.Add(table);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ActiveControl = titleBox;
			ClientSize = new Size(420, 170);
			FormBorderStyle = FormBorderStyle.Sizable;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "New Goal";
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			App.SetFontsIn(this, App.Font, null);
			if (!App.Settings.GoalDialogRect.IsEmpty)
				Bounds = App.Settings.GoalDialogRect;
			titleBox.Text = Goal.Title;
			levelCombo.SelectedIndex = Math.Max(0, Goal.Level - GoalType.Lifetime);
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
				if (g != Goal && g.Level == GoalType.Lifetime + levelCombo.SelectedIndex - 1)
					contributesCombo.Items.Add(g);
			}
			contributesCombo.SelectedIndex = 0;
		}

		void okButton_Click(object sender, EventArgs e)
		{
			Goal.Title = titleBox.Text.Trim();
			Goal.Level = GoalType.Lifetime + levelCombo.SelectedIndex;
			Goal.ContributesID = ((Goal)contributesCombo.SelectedItem).ID;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			App.Settings.GoalDialogRect = Bounds;
			base.OnFormClosed(e);
		}
	}
}
