/*
 * Attaches a Cut/Copy/Paste menu to a TextBox and refreshes its items each time it opens. The
 * constructor skips a box whose menu already carries the tag, wires item clicks to the box's own
 * clipboard methods, and ties disposing the menu to disposing the box.
 */
using System;
using System.Windows.Forms;
using EldeTec.Properties;

namespace EldeTec {
	public class ContextMenuWrapper {
		protected ContextMenuStrip menu;
		ToolStripMenuItem cut;
		ToolStripMenuItem copy;
		ToolStripMenuItem paste;
		TextBox target;
		const string tag = "EldeTec ContextMenuWrapper";
		
		public bool CanCut { get { return target.SelectionLength > 0 && !target.ReadOnly; } }
		
		/// <summary>
		/// Copy stays available on a read-only box even with nothing selected, because copy_Click
		/// then copies the whole text.
		/// </summary>
		public bool CanCopy { get { return target.ReadOnly || target.SelectionLength > 0; } }
		
		public bool CanPaste { get { return !target.ReadOnly && Clipboard.ContainsText(); } }
		
		public ContextMenuWrapper(TextBox target) {
			if (target.ContextMenuStrip == null || (string)target.ContextMenuStrip.Tag != tag) {
				cut = new ToolStripMenuItem("Cu&t", Resources.Cut);
				copy = new ToolStripMenuItem("&Copy", Resources.Copy);
				paste = new ToolStripMenuItem("&Paste", Resources.Paste);
				menu = new ContextMenuStrip();
				menu.Items.Add(cut);
				menu.Items.Add(copy);
				menu.Items.Add(paste);
				menu.Tag = tag;
				cut.Click += cut_Click;
				copy.Click += copy_Click;
				paste.Click += paste_Click;
				menu.Opening += menu_Opening;
				this.target = target;
				this.target.ContextMenuStrip = menu;
				this.target.Disposed += target_Disposed;
			}
		}

		void target_Disposed(object sender, EventArgs e) {
			menu.Dispose();
		}

		void menu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			// Cut and Paste are hidden, not disabled, on read-only boxes, so their Enabled state
			// is only refreshed when they are shown.
			paste.Visible = !target.ReadOnly;
			cut.Visible = !target.ReadOnly;
			copy.Enabled = CanCopy;
			if (!target.ReadOnly) {
				paste.Enabled = CanPaste;
				cut.Enabled = CanCut;
			}
		}
		
		void paste_Click(object sender, EventArgs e) {
			target.Paste();
		}
		
		void copy_Click(object sender, EventArgs e) {
			// With nothing selected in a read-only box, the whole text is selected, copied, and
			// the selection emptied again so no selection remains visible.
			if (target.ReadOnly && target.SelectionLength == 0) {
				target.SelectAll();
				target.Copy();
				target.SelectionLength = 0;
				return;
			}
			target.Copy();
		}
		
		void cut_Click(object sender, EventArgs e) {
			target.Cut();
		}
	}
}
