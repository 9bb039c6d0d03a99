namespace EldeTec.Business_Objects
{
    /// <summary>
    /// The task properties, in the order the task editor shows them; the names are the editor's
    /// row names.
    /// </summary>
    public enum TaskProperties
    {
        Title,
        Completed,
        Star,
        Folder,
        Due,
        Reminder,
        Repeat,
        Priority,
        Start,
        Status,
        Context,
        Goal,
        Tags,
        Note
    }
}
