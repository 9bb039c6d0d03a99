/*
 * Shows the application's tags as a checklist and returns the checked ones as one comma-separated
 * string in SelectedTags. The constructor fills the list from App.TagManager.Tags, sizes it to the
 * widest tag and lays out the three image buttons below it. The caller must set SelectedTags after
 * construction and before the form loads, because OnLoad checks the matching items then. OK
 * rebuilds SelectedTags from the checked items and Clear unchecks everything. Cancel and Escape
 * close with DialogResult.Cancel, leaving SelectedTags as it was passed in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace EldeTec
{
    public class TagPickerForm : Form
    {
        private string _selectedTags;
        private IContainer components;
        private ListView listView;
        private ColumnHeader columnHeader1;
        private EldeTec.UserControls.MyImageButton okButton;
        private EldeTec.UserControls.MyImageButton cancelButton;
        private EldeTec.UserControls.MyImageButton clearButton;

        public string SelectedTags 
        {
            get { return _selectedTags; }
            set { _selectedTags = value; }
        }
    
        public TagPickerForm()
        {
            InitializeComponent();
            okButton.HighlightFocus = true;
            // Form.CancelButton is given the inner Button of the image button control.
            this.CancelButton = cancelButton.Button;

            App.SetFontsIn(this, App.Font);
            PopulateList();
            // SetListViewWidth must run before the form width is taken from the list. With margins
            // of 11 and 11, a 200-pixel list gives a form width of 222.
            SetListViewWidth();
            this.Width = listView.Width + listView.Margin.Horizontal;
            DoLayout();
            okButton.Click += okButton_Click;
            cancelButton.Click += cancelButton_Click;
            clearButton.Click += clearButton_Click;
            // KeyPreview lets the form see Escape before the focused control does.
            this.KeyPreview = true;
            this.KeyDown += TagPickerForm_KeyDown;
        }

        void TagPickerForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    e.Handled = true;
                    DialogResult = DialogResult.Cancel;
                    break;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CheckSelectedTags();
        }

        /// <summary>
        /// The constructor calls DoLayout once, and it runs again on every layout pass.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            DoLayout();
        }

        /// <summary>
        /// With 50×50 buttons, space is 50 and vspace is 25. For a 300-high list the buttons' top
        /// is 325, and Clear and Cancel sit 100 and 200 pixels right of OK's left edge. The client
        /// height is 375 + 25 = 400, plus the window frame difference.
        /// </summary>
        private void DoLayout()
        {
            Size buttonSize = new Size(50, 50);
            int space = buttonSize.Width;
            int vspace = buttonSize.Height / 2;

            okButton.Size = buttonSize;
            clearButton.Size = buttonSize;
            cancelButton.Size = buttonSize;

            cancelButton.Top = clearButton.Top = okButton.Top = listView.Height + vspace;
            okButton.Left = listView.Left;
            clearButton.Left = okButton.Right + space;
            cancelButton.Left = clearButton.Right + space;

            this.Height = okButton.Bottom + vspace + (this.Height - this.ClientSize.Height);
        }

        /// <summary>
        /// Skips "None" and empty tags, so they can never be checked or returned.
        /// </summary>
        public void PopulateList()
        {
            listView.Items.Clear();

            foreach (string tag in App.TagManager.Tags)
            {
                if (tag != "None" && tag != "")
                {
                    listView.Items.Add(tag);
                }
            }
        }

        /// <summary>
        /// Only checks items and never unchecks them. Whether a tag matches is left entirely to
        /// TagManager.IsInTagList.
        /// </summary>
        public void CheckSelectedTags()
        {
            foreach (ListViewItem item in listView.Items)
            {
                if (TagManager.IsInTagList(item.Text, _selectedTags))
                {
                    item.Checked = true;
                }
            }
        }

        /// <summary>
        /// Measures each tag in the list's font and uses the widest for both list and column width.
        /// With no items, the designer width is kept.
        /// </summary>
        private void SetListViewWidth()
        {
            int maxWidth = 0;
            int width = 0;

            foreach (object o in listView.Items)
            {
                width = TextRenderer.MeasureText(o.ToString(), listView.Font).Width;
                
                if (width > maxWidth)
                {
                    maxWidth = width;
                }
            }

            if (maxWidth > 0)
            {
                listView.Width = maxWidth;
                listView.Columns[0].Width = maxWidth;
            }
        }
        
        /// <summary>
        /// Joins checked items in list order; the post-increment test puts ", " before every item
        /// but the first. For example, checking "Home" and "Work" gives "Home, Work", and checking
        /// none gives "".
        /// </summary>
        private string MakeDisplayText()
        {
            StringBuilder sb = new StringBuilder();
            int tagCount = 0;

            foreach (ListViewItem item in listView.Items)
            {
                if (item.Checked)
                {
                    if (tagCount++ > 0) { sb.Append(", "); }
                    sb.Append(item.Text);
                }
            }

            if (tagCount == 0) { return ""; }

            return sb.ToString();            
        }

        /// <summary>
        /// Setting DialogResult closes the modal form after storing the checked tags.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            SelectedTags = MakeDisplayText();
            this.DialogResult = DialogResult.OK;
        }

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

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ListViewItem listViewItem1 = new ListViewItem("Tag 1");
            ListViewItem listViewItem2 = new ListViewItem("Tag 2");
            ListViewItem listViewItem3 = new ListViewItem("Tag 3");
            this.listView = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.okButton = new EldeTec.UserControls.MyImageButton();
            this.clearButton = new EldeTec.UserControls.MyImageButton();
            this.cancelButton = new EldeTec.UserControls.MyImageButton();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.CheckBoxes = true;
            this.listView.Columns.AddRange(new ColumnHeader[] { this.columnHeader1 });
            this.listView.HeaderStyle = ColumnHeaderStyle.None;
            listViewItem1.StateImageIndex = 0;
            listViewItem2.StateImageIndex = 0;
            listViewItem3.StateImageIndex = 0;
            this.listView.Items.AddRange(new ListViewItem[] { listViewItem1, listViewItem2, listViewItem3 });
            this.listView.LabelWrap = false;
            this.listView.Location = new Point(21, 12);
            this.listView.Margin = new Padding(11, 12, 11, 12);
            this.listView.Name = "listView";
            this.listView.Size = new Size(840, 667);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 300;
            // 
            // okButton
            // 
            this.okButton.HighlightFocus = false;
            this.okButton.Image = EldeTec.Properties.Resources.Save_256;
            this.okButton.Location = new Point(0, 0);
            this.okButton.Margin = new Padding(0);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(133, 119);
            this.okButton.TabIndex = 1;
            // 
            // clearButton
            // 
            this.clearButton.HighlightFocus = false;
            this.clearButton.Image = EldeTec.Properties.Resources.Erase_256;
            this.clearButton.Location = new Point(0, 0);
            this.clearButton.Margin = new Padding(0);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new Size(133, 119);
            this.clearButton.TabIndex = 2;
            // 
            // cancelButton
            // 
            this.cancelButton.HighlightFocus = false;
            this.cancelButton.Image = EldeTec.Properties.Resources.Cancel_256;
            this.cancelButton.Location = new Point(0, 0);
            this.cancelButton.Margin = new Padding(0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(133, 119);
            this.cancelButton.TabIndex = 3;
            // 
            // TagPickerForm
            // 
            this.AutoScaleDimensions = new SizeF(16F, 31F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(882, 834);
            this.ControlBox = false;
            this.Controls.Add(this.listView);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.cancelButton);
            this.Margin = new Padding(11, 12, 11, 12);
            this.Name = "TagPickerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Tags";
            this.ResumeLayout(false);
        }
    }
}
