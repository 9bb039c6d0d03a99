using System;
using System.Windows.Forms;

namespace EldeTec.Forms
{
	/// <summary>
	/// One rule of a custom filter: a property, "Not" for the opposite, and for most properties
	/// the value compared with. Choosing a property fills the values and selects the first.
	/// </summary>
	public class CustomFilterTermControl : UserControl
	{
		ComboBox propertyCombo;
		ComboBox valueCombo;

		public CustomFilterTermControl()
		{
			Name = "CustomFilterTermControl";
			propertyCombo = new ComboBox { Name = "propertyCombo", DropDownStyle = ComboBoxStyle.DropDownList };
			valueCombo = new ComboBox { Name = "valueCombo", DropDownStyle = ComboBoxStyle.DropDownList };
			string[] properties = { "Completed", "Starred", "Next Action", "Hotlist", "Due By", "Start By",
				App.Settings.UseProjects ? "Project" : "Folder", "Context", "Goal", "Tag", "Priority", "Status" };
			foreach (string property in properties)
				propertyCombo.Items.Add(property);
			foreach (string property in properties)
				propertyCombo.Items.Add("Not " + property);
			propertyCombo.SelectedIndexChanged += (sender, e) => FillValues();
			Controls.Add(propertyCombo);
			Controls.Add(valueCombo);
		}

		public string SelectedProperty
		{
			get { return (string)propertyCombo.SelectedItem; }
			set { propertyCombo.SelectedItem = value; }
		}

		/// <summary>
		/// The value shown whose text matches, e.g. PriorityType.Top or "Top".
		/// </summary>
		public object SelectedValue
		{
			get { return valueCombo.SelectedItem; }
			set
			{
				foreach (object item in valueCombo.Items)
				{
					if (item.ToString() == Convert.ToString(value))
						valueCombo.SelectedItem = item;
				}
			}
		}

		void FillValues()
		{
			valueCombo.Items.Clear();
			switch (SelectedProperty.Replace("Not ", ""))
			{
				case "Due By":
					valueCombo.Items.AddRange(new object[] { "Overdue", "Today", "Tomorrow", "1Week", "1Month", "3Months", "1Year", "Undated" });
					break;
				case "Start By":
					valueCombo.Items.AddRange(new object[] { "Past", "Today", "Tomorrow", "1Week", "1Month", "3Months", "1Year", "Undated" });
					break;
				case "Project":
				case "Folder":
					foreach (Project p in App.Projects)
						valueCombo.Items.Add(p);
					break;
				case "Context":
					foreach (Context c in App.Contexts)
						valueCombo.Items.Add(c);
					break;
				case "Goal":
					foreach (Goal g in App.Goals)
						valueCombo.Items.Add(g);
					break;
				case "Tag":
					foreach (string tag in App.TagManager.Tags)
						valueCombo.Items.Add(tag);
					break;
				case "Priority":
					foreach (object priority in Enum.GetValues(typeof(PriorityType)))
						valueCombo.Items.Add(priority);
					break;
				case "Status":
					foreach (object status in Enum.GetValues(typeof(StatusType)))
						valueCombo.Items.Add(status);
					break;
			}
			valueCombo.Visible = valueCombo.Items.Count > 0;
			if (valueCombo.Visible)
				valueCombo.SelectedIndex = 0;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			propertyCombo.Width = valueCombo.Width = (Width - 10) / 2;
			valueCombo.Left = propertyCombo.Right + 10;
			Height = propertyCombo.Height;
		}
	}
}
