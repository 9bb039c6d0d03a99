/*
 * Lets the user choose up to three sort keys, each ascending or descending, and returns them as a
 * ListSortDescriptionCollection. Before showing the dialog, the caller sets the two parallel name
 * arrays and optionally SortDescriptions. OnLoad fills each combo box with "none" plus the
 * alphabetised display names, resets the directions, and then restores any existing descriptions
 * through PopulateFields and SetGroup. The OK handler maps each chosen display name back to a
 * property name by its index, builds descriptors from Task or Note, and reads a later level only
 * when the earlier one resolved. The selection handlers keep a later group disabled while an
 * earlier one shows "none".
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace EldeTec
{
	public partial class SortDialog : Form
	{
		#region Constructors

		public SortDialog()
		{
			InitializeComponent();
		}
		
		#endregion
		
		#region Private Fields

		/// <summary>
		/// Index-aligned with sortablePropertyNames: the same index gives a property's display text
		/// and its property name, and both lookups rely on that.
		/// </summary>
		string[] sortablePropertyDisplayNames;
		string[] sortablePropertyNames;

		#endregion
		
		#region Public Properties

		public string[] SortablePropertyDisplayNames
		{
			get { return sortablePropertyDisplayNames; }
			set { sortablePropertyDisplayNames = value; }
		}
		

		public string[] SortablePropertyNames
		{
			get { return sortablePropertyNames; }
			set { sortablePropertyNames = value; }
		}

		public ListSortDescriptionCollection SortDescriptions {get; set;}

		#endregion

		#region Private Methods

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			
			App.SetFontsIn(this, App.Font, null);

			List<string> displayList = new List<string>();
			// Sorts a copy so the caller's array keeps the order that the index lookups depend on.
			displayList.AddRange(sortablePropertyDisplayNames);
			displayList.Sort();

			comboBox1.Items.Clear();
			// Every combo box starts with "none", so index 0 always means no sort at this level.
			comboBox1.Items.Add("none");
			comboBox1.Items.AddRange(displayList.ToArray());

			comboBox2.Items.Clear();
			comboBox2.Items.Add("none");
			comboBox2.Items.AddRange(displayList.ToArray());

			comboBox3.Items.Clear();
			comboBox3.Items.Add("none");
			comboBox3.Items.AddRange(displayList.ToArray());
			
			comboBox1.SelectedIndex = 0;
			ascending1.Checked = true;
			
			comboBox2.SelectedIndex = 0;
			comboBox3.SelectedIndex = 0;
			ascending2.Checked = true;
			ascending3.Checked = true;

			// Runs after the defaults so that saved descriptions override them.
			PopulateFields();
		}

		private void PopulateFields()
		{
			if (SortDescriptions == null)
			{
				return;
			}
			
			for (int pos = 0; pos < SortDescriptions.Count; pos++)
			{
				// Descriptions 0, 1 and 2 go to groups 1, 2 and 3, and SetGroup ignores higher
				// group numbers; two descriptions fill groups 1 and 2 and leave group 3 at "none".
				SetGroup(pos + 1, SortDescriptions[pos].PropertyDescriptor.Name, SortDescriptions[pos].SortDirection);
			}

			if (comboBox1.SelectedIndex == 0)
			{
				groupBox2.Enabled = groupBox3.Enabled = false;
				return;
			}

			if (comboBox2.SelectedIndex == 0)
			{
				groupBox3.Enabled = false;
			}			
		}

		private void SetGroup(int group, string propertyName, ListSortDirection dir)
		{
			// A name that is not found gives -1, which shows as "none"; otherwise the display name
			// at the same index matches a combo item exactly.
			int index = Array.IndexOf(sortablePropertyNames, propertyName);

			switch (group)
			{
				case 1:
					comboBox1.SelectedItem = index < 0 ? "none" : sortablePropertyDisplayNames[index];
					ascending1.Checked = dir == ListSortDirection.Ascending;
					descending1.Checked = dir == ListSortDirection.Descending;
					break;
				case 2:
					comboBox2.SelectedItem = index < 0 ? "none" : sortablePropertyDisplayNames[index];
					ascending2.Checked = dir == ListSortDirection.Ascending;
					descending2.Checked = dir == ListSortDirection.Descending;
					break;
				case 3:
					comboBox3.SelectedItem = index < 0 ? "none" : sortablePropertyDisplayNames[index];
					ascending3.Checked = dir == ListSortDirection.Ascending;
					descending3.Checked = dir == ListSortDirection.Descending;
					break;
			}
		}
		
		#endregion

		#region Event Handlers

		private void okButton_Click(object sender, EventArgs e)
		{
			// The dialog title decides whose properties are looked up: a title containing "Task"
			// uses Task, any other title uses Note.
			Type type = this.Text.Contains("Task") ? typeof(Task) : typeof(Note);
			
			// Stays null when the first key is "none", so the caller receives no sort at all.
			SortDescriptions = null;
			if (comboBox1.SelectedItem != null && (string)comboBox1.SelectedItem != "none")
			{
				List<ListSortDescription> temp = new List<ListSortDescription>();

				// Find the 1st sorting property
				string displayName = comboBox1.SelectedItem as string;
				int i = Array.IndexOf(sortablePropertyDisplayNames, displayName);
				
				if (i >= 0)
				{
					string propName = sortablePropertyNames[i];
					ListSortDescription psd1 = new ListSortDescription(TypeDescriptor.GetProperties(type)[propName], ascending1.Checked ? ListSortDirection.Ascending : ListSortDirection.Descending);
					temp.Add(psd1);

					// Nested so that a "none" or unknown key at level 2 also drops level 3, even
					// if level 3 has a selection.
					if (comboBox2.SelectedItem != null && (string)comboBox2.SelectedItem != "none")
					{
						// Find the 2nd sorting property
						displayName = comboBox2.SelectedItem as string;
						i = Array.IndexOf(sortablePropertyDisplayNames, displayName);
						
						if (i >= 0)
						{
							propName = sortablePropertyNames[i];
							ListSortDescription psd2 = new ListSortDescription(TypeDescriptor.GetProperties(type)[propName], ascending2.Checked ? ListSortDirection.Ascending : ListSortDirection.Descending);							
							temp.Add(psd2);
							
							if (comboBox3.SelectedItem != null && (string)comboBox3.SelectedItem != "none")
							{
								// Find the 3rd sorting property
								displayName = comboBox3.SelectedItem as string;
								i = Array.IndexOf(sortablePropertyDisplayNames, displayName);

								if (i >= 0)
								{
									propName = sortablePropertyNames[i];
									ListSortDescription psd3 = new ListSortDescription(TypeDescriptor.GetProperties(type)[propName], ascending3.Checked ? ListSortDirection.Ascending : ListSortDirection.Descending);							
									temp.Add(psd3);
								}
							}
						}
					}
				}
				// If the first display name is not found, this is an empty collection rather than
				// null.
				SortDescriptions = new ListSortDescriptionCollection(temp.ToArray());
			}
			
			// okButton has no DialogResult set in the designer, so it is assigned here to close
			// the dialog with OK.
			this.DialogResult = DialogResult.OK;			
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			comboBox1.SelectedIndex = 0;
			ascending1.Checked = true;

			comboBox2.SelectedIndex = 0;
			comboBox3.SelectedIndex = 0;
			ascending2.Checked = true;
			ascending3.Checked = true;
		}

		/// <summary>
		/// Group 3 also needs group 2 enabled, so choosing "none" here disables both later groups
		/// even if group 2 still names a property.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			groupBox2.Enabled = (string)comboBox1.SelectedItem != "none";
			groupBox3.Enabled = groupBox2.Enabled && (string)comboBox2.SelectedItem != "none";
		}

		private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
		{
			groupBox3.Enabled = (string)comboBox2.SelectedItem != "none";
		}

		private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		#endregion
	}
}
