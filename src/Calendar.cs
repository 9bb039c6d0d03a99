/*
 * Month-view date picker built as a UserControl: a six-row, seven-column grid bound to a list of
 * Week rows, with month and year combo boxes and "today"/"none" buttons above it. PopulateForDate
 * turns a date into the 42 day numbers shown, starting on the culture's first weekday, and records
 * the date of the top-left cell so GetDateOfCell and ShowDate can convert between cells and dates
 * by plain day counts. Two dates are kept apart: the cursor date moved by keys and combos, and the
 * selected date, set through SelectedDate by clicks, Enter, the buttons or callers, which raises
 * SelectedDateChanged. ShowDate does nothing until OnLoad has filled the combos.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace EldeTec {
    /// <summary>
    /// A Calendar control showing one month at a time.
    /// </summary>
    public class Calendar : UserControl {

        /// <summary>
        /// Six Week rows bound to the grid; PopulateForDate replaces items in place, so the list
        /// always holds six.
        /// </summary>
        BindingList<Week> _weekList;
        /// <summary>
        /// DateTime.MinValue stands for "no date", as set by the "none" button.
        /// </summary>
        DateTime _selectedDate;
        /// <summary>
        /// Date under the grid cursor; it moves with arrows, paging and the combos without changing
        /// the selection.
        /// </summary>
        DateTime _currentDate;
        /// <summary>
        /// Year shown at index 0 of the year combo; it stays 0 until PopulateDropdowns runs, and
        /// ShowDate uses that as its not-loaded-yet check.
        /// </summary>
        int _yearComboFirstYear;
        /// <summary>
        /// Date in row 0, column 0 of the grid; every cell's date is this plus row * 7 + column
        /// days.
        /// </summary>
        DateTime _monthGridViewFirstDate;
        DataGridViewCell _currentCell;
        /// <summary>
        /// True while code sets the combos itself, so their SelectedIndexChanged handlers return at
        /// once.
        /// </summary>
        bool ignoreComboEvents;

        private IContainer components;
        private TableLayoutPanel formLayoutPanel;
        private DataGridView monthGridView;
        private TableLayoutPanel headerLayoutPanel;
        private ComboBox monthCombo;
        private ComboBox yearCombo;
        private Button todayButton;
        private Button noDateButton;

        // This is the event people can subscribe to to get a callback when a date is selected.
        public event EventHandler SelectedDateChanged;

        // The selected date property
        public DateTime SelectedDate {
            get {
                return _selectedDate;
            }
            set {
                // Every set raises SelectedDateChanged, even when the value is unchanged or is the
                // MinValue "no date".
                _selectedDate = value;
                // MinValue is not drawn; the grid keeps showing whatever month it had.
                if (value != DateTime.MinValue) {
                    ShowDate(value);
                }
                if (SelectedDateChanged != null) SelectedDateChanged(this, EventArgs.Empty);
            }
        }


        public Calendar() {
            //This call is required by the windows form designer.
            InitializeComponent();

            // Placeholder rows so the grid has six rows and their cells exist before any month is
            // filled in.
            _weekList = new BindingList<Week>() { new Week(1,2,3,4,5,6,7),new Week(1,2,3,4,5,6,7), new Week(1,2,3,4,5,6,7), new Week(1,2,3,4,5,6,7), new Week(1,2,3,4,5,6,7), new Week(1,2,3,4,5,6,7) };
            monthGridView.DataSource = _weekList;
            _currentDate = _selectedDate = DateTime.Today;
        }



        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Repeats the flat-button colours at load so hovering or pressing shows the control's
            // own BackColor.
            todayButton.FlatAppearance.BorderSize = 0;
            todayButton.FlatAppearance.MouseOverBackColor = BackColor;
            todayButton.FlatAppearance.MouseDownBackColor = BackColor;
            noDateButton.FlatAppearance.MouseOverBackColor = BackColor;
            noDateButton.FlatAppearance.MouseDownBackColor = BackColor;
            
            // Headers and combos must be filled before ShowDate, since ShowDate bails out while
            // _yearComboFirstYear is still 0.
            PopulateHeaders();
            PopulateDropdowns();
            monthGridView.DataSource = _weekList;
            // Draws the month of the date set so far ("none" shows today's month), so a click maps
            // to a shown day.
            ShowDate(_selectedDate != DateTime.MinValue ? _selectedDate : _currentDate);
            // Handlers are attached only after the first ShowDate, so the initial combo selection
            // triggers none of them.
            headerLayoutPanel.SizeChanged += HeaderLayoutPanel_SizeChanged;
            DoLayout();
            ResizeMe();
            monthGridView.CellClick += MonthGridView_CellClick;
            monthCombo.SelectedIndexChanged += MonthCombo_SelectedIndexChanged;
            yearCombo.SelectedIndexChanged += YearCombo_SelectedIndexChanged;
            monthGridView.KeyDown += MonthGridView_KeyDown;
            monthGridView.GotFocus += MonthGridView_GotFocus;
            monthGridView.LostFocus += MonthGridView_LostFocus;
            monthGridView.Focus();
        }

        void MonthGridView_CellClick(object sender, DataGridViewCellEventArgs e) {
            // A header cell click arrives with index -1 and has no date.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            DateTime date = GetDateOfCell(e.RowIndex, e.ColumnIndex);
            SelectedDate = date;
        }

        void MonthGridView_LostFocus(object sender, EventArgs e) {
            // A paler selection colour while the grid is unfocused, a stronger one while it has
            // focus.
            monthGridView.DefaultCellStyle.SelectionBackColor = Color.LightBlue;
        }
        void MonthGridView_GotFocus(object sender, EventArgs e) {
            monthGridView.DefaultCellStyle.SelectionBackColor = Color.DodgerBlue;
        }

        /// <summary>
        /// Keeps _currentDate in step with the cursor. Inside the grid the key is left to the
        /// grid's own navigation, which moves the selected cell one step; at an edge the cursor
        /// would leave the 42 shown days, so ShowDate redraws the month of the new date, places the
        /// cursor on it and the key is marked handled.
        /// </summary>
        void MonthGridView_KeyDown(object sender, KeyEventArgs e) {
            if (monthGridView.SelectedCells.Count == 0) return;
            
            int row = monthGridView.SelectedCells[0].RowIndex;
            int col = monthGridView.SelectedCells[0].ColumnIndex;

            switch (e.KeyCode) {
                case (Keys.Up):
                    _currentDate = _currentDate.AddDays(-7);
                    if (row == 0) {
                        ShowDate(_currentDate);
                        e.Handled = true;
                    }
                    break;

                case Keys.Down:
                    _currentDate = _currentDate.AddDays(7);
                    if (row == 5) {
                        ShowDate(_currentDate);
                        e.Handled = true;
                    }
                    break;

                case Keys.Left:
                    _currentDate = _currentDate.AddDays(-1);
                    if (col == 0) {
                        ShowDate(_currentDate);
                        e.Handled = true;
                    }
                    break;

                case Keys.Right:
                    _currentDate = _currentDate.AddDays(1);
                    if (col == 6) {
                        ShowDate(_currentDate);
                        e.Handled = true;
                    }
                    break;

                case Keys.PageUp:
                    // AddMonths keeps the day where it can and clamps it otherwise, e.g. 31 March
                    // minus one month gives 28 or 29 February.
                    _currentDate = _currentDate.AddMonths(-1);
                    ShowDate(_currentDate);
                    e.Handled = true;
                    break;

                case Keys.PageDown:
                    _currentDate = _currentDate.AddMonths(1);
                    ShowDate(_currentDate);
                    e.Handled = true;
                    break;

                case Keys.Home:
                    _currentDate = DateTime.Today;
                    ShowDate(_currentDate);
                    e.Handled = true;
                    break;

                // Moves focus backwards to the "none" button or forwards to the month combo
                // instead of letting the grid cycle through its cells.
                case Keys.Tab:
                    if (e.Shift) noDateButton.Focus(); else monthCombo.Focus();
                    e.Handled = true;
                    break;
                // Enter selects the cell under the cursor, just as a click does.
                case Keys.Enter:
                    DateTime newSelectedDate = GetDateOfCell(row, col);
                    SelectedDate = newSelectedDate;
                    break;
            }
        }

        void YearCombo_SelectedIndexChanged(object sender, EventArgs e) {
            if (ignoreComboEvents) return;
            // The combo lists consecutive years, so index plus first year is the chosen year.
            int year = yearCombo.SelectedIndex + _yearComboFirstYear;
            // Moving by the year difference keeps month and day; 29 February becomes 28 February
            // in a non-leap year.
            _currentDate = _currentDate.AddYears(year - _currentDate.Year);
            // Only the grid is redrawn; the combos already show the choice, so ShowDate is not
            // needed.
            PopulateForDate(_currentDate);
        }

        void MonthCombo_SelectedIndexChanged(object sender, EventArgs e) {
            if (ignoreComboEvents) return;
            int month = monthCombo.SelectedIndex + 1;
            // E.g. on 31 March, picking February (index 1) gives AddMonths(-1), i.e. 28 or 29
            // February.
            _currentDate = _currentDate.AddMonths(month - _currentDate.Month);
            PopulateForDate(_currentDate);
        }

        void HeaderLayoutPanel_SizeChanged(object sender, EventArgs e) {
            DoLayout();
            ResizeMe();
        }

        DateTime GetDateOfCell(int row, int column) {
            // E.g. with row 0 starting on 26 February 2017, row 2, column 4 is 26 February plus 18
            // days, 16 March.
            return _monthGridViewFirstDate.AddDays(row * 7 + column);
        }

        /// <summary>
        /// Fill the month dates grid based on the date passed in.
        /// </summary>
        void PopulateForDate(DateTime showDate) {
            // E.g. 1 March 2017 is a Wednesday (3); with Sunday (0) first, row 0 starts three days
            // earlier on 26 February, and with Monday (1) first, on 27 February.
            DateTime firstOfMonth = new DateTime(showDate.Year, showDate.Month, 1);
            int indexOf1st = (int)firstOfMonth.DayOfWeek;
            int firstDayOfWeek = (int)(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            // Make sure the index is >= FirstDayOfWeek, so we can subtract FirstDayOfWeek.
            if (indexOf1st < firstDayOfWeek) indexOf1st += 7;
            DateTime firstShowDate = firstOfMonth.AddDays(firstDayOfWeek - indexOf1st);
            _monthGridViewFirstDate = firstShowDate;

            for (int row = 0; row < 6; row++) {
                DateTime firstDayOfRow = firstShowDate.AddDays(row * 7);
                // Rows hold day numbers only; the column index, not the Week property name,
                // decides which weekday a cell is, and replacing the list item is what lets the
                // bound grid show the new row.
                _weekList[row] = new Week(firstDayOfRow.Day, firstDayOfRow.AddDays(1).Day, firstDayOfRow.AddDays(2).Day, firstDayOfRow.AddDays(3).Day, firstDayOfRow.AddDays(4).Day, firstDayOfRow.AddDays(5).Day, firstDayOfRow.AddDays(6).Day);
            }

            DateTime today = DateTime.Today;

            for (int row = 0; row < 6; row++) {
                for (int i = 0; i < 7; i++) {
                    DataGridViewCell cell = monthGridView.Rows[row].Cells[i];
                    DateTime currentDate = firstShowDate.AddDays(row * 7 + i);
                    // Days of the shown month are black, turning white when selected; days
                    // spilling over from neighbouring months are light grey. Today is red inside
                    // the month and light pink outside it. All dates here have a zero time, so the
                    // comparison with DateTime.Today is exact.
                    if (currentDate.Month == showDate.Month) {
                        if (currentDate == today) {
                            cell.Style.ForeColor = Color.Red;
                            cell.Style.SelectionForeColor = Color.Red;
                        }
                        else {
                            cell.Style.ForeColor = Color.Black;
                            cell.Style.SelectionForeColor = Color.White;
                        }
                    }
                    else {
                        if (currentDate == today) {
                            cell.Style.ForeColor = Color.LightPink;
                            cell.Style.SelectionForeColor = Color.LightPink;
                        }
                        else {
                            cell.Style.ForeColor = Color.LightGray;
                            cell.Style.SelectionForeColor = Color.LightGray;
                        }
                    }
                }
            }
        }

        private void PopulateHeaders() {
            int firstDayOfWeek = (int)(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            for (int i = 0; i < 7; i++) {
                // AbbreviatedDayNames starts at Sunday, so the index wraps past 6; e.g. with
                // Monday (1) first, column 6 gets index 0, Sunday.
                int column = firstDayOfWeek + i;
                if (column > 6) column -= 7;
                string dayName = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames[column];
                monthGridView.Columns[i].HeaderText = dayName;
            }
        }

        /// <summary>
        /// Populates our drill downs with the months and years.
        /// </summary>
        private void PopulateDropdowns() {
            ignoreComboEvents = true;
            for (int i = 0; i < 12; i++) {
                string name = CultureInfo.CurrentCulture.DateTimeFormat.MonthNames[i];
                monthCombo.Items.Add(name);
            }
            // Lists 21 years, ten either side of the current one; ShowDate leaves the year combo
            // unchanged for a date outside them.
            int firstYear = DateTime.Now.Year - 10;
            for (int i = firstYear; i <= firstYear + 20; i++) {
                yearCombo.Items.Add(i);
            }
            _yearComboFirstYear = firstYear;
            ignoreComboEvents = false;
        }

        /// <summary>
        /// Sizes the grid to its rows and columns and widens the control to fit.
        /// </summary>
        public void DoLayout() {
            // Summed here: under Mono GetColumnsWidth and GetRowsHeight return 0.
            int gridWidth = 0, gridHeight = 0;
            foreach (DataGridViewColumn column in monthGridView.Columns) gridWidth += column.Width;
            foreach (DataGridViewRow row in monthGridView.Rows) gridHeight += row.Height;
            // The fixed 55 and 50 are added room around the grid; the control is never narrower
            // than the right edge of the "none" button.
            gridHeight += monthGridView.ColumnHeadersHeight + 55;
            monthGridView.Size = new Size(gridWidth, gridHeight);
            if (gridWidth < noDateButton.Right) gridWidth = noDateButton.Right;
            gridWidth += 50;
            Width = gridWidth;
        }

        /// On every layout pass, recalculate our own size.
        protected override void OnLayout(LayoutEventArgs e) {
            base.OnLayout(e);
            DoLayout();
        }

        // Size the control to fit the grid and the header.
        private void ResizeMe() {
            // OnLoad and header size changes run this right after DoLayout, so the grid size read
            // here is current.
            int width = monthGridView.Width;
            int height = monthGridView.Height +
                monthGridView.Margin.Size.Height * 2 +
                headerLayoutPanel.Height +
                headerLayoutPanel.Margin.Size.Height * 2;
            Height = height;
            Width = width;
        }

        // If the font changes/resize
        public override Font Font {
            get {
                return base.Font;
            }
            set {
                base.Font = value;
                // The grid auto-sizes its rows and columns to the new font, and DoLayout's sums
                // pick that up on the next layout pass.
                monthGridView.Font = value;
            }
        }

        // Make sure our date fields get correctly selected and shown.
        void ShowDate(DateTime date) {

            // Guards calls from SelectedDate made before OnLoad, such as a designer setting the
            // property; the grid and combos are not filled yet.
            if (_yearComboFirstYear == 0) {
                return; // We haven't received an OnLoad yet.
            }
            // Redraws first, since the cell lookup below uses the new _monthGridViewFirstDate.
            PopulateForDate(date);
            ignoreComboEvents = true; // To avoid the behavior triggered in the event.
            int yearSelected = date.Year - _yearComboFirstYear;
            if (yearSelected >= 0 && yearSelected < yearCombo.Items.Count) yearCombo.SelectedIndex = yearSelected;
            // Setting the index runs the handlers, which return at once because ignoreComboEvents
            // is set.
            monthCombo.SelectedIndex = date.Month - 1;
            ignoreComboEvents = false;

            // E.g. 16 March 2017 with row 0 starting on 26 February is 18 days in: row 2, column
            // 4. The date is in its own month, so the number stays within 0 to 41.
            int dayNumber = (date - _monthGridViewFirstDate).Days;
            int row = dayNumber / 7;
            int column = dayNumber - row * 7;
            _currentCell = monthGridView[column, row];
            
            monthGridView.CurrentCell = _currentCell;
            // Only the cursor moves; _selectedDate is left for the SelectedDate setter.
            _currentDate = date;
        }

        void todayButton_Click(object sender, EventArgs e) {
            SelectedDate = DateTime.Today;

        }

        void noDateButton_Click(object sender, EventArgs e) {
            // Clears the selection; the setter still raises SelectedDateChanged, but draws
            // nothing.
            SelectedDate = DateTime.MinValue;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.formLayoutPanel = new TableLayoutPanel();
            this.monthGridView = new DataGridView();
            this.headerLayoutPanel = new TableLayoutPanel();
            this.monthCombo = new ComboBox();
            this.yearCombo = new ComboBox();
            this.todayButton = new Button();
            this.noDateButton = new Button();
            this.formLayoutPanel.SuspendLayout();
            ((ISupportInitialize)(this.monthGridView)).BeginInit();
            this.headerLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // formLayoutPanel
            // 
            this.formLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.formLayoutPanel.BackColor = SystemColors.Window;
            this.formLayoutPanel.ColumnCount = 1;
            this.formLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.formLayoutPanel.Controls.Add(this.monthGridView, 0, 1);
            this.formLayoutPanel.Controls.Add(this.headerLayoutPanel, 0, 0);
            this.formLayoutPanel.Location = new Point(0, 5);
            this.formLayoutPanel.Margin = new Padding(4, 5, 4, 5);
            this.formLayoutPanel.Name = "formLayoutPanel";
            this.formLayoutPanel.RowCount = 2;
            this.formLayoutPanel.RowStyles.Add(new RowStyle());
            this.formLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.formLayoutPanel.Size = new Size(650, 475);
            this.formLayoutPanel.TabIndex = 0;
            // 
            // monthGridView
            // 
            this.monthGridView.AllowUserToAddRows = false;
            this.monthGridView.AllowUserToDeleteRows = false;
            this.monthGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.monthGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.monthGridView.BackgroundColor = SystemColors.Window;
            this.monthGridView.BorderStyle = BorderStyle.None;
            this.monthGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.monthGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.monthGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.monthGridView.Location = new Point(0, 52);
            this.monthGridView.Margin = new Padding(0);
            this.monthGridView.MultiSelect = false;
            this.monthGridView.Name = "monthGridView";
            this.monthGridView.ReadOnly = true;
            this.monthGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.monthGridView.RowHeadersVisible = false;
            this.monthGridView.RowTemplate.Height = 28;
            this.monthGridView.ScrollBars = ScrollBars.None;
            this.monthGridView.Size = new Size(650, 318);
            this.monthGridView.TabIndex = 1;
            // 
            // headerLayoutPanel
            // 
            this.headerLayoutPanel.AutoSize = true;
            this.headerLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.headerLayoutPanel.ColumnCount = 4;
            this.headerLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.headerLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.headerLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.headerLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.headerLayoutPanel.Controls.Add(this.monthCombo, 0, 0);
            this.headerLayoutPanel.Controls.Add(this.todayButton, 2, 0);
            this.headerLayoutPanel.Controls.Add(this.noDateButton, 3, 0);
            this.headerLayoutPanel.Controls.Add(this.yearCombo, 1, 0);
            this.headerLayoutPanel.Location = new Point(4, 5);
            this.headerLayoutPanel.Margin = new Padding(4, 5, 0, 5);
            this.headerLayoutPanel.Name = "headerLayoutPanel";
            this.headerLayoutPanel.RowCount = 1;
            this.headerLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.headerLayoutPanel.Size = new Size(334, 42);
            this.headerLayoutPanel.TabIndex = 2;
            // 
            // monthCombo
            // 
            this.monthCombo.FormattingEnabled = true;
            this.monthCombo.Location = new Point(4, 5);
            this.monthCombo.Margin = new Padding(4, 5, 4, 5);
            this.monthCombo.Name = "monthCombo";
            this.monthCombo.Size = new Size(107, 28);
            this.monthCombo.TabIndex = 0;
            // 
            // yearCombo
            // 
            this.yearCombo.FormattingEnabled = true;
            this.yearCombo.Location = new Point(119, 5);
            this.yearCombo.Margin = new Padding(4, 5, 4, 5);
            this.yearCombo.Name = "yearCombo";
            this.yearCombo.Size = new Size(80, 28);
            this.yearCombo.TabIndex = 1;
            // 
            // todayButton
            // 
            this.todayButton.AutoSize = true;
            this.todayButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.todayButton.FlatStyle = FlatStyle.Flat;
            this.todayButton.ForeColor = SystemColors.ControlText;
            this.todayButton.Location = new Point(207, 5);
            this.todayButton.Margin = new Padding(4, 5, 4, 5);
            this.todayButton.Name = "todayButton";
            this.todayButton.Size = new Size(60, 32);
            this.todayButton.TabIndex = 2;
            this.todayButton.Text = "today";
            this.todayButton.TextAlign = ContentAlignment.TopCenter;
            this.todayButton.UseVisualStyleBackColor = true;
            this.todayButton.Click += new EventHandler(this.todayButton_Click);
            // 
            // noDateButton
            // 
            this.noDateButton.AutoSize = true;
            this.noDateButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.noDateButton.FlatAppearance.BorderSize = 0;
            this.noDateButton.FlatStyle = FlatStyle.Flat;
            this.noDateButton.Location = new Point(275, 5);
            this.noDateButton.Margin = new Padding(4, 5, 4, 5);
            this.noDateButton.Name = "noDateButton";
            this.noDateButton.Size = new Size(55, 30);
            this.noDateButton.TabIndex = 3;
            this.noDateButton.Text = "none";
            this.noDateButton.TextAlign = ContentAlignment.TopLeft;
            this.noDateButton.UseVisualStyleBackColor = true;
            this.noDateButton.Click += new EventHandler(this.noDateButton_Click);
            // 
            // Calendar
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.formLayoutPanel);
            this.Margin = new Padding(4, 5, 4, 5);
            this.Name = "Calendar";
            this.Size = new Size(675, 505);
            this.formLayoutPanel.ResumeLayout(false);
            this.formLayoutPanel.PerformLayout();
            ((ISupportInitialize)(this.monthGridView)).EndInit();
            this.headerLayoutPanel.ResumeLayout(false);
            this.headerLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }



        /// <summary>
        /// One grid row; its seven properties become the bound grid's columns, filled from the
        /// row's first day onward.
        /// </summary>
        public class Week {
            public string Mon { get; set; }
            public string Tues { get; set; }
            public string Wed { get; set; }
            public string Thu { get; set; }
            public string Fri { get; set; }
            public string Sat { get; set; }
            public string Sun { get; set; }

            public Week(int m, int t, int w, int th, int fr, int sa, int su) {
                Mon = m.ToString();
                Tues = t.ToString();
                Wed = w.ToString();
                Thu = th.ToString();
                Fri = fr.ToString();
                Sat = sa.ToString();
                Sun = su.ToString();
            }

            public Week(string m, string t, string w, string th, string fr, string sa, string su) {
                Mon = m;
                Tues = t;
                Wed = w;
                Thu = th;
                Fri = fr;
                Sat = sa;
                Sun = su;
            }

            /// <summary>
            /// Needs at least seven names; fewer throw when indexed.
            /// </summary>
            public Week(string[] names) {
                Mon = names[0];
                Tues = names[1];
                Wed = names[2];
                Thu = names[3];
                Fri = names[4];
                Sat = names[5];
                Sun = names[6];
            }
        }
    }
}
