/*
 * Event argument classes that carry one Task, or an array of Tasks, to handlers.
 */
using System;

namespace EldeTec;

public class TaskEventArgs : EventArgs
{
    public Task Task { get; set; }
    public TaskEventArgs(Task task)
    {
        Task = task;
    }
}

public class TasksEventArgs : EventArgs
{
    public Task[] Tasks { get; set; }

    public TasksEventArgs(Task[] tasks)
    {
        Tasks = tasks;
    }
}
