/*
 * Dialog that edits the subject, project or folder, and text of one note, or of every note in
 * Notes when MultipleEdit is set. AddControls builds the property controls in a fixed order, and
 * DoLayout stacks them in that order on each layout pass and at the end of a resize. OnLoad calls
 * Populate, which fills the controls from Note or from a merged copy of Notes. The header's Save
 * handler then writes back only the fields the user changed. Note or Notes and FormTitle must be
 * set before the form is shown, because Populate reads them during OnLoad.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EldeTec.UserControls;

namespace EldeTec.Forms
{
    public class NoteEditorForm : Form
    {
        PropertiesFormHeader _header;
        PropertyControl _folderProperty;
        TitlePropertyControl _titleProperty;
        NotePropertyControl _noteProperty;
        bool _isResizing;
        IContainer components;

        public Note Note { get; set; }
        public Note[] Notes { get; set; }
        public bool MultipleEdit { get; set; }
        public string FormTitle { get; set; }

        public NoteEditorForm()
        {
            InitializeComponent();

            base.AutoScroll = true;

            AddControls();
            base.ActiveControl = _titleProperty;
        }

        void AddControls()
        {
            SuspendLayout();

            // Controls are added in display order, and DoLayout uses the collection order for both
            // position and tab order, so reordering these Add calls reorders the form.
            _header = new PropertiesFormHeader();
            Controls.Add(_header);

            _titleProperty = new TitlePropertyControl();
            _titleProperty.LabelText = "Subject";
            Controls.Add(_titleProperty);

            _folderProperty = new PropertyControl();
            _folderProperty.Title = (App.Settings.UseProjects) ? "Project" : "Folder";
            _folderProperty.DefaultItem = Project.NullProject;
            _folderProperty.Items = App.ActiveProjects;
            Controls.Add(_folderProperty);

            _noteProperty = new NotePropertyControl();
            _noteProperty.LabelText = "Text";
            Controls.Add(_noteProperty);

            // This unlabelled 50-pixel label is the last control, so it leaves empty space below
            // the text property at the end of the scrollable area.
            Label label = new Label();
            label.Height = 50;
            Controls.Add(label);

            ResumeLayout();
     }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            App.SetFontsIn(this, App.Font, new Control[] { _header });
            _header.Font = App.Font;
            Populate();
            base.AcceptButton = _header.AcceptButton;
            base.CancelButton = _header.CancelButton;

            _noteProperty.Enter += new EventHandler(_noteProperty_Enter);
            _noteProperty.Leave += new EventHandler(_noteProperty_Leave);

            _titleProperty.Focus();
        }

        void _noteProperty_Leave(object sender, EventArgs e)
        {
            base.AcceptButton = _header.AcceptButton;
            base.CancelButton = _header.CancelButton;
        }

        /// <summary>
        /// While the note text has focus, the form drops its accept and cancel buttons so that
        /// Enter and Escape are not taken by the header buttons; the Leave handler restores them.
        /// </summary>
        void _noteProperty_Enter(object sender, EventArgs e)
        {
            base.AcceptButton = null;
            base.CancelButton = null;
        }

        void _header_Cancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// In multi-edit, each note in Notes gets the same changed fields, while fields left
        /// untouched keep each note's own value, because SaveToNote checks HasChanged field by
        /// field.
        /// </summary>
        void _header_Save(object sender, EventArgs e)
        {
            if (MultipleEdit)
            {
                SaveToMultipleNotes();
            }
            else
            {
                SaveToNote(Note);
            }
            DialogResult = DialogResult.OK;
        }

        protected override void OnResizeBegin(EventArgs e)
        {
            base.OnResizeBegin(e);
            _isResizing = true;
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            DoLayout();
            _isResizing = false;
        }

        /// <summary>
        /// Stacks the controls vertically. The first control (the header) keeps its own top, and
        /// each later one goes below the previous one's bottom margin plus 3 pixels and its own top
        /// margin. For example, a header at 0 with height 60 and bottom margin 3 puts the next
        /// control at 66 plus its top margin. Tab indexes start at 0 from the second control, and
        /// the header's tab settings are left as they are.
        /// </summary>
        void DoLayout()
        {
            if (Controls.Count != 0)
            {
                int spacing = 3;
                int tabIndex = 0;
                int top = Controls[0].Top;
                SuspendLayout();
                for (int i = 0; i < Controls.Count; i++)
                {
                    Control control = Controls[i];
                    control.Width = ClientSize.Width - 10;
                    if (i > 0)
                    {
                        control.Top = top + control.Margin.Top;
                        control.TabStop = true;
                        control.TabIndex = tabIndex++;
                    }
                    control.Visible = true;
                    top += (control.Height + control.Margin.Bottom) + spacing;
                }
                ResumeLayout();
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            DoLayout();
        }

        void Populate()
        {
            _header.Title = FormTitle;
            _header.Save += new EventHandler(_header_Save);
            _header.Cancel += new EventHandler(_header_Cancel);
            // In multi-edit, the controls show a merged copy, so no original note changes until
            // Save.
            Note n = MultipleEdit ? MakeCommonNote() : Note;
            _titleProperty.Title = n.Title;
            _noteProperty.NoteText = n.Text;
            _folderProperty.SelectedItem = n.Project;
        }

        void SaveToNote(Note n)
        {
            if (_titleProperty.HasChanged) n.Title = _titleProperty.Title;
            if (_folderProperty.HasChanged) n.Project = (Project)_folderProperty.SelectedItem;
            if (_noteProperty.HasChanged) n.Text = _noteProperty.NoteText;
        }

        void SaveToMultipleNotes()
        {
            foreach (Note n in Notes)
            {
                SaveToNote(n);
            }
        }

        /// <summary>
        /// Copies the first note, then blanks any field that differs in a later note: a differing
        /// project becomes Project.NullProject, and a differing title or text becomes empty. With
        /// titles "A", "A", "B" the result has an empty title. Notes must hold at least one note,
        /// because Notes[0] is read without a check.
        /// </summary>
        Note MakeCommonNote()
        {
            Note note = new Note(Notes[0]);
            if (Notes.Length > 1)
            {
                for (int i = 1; i < Notes.Length; i++)
                {
                    Note other = Notes[i];
                    if (other.Project != note.Project)
                    {
                        note.Project = Project.NullProject;
                    }
                    if (other.Title != note.Title)
                    {
                        note.Title = "";
                    }
                    if (other.Text != note.Text)
                    {
                        note.Text = "";
                    }
                }
            }
            return note;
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
            base.SuspendLayout();
            base.AutoScaleDimensions = new SizeF(16f, 31f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.BackColor = SystemColors.Window;
            base.ClientSize = new Size(800, 954);
            base.ControlBox = false;
            base.Margin = new Padding(8, 7, 8, 7);
            base.Name = "NoteEditorForm";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            base.Text = "Note";
            base.ResumeLayout(false);
        }
    }
}
