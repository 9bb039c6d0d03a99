/*
 * Shows 48 fixed entries: "No Time" at index 0, then half-hour times from 00:30 to 23:30, so an
 * index times 30 gives minutes past midnight. The SelectedTime setter and OnSelectedIndexChanged
 * convert between a DateTime and that index. They share _ignoreEvents, so only user picks set
 * HasChanged and raise TimeSelected. Layout sizes the control to its widest entry, and items are
 * owner-drawn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec.UserControls
    {
    public class TimeCombo : ComboBox
        {
        private DateTime _selectedTime;
        /// <summary>
        /// Set only while the setter changes SelectedIndex, so that change is not treated as a user
        /// pick.
        /// </summary>
        private bool _ignoreEvents;

        public bool HasChanged { get; private set; }

        public event EventHandler TimeSelected;

        public DateTime SelectedTime
            {
            get
                {
                return _selectedTime;
                }
            set
                {
                _ignoreEvents = true;
                _selectedTime = value;
                // Midnight selects "No Time"; other times round down to a half hour, e.g. 14:45 is
                // 885 minutes, 885 / 30 = 29, the 14:30 entry, while the stored value keeps 14:45.
                if (_selectedTime.TimeOfDay == TimeSpan.Zero)
                    SelectedIndex = 0;
                else
                    SelectedIndex = (int) _selectedTime.TimeOfDay.TotalMinutes / 30;
                _ignoreEvents = false;
                }
            }

        public TimeCombo()
            {
            FlatStyle = FlatStyle.System;
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            Populate();
            }

        protected override void OnSelectedIndexChanged(EventArgs e)
            {
            base.OnSelectedIndexChanged(e);
            if (_ignoreEvents)
                return;

            // Index 0 gives zero minutes, so picking "No Time" yields today at midnight, which the
            // setter maps back to index 0.
            var minutes = SelectedIndex * 30;
            _selectedTime = DateTime.Today + new TimeSpan(0, minutes, 0);
            HasChanged = true;
            if (TimeSelected != null)
                TimeSelected(this, EventArgs.Empty);
            }

        protected override void OnLayout(LayoutEventArgs levent)
            {
            SetComboWidth();
            base.OnLayout(levent);
            }

        private void SetComboWidth()
            {
            var width = 0;
            foreach (var item in Items)
                {
                var newWidth = TextRenderer.MeasureText(item.ToString(), Font).Width;
                if (newWidth > width)
                    width = newWidth;
                }

            if (width > 0)
                {
                var borderWidth = Width - ClientSize.Width;
                // Widest text plus the frame width plus 50 pixels of padding; the drop-down
                // matches it.
                Width = width + borderWidth + 50;
                DropDownWidth = Width;
                }
            }

        private void Populate()
            {
            Items.Clear();

            var interval = new TimeSpan(0, 30, 0);
            var dt = DateTime.MinValue + interval;
            Items.Add("No Time");
            for (var idx = 1; idx < 48; idx++)
                {
                var item = dt.ToShortTimeString();
                Items.Add(item);
                dt += interval;
                }
            }

        protected override void OnDrawItem(DrawItemEventArgs e)
            {
            // Index is -1 when nothing is selected, and entry 0 is drawn then.
            var index = e.Index >= 0 ? e.Index : 0;
            var brush = Brushes.Black;
            e.DrawBackground();
            if (Items.Count > 0)
                e.Graphics.DrawString(Items[index].ToString(), e.Font, brush, e.Bounds, StringFormat.GenericDefault);
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                e.DrawFocusRectangle();
            }
        }
    }
