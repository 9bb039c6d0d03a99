/*
 * Shows an "And" or "Or" choice with a Remove button, which raises TrashPressed for the owner to
 * act on. Layout keeps the button at the right edge.
 */
using System;
using System.Windows.Forms;

namespace EldeTec.UserControls
{
	/// <summary>
	/// Joins two rules of a custom filter with "And" or "Or"; its button removes it with the rule
	/// after it.
	/// </summary>
	public class CustomFilterOpControl : UserControl
	{
		ComboBox opCombo;
		Button trashButton;

		public CustomFilterOpControl()
		{
			InitializeComponent();
			// Starts on "And", so SelectedOperator is never null before a change.
			opCombo.SelectedIndex = 0;
		}

		private void InitializeComponent()
		{
			this.opCombo = new System.Windows.Forms.ComboBox();
			this.trashButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// opCombo
			// 
			this.opCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.opCombo.Items.AddRange(new object[] {
			"And",
			"Or"});
			this.opCombo.Name = "opCombo";
			this.opCombo.Width = 100;
			// 
			// trashButton
			// 
			this.trashButton.AutoSize = true;
			this.trashButton.Name = "trashButton";
			this.trashButton.Text = "Remove";
			this.trashButton.Click += new System.EventHandler(this.trashButton_Click);
			// 
			// CustomFilterOpControl
			// 
			this.Controls.Add(this.opCombo);
			this.Controls.Add(this.trashButton);
			this.Name = "CustomFilterOpControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public event EventHandler TrashPressed;

		public string SelectedOperator
		{
			get { return (string)opCombo.SelectedItem; }
			set { opCombo.SelectedItem = value; }
		}

		void trashButton_Click(object sender, EventArgs e)
		{
			if (TrashPressed != null)
				TrashPressed(this, e);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// Placed on every layout, so the button stays right-aligned after a resize; the height
			// fits the taller of the two controls.
			trashButton.Left = Width - trashButton.Width;
			Height = Math.Max(opCombo.Height, trashButton.Height);
		}
	}
}
