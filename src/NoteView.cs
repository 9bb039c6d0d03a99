using System;
using System.Drawing;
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
		ToolStripButton closeButton;

		public NoteView()
		{
			noteBox = new NoteBox { Name = "noteBox", Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
			noteBox.TextChanged += (sender, e) => OnTextChanged(e);
			noteBox.KeyDown += noteBox_KeyDown;
			ToolStrip bar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top };
			bar.Items.Add(new ToolStripButton("B", null, (sender, e) => noteBox.ToggleBold()) { Font = new Font(bar.Font, FontStyle.Bold), ToolTipText = "Bold" });
			bar.Items.Add(new ToolStripButton("I", null, (sender, e) => noteBox.ToggleItalic()) { Font = new Font(bar.Font, FontStyle.Italic), ToolTipText = "Italic" });
			bar.Items.Add(new ToolStripButton("\u2022", null, (sender, e) => noteBox.StartBulletedList()) { ToolTipText = "Bullet List" });
			bar.Items.Add(new ToolStripButton("1.", null, (sender, e) => noteBox.StartNumberedList()) { ToolTipText = "Ordered List" });
			closeButton = new ToolStripButton("X", null, (sender, e) => { if (Closing != null) Closing(this, EventArgs.Empty); }) { Alignment = ToolStripItemAlignment.Right, ToolTipText = "Close", Available = false };
			bar.Items.Add(closeButton);
			Controls.Add(noteBox);
			Controls.Add(bar);
		}

		public event EventHandler Closing;
		public event EventHandler SaveRequired;

		public object CurrentObject { get; private set; }

		public bool ShowCloseButton
		{
			get { return closeButton.Available; }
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

		void noteBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == (Keys.Control | Keys.S))
			{
				e.Handled = e.SuppressKeyPress = true;
				if (SaveRequired != null)
					SaveRequired(this, EventArgs.Empty);
			}
			OnKeyDown(e);
		}
	}
}
