using System;
namespace EldeTec
{
	public delegate void TagEventHandler(object sender, TagEventArgs e);

	/// <summary>
	/// Describes one tag change; Command is "Added", "Deleted", "Renamed" or "Reset".
	/// </summary>
	public class TagEventArgs : EventArgs
	{
		public string Command;
		public string OldTag;
		public string NewTag;
		public Task[] TasksChanged;
		/// <summary>
		/// TasksChanged is null for "Added" and "Reset".
		/// </summary>
		public TagEventArgs(string command, string oldTag, string newTag, Task[] tasksChanged = null)
		{
			Command = command;
			NewTag = newTag;
			OldTag = oldTag;
			TasksChanged = tasksChanged;
		}
	}
}
