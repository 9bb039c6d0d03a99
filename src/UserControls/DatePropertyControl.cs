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
			label = new Label { AutoSize = true, Left = 10 };
			datePicker = new DatePicker { Name = "datePicker", Left = 13 };
			timeCombo = new TimeCombo { Name = "timeCombo" };
			datePicker.DateSelected += (sender, e) => OnSelectedDateChanged();
			timeCombo.TimeSelected += timeCombo_TimeSelected;
			Controls.Add(label);
			Controls.Add(datePicker);
			Controls.Add(timeCombo);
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
				if (datePicker.SelectedDate == DateTime.MinValue)
					return DateTime.MinValue;
				return datePicker.SelectedDate + timeCombo.SelectedTime.TimeOfDay;
			}
			set
			{
				datePicker.SelectedDate = value.Date;
				timeCombo.SelectedTime = value;
			}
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
			Height = Math.Max(datePicker.Bottom, timeCombo.Bottom) + 10;
		}
	}
}
