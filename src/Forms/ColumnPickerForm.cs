/*
 * Shows a checkbox list of a grid's columns in their on-screen order so the user can choose which
 * to include. The constructor fills the list, sizes it to the widest row and lays out three
 * buttons beneath it. The flag array runs by collection index while the rows run by display index,
 * so each row carries its column and OK maps every check back to the right flag. Only OK writes to
 * the array; Clear just unchecks rows, and Cancel leaves the array as it was.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
namespace EldeTec.Forms
{    
    public class ColumnPickerForm : Form
    {
        /// <summary>
        /// One flag per column, indexed like _allColumns. It is the caller's own array, so the
        /// caller sees OK's write-back through it.
        /// </summary>
        private bool[] _selectedColumns;
        private DataGridViewColumnCollection _allColumns;
        
        # region Properties

        public bool[] SelectedColumns
        {
            get { return _selectedColumns; }
            set { _selectedColumns = value; }
        }

        public DataGridViewColumnCollection AllColumns
        {
            get { return _allColumns; }
            set { _allColumns = value; }
        }

        # endregion

        # region Constructors

        /// <summary>
        /// selectedColumns needs at least one entry per column. InitializeComponent must run first
        /// because every later step uses its controls. The list is filled before it is measured,
        /// and the form width is taken from the measured list before the buttons are placed.
        /// </summary>
        public ColumnPickerForm(DataGridViewColumnCollection allColumns, bool[] selectedColumns)
        {
            _allColumns = allColumns;
            _selectedColumns = selectedColumns;
            InitializeComponent();
            okButton.HighlightFocus = true;
            // Escape then acts as the cancel button.
            this.CancelButton = cancelButton.Button;
            App.SetFontsIn(this, App.Font, null);

            PopulateList();
            SetListViewWidth();
            // The form width is the list width plus the list's left and right margins.
            this.Width = listView.Width + listView.Margin.Horizontal;
            DoLayout();

            okButton.Click += okButton_Click;
            cancelButton.Click += cancelButton_Click;
            clearButton.Click += clearButton_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        # endregion

        # region Layout

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            DoLayout();
        }

        /// <summary>
        /// Buttons are 50 by 50, with 50 between them and 25 below the list. Example with
        /// listView.Left 21: OK sits at 21, Clear at 121 and Cancel at 221.
        /// </summary>
        private void DoLayout()
        {
            Size buttonSize = new Size(50, 50);
            int buttonWidth = buttonSize.Width;
            int separation = buttonSize.Height / 2;


            okButton.Size = buttonSize;
            clearButton.Size = buttonSize;
            cancelButton.Size = buttonSize; 

            cancelButton.Top = clearButton.Top = okButton.Top = listView.Height + separation;
            okButton.Left = listView.Left;
            clearButton.Left = okButton.Right + buttonWidth;
            cancelButton.Left = clearButton.Right + buttonWidth;
            // Adding the nonclient height (Height minus ClientSize.Height) makes the client area
            // end 25 below the buttons.
            this.Height = okButton.Bottom + separation + this.Height - this.ClientSize.Height;
        }

        # endregion

        # region Populating

        /// <summary>
        /// Clears the designer's placeholder rows first. Rows are placed by DisplayIndex, which
        /// must be a distinct value from 0 to Count-1 for each column. Example: the column at
        /// collection index 0 with DisplayIndex 2 becomes the third row and takes its check from
        /// _selectedColumns[0].
        /// </summary>
        public void PopulateList()
        {
            listView.Items.Clear();
            if (_allColumns.Count < 1)
                return;

            DataGridViewColumn[] sortedColumns = new DataGridViewColumn[_allColumns.Count];
            bool[] sortedSelections = new bool[_allColumns.Count];
            for (int i = 0; i < _allColumns.Count; i++)
            {
                DataGridViewColumn dgvc = _allColumns[i];
                sortedColumns[dgvc.DisplayIndex] = dgvc;
                sortedSelections[dgvc.DisplayIndex] = _selectedColumns[i];
            }

            for (int i = 0; i < sortedColumns.Length; i++)
            {
                DataGridViewColumn dgvc = sortedColumns[i];
                ListViewItem lvi = listView.Items.Add(dgvc.HeaderText);
                lvi.Checked = sortedSelections[i];
                lvi.Tag = dgvc;
            }
        }

        /// <summary>
        /// Sets the list and its single column to the widest row text measured in the list's font.
        /// With no rows the designer width stays.
        /// </summary>
        private void SetListViewWidth()
        {
            int maxWidth = 0;
            int thisWidth = 0;
            foreach (Object o in listView.Items)
            {
                thisWidth = TextRenderer.MeasureText(o.ToString(), listView.Font).Width;
                if (thisWidth > maxWidth)
                    maxWidth = thisWidth;
            }

            if (maxWidth > 0)
            {
                listView.Width = maxWidth;
                listView.Columns[0].Width = maxWidth;
            }
        }

        /// <summary>
        /// Each row carries its column in Tag, so rows with the same header text, such as blank
        /// ones, write back to their own entries.
        /// </summary>
        private void ReadSelectedColumns()
        {
            for (int i = 0; i < listView.Items.Count; i++)
            {
                ListViewItem lvi = listView.Items[i];
                DataGridViewColumn dgvc = (DataGridViewColumn)lvi.Tag;
                int index = _allColumns.IndexOf(dgvc);
                _selectedColumns[index] = lvi.Checked;
            }
        }

        # endregion

        #region Button Handling

        /// <summary>
        /// Checks are copied back before DialogResult is set, which closes a modal dialog.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            ReadSelectedColumns();
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Only the rows change here; the flags follow only if OK is pressed afterwards.
        /// </summary>
        private void clearButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < listView.Items.Count; i++)
            {
                listView.Items[i].Checked = false;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion

        # region Designer Bits

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Column 1");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Column 2");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("Column 3");
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.okButton = new EldeTec.UserControls.MyImageButton();
            this.clearButton = new EldeTec.UserControls.MyImageButton();
            this.cancelButton = new EldeTec.UserControls.MyImageButton();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.CheckBoxes = true;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            listViewItem1.StateImageIndex = 0;
            listViewItem2.StateImageIndex = 0;
            listViewItem3.StateImageIndex = 0;
            this.listView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3});
            this.listView.LabelWrap = false;
            this.listView.Location = new System.Drawing.Point(21, 12);
            this.listView.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(840, 667);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 300;
            // 
            // okButton
            // 
            this.okButton.HighlightFocus = false;
            this.okButton.Image = global::EldeTec.Properties.Resources.Save_256;
            this.okButton.Location = new System.Drawing.Point(0, 0);
            this.okButton.Margin = new System.Windows.Forms.Padding(0);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(133, 119);
            this.okButton.TabIndex = 1;
            // 
            // clearButton
            // 
            this.clearButton.HighlightFocus = false;
            this.clearButton.Image = global::EldeTec.Properties.Resources.Erase_256;
            this.clearButton.Location = new System.Drawing.Point(0, 0);
            this.clearButton.Margin = new System.Windows.Forms.Padding(0);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(133, 119);
            this.clearButton.TabIndex = 2;
            // 
            // cancelButton
            // 
            this.cancelButton.HighlightFocus = false;
            this.cancelButton.Image = global::EldeTec.Properties.Resources.Cancel_256;
            this.cancelButton.Location = new System.Drawing.Point(0, 0);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(133, 119);
            this.cancelButton.TabIndex = 3;
            // 
            // ColumnPickerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(882, 834);
            this.ControlBox = false;
            this.Controls.Add(this.listView);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.cancelButton);
            this.Margin = new System.Windows.Forms.Padding(11, 12, 11, 12);
            this.Name = "ColumnPickerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Choose Columns";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private EldeTec.UserControls.MyImageButton okButton;
        private EldeTec.UserControls.MyImageButton cancelButton;
        private EldeTec.UserControls.MyImageButton clearButton;

        # endregion
    }
}
