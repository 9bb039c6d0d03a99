/*
 * Shows a date picker made of a text box and a calendar icon, keeping the date in _selectedDate
 * and showing DateTime.MinValue as "None". The date can change four ways: the Up and Down arrows
 * step it a day, F4, Alt+Down or a click on the icon opens a modal calendar popup, and typed text
 * is parsed when the box is validated. Each change made through these paths refreshes the text and
 * raises DateSelected with the same date as start and end. HasChanged is set here only from user
 * actions, never by the SelectedDate setter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec
{   
    public class DatePicker : UserControl
    {
        /// <summary>
        /// Captured on every layout pass but not read anywhere in this class.
        /// </summary>
        Size collapsedSize;                

        public bool HasChanged { get; private set; } // needs to be explicitly set

        public event DateRangeEventHandler DateSelected;

        /// <summary>
        /// The getter drops any time part; the setter only updates the text, setting neither
        /// HasChanged nor raising DateSelected.
        /// </summary>
        public DateTime SelectedDate { 
            get { return _selectedDate.Date; }
            set
            {
                _selectedDate = value;
                ShowSelectedDate();
            }
        }

        public string SelectedText
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        void ShowSelectedDate()
        {
            textBox.Text = _selectedDate == DateTime.MinValue ? "None" : _selectedDate.ToShortDateString();
        }

        public DatePicker() { InitializeComponent();  }

        void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Down:
                    if (e.Alt) { ShowCalendar(); return; }
                    // An empty date (MinValue) jumps to today rather than stepping, since MinValue
                    // cannot step back a day.
                    if (SelectedDate == DateTime.MinValue) SelectedDate = DateTime.Today;
                    else SelectedDate = SelectedDate.AddDays(1);                    
                    HasChanged = true;
                    OnDateSelected();
                    break;

                case Keys.Up:
                    // Alt+Up does nothing.
                    if (!e.Alt)
                    {
                        if (SelectedDate == DateTime.MinValue) SelectedDate = DateTime.Today;
                        else SelectedDate = SelectedDate.AddDays(-1);                        
                        HasChanged = true;
                        OnDateSelected();
                    }
                    break;

                case Keys.F4: ShowCalendar(); break;
            }
        }

        void popup_DateSelected(object sender, DateRangeEventArgs e)
        {
            // Uses only the range end as the new date.
            _selectedDate = e.End;
            ShowSelectedDate();
            OnDateSelected();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The key handler is attached here, not in InitializeComponent, so arrow keys do
            // nothing before the control loads.
            textBox.KeyDown += textBox_KeyDown;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            collapsedSize = this.Size;
            textBox.Width = this.Width;
            
            // The icon is a square that fits inside the text box. With a 30-pixel-high, 150-wide
            // box it is 28 by 28, at left 117 and top 1.
            datePic.Size = new Size(textBox.Height - 2, textBox.Height - 2);
            datePic.Left = textBox.Width - datePic.Width - 5;
            datePic.Top = textBox.Top + (textBox.Height - datePic.Height) / 2;
            // Keeps the control exactly as tall as the text box.
            this.Height = textBox.Height;
            base.OnLayout(e);
        }

        protected void OnDateSelected()
        {
            // Does nothing when there are no subscribers.
            if (DateSelected != null)
            {
                DateSelected(this, new DateRangeEventArgs(_selectedDate, _selectedDate));
            }
        }

        void ShowCalendar()
        {
            using (var popup = new CalendarPopup())
            {
                popup.Font = this.Font;
                popup.SelectedDate = _selectedDate;
                popup.Location = ExtensionMethods.GetBestLocationForPopupForm(this, popup);
                // On cancel the date and HasChanged stay as they were. On OK, HasChanged is copied
                // from the popup and may become false.
                if (popup.ShowDialog() == DialogResult.OK)
                {
                    HasChanged = popup.HasChanged;
                    _selectedDate = popup.SelectedDate;
                    ShowSelectedDate();
                    OnDateSelected();
                }
            }
        }

        private void datePic_Click(object sender, EventArgs e)
        {
            ShowCalendar();
        }
        
        private void textBox_Validating(object sender, CancelEventArgs e)
        {
            DateTime res;
            // Text that won't parse, including "None", clears the date to MinValue. Text that
            // parses is rewritten in the short date format.
            if (!DateTime.TryParse(textBox.Text, out res))
            {
                textBox.Text = "None";
                res = DateTime.MinValue;
            }
            else textBox.Text = res.ToShortDateString();
            // The event is raised only when the parsed value differs from the stored one,
            // including any time part.
            if (_selectedDate != res)
	        {
		         _selectedDate = res;
                HasChanged = true;
                OnDateSelected();
	        }
        }

        DateTime _selectedDate;

        private IContainer components;
        private PictureBox datePic;
        private MyTextBox textBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            datePic = new PictureBox();
            textBox = new MyTextBox();
            ((ISupportInitialize)datePic).BeginInit();
            this.SuspendLayout();

            datePic.Image = EldeTec.Properties.Resources.Calendar_256;
            datePic.Location = new Point(126, 3);
            datePic.Margin = new Padding(4, 5, 4, 5);
            datePic.Name = "datePic";
            datePic.Size = new Size(24, 25);
            datePic.SizeMode = PictureBoxSizeMode.StretchImage;
            datePic.TabIndex = 1;
            datePic.TabStop = false;
            datePic.Click += datePic_Click;

            textBox.Location = new Point(0, 0);
            textBox.Name = "textBox";
            textBox.Margin = new Padding(5, 5, 5, 5);
            textBox.Size = new Size(150, 30);
            textBox.TabIndex = 0;
            textBox.Validating += textBox_Validating;

            this.AutoScaleDimensions = new SizeF(13F, 25F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(datePic);
            this.Controls.Add(textBox);
            this.Margin = new Padding(4, 4, 4, 4);
            this.Name = "DatePicker";
            this.Size = new Size(174, 31);
            ((ISupportInitialize)datePic).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
