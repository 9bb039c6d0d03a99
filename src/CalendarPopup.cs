/*
 * Dialog that hosts a Calendar and reports the chosen date. OnLoad pushes SelectedDate into the
 * calendar, swapping dates more than ten years back (including an unset value) for today, and only
 * then subscribes to its changes, so the initial value counts as no choice. Each later selection
 * stores the date, sets HasChanged, raises DateSelected with a one-day range and sets DialogResult
 * to OK; Escape raises Cancelled and sets DialogResult to Cancel. DoLayout fits the client area to
 * the calendar with a 10-pixel border.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec {
    /// <summary>
    /// A popup form for choosing a date.
    /// </summary>
    public class CalendarPopup : Form {

        private bool hasChanged;
        private DateTime selectedDate;

        private System.ComponentModel.IContainer components;
        private Calendar calendar1;

        // Selected date event subscription. 
        public event DateRangeEventHandler DateSelected;

        // Cancelled event subscription
        public event EventHandler Cancelled;

        public bool HasChanged { get { return hasChanged; } private set { hasChanged = value; } }

        public DateTime SelectedDate { get { return selectedDate; } set { selectedDate = value; } }

        public CalendarPopup() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            calendar1.SizeChanged += Calendar1_SizeChanged;

            // With KeyPreview on, the form's KeyDown sees Escape before the focused calendar grid
            // does.
            KeyPreview = true;
            calendar1.KeyDown += Calendar1_KeyDown;
            KeyDown += Calendar1_KeyDown;
        }

        private void Calendar1_KeyDown(object sender, KeyEventArgs e) {
            switch(e.KeyCode) {
                case(Keys.Escape):
                    e.Handled = true;
                    OnCancelled();
                    DialogResult = DialogResult.Cancel;
                    break;
            }
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // A default DateTime (year 1) falls here too; the bound matches the earliest year in
            // the calendar's year combo.
            if (selectedDate.Year < DateTime.Now.Year - 10) {
                selectedDate = DateTime.Today;
            }
            // Setting this fires the calendar's SelectedDateChanged, but the handler is attached
            // only on the next line, so it neither sets HasChanged nor closes the dialog.
            calendar1.SelectedDate = selectedDate;
            calendar1.SelectedDateChanged += Calendar1_SelectedDateChanged;
        }

        private void Calendar1_SelectedDateChanged(object sender, EventArgs e) {
            selectedDate = calendar1.SelectedDate;
            // A "none" choice also counts as a change and arrives as DateTime.MinValue.
            HasChanged = true;
            OnDateSelected(selectedDate);
        }

        private void Calendar1_SizeChanged(object sender, EventArgs e) {
        }

        private void OnCancelled() {
            if (Cancelled != null) {
                Cancelled(this, EventArgs.Empty);
            }
        }

        private void OnDateSelected(DateRangeEventArgs e) {
            if (DateSelected != null) {
                DateSelected(this, e);
            }
            // When the form is shown modally, setting DialogResult closes it right after
            // DateSelected handlers return.
            DialogResult = DialogResult.OK;
        }

        private void OnDateSelected(DateTime date) {
            OnDateSelected(new DateRangeEventArgs(date, date));
        }

        protected void DoLayout() {
            // Places the calendar 10 pixels in from the top-left corner and keeps a 10-pixel
            // margin past its right and bottom edges.
            calendar1.Left = 10;
            int gridWidth = calendar1.Right + 10;
            calendar1.Top = 10;
            int gridHeight = calendar1.Bottom + 10;
            // The calendar's edges are client coordinates, so they size the client area.
            ClientSize = new Size(gridWidth, gridHeight);
        }

        #region layout
        protected override void OnLayout(LayoutEventArgs levent) {
            base.OnLayout(levent);
            DoLayout();
        }

        // If the font changes, resize its child.
        public override Font Font {
            get {
                return base.Font;
            }
            set {
                base.Font = value;
                if (calendar1 != null) calendar1.Font = value;
            }
        }
        #endregion

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The SelectedDate set here reaches a calendar that is not loaded yet, so it only stores
        /// the value and raises an event with no handlers.
        /// </summary>
        private void InitializeComponent() {
            this.calendar1 = new Calendar();
            this.SuspendLayout();
            // 
            // calendar1
            // 
            this.calendar1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.calendar1.BackColor = SystemColors.Window;
            this.calendar1.Location = new Point(0, 0);
            this.calendar1.Margin = new Padding(6, 8, 6, 8);
            this.calendar1.Name = "calendar1";
            this.calendar1.SelectedDate = new DateTime(2017, 3, 16, 0, 0, 0, 0);
            this.calendar1.Size = new Size(555, 284);
            this.calendar1.TabIndex = 0;
            // 
            // CalendarPopup
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(759, 423);
            this.Controls.Add(this.calendar1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Margin = new Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalendarPopup";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Choose Date";
            this.ResumeLayout(false);
        }
    }
}
