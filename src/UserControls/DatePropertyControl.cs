/*
 * A captioned date-and-time editor: SelectedDate joins the picker's date with the combo's time of
 * day, and a choice in either child raises SelectedDateChanged. Layout puts the caption above the
 * two children, which sit side by side.
 */
using System;
using System.Windows.Forms;

namespace EldeTec.UserControls
{
	/// <summary>
	/// A caption over a date picker and a time list. SelectedDate is DateTime.MinValue for no
	/// date, and its time of day is zero for no time.
	/// </summary>
	public class DatePropertyControl : UserControl
	{
		Label label;
		DatePicker datePicker;
		TimeCombo timeCombo;

		public DatePropertyControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label = new System.Windows.Forms.Label();
			this.datePicker = new EldeTec.DatePicker();
			this.timeCombo = new EldeTec.UserControls.TimeCombo();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.AutoSize = true;
			this.label.Left = 10;
			this.label.Name = "label";
			// 
			// datePicker
			// 
			this.datePicker.Left = 13;
			this.datePicker.Name = "datePicker";
			this.datePicker.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.datePicker_DateSelected);
			// 
			// timeCombo
			// 
			this.timeCombo.Name = "timeCombo";
			this.timeCombo.TimeSelected += new System.EventHandler(this.timeCombo_TimeSelected);
			// 
			// DatePropertyControl
			// 
			this.Controls.Add(this.label);
			this.Controls.Add(this.datePicker);
			this.Controls.Add(this.timeCombo);
			this.Name = "DatePropertyControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public event EventHandler SelectedDateChanged;

		public string Title
		{
			get { return label.Text; }
			set { label.Text = value; }
		}

		public bool HasChanged
		{
			get { return datePicker.HasChanged || timeCombo.HasChanged; }
		}

		public DateTime SelectedDate
		{
			get
			{
				// With no date the result is MinValue whatever time the combo holds; otherwise 5
				// March plus 14:30 gives 5 March 14:30.
				if (datePicker.SelectedDate == DateTime.MinValue)
					return DateTime.MinValue;
				return datePicker.SelectedDate + timeCombo.SelectedTime.TimeOfDay;
			}
			set
			{
				datePicker.SelectedDate = value.Date;
				// The combo gets the whole value, but the getter reads back only its time of day.
				timeCombo.SelectedTime = value;
			}
		}

		void datePicker_DateSelected(object sender, DateRangeEventArgs e)
		{
			OnSelectedDateChanged();
		}

		void timeCombo_TimeSelected(object sender, EventArgs e)
		{
			// As with a task's due time, a time given to an undated field makes it today.
			if (datePicker.SelectedDate == DateTime.MinValue && timeCombo.SelectedIndex > 0)
				datePicker.SelectedDate = DateTime.Today;
			OnSelectedDateChanged();
		}

		void OnSelectedDateChanged()
		{
			if (SelectedDateChanged != null)
				SelectedDateChanged(this, EventArgs.Empty);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			datePicker.Top = timeCombo.Top = label.Bottom + 3;
			timeCombo.Left = datePicker.Right + 10;
			// The height fits the taller child plus a 10-pixel margin.
			Height = Math.Max(datePicker.Bottom, timeCombo.Bottom) + 10;
		}
	}
}
