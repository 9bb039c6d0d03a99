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
			Name = "CustomFilterOpControl";
			opCombo = new ComboBox { Name = "opCombo", DropDownStyle = ComboBoxStyle.DropDownList, Width = 100 };
			opCombo.Items.AddRange(new object[] { "And", "Or" });
			opCombo.SelectedIndex = 0;
			trashButton = new Button { Name = "trashButton", Text = "Remove", AutoSize = true };
			trashButton.Click += (sender, e) => { if (TrashPressed != null) TrashPressed(this, e); };
			Controls.Add(opCombo);
			Controls.Add(trashButton);
		}

		public event EventHandler TrashPressed;

		public string SelectedOperator
		{
			get { return (string)opCombo.SelectedItem; }
			set { opCombo.SelectedItem = value; }
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			trashButton.Left = Width - trashButton.Width;
			Height = Math.Max(opCombo.Height, trashButton.Height);
		}
	}
}
