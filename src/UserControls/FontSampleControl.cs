using System.Drawing;

namespace EldeTec.UserControls
{
	/// <summary>
	/// A caption over sample text shown in the chosen font.
	/// </summary>
	public class FontSampleControl : TitlePropertyControl
	{
		public Font SelectedFont
		{
			set
			{
				box.Font = value;
				PerformLayout();
			}
		}
	}
}
