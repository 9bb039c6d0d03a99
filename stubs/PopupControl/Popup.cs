// Stand-in for the outside drop-down library PopupControl, which cannot be had here. It holds
// only the members the pickers call: a drop-down that hosts one control and opens under another.
using System.Drawing;
using System.Windows.Forms;

namespace PopupControl
{
	public class Popup : ToolStripDropDown
	{
		Control content;

		public Popup(Control content)
		{
			this.content = content;
			ToolStripControlHost host = new ToolStripControlHost(content);
			host.AutoSize = false;
			host.Padding = Padding.Empty;
			host.Margin = Padding.Empty;
			AutoSize = false;
			Padding = Padding.Empty;
			Margin = Padding.Empty;
			Items.Add(host);
		}

		/// <summary>
		/// Opens just below the anchor, as large as the content now is, and gives the content the
		/// focus.
		/// </summary>
		public void Show(Control anchor)
		{
			Items[0].Size = Size = content.Size;
			Show(anchor, new Point(0, anchor.Height));
			content.Focus();
		}
	}
}
