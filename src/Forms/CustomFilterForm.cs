/*
 * Edits a saved filter as a stack of rows: property/value terms, with an And or Or operator row
 * between consecutive terms. On load, an existing CustomFilter's filter string is parsed into term
 * and operator rows; with no filter, one Priority term is shown. Save checks the title, rebuilds
 * the filter string from the rows and stores both on CustomFilter. Rows live in contentPanel,
 * stacked by DoLayout in Controls order, and are tracked in two lists where _opControls[i-1] is
 * the operator written before _termControls[i]. Tags tie each operator to the term added after it,
 * which lets the trash button remove the pair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace EldeTec.Forms
{
    public class CustomFilterForm : Form
    {
        private UserControls.PropertiesFormHeader _header;
        /// <summary>
        /// Terms in display order. The first is created in AddControls with tag 0 and has no
        /// operator before it.
        /// </summary>
        private List<CustomFilterTermControl> _termControls;
        /// <summary>
        /// Operators in display order. CalcFilterString reads entry i-1 as the operator before term
        /// i.
        /// </summary>
        private List<UserControls.CustomFilterOpControl> _opControls;
        private UserControls.TitlePropertyControl _titleProperty;
        private Button _addButton;

        /// <summary>
        /// Shown as the header title by Populate.
        /// </summary>
        public string FormTitle { get; set; }
        /// <summary>
        /// The filter to edit. Set it before the form loads, or leave it null to start a new one,
        /// which Save then creates.
        /// </summary>
        public CustomFilter CustomFilter { get; set; }

        # region Construction and Setup

        /// <summary>
        /// ActiveControl gives the title field the first focus.
        /// </summary>
        public CustomFilterForm()
        {
            InitializeComponent();
            this.AutoScroll = true;
            this.VerticalScroll.Enabled = true;
            this.HorizontalScroll.Enabled = false;

            _termControls = new List<CustomFilterTermControl>();
            _opControls = new List<UserControls.CustomFilterOpControl>();
            AddControls();
            _addButton.Click += _addButton_Click;
            this.ActiveControl = _titleProperty;
        }

        /// <summary>
        /// The operator must be added before the term. It takes the current last term's tag, and
        /// the new term then gets that tag plus one, which is the pairing the trash handler relies
        /// on. Example: with terms tagged 0 and 1, the new operator gets 1 and the new term 2.
        /// After layout the form scrolls to the new term.
        /// </summary>
        void _addButton_Click(object sender, EventArgs e)
        {
            SuspendLayout();
            UserControls.CustomFilterOpControl addedOp = AddOpControl();
            addedOp.SelectedOperator = "And";
            CustomFilterTermControl ctc = AddTermControl();
            ctc.SelectedProperty = "Priority";
            ctc.SelectedValue = PriorityType.Top;
            ResumeLayout();

            DoLayout();
            this.AutoScrollPosition = ctc.Location;
        }

        /// <summary>
        /// Controls.Add order is the display order DoLayout uses: header, title, label, first term,
        /// then the Add button, with later operator and term rows appended after it. DoLayout skips
        /// the button in the stack and places it below everything else.
        /// </summary>
        private void AddControls()
        {
            this.SuspendLayout();

            // Add the header
            _header = new UserControls.PropertiesFormHeader();
            contentPanel.Controls.Add(_header);

            // Add the title
            _titleProperty = new UserControls.TitlePropertyControl();
            _titleProperty.LabelText = "Title";
            contentPanel.Controls.Add(_titleProperty);

            // Add a label
            Label ruleLabel = new Label();
            ruleLabel.Text = "Choose rules for your filter";
            ruleLabel.AutoSize = true;
            ruleLabel.Margin = new Padding(10, 10, 10, 20);
            contentPanel.Controls.Add(ruleLabel);

            CustomFilterTermControl firstTerm = new CustomFilterTermControl();
            // Tag 0 seeds the tag sequence that AddTermControl continues.
            firstTerm.Tag = 0;
            contentPanel.Controls.Add(firstTerm);
            _termControls.Add(firstTerm);

            // Add an Add button
            _addButton = new Button();
            _addButton.FlatAppearance.BorderSize = 0;
            _addButton.Left = 5;
            _addButton.Margin = new Padding(10, 10, 10, 50);
            _addButton.TextAlign = ContentAlignment.MiddleLeft;
            _addButton.Text = "Add Rule...";
            _addButton.FlatStyle = FlatStyle.Flat;
            contentPanel.Controls.Add(_addButton);

            this.ResumeLayout();
        }

        /// <summary>
        /// Populate runs here, after the caller has had the chance to set CustomFilter and
        /// FormTitle, and before the form takes over the header's accept and cancel buttons.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            App.SetFontsIn(this, App.Font, _header);
            _header.Font = App.Font;
            Populate();

            this.AcceptButton = _header.AcceptButton;
            this.CancelButton = _header.CancelButton;
            DoLayout();
            _titleProperty.Focus();
        }

        private void _header_Cancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Titles made only of whitespace are rejected as well, and the dialog stays open.
        /// </summary>
        private void _header_Save(object sender, EventArgs e)
        {
            // Ensure the filter has a title
            string title = _titleProperty.Title;
            if (String.IsNullOrEmpty(title) || title.Trim().Length == 0)
            {
                MessageForm.Show("Please give your filter a title", "EldeTec",
                    MessageBoxButtons.OK, MessageBoxIcon.None, false);
                return;
            }

            // Create a filter and initialize it with Properties form controls
            if (this.CustomFilter == null)
                this.CustomFilter = new CustomFilter();
            this.CustomFilter.Filter = CalcFilterString();
            this.CustomFilter.Name = title;
            // With a modal form this closes it, leaving CustomFilter holding the new string and
            // title.
            DialogResult = DialogResult.OK;
        }

        # endregion

        # region Layout

        /// <summary>
        /// Stacks every non-button control in Controls order, adding each one's top margin, then
        /// its height and bottom margin. Example: top margin 10, height 30 and bottom margin 20 put
        /// a control at 10 and start the next one at 60. The panel is moved to the scroll offset so
        /// that scrolling reveals the rest, and the control at index 0 is left out of the tab
        /// order.
        /// </summary>
        private void DoLayout()
        {
            if (contentPanel.Controls.Count == 0)
                return;

            int tabIndex = 0;

            // Stack the controls, skipping the Add button
            this.SuspendLayout();
            // AutoScrollPosition.Y is zero or negative, so scrolling down moves the panel up.
            contentPanel.Top = this.AutoScrollPosition.Y;
            int top = 0;
            for (int i = 0; i < contentPanel.Controls.Count; i++)
            {
                Control c = contentPanel.Controls[i];
                if (c is Button)
                    continue;

                top += c.Margin.Top;
                
                c.Top = top;
                c.Width = contentPanel.Width - c.Margin.Horizontal;
                if (i > 0)
                {
                    c.TabStop = true;
                    c.TabIndex = tabIndex++;
                }
                c.Left = c.Margin.Left;
                c.Visible = true;
                top += c.Height + c.Margin.Bottom;
            }

            // Do dynamic layout stuff here, after the other controls are laid out
            _addButton.Top = top + _addButton.Margin.Top;
            _addButton.Width = contentPanel.Width - _addButton.Margin.Horizontal;
            // The button height is the form's font height plus 10 pixels.
            _addButton.Height = this.FontHeight + 10;
            _addButton.TabStop = true;
            _addButton.TabIndex = tabIndex;
            _addButton.Left = _addButton.Margin.Left;

            // The extra 50 below the button leaves room at the end of the scrolled area.
            contentPanel.Height = _addButton.Bottom + _addButton.Margin.Bottom + 50;

            this.ResumeLayout();            
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            DoLayout();
        }

        # endregion

        # region Populate

        /// <summary>
        /// Header events are wired here, once per load.
        /// </summary>
        private void Populate()
        {
            _header.Title = FormTitle;
            _header.Save += _header_Save;
            _header.Cancel += _header_Cancel;

            // Without a filter only the first term needs values, and the title stays empty.
            if (this.CustomFilter == null)
            {
                // There is no filter so just make a default filter
                _termControls[0].SelectedProperty = "Priority";
                _termControls[0].SelectedValue = PriorityType.Top;
            }
            else
            {
                this.SuspendLayout();
                _titleProperty.Title = this.CustomFilter.Name;
                PopulateTerms(this.CustomFilter);
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Tag and name suffix follow the last term's tag, so a tag is not used twice after a row
        /// is removed. Tags are set once and never renumbered, and OpControl_TrashPressed looks
        /// rows up by tag, not by list position.
        /// </summary>
        private CustomFilterTermControl AddTermControl()
        {
            CustomFilterTermControl ctc = new CustomFilterTermControl();
            int count = (int)_termControls[_termControls.Count - 1].Tag + 1;
            ctc.Name += count.ToString();
            ctc.Tag = count;
            ctc.Margin = new Padding(6, 0, 6, 5);
            ctc.CreateControl();
            contentPanel.Controls.Add(ctc); 
            _termControls.Add(ctc);
            return ctc;
        }

        /// <summary>
        /// Added just before its term, so its tag is the last term's tag.
        /// </summary>
        private UserControls.CustomFilterOpControl AddOpControl()
        {
            UserControls.CustomFilterOpControl opCtrl = new UserControls.CustomFilterOpControl();
            int count = (int)_termControls[_termControls.Count - 1].Tag;
            opCtrl.Name += count.ToString();
            opCtrl.Tag = count;
            opCtrl.Margin = new Padding(10, 5, 10, 0);
            opCtrl.CreateControl();
            contentPanel.Controls.Add(opCtrl);
            _opControls.Add(opCtrl);

            opCtrl.TrashPressed += OpControl_TrashPressed;
            return opCtrl;
        }

        /// <summary>
        /// The operator tagged n removes the term tagged n+1, which is the term added straight
        /// after it. Both rows are then disposed and the rest restacked. If no such term is found,
        /// nothing changes. Removing the two together keeps the two lists in step.
        /// </summary>
        private void OpControl_TrashPressed(object sender, EventArgs e)
        {
            UserControls.CustomFilterOpControl opCtrl = (UserControls.CustomFilterOpControl)sender;
            int opIndex = (int)opCtrl.Tag;
            int termIndex = opIndex + 1;
            CustomFilterTermControl termCtrl = _termControls.Find(x => (int)x.Tag == termIndex);
            if (termCtrl != null)
            {
                contentPanel.Controls.Remove(termCtrl);
                contentPanel.Controls.Remove(opCtrl);
                _termControls.Remove(termCtrl);
                _opControls.Remove(opCtrl);
                termCtrl.Dispose();
                opCtrl.Dispose();
                DoLayout();
            }
        }

        /// <summary>
        /// Walks the parsed entries. An Or entry becomes an operator row, and an And row is
        /// inserted between two terms that follow each other. Example: entries A, B, Or, C give
        /// term A, And, term B, Or, term C. Entry index 0 reuses the existing first term, and later
        /// terms get new rows. Property names not in the switch leave the new row at its default.
        /// </summary>
        private void PopulateTerms(CustomFilter customFilter)
        {
            List<SingleFilterInfo> infos = FilteredBindingList<Task>.SimpleParseFilterString(customFilter.Filter);

            CustomFilterTermControl ctc;
            bool isFirst = true;
            for (int i = 0; i < infos.Count; i++)
            {
                SingleFilterInfo info = infos[i];

                if (info.OperatorValue == FilterOperator.Or)
                {
                    UserControls.CustomFilterOpControl opCtrl = this.AddOpControl();
                    opCtrl.SelectedOperator = "Or";
                    // The Or row already separates the next term, so no And row goes before it.
                    isFirst = true;
                    continue;
                }
                else if (!isFirst)
                {
                    UserControls.CustomFilterOpControl opCtrl = this.AddOpControl();
                    opCtrl.SelectedOperator = "And";
                }
                isFirst = false;

                // Setup the term control
                if (i == 0)
                    ctc = _termControls[0];
                else
                    ctc = AddTermControl();

                // Not marks a negated term, and so does "= false" for the true/false ones. Date
                // terms also count NotLessThan as negated.
                bool isNegative = info.OperatorValue == FilterOperator.Not || "false".Equals(info.CompareValue);
 
                switch (info.PropName)
                {
                    case "IsComplete":
                        ctc.SelectedProperty = isNegative ? "Not Completed" : "Completed";
                        continue;
                    case "Star":
                        ctc.SelectedProperty = isNegative ? "Not Starred" : "Starred";
                        continue;
                    case "IsNextAction":
                        ctc.SelectedProperty = isNegative ? "Not Next Action" : "Next Action";
                        continue;
                    case "IsHotlisted":
                        ctc.SelectedProperty = isNegative ? "Not Hotlist" : "Hotlist";
                        continue;
                    case "DueText":
                        if (info.OperatorValue == FilterOperator.NotLessThan)
                            isNegative = true;
                        ctc.SelectedProperty = isNegative ? "Not Due By" : "Due By";
                        ctc.SelectedValue = info.CompareValue;
                        continue;
                    case "StartText":
                        if (info.OperatorValue == FilterOperator.NotLessThan)
                            isNegative = true;
                        ctc.SelectedProperty = isNegative ? "Not Start By" : "Start By";
                        ctc.SelectedValue = info.CompareValue;
                        continue;
                    case "ProjectTitleString":
                        // The label follows the projects setting. CalcFilterString turns Folder
                        // back into Project, so both labels write ProjectTitleString.
                        if (App.Settings.UseProjects)
                            ctc.SelectedProperty = isNegative ? "Not Project" : "Project";
                        else
                            ctc.SelectedProperty = isNegative ? "Not Folder" : "Folder";
                        ctc.SelectedValue = info.CompareValue;
                        continue;
                    case "ContextTitleString":
                        ctc.SelectedProperty = isNegative ? "Not Context" : "Context";
                        ctc.SelectedValue = info.CompareValue;
                        continue;
                    // Any of the three goal property names loads as a Goal row, while Save writes
                    // GoalHierarchy.
                    case "GoalHierarchy":
                    case "GoalLevelString":
                    case "GoalTitleString":
                        ctc.SelectedProperty = isNegative ? "Not Goal" : "Goal";
                        ctc.SelectedValue = info.CompareValue;
                        continue;
                    case "TagString":
                        ctc.SelectedProperty = isNegative ? "Not Tag" : "Tag";
                        ctc.SelectedValue = info.CompareValue;
                        continue;
                    case "Priority":
                        ctc.SelectedProperty = isNegative ? "Not Priority" : "Priority";
                        ctc.SelectedValue = info.CompareValue;
                        continue;
                    case "Status":
                        ctc.SelectedProperty = isNegative ? "Not Status" : "Status";
                        ctc.SelectedValue = info.CompareValue;
                        continue;
                }
            }
        }

        /// <summary>
        /// Builds the string from the rows in order, putting each term after the first behind its
        /// operator: And becomes " &lt;AND&gt; " and Or becomes " | ". A leading "Not " is stripped
        /// and selects the negated form. Example: the rows Priority v, And, Not Starred give
        /// "Priority=v &lt;AND&gt; Star = false". A label not in the switch adds nothing except its
        /// operator.
        /// </summary>
        private string CalcFilterString()
        {
            StringBuilder filter = new StringBuilder();

            for (int i = 0; i < _termControls.Count; i++)
            {
                CustomFilterTermControl termControl = _termControls[i];
                if (i > 0)
                {
                    // _opControls must hold an entry for each term after the first. An operator
                    // other than And or Or adds no joiner.
                    switch (_opControls[i-1].SelectedOperator)
                    {
                        case "And":
                            filter.Append(" <AND> ");
                            break;
                        case "Or":
                            filter.Append(" | ");
                            break;
                    }
                }

                string selectedProps = termControl.SelectedProperty;
                bool isNegative = false;
                string booleanEquality = " = true";
                if (selectedProps.StartsWith("Not "))
                {
                    isNegative = true;
                    booleanEquality = " = false";
                    selectedProps = selectedProps.Substring(4);
                }

                if (selectedProps.Contains("Folder"))
                    selectedProps = selectedProps.Replace("Folder", "Project");

                switch (selectedProps)
                {
                    case "Completed":
                        filter.Append("IsComplete");
                        filter.Append(booleanEquality);
                        continue;
                    case "Starred":
                        filter.Append("Star");
                        filter.Append(booleanEquality);
                        continue;
                    case "Next Action":
                        filter.Append("IsNextAction");
                        filter.Append(booleanEquality);
                        continue;
                    case "Hotlist":
                        filter.Append("IsHotlisted");
                        filter.Append(booleanEquality);
                        continue;
                    // Negated date terms write " { " in place of " < ".
                    case "Due By":
                        filter.Append("DueText");
                        filter.Append(isNegative ? " { " : " < ");
                        filter.Append(termControl.SelectedValue);
                        continue;
                    case "Start By":
                        filter.Append("StartText");
                        filter.Append(isNegative ? " { " : " < ");
                        filter.Append(termControl.SelectedValue);
                        continue;
                    case "Project":
                    case "Folder":
                        filter.Append("ProjectTitleString");
                        filter.Append(isNegative ? "!" : "=");
                        filter.Append(termControl.SelectedValue);
                        continue;
                    case "Context":
                        filter.Append("ContextTitleString");
                        filter.Append(isNegative ? "!" : "=");
                        filter.Append(termControl.SelectedValue);
                        continue;
                    case "Goal":
                        filter.Append("GoalHierarchy");
                        filter.Append(isNegative ? "!" : "=");
                        filter.Append(termControl.SelectedValue);
                        continue;
                    case "Tag":
                        filter.Append("TagString");
                        filter.Append(isNegative ? "!" : "=");
                        filter.Append(termControl.SelectedValue);
                        continue;
                    case "Priority":
                        filter.Append("Priority");
                        filter.Append(isNegative ? "!" : "=");
                        filter.Append(termControl.SelectedValue);
                        continue;
                    case "Status":
                        filter.Append("Status");
                        filter.Append(isNegative ? "!" : "=");
                        filter.Append(termControl.SelectedValue);
                        continue;
                }
            }
            return filter.ToString();
        }

        # endregion

        # region Designer Code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Holds all the rows. It is anchored left and right so it widens with the form, and
        /// DoLayout sets its top and height.
        /// </summary>
        private System.Windows.Forms.Panel contentPanel;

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
            this.contentPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // contentPanel
            // 
            this.contentPanel.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.contentPanel.Location = new System.Drawing.Point(0, 0);
            this.contentPanel.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(672, 845);
            this.contentPanel.TabIndex = 0;
            // 
            // CustomFilterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 31F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(672, 843);
            this.ControlBox = false;
            this.Controls.Add(this.contentPanel);
            this.Margin = new System.Windows.Forms.Padding(7, 8, 7, 8);
            this.Name = "CustomFilterForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Custom Filter";
            this.ResumeLayout(false);

        }
        #endregion
    }

    # endregion
}
