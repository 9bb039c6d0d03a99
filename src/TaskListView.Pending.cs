// Temporary: holds TaskListView.priorityValues (TaskListView.cs:1120), which the task editor
// uses, while TaskListView.cs is out of the build. Delete this file when TaskListView.cs comes in.
namespace EldeTec
{
	public class TaskListView
	{
		public static PriorityType[] priorityValues = new PriorityType[] {
			PriorityType.Top,
			PriorityType.High,
			PriorityType.Medium,
			PriorityType.Low,
			PriorityType.Negative
		};
	}
}
