/*
 * Lets the user choose which task properties are shown, and in what order, by checking rows and
 * dragging them in a one-column list. GetSettings loads the middle part of
 * App.Settings.TaskProperties, with its TaskPropertiesShowing flags, into the list. The three
 * mouse handlers move a dragged row. Save writes the list order and check states back to the same
 * slots and then saves the settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EldeTec.Business_Objects;
using EldeTec.UserControls;

namespace EldeTec.Forms
{
    public class PropertiesPickerForm : Form
    {
        ListViewItem _heldDownItem;
        Point _heldDownPoint;
        IContainer components;
        PropertiesFormHeader _header;
        ListView _listView;

        public PropertiesPickerForm()
        {
            InitializeComponent();

            GetSettings();
        }

        /// <summary>
        /// Only entries from index 3 up to the second-to-last are listed, so the first three and
        /// the last one stay fixed and cannot be hidden or moved here. The count is capped at the
        /// shorter of the enum and the settings array; with 10 entries, indexes 3 to 8 give six
        /// rows.
        /// </summary>
        void GetSettings()
        {
            int count = Enum.GetNames(typeof(TaskProperties)).Length;
            if (count > App.Settings.TaskProperties.Length)
            {
                count = App.Settings.TaskProperties.Length;
            }
            for (int i = 3; i < (count - 1); i++)
            {
                ListViewItem item = _listView.Items.Add(App.Settings.TaskProperties[i]);
                item.Checked = App.Settings.TaskPropertiesShowing[i];
            }
        }

        /// <summary>
        /// Row i is written back to slot i + 3, mirroring GetSettings. The cap of length minus 4
        /// keeps the last entry untouched, so with 10 entries at most six rows map to slots 3 to 8.
        /// </summary>
        void SaveSettings()
        {
            int count = _listView.Items.Count;
            if (count > (App.Settings.TaskProperties.Length - 4))
            {
                count = App.Settings.TaskProperties.Length - 4;
            }
            for (int i = 0; i < count; i++)
            {
                ListViewItem item = _listView.Items[i];
                App.Settings.TaskProperties[i + 3] = item.Text;
                App.Settings.TaskPropertiesShowing[i + 3] = item.Checked;
            }
            App.Settings.Save();
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            SizeColumns();
            DoLayout();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SizeColumns();
            DoLayout();
            App.SetFontsIn(this, App.Font, new Control[] { _header });
            _header.Font = App.Font;
            base.AcceptButton = _header.AcceptButton;
            base.CancelButton = _header.CancelButton;
            _header.Save += new EventHandler(_header_Save);
            _listView.MouseDown += new MouseEventHandler(_listView_MouseDown);
            _listView.MouseUp += new MouseEventHandler(_listView_MouseUp);
            _listView.MouseMove += new MouseEventHandler(_listView_MouseMove);
        }

        void _header_Save(object sender, EventArgs e)
        {
            SaveSettings();
            base.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Records the row under the pointer; a press on empty space leaves nothing held, so the
        /// following release does nothing.
        /// </summary>
        void _listView_MouseDown(object sender, MouseEventArgs e)
        {
            _heldDownItem = _listView.GetItemAt(e.X, e.Y);
            if (_heldDownItem != null)
            {
                _heldDownPoint = new Point(e.X - _heldDownItem.Position.X, e.Y - _heldDownItem.Position.Y);
            }
        }

        void _listView_MouseMove(object sender, MouseEventArgs e)
        {
            if (_heldDownItem != null)
            {
                Cursor.Current = Cursors.Hand;
                _heldDownPoint = new Point(e.X - _heldDownItem.Position.X, e.Y - _heldDownItem.Position.Y);
            }
        }

        void _listView_MouseUp(object sender, MouseEventArgs e)
        {
            // A drop only reorders when a row was held down and the mouse is released over a row.
            // Releasing on empty space just ends the drag.
            ListViewItem item = _listView.GetItemAt(e.X, e.Y);
            if (item != null && _heldDownItem != null)
            {
                AdjustPropertyOrder(_heldDownItem, item);
            }
            _heldDownItem = null;
            Cursor.Current = Cursors.Default;
        }

        void SizeColumns()
        {
            if (_listView.Columns.Count != 0)
            {
                _listView.Columns[0].Width = _listView.Width;
            }
        }

        /// <summary>
        /// Places the list just below the header and stretches it down to the bottom of the client
        /// area, less the form's and the list's bottom margins.
        /// </summary>
        void DoLayout()
        {
            _listView.Top = _header.Bottom + _header.Margin.Bottom + _listView.Margin.Top;
            _listView.Height = (ClientSize.Height - _listView.Top) - base.Margin.Bottom - _listView.Margin.Bottom;
        }

        /// <summary>
        /// Removes the dragged row and reinserts it at the target's old index. Moving up, the row
        /// lands before the target: dragging D onto B in A B C D gives A D B C. Moving down, the
        /// removal first shifts the target up one place, so the row lands after it: dragging A onto
        /// C gives B C A D.
        /// </summary>
        void AdjustPropertyOrder(ListViewItem heldDownItem, ListViewItem onItem)
        {
            int index = heldDownItem.Index;
            int targetIndex = onItem.Index;
            if (targetIndex != index)
            {
                if (index > targetIndex)
                {
                    _listView.Items.Remove(heldDownItem);
                    _listView.Items.Insert(targetIndex, heldDownItem);
                    return;
                }
                _listView.Items.Remove(heldDownItem);
                _listView.Items.Insert(targetIndex, heldDownItem);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            _listView = new ListView();
            _header = new PropertiesFormHeader();
            ColumnHeader header = new ColumnHeader();
            base.SuspendLayout();
            header.Text = "";
            header.Width = 150;
            _listView.AllowDrop = true;
            _listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Left;
            _listView.BorderStyle = BorderStyle.None;
            _listView.CheckBoxes = true;
            _listView.Columns.AddRange(new ColumnHeader[] { header });
            _listView.HeaderStyle = ColumnHeaderStyle.None;
            _listView.Location = new Point(13, 105);
            _listView.Name = "_listView";
            _listView.Size = new Size(901, 711);
            _listView.TabIndex = 1;
            _listView.UseCompatibleStateImageBehavior = false;
            _listView.View = View.Details;
            _header.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left;
            _header.BackColor = SystemColors.Window;
            _header.Location = new Point(1, 1);
            _header.Margin = new Padding(0);
            _header.Name = "_header";
            _header.Size = new Size(929, 139);
            _header.TabIndex = 0;
            _header.Title = "Properties (Check or Drag)";
            base.AutoScaleDimensions = new SizeF(16f, 31f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.BackColor = SystemColors.Window;
            base.ClientSize = new Size(926, 828);
            base.ControlBox = false;
            base.Controls.Add(_listView);
            base.Controls.Add(_header);
            base.Name = "PropertiesPickerForm";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            base.Text = "Show Properties";
            base.ResumeLayout(false);
        }
    }
}
