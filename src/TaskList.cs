/*
 * A bindable, filtered list of tasks that decides which tasks are visible. IsFiltered combines
 * global settings (completed, negative priority, future starts), archived folders and goals,
 * searching, and parent/subtask rules; ApplyFilter rebuilds the visible list from it. Deserialize
 * reads a Tasks element, then runs CheckIDs and LinkSubtasks so IDs are unique before parents are
 * resolved. Serialize writes each top-level task followed by its subtasks, and Regroup moves
 * subtasks directly beneath their parents. Bulk operations switch RaiseListChangedEvents off and
 * restore the caller's setting afterwards.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace EldeTec;

public class RepeatEventArgs : EventArgs
{
    public Task NewTask { get; set; }
    public RepeatEventArgs(Task newTask)
    {
        NewTask = newTask;
    }
}

/// <summary>
/// Manages a list of <see cref="Task"/>s, sortable and searchable through <see cref="FilteredBindingList{T}.Filter"/> subsets.
/// </summary>
/// <remarks>
/// <see cref="TaskList"/> is essentially a generic class with additional handling
/// focused on XmlSerialization.
/// </remarks>
public class TaskList : FilteredBindingList<Task>
{
    #region Events

    public event EventHandler Regrouped;
    public event EventHandler<TaskEventArgs> TaskCompleted;
    public event EventHandler<TaskEventArgs> TaskAdded;
    public event EventHandler<TasksEventArgs> TasksWillDelete;
    public event EventHandler TasksDidDelete;
    public event EventHandler<TasksEventArgs> TasksEdited;

    #endregion

    #region Constructors

    public TaskList()
    {
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Applies the same global gates as IsFiltered. The completed gate is lifted when the
    /// filterString argument mentions IsComplete; the others are lifted by the list's own Filter.
    /// With FilterSubtasksWithParents on, a subtask takes its parent's IsFiltered result.
    /// </summary>
    public override bool IsCounted(Task item, List<SingleFilterInfo> filters, string filterString)
    {
        if (item.IsComplete && !App.Settings.ShowComplete
            && (filterString == null || !filterString.Contains("IsComplete")))
            return false;
        if (!App.Settings.ShowNegative && item.Priority == PriorityType.Negative
            && (Filter == null || !Filter.Contains("Priority")))
            return false;
        if (item.Project != null && item.Project.Archived)
            return false;
        if (item.Goal != null && item.Goal.Archived)
            return false;
        if (!App.Settings.ShowFutureStarts && item.StartDate > DateTime.Today && (Filter == null || !Filter.Contains("Start")))
            return false;
        if (App.Settings.FilterSubtasksWithParents)
        {
            Task p = item.Parent;
            if (p != null)
                return IsFiltered(p, filters);
        }

        return base.IsFiltered(item, filters);
    }

    /// <summary>
    /// Returns whether or not the item is allowed in the given subset of labels.
    /// </summary>
    public override bool IsFiltered(Task item, List<SingleFilterInfo> allFilters)
    {
        if (item == null)
            return false;

        if (item.IsHidden)
            return false;

        //respect global priority setting
        if (!App.Settings.ShowNegative && item.Priority == PriorityType.Negative
            && (Filter == null || !Filter.Contains("Priority")))
            return false;

        //respect global completed setting
        if (item.IsComplete && !App.Settings.ShowComplete
            && (Filter == null || !Filter.Contains("IsComplete")))
            return false;

        //respect global start date setting
        if (!App.Settings.ShowFutureStarts && item.StartDate > DateTime.Today && (Filter == null || !Filter.Contains("Start")))
            return false;

        if (item.Project != null && item.Project.Archived) //do projects first...
            return false;
        if (item.Goal != null && item.Goal.Archived) //archived goals are not shown
            return false;

        //when searching, replace subtasks with parents to allow emphasis
        if ((Filter != null) && (Filter.Contains("Title>") || Filter.Contains("AllText>")))
        {
            Task p = item.Parent;
            if (p != null && IsFiltered(p, allFilters))
                return true;

            return base.IsFiltered(item, allFilters);
        }

        //ignore subtask if parent is already shown
        Task parent = item.Parent;
        // With FilterSubtasksWithParents on, a subtask's visibility is exactly its parent's.
        // Otherwise a shown parent keeps the subtask, and a hidden parent leaves it to its own
        // match.
        if (parent != null)
        {
            if (App.Settings.FilterSubtasksWithParents)
                return IsFiltered(parent, allFilters);
            else if (IsFiltered(parent, allFilters))
                return true;
        }

        // No filters: a task that passed every gate above is shown.
        if (allFilters == null) return true;

        if (base.IsFiltered(item, allFilters)) return true;

        return false;
    }

    /// <summary>
    /// Only the base match: hidden state, settings, archiving and parent rules are all skipped.
    /// </summary>
    public bool IsFilteredIgnoringOptions(Task item, List<SingleFilterInfo> allFilters)
    {
        return base.IsFiltered(item, allFilters);
    }

    /// <summary>
    /// Enumerates the list itself and keeps the passing tasks. Events are off while the list is
    /// cleared and refilled, and no ResetBindings is raised after the flag is restored.
    /// </summary>
    public override void ApplyFilter(List<SingleFilterInfo> filters)
    {
        List<Task> newList;
        bool raiseevents = RaiseListChangedEvents;
        RaiseListChangedEvents = false;
        newList = new List<Task>();

        // Matches are gathered into a separate list first, because ClearItems empties the
        // collection being enumerated.
        foreach (Task t in this)
        {
            if (IsFiltered(t, filters))
                newList.Add(t);
        }

        ClearItems();
        foreach (Task t in newList) _Add(t);

        RaiseListChangedEvents = raiseevents;
    }

    #endregion

    #region Refilter Methods

    public void RefreshFilter()
    {
        RefreshFilter(true);
    }

    /// <summary>
    /// Subtasks are refiltered before their parent; only the parent's Refilter result is returned.
    /// </summary>
    public bool RefreshFilter(Task t)
    {
        if (t.HasSubtasks)
        {
            foreach (Task subtask in t.Subtasks)
                Refilter(subtask);
            return Refilter(t);
        }
        else
            return Refilter(t);
    }

    #endregion

    #region Serialization

    public void Serialize(XmlWriter w)
    {
        // The Count attribute is OriginalList.Count, subtasks included; Deserialize uses it only
        // to spot an empty list.
        w.WriteStartElement("Tasks");
        w.WriteStartAttribute("Count");
        w.WriteValue(OriginalList.Count);
        w.WriteEndAttribute();

        foreach (Task t in OriginalList)
        {
            // Subtasks are written only through their parent's Subtasks, so each one directly
            // follows its parent in the output.
            if (!t.IsSubtask)
            {
                t.Serialize(w);
                if (t.HasSubtasks)
                {
                    foreach (Task subtask in t.Subtasks)
                    {
                        subtask.Serialize(w);
                    }
                }
            }
        }

        w.WriteEndElement(); //Tasks
    }

    /// <summary>
    /// Deserializes the item at the reader's current position as the
    /// collection list. The position of the reader should be on the first 
    /// node of the list (e.g. in the XmlTextReader case, the node after 
    /// <CODE>MoveToContent()</CODE> is called).  Linking subtasks,
    /// sorting the collection, and initiating the binding are done
    /// after deserialization.
    /// </summary>
    /// <param name="r">should be first node of list </param>

    public void Deserialize(XmlReader r)
    {
        bool raiseevents = RaiseListChangedEvents;
        RaiseListChangedEvents = false;
        // Any existing tasks are dropped before reading.
        Clear();
        r.MoveToContent();
        if (r.Name != "Tasks")
        {
            RaiseListChangedEvents = raiseevents;
            return;
        }
        r.MoveToAttribute("Count");
        // For an empty list such as <Tasks Count="0"/>, the reader is moved past the element and
        // nothing is linked.
        if (r.ReadContentAsInt() == 0)
        {
            r.Read(); //move to next list member
            RaiseListChangedEvents = raiseevents;
            return;
        }

        while (!r.EOF)
        {
            // Task elements are parsed, the closing Tasks tag finishes the read, and every other
            // node is skipped one node at a time.
            switch (r.MoveToContent())
            {
                case XmlNodeType.EndElement:
                    if (r.Name == "Tasks")
                    {
                        r.Read();
                        // CheckIDs must run before LinkSubtasks, so that zero IDs are assigned and
                        // duplicates removed before parents are looked up by ID.
                        CheckIDs(); //do not open subtasks before this...
                        LinkSubtasks();
                        RaiseListChangedEvents = raiseevents;
                        if (raiseevents)
                            ResetBindings();
                        return;
                    }
                    else
                        r.Read();
                    break;
                case XmlNodeType.Element:
                    switch (r.Name)
                    {
                        case "Task":
                            Task t = Task.Deserialize(r);
                            if (t != null)
                            {
                                // A task naming itself as its parent is made top-level.
                                if (t.ParentID == t.ID) //err
                                    t.ParentID = 0;
                                Add(t);
                            }
                            break;
                        default:
                            r.Read();
                            break;
                    }
                    break;
                default:
                    r.Read();
                    break;
            }
        }

        // Reached only if the reader hits EOF without a closing Tasks tag; the finish is the same.
        CheckIDs();
        LinkSubtasks();
        RaiseListChangedEvents = raiseevents;
        if (raiseevents)
            ResetBindings();
    }

    /// <summary>
    /// Walks from the end. A task with ID 0 gets a new ID from decrementing Task.maxOwnID. A task
    /// whose ID appears later in the list is passed to Remove, so later duplicates win: for IDs [5,
    /// 7, 5] the first 5 is removed.
    /// </summary>
    private void CheckIDs()
    {
        if (OriginalList.Count == 0)
            return;

        for (int i = OriginalList.Count - 1; i >= 0; i--)
        {
            Task t = OriginalList[i];
            if (t.ID == 0)
            {
                t.ID = --Task.maxOwnID;
                continue;
            }

            if (i < OriginalList.Count - 1)
            {
                int sloppyid = t.ID;
                for (int j = i + 1; j < OriginalList.Count; j++)
                {
                    if (sloppyid == OriginalList[j].ID) //bad
                    {
                        Remove(t);
                        break;
                    }
                }
            }
        }
    }

    #endregion

    #region Task object managing

    public Task Find(string title)
    {
        // Enumerates the list itself rather than OriginalList, unlike FindUnfiltered. Returns the
        // first exact, case-sensitive title match, or null.
        foreach (Task t in this)
        {
            if (t.Title == title) return t;
        }
        return null;
    }

    public Task Find(int id)
    {
        foreach (Task t in this)
        {
            if (t.ID == id)
                return t;
        }
        return null;
    }

    public Task FindUnfiltered(int id)
    {
        for (int i = 0; i < OriginalList.Count; i++)
        {
            if (OriginalList[i].ID == id)
                return OriginalList[i];
        }
        return null;
    }

    public void LinkSubtasks()
    {
        bool raiseevents = RaiseListChangedEvents;
        RaiseListChangedEvents = false;
        // IgnoreChangeEvents is a counter raised for the relink and lowered afterwards, so it
        // nests with other callers.
        Sync.ToodleSyncManager.IgnoreChangeEvents++;

        // Every Subtasks collection is cleared first; setting Parent below rebuilds the links from
        // ParentID alone.
        for (int i = 0; i < OriginalList.Count; i++)
        {
            if (OriginalList[i].Subtasks != null)
                OriginalList[i].Subtasks = null;
        }

        for (int i = 0; i < OriginalList.Count; i++)
        {
            Task t = OriginalList[i];
            int pid = t.ParentID;
            if (pid != 0)
            {
                Task pt = FindUnfiltered(pid);
                // A parent is accepted only if it exists, is not the task itself, and is
                // top-level. Otherwise ParentID becomes 0. Example: if A is top-level, B has
                // ParentID A, and C has ParentID B, then C becomes top-level.
                if (pt != null && pt.ID != t.ID && pt.ParentID == 0)
                    t.Parent = pt;
                else
                    t.ParentID = 0;
            }
        }

        Sync.ToodleSyncManager.IgnoreChangeEvents--;
        RaiseListChangedEvents = raiseevents;
        if (raiseevents)
            ResetBindings();
    }

    #endregion

    #region Property Sorting

    protected override void ApplySortCore(System.ComponentModel.PropertyDescriptor prop, System.ComponentModel.ListSortDirection direction)
    {
        base.ApplySortCore(prop, direction);
    }

    public bool IsSearching
    {
        get
        {
            // True only for a title search; an "AllText>" filter does not count here.
            return Filter != null && Filter.Contains("Title>");
        }
    }

    #endregion

    #region Subtask Sorting

    /// <summary>
    /// Sorts the list such that all subtasks remain below their parents.
    /// The relative order of parents and non-subtask tasks is unchanged.
    /// Considers <see cref="App.Settings.SortSubtasks"/> for this.
    /// </summary>
    public void Regroup()
    {
        bool oldraise = RaiseListChangedEvents;
        RaiseListChangedEvents = false;
        int parindex = 0; //base index (from parent)
        int subindex;

        bool includesubs = IsSearching;
        // A parent's subtasks are moved only if it has subtasks, is open (or a title search is
        // running), and passes IsFiltered.
        while (parindex < Count)
        {
            Task parent = this[parindex];

            if (parent.Subtasks != null && parent.Subtasks.Count > 0 && (parent.IsOpen || includesubs) && IsFiltered(parent))
            {
                subindex = parindex + 1;

                if (App.Settings.SortSubtasks)
                {
                    if (App.Settings.TaskSortDescriptions != null)
                        parent.Subtasks.ApplySort(App.Settings.TaskSortDescriptions);
                    else if (!String.IsNullOrEmpty(App.Tasks.SortProperty))
                        parent.Subtasks.ApplySort(App.Tasks.SortProperty, App.Tasks.SortDirection);
                }
                else
                    parent.Subtasks.ApplySort("Order", System.ComponentModel.ListSortDirection.Ascending); //subtasks sorted as they appear in indented outline

                foreach (Task t in parent.Subtasks) //need to sort first
                {
                    // Moving item oldi shifts the later indices down, so subindex and parindex are
                    // adjusted first. Example: for [S, P, X], with S a subtask of P, parindex is 1
                    // and subindex is 2. oldi 0 makes them 0 and 1, and MoveItem(0, 1) gives [P,
                    // S, X]. A subtask not in the list is skipped and does not advance subindex.
                    int oldi = IndexOf(t);
                    if (oldi >= 0) //just playing it safe
                    {
                        if (oldi != subindex)
                        {
                            if (oldi < subindex) subindex--;
                            if (oldi < parindex) parindex--;
                            MoveItem(oldi, subindex);
                        }
                        subindex++; //only move subtask under parent
                    }
                }

                // Scanning resumes after the parent's last placed subtask.
                parindex = subindex; //move to next parent
            }
            else parindex++;
        }

        RaiseListChangedEvents = oldraise;
        // Regrouped fires only if list events were on when Regroup started.
        if (oldraise) OnRegrouped();
    }

    #endregion

    #region Event functions

    protected virtual void OnRegrouped()
    {
        Regrouped?.Invoke(this, EventArgs.Empty);
    }

    public virtual void OnTaskCompleted(Task task)
    {
        TaskCompleted?.Invoke(this, new TaskEventArgs(task));
    }

    protected virtual void OnTaskAdded(TaskEventArgs e)
    {
        TaskAdded?.Invoke(this, e);
    }

    /// <summary>
    /// Public wrappers like this one let code outside the list raise its events.
    /// </summary>
    public void OnTaskAdded(Task t)
    {
        OnTaskAdded(new TaskEventArgs(t));
    }

    protected virtual void OnTasksWillDelete(TasksEventArgs e)
    {
        TasksWillDelete?.Invoke(this, e);
    }

    public void OnTasksWillDelete(Task[] tasks)
    {
        OnTasksWillDelete(new TasksEventArgs(tasks));
    }

    protected virtual void OnTasksEdited(TasksEventArgs e)
    {
        TasksEdited?.Invoke(this, e);
    }

    public void OnTasksEdited(Task[] tasks)
    {
        OnTasksEdited(new TasksEventArgs(tasks));
    }

    public void OnTaskEdited(Task task)
    {
        // A single edit is sent as a one-element array, so handlers subscribe only to TasksEdited.
        OnTasksEdited(new Task[] { task });
    }

    public virtual void OnTasksDidDelete()
    {
        TasksDidDelete?.Invoke(this, EventArgs.Empty);
    }

    #endregion
}
