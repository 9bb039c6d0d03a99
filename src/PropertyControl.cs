/*
 * A user control that shows a title label above an owner-drawn drop-down list and exposes its list
 * contents, selection and a default item as properties that forward to the inner combo box.
 * OnLayout stacks the label over the combo box and fits the control's height to them. Once OnLoad
 * has attached the handlers, combo box selection changes are copied into cached fields and raised
 * again as this control's own events, and HasChanged is set when a selection replaces an earlier
 * non-null one. While the list is closed, mouse wheel input is kept from changing the selection,
 * and an application-wide message filter sends it on to the parent window.
 */
namespace EldeTec
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.Collections;

    /// <summary>
    /// 属性控件,显示
    /// </summary>
    public partial class PropertyControl : UserControl, IDefault, IMessageFilter
    {
        /// <summary>
        /// Kept only so the getter can return it; the combo box binds to the same object.
        /// </summary>
        private object _dataSource;
        /// <summary>
        /// The list last given to Items; comboBox.Items is rebuilt from it each time it is set.
        /// </summary>
        private IList _items;
        private string _title;
        /// <summary>
        /// Cached index; it can differ from the combo box's index when it was set before any items
        /// existed.
        /// </summary>
        private int _selectedIndex = 0;
        /// <summary>
        /// Null until the first selection arrives, which is what keeps that first selection from
        /// counting as an edit.
        /// </summary>
        private object _selectedItem;
        /// <summary>
        /// True between the DropDown and DropDownClosed events; decides where wheel messages go.
        /// </summary>
        private bool _isComboOpen;
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// 数据源
        /// </summary>
        public object DataSource
        {
            get
            {
                return _dataSource;
            }

            set
            {
                _dataSource = value;
                this.comboBox.DataSource = value;
            }
        }

        /// <summary>
        /// 列项
        /// </summary>
        public IList Items
        {
            get
            {
                return _items;
            }

            set
            {
                _items = value;
                // A null list leaves the combo box's current items in place, although the getter
                // then returns null.
                if (_items != null)
                {
                    comboBox.Items.Clear();
                    // The default item goes first, at index 0: DefaultItem "None" with items A and
                    // B gives None, A, B. DefaultItem must be assigned before Items, because
                    // setting it later does not rebuild the list.
                    if (DefaultItem != null)
                    {
                        comboBox.Items.Add(DefaultItem);
                    }

                    foreach (object item in _items)
                    {
                        comboBox.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 是否改变
        /// </summary>
        public bool HasChanged { get; private set; }

        /// <summary>
        /// 默认项
        /// </summary>
        public object DefaultItem { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
                titleLabel.Text = _title;
            }
        }

        /// <summary>
        /// 指定的属性
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }

            set
            {
                _selectedIndex = value;
                // With an empty list the index is only stored, and it is not applied later when
                // Items is filled. An out-of-range index passed to ComboBox.SelectedIndex throws
                // ArgumentOutOfRangeException.
                if (comboBox.Items.Count > 0)
                {
                    comboBox.SelectedIndex = _selectedIndex;
                }
            }
        }

        /// <summary>
        /// 选中项
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                // The field is written before the combo box, so the SelectedValueChanged handler
                // this triggers finds both equal and does not set HasChanged.
                _selectedItem = value;
                comboBox.SelectedItem = _selectedItem;
            }
        }

        /// <summary>
        /// 字体
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }

            set
            {
                // Both children take the font, so the text measurement in OnLayout uses it.
                base.Font = value;
                this.titleLabel.Font = value;
                this.comboBox.Font = value;
            }
        }

        /// <summary>
        /// 指示当前属性值是否为默认值
        /// </summary>
        public bool IsDefault
        {
            get
            {
                // object.Equals treats two nulls as equal, so with no DefaultItem and no selection
                // the value counts as default.
                if (Equals(_selectedItem, DefaultItem))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PropertyControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 下拉框的选择变动
        /// </summary>
        public event EventHandler SelectedIndexChanged;
        /// <summary>
        /// 下拉框的选择值变动
        /// </summary>
        public event EventHandler SelectedValueChanged;
        /// <summary> 执行布局。 </summary>
        /// <param name="e">调用相应的方法所需要的参数。</param>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            this.SuspendLayout();

            // Example: with a width of 713, textLeft is 13 and the combo box is 687 wide; a
            // 13-pixel title puts the combo box at top 16, and a 21-pixel combo box makes the
            // control 47 high.
            int left = 10;
            int textLeft = left + 3;
            titleLabel.Top = 0;
            titleLabel.Left = left;

            int titleHeight = TextRenderer.MeasureText(titleLabel.Text, titleLabel.Font).Height;
            titleLabel.Height = titleHeight;

            comboBox.Left = textLeft;
            comboBox.Top = titleLabel.Bottom + 3;
            comboBox.Width = this.Width - textLeft * 2;

            // Taken off first, so repeated layout passes keep a single handler.
            this.comboBox.KeyDown -= new KeyEventHandler(this.ComboBox_KeyDown);
            this.comboBox.KeyDown += new KeyEventHandler(this.ComboBox_KeyDown);


            this.Height = comboBox.Bottom + 10;
            this.ResumeLayout();

            Trace.WriteLine("PropertyControl DoLayout in " + this.Title + ", height = " + this.Height);
        }
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            Keys key = e.KeyCode;

            switch (key)
            {
                case Keys.F4:
                    // The key is marked handled and the list is opened directly.
                    e.Handled = true;
                    this.comboBox.DroppedDown = true;
                    break;
            }
        }
        /// <summary>
        /// OnLoad,注册需要的事件
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Handlers are attached only here, so selections made before the control loads raise
            // no events and do not touch _selectedItem or HasChanged.
            comboBox.SelectedIndexChanged += new EventHandler(this.comboBox_SelectedIndexChanged);
            comboBox.SelectedValueChanged += new EventHandler(this.comboBox_SelectedValueChanged);
            comboBox.MouseWheel += new MouseEventHandler(this.ComboBox_MouseWheel);
            comboBox.DropDown += new EventHandler(this.ComboBox_DropDown);
            comboBox.DropDownClosed += new EventHandler(this.ComboBox_DropDownClosed);

            // The filter sees every message of the thread's message loop, which is why
            // PreFilterMessage checks the target window handle.
            Application.AddMessageFilter(this);
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            _isComboOpen = false;
        }

        private void ComboBox_DropDown(object sender, EventArgs e)
        {
            _isComboOpen = true;
        }

        private void ComboBox_MouseWheel(object sender, MouseEventArgs e)
        {
            // With the list closed, marking the wheel event handled stops the combo box from
            // stepping its selection.
            if (!_isComboOpen)
            {
                HandledMouseEventArgs handledArgs = e as HandledMouseEventArgs;
                if (handledArgs != null)
                {
                    handledArgs.Handled = true;
                }
            }
        }

        /// <summary>
        /// 触发事件
        /// </summary>
        protected void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cache is updated before the event is raised, so handlers that read SelectedIndex
            // get the new value.
            _selectedIndex = this.comboBox.SelectedIndex;
            OnSelectedIndexChanged();
        }

        /// <summary>
        /// 触发事件
        /// </summary>
        protected void OnSelectedValueChanged()
        {
            if (SelectedValueChanged != null)
                SelectedValueChanged(this, EventArgs.Empty);
        }

        private void comboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // A change counts as an edit only when an earlier selection exists, so the first
            // selection made while the list fills does not set HasChanged. Items are compared by
            // value: an enum value set through SelectedItem is boxed apart from the list's own.
            if (_selectedItem != null && !Equals(_selectedItem, comboBox.SelectedItem))
            {
                HasChanged = true;
            }

            // Stored before the event is raised, so handlers that read SelectedItem or IsDefault
            // see the new selection.
            _selectedItem = comboBox.SelectedItem;

            OnSelectedValueChanged();
        }

        private void comboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // e.Index is -1 when the box has no selection; item 0 is drawn in that case, so the
            // closed box shows the first item's text.
            int index = e.Index >= 0 ? e.Index : 0;

            Brush brush = Brushes.Black;

            e.DrawBackground();
            // An empty list gets only its background drawn.
            if (comboBox.Items.Count > 0)
            {
                var item = comboBox.Items[index];
                var type = item.GetType();
                string name;
                if (type.IsEnum)
                {
                    // Enum values are shown by their converter display name; a new converter is
                    // created for each item drawn.
                    EnumTypeConverter converter = new EnumTypeConverter(type);
                    name = converter.GetDisplayName(item);
                }
                else
                {
                    name = item.ToString();
                }
                e.Graphics.DrawString(name, e.Font, brush, e.Bounds, StringFormat.GenericDefault);
            }
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
            {
                e.DrawFocusRectangle();
            }
        }

        /// <summary>
        /// The filter function.
        /// </summary>
        /// <param name="m">The Message to filter.</param>
        /// <returns>true to filter the message, false to dispatch it.</returns>
        public bool PreFilterMessage(ref Message m)
        {
            //Mouse Wheel, only when aimed at this control's list
            if (m.Msg == 522 && comboBox.IsHandleCreated && m.HWnd == comboBox.Handle)
            {

                // With the list closed, the wheel message is sent to the parent and swallowed
                // here; without a parent it is dispatched as usual, and ComboBox_MouseWheel still
                // blocks the selection change.
                if (!_isComboOpen)
                {
                    if (Parent != null)
                    {
                        SendMessage(Parent.Handle, m.Msg, m.WParam, m.LParam);
                        return true;
                    }
                    return false;
                }
                else
                {
                    // With the list open, the list receives the wheel message and scrolls its
                    // items.
                    return false;
                }
            }
            // All other messages are dispatched unchanged.
            return false;
        }
    }
}
