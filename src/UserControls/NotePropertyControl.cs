using System.Windows.Forms;

namespace EldeTec.UserControls
{
	/// <summary>
	/// A caption over a note box, ten lines high, whose text is the note's HTML.
	/// </summary>
	public class NotePropertyControl : TitlePropertyControl
	{
		public NotePropertyControl() : base(new NoteBox())
		{
			LabelText = "Note";
		}

		public string NoteText
		{
			get { return ((NoteBox)box).Text; }
			set
			{
				settingText = true;
				((NoteBox)box).Text = value;
				settingText = false;
			}
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			box.Height = box.Font.Height * 10;
			base.OnLayout(e);
		}
	}
}
