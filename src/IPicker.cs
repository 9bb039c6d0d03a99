using System.Drawing;
using System.Windows.Forms;

namespace EldeTec
{
	public delegate void ClosePickerHandler();

	/// <summary>
	/// Drop-down content of a PickerControl; the picker hands it the delegate that closes the
	/// drop-down.
	/// </summary>
	public interface IPicker
	{
		ClosePickerHandler ClosePickerDelegate { get; set; }
	}

	public static class ExtensionMethods
	{
		/// <summary>
		/// The screen point just below the anchor, moved so that the popup stays inside the
		/// working area of the anchor's screen.
		/// </summary>
		public static Point GetBestLocationForPopupForm(Control anchor, Form popup)
		{
			Rectangle area = Screen.FromControl(anchor).WorkingArea;
			Point p = anchor.PointToScreen(new Point(0, anchor.Height));
			p.X = System.Math.Max(area.Left, System.Math.Min(p.X, area.Right - popup.Width));
			if (p.Y + popup.Height > area.Bottom)
				p.Y = anchor.PointToScreen(Point.Empty).Y - popup.Height;
			p.Y = System.Math.Max(area.Top, p.Y);
			return p;
		}
	}
}
