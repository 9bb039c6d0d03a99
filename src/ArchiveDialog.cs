/*
 * Lets the user move projects (for "Project" or "Folder") or goals between an in-use list and an
 * archived list, and writes the changes back only when OK is clicked. ArchiveType must be set
 * before the form loads, because OnLoad uses it for the title and to fill both lists from
 * App.Projects or App.Goals by each item's Archived flag. The arrow buttons only move objects
 * between the two list boxes. okButton_Click then compares each item's list with its Archived
 * flag, and flips and reports only the items that differ. The Cancel button has no handler, so
 * closing with Cancel leaves every flag as it was.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec
{
    public class ArchiveDialog : Form
    {
        private IContainer components;
        private ListBox inUseListBox;
        private ListBox archivedListBox;
        private Button archiveButton;
        private Button outButton;
        private Label label1;
        private Label label2;
        private Button okButton;
        private Button cancelButton;
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// "Project" and "Folder" both select projects and "Goal" selects goals. Any other value
        /// leaves both lists empty and makes OK change nothing.
        /// </summary>
        public string ArchiveType { get; set; }

        public ArchiveDialog()
        {
            InitializeComponent();
            // Mono does not scale a table's fixed rows and columns with the font: they fit their
            // contents instead.
            foreach (RowStyle style in tableLayoutPanel1.RowStyles) if (style.SizeType == SizeType.Absolute) style.SizeType = SizeType.AutoSize;
            foreach (ColumnStyle style in tableLayoutPanel1.ColumnStyles) if (style.SizeType == SizeType.Absolute) style.SizeType = SizeType.AutoSize;
            // Together these handlers keep a selection in at most one list at a time.
            inUseListBox.GotFocus += inUseListBox_GotFocus;
            archivedListBox.GotFocus += archivedListBox_GotFocus;
        }

        /// <summary>
        /// Clears the in-use selection, then selects the first archived item if none is selected,
        /// so "&lt;&lt;" has something to move. With an empty list the index stays -1.
        /// </summary>
        void archivedListBox_GotFocus(object sender, EventArgs e)
        {
            inUseListBox.SelectedIndex = -1;

            if ((archivedListBox.SelectedIndex < 0) && (archivedListBox.Items.Count > 0))
            {
                archivedListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Mirror of the archived-list handler, giving "&gt;&gt;" a selected item to move.
        /// </summary>
        void inUseListBox_GotFocus(object sender, EventArgs e)
        {
            archivedListBox.SelectedIndex = -1;

            if ((inUseListBox.SelectedIndex < 0) && (inUseListBox.Items.Count > 0))
            {
                inUseListBox.SelectedIndex = 0;
            }
        }
        
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            App.SetFontsIn(this, App.Font);
            this.Text = ArchiveType + " Archive";
            PopulateListBoxes();
            // Starts the user in the in-use list; its GotFocus handler then picks an item.
            inUseListBox.Focus();
        }

        /// <summary>
        /// Clearing first keeps a repeat call from duplicating items. Both list boxes are Sorted,
        /// so items show in text order rather than collection order.
        /// </summary>
        private void PopulateListBoxes()
        {
            archivedListBox.Items.Clear();
            inUseListBox.Items.Clear();

            switch (ArchiveType)
            {
                case "Project":
                case "Folder":

                    foreach (Project p in App.Projects)
                    {
                        if (p.Archived)
                        {
                            archivedListBox.Items.Add(p);
                        }
                        else
                        {
                            inUseListBox.Items.Add(p);
                        }
                    }

                    break;

                case "Goal":

                    foreach (Goal g in App.Goals)
                    {
                        if (g.Archived)
                        {
                            archivedListBox.Items.Add(g);
                        }
                        else
                        {
                            inUseListBox.Items.Add(g);
                        }
                    }

                    break;
            }
        }
        
        /// <summary>
        /// Moves only the object between lists; its Archived flag stays unchanged until OK. Does
        /// nothing when no item is selected.
        /// </summary>
        private void archiveButton_Click(object sender, EventArgs e)
        {
            if (inUseListBox.SelectedItem != null)
            {
                object obj = inUseListBox.SelectedItem;
                inUseListBox.Items.Remove(obj);
                archivedListBox.Items.Add(obj);
            }
        }

        private void outButton_Click(object sender, EventArgs e)
        {
            if (archivedListBox.SelectedItem != null)
            {
                object obj = archivedListBox.SelectedItem;
                archivedListBox.Items.Remove(obj);
                inUseListBox.Items.Add(obj);
            }
        }

        /// <summary>
        /// okButton has DialogResult.OK, so the dialog closes after this runs. Items whose list
        /// already matches their flag are skipped, so OnItemChanged fires only for real changes.
        /// The `as` casts skip any object of the wrong type.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            switch (ArchiveType)
            {
                case "Project":
                case "Folder":

                    for (int i = 0; i < inUseListBox.Items.Count; i++)
                    {
                        Project p = inUseListBox.Items[i] as Project;

                        if ((p != null) && (p.Archived == true))
                        {
                            p.Archived = false;
                            App.Projects.OnItemChanged(p);
                        }
                    }

                    for (int i = 0; i < archivedListBox.Items.Count; i++)
                    {
                        Project p = archivedListBox.Items[i] as Project;

                        if ((p != null) && (p.Archived == false))
                        {
                            p.Archived = true;
                            App.Projects.OnItemChanged(p);
                        }
                    }
                    
                    break;

                case "Goal":

                    for (int i = 0; i < inUseListBox.Items.Count; i++)
                    {
                        Goal g = inUseListBox.Items[i] as Goal;

                        if ((g != null) && (g.Archived == true))
                        {
                            g.Archived = false;
                            App.Goals.OnItemChanged(g);
                        }
                    }

                    for (int i = 0; i < archivedListBox.Items.Count; i++)
                    {
                        Goal g = archivedListBox.Items[i] as Goal;

                        if ((g != null) && (g.Archived == false))
                        {
                            g.Archived = true;
                            App.Goals.OnItemChanged(g);

                            // Archiving a goal also archives every goal returned by
                            // Contributors(g), reporting each one even if it was already archived.
                            // The in-use loop has already run, so a contributor left in the in-use
                            // list still ends up archived.
                            if (App.Settings.UseGoalHierarchy)
                            {
                                List<Goal> goals = App.Goals.Contributors(g);

                                if ((goals != null) && (goals.Count > 0))
                                {
                                    foreach (Goal goal in goals)
                                    {
                                        goal.Archived = true;
                                        App.Goals.OnItemChanged(goal);
                                    }
                                }
                            }
                            
                        }
                    }

                    break;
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

        /// <summary>
        /// Builds a 3-column, 5-row table. The labels sit in row 0 and the lists sit in columns 0
        /// and 2, spanning rows 1–4. The "&gt;&gt;" and "&lt;&lt;" buttons sit in the middle
        /// column, rows 2 and 3. OK and Cancel sit outside the table as AcceptButton and
        /// CancelButton, so Enter and Escape close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.inUseListBox = new ListBox();
            this.archivedListBox = new ListBox();
            this.archiveButton = new Button();
            this.outButton = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // inUseListBox
            // 
            this.inUseListBox.Dock = DockStyle.Fill;
            this.inUseListBox.FormattingEnabled = true;
            this.inUseListBox.ItemHeight = 31;
            this.inUseListBox.Location = new Point(11, 86);
            this.inUseListBox.Margin = new Padding(11, 12, 11, 12);
            this.inUseListBox.Name = "inUseListBox";
            this.tableLayoutPanel1.SetRowSpan(this.inUseListBox, 4);
            this.inUseListBox.Size = new Size(348, 383);
            this.inUseListBox.Sorted = true;
            this.inUseListBox.TabIndex = 0;
            // 
            // archivedListBox
            // 
            this.archivedListBox.Dock = DockStyle.Fill;
            this.archivedListBox.FormattingEnabled = true;
            this.archivedListBox.ItemHeight = 31;
            this.archivedListBox.Location = new Point(580, 86);
            this.archivedListBox.Margin = new Padding(11, 12, 11, 12);
            this.archivedListBox.Name = "archivedListBox";
            this.tableLayoutPanel1.SetRowSpan(this.archivedListBox, 4);
            this.archivedListBox.Size = new Size(349, 383);
            this.archivedListBox.Sorted = true;
            this.archivedListBox.TabIndex = 2;
            // 
            // archiveButton
            // 
            this.archiveButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.archiveButton.Location = new Point(381, 179);
            this.archiveButton.Margin = new Padding(11, 12, 11, 12);
            this.archiveButton.Name = "archiveButton";
            this.archiveButton.Size = new Size(177, 86);
            this.archiveButton.TabIndex = 1;
            this.archiveButton.Text = ">>";
            this.archiveButton.UseVisualStyleBackColor = true;
            this.archiveButton.Click += new EventHandler(this.archiveButton_Click);
            // 
            // outButton
            // 
            this.outButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.outButton.Location = new Point(381, 289);
            this.outButton.Margin = new Padding(11, 12, 11, 12);
            this.outButton.Name = "outButton";
            this.outButton.Size = new Size(177, 86);
            this.outButton.TabIndex = 3;
            this.outButton.Text = "<<";
            this.outButton.UseVisualStyleBackColor = true;
            this.outButton.Click += new EventHandler(this.outButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(11, 0);
            this.label1.Margin = new Padding(11, 0, 11, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(95, 32);
            this.label1.TabIndex = 5;
            this.label1.Text = "In Use";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(580, 0);
            this.label2.Margin = new Padding(11, 0, 11, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(349, 32);
            this.label2.TabIndex = 2;
            this.label2.Text = "Archive";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(59, 589);
            this.okButton.Margin = new Padding(11, 12, 11, 12);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(299, 84);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(384, 589);
            this.cancelButton.Margin = new Padding(11, 12, 11, 12);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(299, 84);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 199F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.inUseListBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.archivedListBox, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.archiveButton, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.outButton, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel1.Location = new Point(48, 43);
            this.tableLayoutPanel1.Margin = new Padding(11, 12, 11, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 74F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 110F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 110F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new Size(940, 481);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // ArchiveDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(16F, 31F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(1033, 796);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Margin = new Padding(11, 12, 11, 12);
            this.Name = "ArchiveDialog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Archive";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
