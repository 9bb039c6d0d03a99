/*
 * Wraps a NoteBox so that its TextChanged and KeyDown reach the view's own handlers and events.
 * Each toolbar button maps to one NoteBox command.
 */
using System;
using System.Windows.Forms;

namespace EldeTec
{
	/// <summary>
	/// The note pane: a note box under a bar of formatting buttons and a close button. Text is the
	/// note's HTML; CurrentObject is the task or note it belongs to. Ctrl+S asks for a save.
	/// </summary>
	public class NoteView : UserControl
	{
		NoteBox noteBox;
		ToolStrip bar;
		ToolStripButton boldButton;
		ToolStripButton italicButton;
		ToolStripButton bulletButton;
		ToolStripButton numberButton;
		ToolStripButton closeButton;

		public NoteView()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.noteBox = new EldeTec.NoteBox();
			this.bar = new System.Windows.Forms.ToolStrip();
			this.boldButton = new System.Windows.Forms.ToolStripButton();
			this.italicButton = new System.Windows.Forms.ToolStripButton();
			this.bulletButton = new System.Windows.Forms.ToolStripButton();
			this.numberButton = new System.Windows.Forms.ToolStripButton();
			this.closeButton = new System.Windows.Forms.ToolStripButton();
			this.bar.SuspendLayout();
			this.SuspendLayout();
			// 
			// noteBox
			// 
			this.noteBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.noteBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.noteBox.Name = "noteBox";
			this.noteBox.TextChanged += new System.EventHandler(this.noteBox_TextChanged);
			this.noteBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.noteBox_KeyDown);
			// 
			// bar
			// 
			this.bar.Dock = System.Windows.Forms.DockStyle.Top;
			this.bar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.bar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.boldButton,
			this.italicButton,
			this.bulletButton,
			this.numberButton,
			this.closeButton});
			this.bar.Name = "bar";
			// 
			// boldButton
			// 
			this.boldButton.Font = new System.Drawing.Font(this.bar.Font, System.Drawing.FontStyle.Bold);
			this.boldButton.Name = "boldButton";
			this.boldButton.Text = "B";
			this.boldButton.ToolTipText = "Bold";
			this.boldButton.Click += new System.EventHandler(this.boldButton_Click);
			// 
			// italicButton
			// 
			this.italicButton.Font = new System.Drawing.Font(this.bar.Font, System.Drawing.FontStyle.Italic);
			this.italicButton.Name = "italicButton";
			this.italicButton.Text = "I";
			this.italicButton.ToolTipText = "Italic";
			this.italicButton.Click += new System.EventHandler(this.italicButton_Click);
			// 
			// bulletButton
			// 
			this.bulletButton.Name = "bulletButton";
			this.bulletButton.Text = "\u2022";
			this.bulletButton.ToolTipText = "Bullet List";
			this.bulletButton.Click += new System.EventHandler(this.bulletButton_Click);
			// 
			// numberButton
			// 
			this.numberButton.Name = "numberButton";
			this.numberButton.Text = "1.";
			this.numberButton.ToolTipText = "Ordered List";
			this.numberButton.Click += new System.EventHandler(this.numberButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.closeButton.Available = false;
			this.closeButton.Name = "closeButton";
			this.closeButton.Text = "X";
			this.closeButton.ToolTipText = "Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// NoteView
			// 
			this.Controls.Add(this.noteBox);
			this.Controls.Add(this.bar);
			this.Name = "NoteView";
			this.bar.ResumeLayout(false);
			this.bar.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public event EventHandler Closing;
		public event EventHandler SaveRequired;

		/// <summary>
		/// Changes only in SetTextFor; assigning Text leaves the owner as it was.
		/// </summary>
		public object CurrentObject { get; private set; }

		public bool ShowCloseButton
		{
			get { return closeButton.Available; }
			// The button starts unavailable, which both hides it and takes it out of the bar's
			// layout.
			set { closeButton.Available = value; }
		}

		public override string Text
		{
			get { return noteBox.Text; }
			set { noteBox.Text = value; }
		}

		/// <summary>
		/// Shows the HTML of a task's or note's text and remembers whose it is.
		/// </summary>
		public void SetTextFor(object owner, string html)
		{
			CurrentObject = owner;
			noteBox.Text = html;
		}

		void noteBox_TextChanged(object sender, EventArgs e)
		{
			// Re-raised so that listeners on the view see edits made in the box.
			OnTextChanged(e);
		}

		void noteBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == (Keys.Control | Keys.S))
			{
				// Only exactly Ctrl+S matches, not Ctrl+Shift+S. The key is marked handled before
				// OnKeyDown, so the view's KeyDown listeners see it as already handled.
				e.Handled = e.SuppressKeyPress = true;
				if (SaveRequired != null)
					SaveRequired(this, EventArgs.Empty);
			}
			OnKeyDown(e);
		}

		void boldButton_Click(object sender, EventArgs e)
		{
			noteBox.ToggleBold();
		}

		void italicButton_Click(object sender, EventArgs e)
		{
			noteBox.ToggleItalic();
		}

		void bulletButton_Click(object sender, EventArgs e)
		{
			noteBox.StartBulletedList();
		}

		void numberButton_Click(object sender, EventArgs e)
		{
			noteBox.StartNumberedList();
		}

		void closeButton_Click(object sender, EventArgs e)
		{
			// The view only raises the event; hiding or removing it is left to the listener.
			if (Closing != null)
				Closing(this, EventArgs.Empty);
		}
	}
}
