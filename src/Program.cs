using System;
using System.Windows.Forms;

namespace EldeTec
{
	static class Program
	{
		/// <summary>
		/// The program starts with the splash window, which opens the main window.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new StartForm());
		}
	}
}
