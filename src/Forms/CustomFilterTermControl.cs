/*
 * Builds a property list of plain and negated entries and refills the value list whenever the
 * property changes. Values are plain strings for the date rules, or Project, Context, Goal, tag
 * and enum objects for the rest. SelectedValue matches them by their text, so callers can pass
 * either an object or its name.
 */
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
			InitializeComponent();
			// The UseProjects setting is read once, here; the switch below handles both names.
			string[] properties = { "Completed", "Starred", "Next Action", "Hotlist", "Due By", "Start By",
				App.Settings.UseProjects ? "Project" : "Folder", "Context", "Goal", "Tag", "Priority", "Status" };
			foreach (string property in properties)
				propertyCombo.Items.Add(property);
			// The negated entries follow all twelve plain ones, giving 24 items.
			foreach (string property in properties)
				propertyCombo.Items.Add("Not " + property);
		}

		private void InitializeComponent()
		{
			this.propertyCombo = new System.Windows.Forms.ComboBox();
			this.valueCombo = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// propertyCombo
			// 
			this.propertyCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.propertyCombo.Name = "propertyCombo";
			this.propertyCombo.SelectedIndexChanged += new System.EventHandler(this.propertyCombo_SelectedIndexChanged);
			// 
			// valueCombo
			// 
			this.valueCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.valueCombo.Name = "valueCombo";
			// 
			// CustomFilterTermControl
			// 
			this.Controls.Add(this.propertyCombo);
			this.Controls.Add(this.valueCombo);
			this.Name = "CustomFilterTermControl";
			this.ResumeLayout(false);
			this.PerformLayout();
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
				// The loop does not stop at a match, so with duplicate texts the last one wins; if
				// nothing matches, the current selection is kept.
				foreach (object item in valueCombo.Items)
				{
					if (item.ToString() == Convert.ToString(value))
						valueCombo.SelectedItem = item;
				}
			}
		}

		void propertyCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			valueCombo.Items.Clear();
			// This maps both forms of a rule to one case, e.g. "Not Due By" becomes "Due By".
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
			// Completed, Starred, Next Action and Hotlist match no case, so their list stays empty
			// and the value box is hidden. An empty source list, such as no projects, hides it
			// too.
			valueCombo.Visible = valueCombo.Items.Count > 0;
			if (valueCombo.Visible)
				valueCombo.SelectedIndex = 0;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// The boxes share the width minus a 10-pixel gap: a width of 310 gives each 150. The
			// height follows the property box, so the control is one row tall.
			propertyCombo.Width = valueCombo.Width = (Width - 10) / 2;
			valueCombo.Left = propertyCombo.Right + 10;
			Height = propertyCombo.Height;
		}
	}
}
