/*
 * Models one to-do item with its dates, project, context, goal and parent links, repeat rule and
 * display icons, and raises change notifications for data binding. Setters keep related state in
 * step: the ID setters look up and cache the linked object through the App collections, and parent
 * changes also edit the parent's Subtasks list. Completing a task through SetComplete can run
 * DoRepeat, which clones the task with a shifted due date, adds the clone to App.Tasks and raises
 * the static StartRepeat and EndRepeat events around that work. The same fields round-trip to the
 * Toodledo task type through LoadPropertiesFromToodleTask and SavePropertiesToToodleTask, and to
 * XML through Serialize and Deserialize. Notifications go through a per-instance
 * PropertyChangedManager and can be switched off for every task with the static NotifyChanges
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Xml;
using EldeTec.Properties;

namespace EldeTec {
  // Holds the state of a single task
  public class Task : IEditableObject, INotifyPropertyChanged {

    public delegate void RepeatEventHandler(Object sender, RepeatEventArgs ev);
    /// <summary>
    /// Static, so one handler list serves all tasks. DoRepeat raises it after the new Task is
    /// constructed but before any properties are copied into it; the original task is the sender
    /// and the new task travels in the event args.
    /// </summary>
    public static event RepeatEventHandler StartRepeat;
    /// <summary>
    /// Raised by DoRepeat once the new task and any copied subtasks have been added to App.Tasks
    /// and grouped.
    /// </summary>
    public static event RepeatEventHandler EndRepeat;

    private static string[] statusList =
      new string[] { "None", "Next Action", "Active", "Planning", "Delegated", "Waiting", "Hold", "Postponed", "Someday", "Canceled", "Reference" };

    public static FrequencyType[] FrequencyList = new FrequencyType[] {
      FrequencyType.None, FrequencyType.Weekly, FrequencyType.Monthly, FrequencyType.Yearly, FrequencyType.Daily,
      FrequencyType.Weekdays, FrequencyType.Biweekly, FrequencyType.Bimonthly, FrequencyType.Semiannually,
      FrequencyType.Quarterly, FrequencyType.WithParent
    };

    /// <summary>
    /// Locally created tasks take negative IDs by pre-decrement, so the first new task gets -1 and
    /// the next -2. Deserialize lowers this to the smallest loaded ID, so after loading IDs -3 and
    /// 42 the next new Task gets -4.
    /// </summary>
    public static int maxOwnID = 0;

    /// <summary>
    /// Per-instance store for PropertyChanged handlers; the event's add and remove accessors route
    /// to it, and OnPropertyChanged notifies through it.
    /// </summary>
    PropertyChangedManager<Task> propertyChanged;

    int id;
    string title;
    int order;
    ReminderType reminder;
    string tag;

    /// <summary>
    /// Expanded state of a parent's subtask list; it selects the open or closed parent icon and
    /// feeds the children's IsHidden check.
    /// </summary>
    bool open;

    int projectID;
    int contextID;
    int goalID;
    int parentID;
    /// <summary>
    /// Written only by the Children setter; the Children getter counts the live subtask list
    /// instead of reading this field.
    /// </summary>
    int children;

    DateTime added;
    DateTime modified;
    DateTime due;
    DateTime start;
    /// <summary>
    /// DateTime.MinValue here means not completed; SetComplete keeps it paired with isComplete.
    /// </summary>
    DateTime completedDate;

    FrequencyType repeat;
    bool regenerate;

    StatusType status;

    int length;
    int timer;
    PriorityType priority;

    bool star;
    string note;

    /// <summary>
    /// Cached objects for projectID, contextID, parentID and goalID. The ID setters refresh them,
    /// and the matching getters fill them lazily when they are null.
    /// </summary>
    Project project;
    Context context;
    Task parent;
    Goal goal;

    bool isComplete;
    TaskList subtasks;

    /// <summary>
    /// Text form of DateTime.MaxValue in the sortable "u" format, returned by DueText and StartText
    /// for undated tasks, so when these strings are compared an undated task comes after every
    /// dated one.
    /// </summary>
    static readonly string noDueDate = DateTime.MaxValue.ToString("u");

    #region Property Methods

    // to be used only when a task is created
    public int ID {
      get {
        return id;
      }
      set {
        // id is assigned before the loop, so each subtask's ParentID setter finds its cached
        // parent already carrying the new id and only updates the number, without touching any
        // subtask list. Changing -2 to 500 leaves every child with ParentID 500.
        if (id != value) {
          id = value;
          // update subtasks
          if (Subtasks != null && Subtasks.Count > 0) {
            for (int i = 0; i < Subtasks.Count; ++i) {
              Subtasks[i].ParentID = id;
            }
          }
        }
      }
    }

    public string Title {
      get {
        return title;
      }
      set {
        if (value != title) {
          title = value;
          OnPropertyChanged(new PropertyChangedEventArgs("Title"));
        }
      }
    }

    public int Order {
      get {
        return order;
      }
      // Unlike most setters here, this raises Order even when the value is unchanged;
      // MoveIntoGroup also calls it when shifting siblings.
      set {
        order = value;
        OnPropertyChanged(new PropertyChangedEventArgs("Order"));
      }
    }

    public ReminderType Reminder {
      get {
        return reminder;
      }
      set {
        if (value != reminder) {
          reminder = value;
          // make sure we have a dueTime
          if (value != ReminderType.None && HasDueDate && DueTime == TimeSpan.Zero) {
            // ReminderTime yields MinValue for any due time of exactly midnight, so a dated task
            // with no time gets noon on its due day. Undated tasks are left alone and still report
            // no ReminderTime.
            DueTime = new TimeSpan(12, 0, 0);
          }
          OnPropertyChanged(new PropertyChangedEventArgs("Reminder"));
        }
      }
    }

    public bool RemindMe {
      get {
        return reminder != ReminderType.None;
      }
    }

    public string Tag {
      get {
        return tag;
      }
      set {
        if (value != tag) {
          tag = value;
          OnPropertyChanged(new PropertyChangedEventArgs("Tag"));
        }
      }
    }

    public bool IsOpen {
      get {
        return open;
      }
      set {
        if (value != open) {
          open = value;
          OnPropertyChanged(new PropertyChangedEventArgs("IsOpen"));
          OnPropertyChanged(new PropertyChangedEventArgs("IconImage"));
        }
      }
    }

    public int ProjectID {
      get {
        return projectID;
      }
      // Zero clears both the ID and the cached Project; any other value is looked up with
      // App.Projects.Find and whatever comes back is cached. The notification uses the name
      // "Project", not "ProjectID".
      set {
        if (value != projectID) {
          if (value == 0) {
            projectID = 0;
            project = null;
          }
          else {
            projectID = value;
            project = App.Projects.Find(value);
          }
          OnPropertyChanged(new PropertyChangedEventArgs("Project"));
        }
      }
    }

    public int ContextID {
      get {
        return contextID;
      }
      set {
        if (value != contextID) {
          if (value == 0) {
            contextID = 0;
            context = null;
          }
          else {
            contextID = value;
            context = App.Contexts.Find(value);
          }
          OnPropertyChanged(new PropertyChangedEventArgs("Context"));
        }
      }
    }

    public int GoalID {
      get {
        return goalID;
      }
      set {
        if (value != goalID) {
          if (value == 0) {
            goalID = 0;
            goal = null;
          }
          else {
            goalID = value;
            goal = App.Goals.Find(value);
          }
          OnPropertyChanged(new PropertyChangedEventArgs("Goal"));
        }
      }
    }

    public int ParentID {
      get {
        return parentID;
      }
      set {
        // A task cannot name itself as parent, and setting the current value does nothing, so no
        // notification is raised.
        if (value != id && value != parentID) {
          // The cached parent already carries the new id, as when the parent's ID setter renumbers
          // its children, so only the stored number changes and list membership stays as it is.
          if (parent != null && parent.id == value) {
            parentID = value;
          }
          else {
            // Detach from the old parent's list before linking to the new one, so the task never
            // sits in two subtask lists.
            if (parent != null && parent.Subtasks != null) {
              parent.Subtasks.Remove(this);
            }
            if (value == 0) {
              parentID = 0;
              parent = null;
            }
            else {
              parentID = value;
              // FindUnfiltered is used so a parent that is hidden by the current filter is still
              // found. If nothing is found, parentID keeps the value and parent stays null; the
              // Parent getter retries the lookup later.
              parent = App.Tasks.FindUnfiltered(value);
              if (parent != null) {
                if (parent.Subtasks == null) {
                  parent.Subtasks = new TaskList();
                }
                // The membership check is by id, so a task loaded twice under the same ID is not
                // added to the parent's list a second time.
                if (parent.Subtasks.FindUnfiltered(id) == null) {
                  parent.Subtasks.Add(this);
                }
              }
            }
          }
          OnPropertyChanged(new PropertyChangedEventArgs("Parent"));
        }
      }
    }

    public int Children {
      get {
        // The count comes from the live subtask list; a value written through the setter below is
        // kept in the children field and not read back here.
        return subtasks == null ? 0 : subtasks.Count;
      }
      set {
        // This is a helper property that simplifies conversions between Toodle-style
        // subtasks and Angel-style subtasks.  We store the type and order of a task's
        // children, so we can re-create its subtask list without having tasks that
        // don't exist yet.
        //
        // NOTE:  Don't use this property unless you _really_ know what you're doing.
        // You should really be using Subtasks.
        children = value;
        OnPropertyChanged(new PropertyChangedEventArgs("Children"));
      }
    }

    // This moves the task into a group, either as the first subtask of the target,
    // as the task immediately after if the target is a subtask, or as a (potentially
    // renamed) duplicate of the target.  Returns all affected tasks for caching.

    public Task[] MoveIntoGroup(Task target) {

      // Collects every task whose display may change so the caller can refresh them. The Contains
      // checks stop the old parent, target and this task from being listed twice, while siblings
      // are added with AddRange as they are.
      List<Task> affectedTasks = new List<Task>();

      // $$$ We don't move a task into itself!
      if (target == null || target == this) {
        // A null target or a move onto itself changes nothing and returns an empty array.
        return affectedTasks.ToArray();
      }

      // If we're currently a subtask, remove us from the subtask list
      if (parent != null && parent.subtasks != null) {
        // Removing first matters when the target group is the current one: the Insert calls below
        // then place the task once, at its new position.
        parent.subtasks.Remove(this);

        if (!affectedTasks.Contains(parent)) {
          affectedTasks.Add(parent);
        }
      }

      // There are three options: we have subtasks, we are a substask, we have standard group status
      if (target.HasSubtasks) {
        // Add to the subtask list
        affectedTasks.AddRange(target.subtasks);
        // First branch: the target already has subtasks, so this task becomes its first child. The
        // siblings were recorded just before the Insert, so this task is not among them.
        target.subtasks.Insert(0, this);

        // Move to the correct place in the master task list
        if (!App.Settings.SortSubtasks) {
          // Only when subtasks are not sorted does the position in App.Tasks matter; the move is
          // skipped when this task already sits immediately after the target.
          int targetIndex = App.Tasks.IndexOf(target);
          int newIndex = App.Tasks.IndexOf(this);

          if (newIndex != targetIndex + 1) {
            App.Tasks.MoveItem(newIndex, targetIndex);
          }
        }

        // Fields are assigned directly rather than through Parent or ParentID, so no second lookup
        // or list edit happens; a single Parent notification follows at the end.
        parent = target;
        parentID = target.ID;
      }
      else if (target.IsSubtask) {
        // add as successor to subtask
        affectedTasks.AddRange(target.parent.subtasks);
        // Second branch: the target is itself a subtask, so this task is inserted right after it
        // in the shared parent's list. Example: siblings A, target B, C gives A, B, this, C.
        int index = target.parent.subtasks.IndexOf(target);
        target.parent.subtasks.Insert(index+1, this);

        // Move to the correct place in the master task list
        if (!App.Settings.SortSubtasks) {
          int targetIndex = App.Tasks.IndexOf(target);
          int newIndex = App.Tasks.IndexOf(this);

          if (newIndex != targetIndex + 1) {
            App.Tasks.MoveItem(newIndex, targetIndex);
          }
        }

        // Both tasks now share the target's parent, and one level of grouping is kept.
        parent = target.parent;
        parentID = target.parentID;
      }
      else {
        // $$$ Admittedly, this is a bit messy.
        if (target.subtasks == null) {
          // Third branch: the target is a plain task. Its list is created if needed and this task
          // is appended, which makes the target a parent.
          target.subtasks = new TaskList();
        }

        target.subtasks.Add(this);

        parent = target;
        parentID = target.ID;
      }

      // Re-index top-level tasks and subtasks based on their order in respective lists
      if (parent != null && parent.subtasks != null) {
        // Brings the stored child count in line with the list after the insert.
        parent.Children = parent.subtasks == null ? 0 : parent.subtasks.Count;

        // Make sure we have at least the Order that we were moved to
        int lastPrevOrder = 0;
        int firstOrder = 0;
        bool insert = false;

        foreach (Task t in parent.Subtasks) {
          // We're not using parent.Children because we may be out of sync at this point
          if (t == this) {
            insert = true;
            firstOrder = lastPrevOrder + 2;
          }
          else if (!insert) {
            if (t.Order > lastPrevOrder) {
              lastPrevOrder = t.Order;
            }
          }
          else if (t.Order < firstOrder) {
            firstOrder = t.Order;
          }
        }

        // Move it to correct spot
        Order = lastPrevOrder + 1;

        // Move parent's siblings down as needed
        if (firstOrder < Order + 1) {
          // This task takes lastPrevOrder + 1. If a later sibling's Order is at or below that,
          // every later sibling is pushed down by the gap. Example: this task takes 3, amt = 3 + 1
          // - 3 = 1, and the later siblings 3, 4 become 4, 5, giving 1, 2, 3, 4, 5. With no later
          // siblings, firstOrder equals Order + 1 and nothing moves.
          int amt = Order + 1 - firstOrder;
          insert = false;
          foreach (Task t in parent.Subtasks) {
            if (!insert) {
              if (t == this) {
                insert = true;
              }
            }
            else {
              t.Order += amt;
            }
          }
        }
      }
      else {
        Order = 0;
      }

      // One Parent notification covers the whole move, because the parent fields were changed
      // directly above.
      OnPropertyChanged(new PropertyChangedEventArgs("Parent"));

      if (!affectedTasks.Contains(target)) {
        affectedTasks.Add(target);
      }

      if (!affectedTasks.Contains(this)) {
        affectedTasks.Add(this);
      }

      return affectedTasks.ToArray();
    }

    public DateTime Added {
      get {
        return added;
      }
      set {
        if (added != value) {
          added = value;
          OnPropertyChanged(new PropertyChangedEventArgs("Added"));
        }
      }
    }

    public DateTime Modified {
      get {
        return modified;
      }
      set {
        if (value != modified) {
          modified = value;
          OnPropertyChanged(new PropertyChangedEventArgs("Modified"));
        }
      }
    }

    /// <summary>
    /// Due holds both the date and an optional time. MinValue means undated, and a time of exactly
    /// midnight is treated as no time by DueTime, DueTimeString, IsOverdue, BecomesOverdue and
    /// ReminderTime.
    /// </summary>
    public DateTime Due {
      get {
        return due;
      }
      set {
        if (value != due) {
          due = value;

          // We need to do this so bindings are updated
          OnPropertyChanged(new PropertyChangedEventArgs("Due"));
          OnPropertyChanged(new PropertyChangedEventArgs("DueTime"));
          OnPropertyChanged(new PropertyChangedEventArgs("DueTimeString"));
          OnPropertyChanged(new PropertyChangedEventArgs("DueDate"));
        }
      }
    }

    /// <summary>
    /// Start follows the same rules as Due: MinValue means no start date, and midnight means no
    /// start time.
    /// </summary>
    public DateTime Start {
      get {
        return start;
      }
      set {
        if (value != start) {
          start = value;

          // We need to do this so bindings are updated
          OnPropertyChanged(new PropertyChangedEventArgs("Start"));
          OnPropertyChanged(new PropertyChangedEventArgs("StartTime"));
          OnPropertyChanged(new PropertyChangedEventArgs("StartDate"));
          OnPropertyChanged(new PropertyChangedEventArgs("StartTimeString"));
        }
      }
    }

    public DateTime Completed {
      get {
        return completedDate;
      }
      set {
        if (value != completedDate) {
          // Only a move into or out of MinValue changes completion state. Moving from one
          // completion date to another skips SetComplete, so no repeat is created.
          if (completedDate == DateTime.MinValue || value == DateTime.MinValue) {
            // If we're setting completedDate to MinValue or it was already MinValue (i.e. not completed),
            // trigger the completion logic.  The isComplete check will cause it to only actually run if it's changed
            SetComplete(value != DateTime.MinValue, true, false);
          }

          // SetComplete stamps DateTime.Now, so the requested value is written afterwards and
          // wins. Example: giving an open task a past completion time runs SetComplete(true, true,
          // false), which may create a repeat and clears the reminder, and then stores that past
          // time.
          completedDate = value;

          // We need to do this so bindings are updated
          OnPropertyChanged(new PropertyChangedEventArgs("Completed"));
        }
      }
    }

    public FrequencyType Frequency {
      get {
        return repeat;
      }
      set {
        if (value != repeat) {
          repeat = value;

          // We need to do this so bindings are updated
          OnPropertyChanged(new PropertyChangedEventArgs("Frequency"));
        }
      }
    }

    public bool Regenerate {
      get {
        return regenerate;
      }
      set {
        if (value != regenerate) {
          regenerate = value;

          // We need to do this so bindings are updated
          OnPropertyChanged(new PropertyChangedEventArgs("Regenerate"));
        }
      }
    }

    // Helper property to combine Frequency and Regenerate
    // 0 = None, 1 = Repeat, 2 = Regenerate

    public int RepeatType {
      // Encodes the pair of fields as one value for the UI: 0 when Frequency is None, 1 for repeat
      // from the due date, and 2 when Regenerate is set.
      get {
        if (repeat == FrequencyType.None) {
          return 0;
        }
        else if (!regenerate) {
          return 1;
        }
        else {
          return 2;
        }
      }
      // To be called from UI only - sets both Frequency & Regenerate
      set {
        // The changes go through the Frequency and Regenerate setters so their own notifications
        // fire. Choosing 1 or 2 on a task with no frequency defaults it to Weekly and keeps any
        // existing frequency; any value other than 0 to 2 changes nothing but still raises
        // RepeatType.
        switch (value) {
        case 0:
          if (regenerate) {
            Regenerate = false;
          }
          if (repeat != FrequencyType.None) {
            Frequency = FrequencyType.None;
          }
          break;
        case 1:
          if (regenerate) {
            Regenerate = false;
          }
          if (repeat == FrequencyType.None) {
            Frequency = FrequencyType.Weekly;
          }
          break;
        case 2:
          if (!regenerate) {
            Regenerate = true;
          }
          // determine the correct value
          if (repeat == FrequencyType.None) {
            Frequency = FrequencyType.Weekly;
          }
          break;
        }

        // We need to do this so bindings are updated
        OnPropertyChanged(new PropertyChangedEventArgs("RepeatType"));
      }
    }

    // $$$ This is basically a placeholder.  Toodledo can be set to repeat things like "every 2 months",
    // which isn't reflected in our Frequency enum

    public string RepAdvanced {
      // Free text that CopyProperties and the XML serializer carry along; no logic in this class
      // reads it.
      get;
      set;
    }

    /// <summary>
    /// IsNextAction and RightImage are derived from status, so they are notified together with it.
    /// </summary>
    public StatusType Status {
      get {
        return status;
      }
      set {
        if (value != status) {
          status = value;

          // We need to do this so bindings are updated
          OnPropertyChanged(new PropertyChangedEventArgs("Status"));
          OnPropertyChanged(new PropertyChangedEventArgs("IsNextAction"));
          OnPropertyChanged(new PropertyChangedEventArgs("RightImage"));
        }
      }
    }

    public int Length {
      get {
        return length;
      }
      set {
        if (value != length) {
          length = value;

          // We need to do this so bindings are updated
          OnPropertyChanged(new PropertyChangedEventArgs("Length"));
        }
      }
    }

    public int Timer {
      get {
        return timer;
      }
      set {
        if (value != timer) {
          timer = value;

          // We need to do this so bindings are updated
          OnPropertyChanged(new PropertyChangedEventArgs("Timer"));
        }
      }
    }

    public PriorityType Priority {
      get {
        return priority;
      }
      set {
        if (value != priority) {
          priority = value;

          // We need to do this so bindings are updated
          OnPropertyChanged(new PropertyChangedEventArgs("Priority"));
        }
      }
    }

    public bool Star {
      get {
        return star;
      }
      set {
        if (value != star) {
          star = value;

          OnPropertyChanged(new PropertyChangedEventArgs("Star"));
        }
      }
    }

    public string Note {
      get {
        return note;
      }
      set {
        if (value != note) {
          // The old value is kept so the setter can tell when the note goes from empty to
          // non-empty or back. Null and "" both count as empty, so switching between them raises
          // only Note.
          string oldNote = note;
          note = value;
          OnPropertyChanged(new PropertyChangedEventArgs("Note"));

          // Make sure we refresh the doc icon too
          if (!String.IsNullOrEmpty(value) != !String.IsNullOrEmpty(oldNote)) {
            OnPropertyChanged(new PropertyChangedEventArgs("HasNote"));
            OnPropertyChanged(new PropertyChangedEventArgs("DocImage"));
          }
        }
      }
    }

    public string AllText {
      get {
        // The two strings are joined with no separator and a null counts as empty: the title "Buy"
        // with the note "milk" gives "Buymilk".
        return title + note;
      }
      // Not settable!
    }

    /// <summary>
    /// ID 0 returns the Project.NullProject object rather than null. Otherwise the cache is used
    /// when its ID matches, and filled from App.Projects when it is null; if the cache holds a
    /// different ID it is returned as is, without a new lookup.
    /// </summary>
    public Project Project {
      get {
        if (ProjectID == 0) {
          return Project.NullProject;
        }
        if (project != null && project.ID == ProjectID) {
          return project;
        }
        else if (project == null) {
          project = App.Projects.Find(ProjectID);
          return project;
        }
        else {
          return project;
        }
      }
      // The ProjectID setter resolves and notifies first, then the given object replaces the
      // looked-up one. Assigning null on a task that has no project still passes the check,
      // because the getter returns NullProject, not null.
      set {
        if (value != Project) {
          ProjectID = value == null ? 0 : value.ID;
          project = value;
          OnPropertyChanged(new PropertyChangedEventArgs("Project"));
        }
      }
    }

    public Context Context {
      get {
        if (ContextID == 0) {
          return Context.NullContext;
        }
        if (context != null && context.ID == ContextID) {
          return context;
        }
        else if (context == null) {
          context = App.Contexts.Find(ContextID);
          return context;
        }
        else {
          return context;
        }
      }
      set {
        if (value != Context) {
          ContextID = value == null ? 0 : value.ID;
          context = value;
          OnPropertyChanged(new PropertyChangedEventArgs("Context"));
        }
      }
    }

    /// <summary>
    /// Unlike Project, Context and Goal, there is no null object here: a top-level task yields
    /// null.
    /// </summary>
    public Task Parent {
      get {
        if (parentID == 0) {
          return null;
        }
        if (parent != null && parent.ID == parentID) {
          return parent;
        }
        else if (parent == null) {
          parent = App.Tasks.FindUnfiltered(parentID);
          return parent;
        }
        else {
          return parent;
        }
      }
      // Only one level of nesting is allowed. A task that already has subtasks refuses a parent, a
      // task refuses itself, and a value that is itself a subtask (parentID non-zero) is ignored.
      // Assigning the current parent again only makes sure this task is in its list, and the
      // parent's child count is refreshed in both cases.
      set {
        // Don't worry about it if we're being set as our own parent or as having subtasks
        // $$$ This could be addressed later.
        if (value != null && subtasks != null && subtasks.Count != 0) {
          return;
        }

        if (value != this) {
          if (value == null || value.parentID == 0) {
            if (value != parent) {
              // If we're currently a subtask, remove us from the subtask list
              if (parent != null && parent.subtasks != null) {
                parent.subtasks.Remove(this);
              }

              parentID = value == null ? 0 : value.ID;
              parent = value;

              // If we're a subtask, add us to the list
              if (parent != null) {
                if (parent.subtasks == null) {
                  parent.subtasks = new TaskList();
                }

                parent.subtasks.Add(this);
              }

              OnPropertyChanged(new PropertyChangedEventArgs("Parent"));
            }
            else if (parent != null) {
              if (parent.subtasks == null) {
                parent.subtasks = new TaskList();
              }
              if (!parent.subtasks.Contains(this)) {
                parent.subtasks.Add(this);
              }
            }

            if (parent != null) {
              parent.Children = parent.subtasks == null ? 0 : parent.subtasks.Count;
            }
          }
        }
      }
    }

    public Goal Goal {
      get {
        if (GoalID == 0) {
          return Goal.NullGoal;
        }

        if (goal != null && goal.ID == GoalID) {
          return goal;
        }
        else if (goal == null) {
          goal = App.Goals.Find(GoalID);
          return goal;
        }
        else {
          return goal;
        }
      }
      set {
        if (value != Goal) {
          GoalID = value == null ? 0 : value.ID;
          goal = value;
          OnPropertyChanged(new PropertyChangedEventArgs("Goal"));
        }
      }
    }

    public bool IsComplete {
      get {
        return isComplete;
      }
      set {
        if (value != isComplete) {
          // Assigning through IsComplete allows repeat processing but does not complete the
          // subtasks.
          SetComplete(value, true, false);
        }
      }
    }

    /// <summary>
    /// completedDate is stamped and both notifications fire on every call, even when the state is
    /// unchanged. The repeat, subtask and reminder steps run only on a move from open to complete.
    /// </summary>
    public void SetComplete(bool value, bool doRepeat, bool completeSubtasks) {

      bool prevState = isComplete;
      if (value) {
        completedDate = DateTime.Now;
      }
      else {
        completedDate = DateTime.MinValue;
      }
      isComplete = value;

      OnPropertyChanged(new PropertyChangedEventArgs("IsComplete"));
      OnPropertyChanged(new PropertyChangedEventArgs("Completed"));

      if (value && !prevState) {
        // We were just completed, so we initiate repeat processing and subtask completion + delete the reminder
        if (doRepeat && repeat != FrequencyType.None) {
          DoRepeat();
        }

        // Each child is completed with doRepeat and completeSubtasks both false, so children never
        // create their own repeats here and only direct children are affected.
        if (completeSubtasks && subtasks != null && subtasks.Count > 0) {
          foreach (Task t in subtasks) {
            if (!t.isComplete) {
              t.SetComplete(true, false, false);
            }
          }
        }

        // This runs after DoRepeat, whose CopyProperties has already copied Reminder into the new
        // task, so the repeat keeps the reminder while this completed task drops it.
        Reminder = ReminderType.None;
      }
    }

    public TaskList Subtasks {
      get {
        return subtasks;
      }
      // Only the child count is refreshed; the tasks in the new list keep their own ParentID and
      // parent values.
      set {
        if (value != subtasks) {
          subtasks = value;
          Children = subtasks == null ? 0 : subtasks.Count;
          OnPropertyChanged(new PropertyChangedEventArgs("Subtasks"));
        }
      }
    }

    public bool HasSubtasks {
      get {
        return subtasks != null && subtasks.Count > 0;
      }
    }

    /// <summary>
    /// Based on the stored ID, so a task whose parent lookup failed still counts as a subtask.
    /// </summary>
    public bool IsSubtask {
      get {
        return parentID != 0;
      }
    }

    public bool HasNote {
      get {
        return !String.IsNullOrEmpty(Note);
      }
      set {
        // do nothing
      }
    }

    public bool IsNextAction {
      get {
        return status == StatusType.NextAction;
      }
      // status is written directly, so the Status setter is bypassed and all three notifications
      // are raised here. Turning it on overwrites any status, for example Waiting; turning it off,
      // which can only happen from NextAction, resets to None.
      set {
        if (value != IsNextAction) {
          status = value ? StatusType.NextAction : StatusType.None;

          // We need to do this so bindings are updated
          OnPropertyChanged(new PropertyChangedEventArgs("Status"));
          OnPropertyChanged(new PropertyChangedEventArgs("IsNextAction"));
          OnPropertyChanged(new PropertyChangedEventArgs("RightImage"));
        }
      }
    }

    public bool IsNegativePriority {
      get {
        return Priority == PriorityType.Negative;
      }
    }

    public bool IsHotlisted {
      get {
        if (Priority == PriorityType.Top) {
          return true;
        }
        // The cut-off is midnight starting the day after tomorrow: a task due tomorrow at 23:00 is
        // hotlisted, one due two days out at 00:00 is not. Completion is not checked here.
        if (Due != DateTime.MinValue) {
          // Top priority or due today, tomorrow, or overdue
          return Due < DateTime.Today.AddDays(2);
        }
        return false;
      }
    }

    /// <summary>
    /// Completed and undated tasks are never overdue, nor is anything due later than now. Example
    /// with the clock at 15:00: due today at 09:00 is overdue; due today with no time (00:00) is
    /// not, because a date-only task counts as due for the whole day.
    /// </summary>
    public bool IsOverdue {
      get {
        if (IsComplete) {
          return false;
        }
        // $$$ No due date = not overdue, undated tasks are latest
        if (Due == DateTime.MinValue) {
          return false;
        }
        // $$$ Tasks with a due date in the future are not overdue.  A task can't _become_ overdue
        // because we don't know the time that Angel was left open, but Refresh takes care of this
        if (Due > DateTime.Now) {
          return false;
        }
        if (Due.Date < DateTime.Today) {
          return true;
        }
        // Reached only when Due is today and already past, so a non-zero time means that time has
        // gone by.
        if (Due.TimeOfDay > TimeSpan.Zero) {
          return true; // $$$ Time of day only considered if task is due today
        }
        return false; // $$$ Due today, time = 00:00:00
      }
      set {
        // NOT SETTABLE!!
      }
    }

    // Helper method for Refresh - returns the time (can be now or in the past)
    // that the isOverdue property will be false

    public DateTime BecomesOverdue {
      // Gives the moment from which IsOverdue turns true for an open task: the next midnight for a
      // date-only due (due at 00:00 gives 00:00 the following day), Due itself for a timed one,
      // and MinValue for an undated task.
      get {
        if (Due == DateTime.MinValue) {
          return Due;
        }
        if (Due.TimeOfDay == TimeSpan.Zero) {
          return Due.AddDays(1);
        }
        return Due;
      }
    }

    public DateTime ReminderTime {
      get {
        if (Due == DateTime.MinValue || reminder == ReminderType.None || Due.TimeOfDay == TimeSpan.Zero) {
          return DateTime.MinValue;
        }
        else {
          // The numeric value of Reminder is taken as minutes before Due: with a value of 15 and a
          // due time of 10:00 the result is 09:45.
          return Due - new TimeSpan(0, (int)Reminder, 0);
        }
      }
    }

    public bool HasDueDate {
      get {
        return Due != DateTime.MinValue;
      }
      set {
        // NOT SETTABLE!!
      }
    }

    public bool HasStartDate {
      get {
        return Start != DateTime.MinValue;
      }
      set {
        // NOT SETTABLE!!
      }
    }

    /// <summary>
    /// An undated task has a Due date of MinValue, which never equals today.
    /// </summary>
    public bool IsDueToday {
      get {
        return Due.Date == DateTime.Now.Date;
      }
      set {
        // NOT SETTABLE!!
      }
    }

    /// <summary>
    /// Project never returns null for ID 0 (it gives NullProject), so "Inbox" appears only when a
    /// non-zero ID could not be resolved; otherwise the null object's Title is shown.
    /// </summary>
    public string ProjectTitleString {
      get {
        if (Project != null) {
          return Project.Title;
        }
        else {
          return "Inbox";
        }
      }
    }

    public string ContextTitleString {
      get {
        if (Context != null) {
          return Context.Title;
        }
        else {
          return "No Context";
        }
      }
    }

    public string GoalTitleString {
      get {
        if (Goal != null) {
          return Goal.Title;
        }
        else {
          return "No Goal";
        }
      }
    }

    public string GoalLevelString {
      get {
        if (Goal == null || Goal.IsNull) {
          return "None";
        }

        switch (Goal.Level) {
        case GoalType.Lifetime:
          return "Lifetime Goals";
        case GoalType.LongTerm:
          return "Long-term Goals";
        case GoalType.ShortTerm:
          return "Short-term Goals";
        default:
          return "None";
        }
      }
    }

    /// <summary>
    /// Reads the cached goal field rather than the Goal getter, so no lookup is made and "" comes
    /// back until the goal is resolved.
    /// </summary>
    public string GoalHierarchy {
      get {
        if (goal == null || goal == Goal.NullGoal) {
          return "";
        }
        return goal.HierarchyString;
      }
    }

    public string TagString {
      get {
        if (!String.IsNullOrEmpty(Tag)) {
          return Tag;
        }
        else {
          return "None";
        }
      }
    }

    public string DueTimeString {
      get {
        if (Due.TimeOfDay != TimeSpan.Zero) {
          return Due.ToString("t");
        }
        else {
          return "None";
        }
      }
      set {
        // Called by UI
        DateTime result;
        // TryParse accepts text such as "14:30" and only its time of day is kept, so the date part
        // of Due is unchanged, or becomes today for an undated task. Text that does not parse,
        // including "None", clears the time.
        if (DateTime.TryParse(value, out result)) {
          DueTime = result.TimeOfDay;
        }
        else {
          DueTime = TimeSpan.Zero;
        }
      }
    }

    public string StartTimeString {
      get {
        if (Start.TimeOfDay != TimeSpan.Zero) {
          return Start.ToString("t");
        }
        else {
          return "None";
        }
      }
      set {
        // Called by UI
        DateTime result;
        if (DateTime.TryParse(value, out result)) {
          StartTime = result.TimeOfDay;
        }
        else {
          StartTime = TimeSpan.Zero;
        }
      }
    }

    public bool MatchesSelectedTags {
      get {
        return App.TagManager.MatchesSelectedTags(Tag);
      }
    }

    public string DueText {
      get {
        if (Due != DateTime.MinValue) {
          return Due.ToString("u");
        }
        else {
          return noDueDate;
        }
      }
    }

    [TypeConverter(typeof(TimeTypeConverter))]
    public TimeSpan DueTime {
      // An undated task reports no time, so DueTime never exposes the time part of
      // DateTime.MinValue.
      get {
        if (Due != DateTime.MinValue) {
          return Due.TimeOfDay;
        }
        else {
          return TimeSpan.Zero;
        }
      }
      set {
        // Example: an undated task given 09:00 becomes due today at 09:00. Clearing the time on an
        // undated task keeps it at MinValue.
        if (value != TimeSpan.Zero) {
          // Setting a duetime on an undated task makes it due today
          Due = (Due != DateTime.MinValue ? Due.Date : DateTime.Now.Date).Add(value);
        }
        else {
          // Setting a duetime to None leaves the date but removes the time
          Due = (Due != DateTime.MinValue ? Due.Date : DateTime.MinValue);
        }
      }
    }

    public DateTime DueDate {
      get {
        return Due.Date;
      }
      set {
        // Setting a date to MinValue removes a due date
        if (value == DateTime.MinValue) {
          Due = value;
        }
        else {
          // The date is replaced and the existing time kept: Due at 14:00 moved to a new date
          // stays at 14:00. For an undated task, Due's time of day is midnight, so the result is
          // date-only.
          Due = value.Date + Due.TimeOfDay;
        }
      }
    }

    public string StartText {
      get {
        if (Start != DateTime.MinValue) {
          return Start.ToString("u");
        }
        else {
          return noDueDate;
        }
      }
    }

    [TypeConverter(typeof(TimeTypeConverter))]
    public TimeSpan StartTime {
      get {
        if (Start != DateTime.MinValue) {
          return Start.TimeOfDay;
        }
        else {
          return TimeSpan.Zero;
        }
      }
      // Mirrors DueTime. Clearing the time on an undated task gives MinValue.Date, which is
      // MinValue, so it stays undated.
      set {
        if (value != TimeSpan.Zero) {
          // Setting a starttime on an undated task makes it start today
          Start = (Start != DateTime.MinValue ? Start.Date : DateTime.Now.Date).Add(value);
        }
        else {
          // Setting a starttime to None leaves the date but removes the time
          Start = Start.Date;
        }
      }
    }

    public DateTime StartDate {
      get {
        return Start.Date;
      }
      set {
        // Setting a date to MinValue removes a start date
        if (value == DateTime.MinValue) {
          Start = value;
        }
        else {
          Start = value.Date + Start.TimeOfDay;
        }
      }
    }

    public Bitmap CompleteImage {
      get {
        if (IsComplete) {
          return hotCheckbox;
        }
        else {
          return coldCheckbox;
        }
      }
      // NOT SETTABLE!!
    }

    public Bitmap StarImage {
      get {
        if (Star) {
          return starImage;
        }
        return greyStar;
      }
    }

    public Bitmap RightImage {
      get {
        if (IsNextAction) {
          return rightImage;
        }
        return greyRight;
      }
    }

    public Bitmap DocImage {
      get {
        if (HasNote) {
          return docImage;
        }
        return greyDoc;
      }
    }

    public Bitmap RepeatImage {
      get {
        if (Frequency == FrequencyType.None) {
          return noRepeat;
        }
        else if (Regenerate) {
          return regen;
        }
        return rep;
      }
    }

    /// <summary>
    /// A subtask always shows the chevron. A parent shows minus or plus according to IsOpen, and
    /// any other task shows the plain bullet.
    /// </summary>
    public Bitmap IconImage {
      get {
        if (parentID != 0) {
          return subImage;
        }
        if (subtasks != null && subtasks.Count > 0) {
          if (open) {
            return openParentImage;
          }
          return closedParentImage;
        }
        return taskImage;
      }
    }

    public Bitmap ReminderImage {
      get {
        // ReminderTime is MinValue when there is no reminder, so such tasks, and tasks whose
        // reminder time has passed, get the grey bell.
        if (ReminderTime < DateTime.Now) {
          return grayBellImage;
        }
        else {
          return bellImage;
        }
      }
    }

    /// <summary>
    /// Uses the cached parent field, not the Parent getter, so no lookup is made. A subtask is
    /// hidden only when its parent is known, closed, and App.Tasks.IsFiltered returns true for that
    /// parent.
    /// </summary>
    public bool IsHidden {
      get {
        // If we don't even have a parent, or our parent is open, or our parent is filtered out, we're not hidden
        if (parent == null || parent.IsOpen || !App.Tasks.IsFiltered(parent)) {
          return false;
        }
        // Else, we're hidden
        return true;
      }
    }

    #endregion

    /// <summary>
    /// Each icon is read from Resources once, and the same instance is shared by every Task and
    /// returned by the image properties.
    /// </summary>
    private static Bitmap hotCheckbox = Resources.Checked_Checkbox_256;
    private static Bitmap coldCheckbox = Resources.Unchecked_Checkbox_256;
    private static Bitmap starImage = Resources.Star_Filled_256;
    private static Bitmap greyStar = Resources.Star_PaleGrey_256;
    private static Bitmap rightImage = Resources.Arrow_256;
    private static Bitmap greyRight = Resources.Arrow_PaleGrey_256;
    private static Bitmap docImage = Resources.Note_256;
    private static Bitmap greyDoc = Resources.Note_PaleGrey_256;
    private static Bitmap noRepeat = Resources.Repeat_PaleGrey_256;
    private static Bitmap regen = Resources.Regenerate_256;
    private static Bitmap rep = Resources.Repeat_256;
    private static Bitmap subImage = Resources.Bullet_Blue_Chevron_256;
    private static Bitmap openParentImage = Resources.Bullet_Blue_Minus_256;
    private static Bitmap closedParentImage = Resources.Bullet_Blue_Plus_256;
    private static Bitmap taskImage = Resources.Bullet_Blue_Normal_256;

    private static Bitmap grayBellImage = Resources.Bell_PaleGrey_256;
    private static Bitmap bellImage = Resources.Bell_256;

    /// <summary>
    /// Each new task takes the next unused negative ID. The priority field is left at its default
    /// here; Deserialize sets Medium itself.
    /// </summary>
    public Task() {
      propertyChanged = new PropertyChangedManager<Task>(this);
      id = --maxOwnID;
      isComplete = false;
    }

    /// <summary>
    /// Title and IsComplete go through their setters, so a notification is raised, though no
    /// handler can be attached yet.
    /// </summary>
    public Task(string title) {
      propertyChanged = new PropertyChangedManager<Task>(this);
      id = --maxOwnID;
      Title = title;
      IsComplete = false;
    }

    // Copy properties constructor
    public Task(Task t) {
      propertyChanged = new PropertyChangedManager<Task>(this);
      id = --maxOwnID;
      CopyProperties(t, false, true);
    }

    // Create Task object from Toodledo.NET task object
    public Task(Net.Toodledo.Task t) {
      propertyChanged = new PropertyChangedManager<Task>(this);
      LoadPropertiesFromToodleTask(t, true);
    }

    /// <summary>
    /// Maps repeat text to a frequency without regard to case. Empty or unknown text, such as
    /// "every 2 days", gives None.
    /// </summary>
    private FrequencyType ParseToodleRepeat(string repeat) {
      if (String.IsNullOrEmpty(repeat)) {
        return FrequencyType.None;
      }
      // Every value SavePropertiesToToodleTask writes ("Weekly", "Quarterly", "With Parent",
      // "Every Weekday" and the others) lowercases to one of these cases, so each frequency
      // survives a save and reload.
      switch (repeat.ToLowerInvariant()) {
      case "daily":
      case "every day":
      case "every 1 day":
        return FrequencyType.Daily;
      case "weekly":
      case "every week":
      case "every 1 week":
        return FrequencyType.Weekly;
      case "monthly":
      case "every month":
      case "every 1 month":
        return FrequencyType.Monthly;
      case "biweekly":
      case "fortnightly":
      case "every 2 weeks":
        return FrequencyType.Biweekly;
      case "bimonthly":
      case "every 2 months":
        return FrequencyType.Bimonthly;
      case "semiannually":
      case "every 6 months":
        return FrequencyType.Semiannually;
      case "quarterly":
      case "every 3 months":
        return FrequencyType.Quarterly;
      case "with parent":
        return FrequencyType.WithParent;
      case "yearly":
      case "every year":
      case "every 1 year":
        return FrequencyType.Yearly;
      case "every weekday":
      case "weekdays":
        return FrequencyType.Weekdays;
      default:
        return FrequencyType.None;
      }
    }

    /// <summary>
    /// WithParent tasks never repeat on their own; they are copied only when their parent repeats,
    /// in the subtask loop below. Returns the new task, or null when nothing repeats.
    /// </summary>
    public Task DoRepeat() {
      if (repeat == FrequencyType.None || repeat == FrequencyType.WithParent) {
        return null;
      }

      Task newTask = new Task();

      OnStartRepeat(this, new RepeatEventArgs(newTask));

      newTask.CopyProperties(this, true, false);
      newTask.Added = DateTime.Now.Date;
      newTask.Modified = DateTime.Now;

      // Starting base for a regenerating task: today at the current due time, or today at midnight
      // when there is no time. This is what makes regeneration count from the completion day.
      DateTime curDate = DateTime.Now.Date + DueTime;

      // A plain repeat counts from the due date, or from the start date when there is no due date.
      // Example: weekly and due Monday at 10:00 gives next Monday at 10:00; the same task set to
      // regenerate and completed on a Wednesday gives next Wednesday at 10:00.
      if (!regenerate) {
        // use whichever is least, due date by default
        if (Due != DateTime.MinValue) {
          curDate = Due;
        }
        else if (Start != DateTime.MinValue) {
          curDate = Start;
        }
      }

      // The new due date is written to the field, so no notification fires for the new task. A
      // task with only a start date still gains a due date here.
      switch (repeat) {
      case FrequencyType.Daily:
        newTask.due = curDate.AddDays(1);
        break;
      case FrequencyType.Bimonthly:
        newTask.due = curDate.AddMonths(2);
        break;
      case FrequencyType.Biweekly:
        newTask.due = curDate.AddDays(14);
        break;
      case FrequencyType.Monthly:
        newTask.due = curDate.AddMonths(1);
        break;
      case FrequencyType.Quarterly:
        newTask.due = curDate.AddMonths(3);
        break;
      case FrequencyType.Semiannually:
        newTask.due = curDate.AddMonths(6);
        break;
      case FrequencyType.Weekly:
        newTask.due = curDate.AddDays(7);
        break;
      case FrequencyType.Yearly:
        newTask.due = curDate.AddYears(1);
        break;
      case FrequencyType.Weekdays:
        // Weekday repeats skip the weekend: Friday moves 3 days and Saturday 2, both to Monday;
        // every other day moves 1, so Sunday also goes to Monday.
        switch (curDate.DayOfWeek) {
        case DayOfWeek.Friday:
          newTask.due = curDate.AddDays(3);
          break;
        case DayOfWeek.Saturday:
          newTask.due = curDate.AddDays(2);
          break;
        default:
          newTask.due = curDate.AddDays(1);
          break;
        }
        break;
      }

      // The same shift moves the start date, so the gap between start and due is kept. Example:
      // start Monday and due Wednesday, repeating weekly, gives start next Monday and due next
      // Wednesday.
      TimeSpan diff = newTask.due - curDate;

      if (newTask.start != DateTime.MinValue && newTask.due != DateTime.MinValue) {
        newTask.start += diff;
      }

      // Add it
      App.Tasks.Add(newTask);
      // The new task must already be in App.Tasks because MoveIntoGroup looks up indexes there.
      // CopyProperties already appended it to the shared parent's list through ParentID;
      // MoveIntoGroup takes it out and puts it directly after this task.
      if (IsSubtask) {
        // Append as a subtask and move to the correct position
        newTask.MoveIntoGroup(this);
      }
      else if ((subtasks != null) && (subtasks.Count > 0)) {
        // Copy it and the subtasks
        newTask.Subtasks = new TaskList();
        // Each copied subtask is grouped after the previous one. The first call hits
        // MoveIntoGroup's plain-task branch, which starts newTask's list; later calls target a
        // subtask and insert after it, so the copies keep their original order.
        Task prevTask = newTask;
        for (int j = 0; j < subtasks.Count; ++j) {
          Task st = subtasks[j];
          // Only subtasks with a repeat are carried over, and those are taken when still open or
          // when they repeat with their parent. The copies are open, because completion is not
          // copied, and have no parent until MoveIntoGroup runs.
          if (st.repeat != FrequencyType.None) {
            if (!st.IsComplete || st.repeat == FrequencyType.WithParent) {
              Task newST = new Task();
              newST.CopyProperties(st, false, false);
              newST.Added = DateTime.Now.Date;
              newST.Modified = DateTime.Now;

              // WithParent subtasks move by the same amount as the parent's due date; other
              // repeating subtasks keep their dates.
              if (st.repeat == FrequencyType.WithParent) {
                // Offset the dates by the parent amount
                if (newST.Start != DateTime.MinValue) {
                  newST.Start += diff;
                }
                if (newST.Due != DateTime.MinValue) {
                  newST.Due += diff;
                }
              }

              App.Tasks.Add(newST);
              newST.MoveIntoGroup(prevTask);
              prevTask = newST;
            }
          }
        }
      }

      // Open it
      if (newTask.HasSubtasks) {
        // IsOpen was copied from the original, so this forces a new parent with copied subtasks to
        // show expanded.
        newTask.IsOpen = true;
      }

      OnEndRepeat(this, new RepeatEventArgs(newTask));
      return newTask;
    }

    protected void OnStartRepeat(Object sender, RepeatEventArgs e) {
      if (StartRepeat != null) {
        StartRepeat(sender, e);
      }
    }

    protected void OnEndRepeat(Object sender, RepeatEventArgs e) {
      if (EndRepeat != null) {
        EndRepeat(sender, e);
      }
    }


    // Copy and convert methods for Toodledo.NET

    public Net.Toodledo.Task ToToodleTask() {

      // $$$ Clear invalid context/project/parent IDs
      if (Context == null) {
        // The getters return null only when a non-zero ID fails to resolve, since ID 0 yields a
        // null object or null for the parent. Those IDs are zeroed in the fields, without
        // notifications, before conversion.
        contextID = 0;
      }
      if (Project == null) {
        projectID = 0;
      }
      if (Parent == null) {
        parentID = 0;
      }

      Net.Toodledo.Task t = new Net.Toodledo.Task();
      SavePropertiesToToodleTask(t);
      return t;
    }

    /// <summary>
    /// Each property is copied only when it differs, through its setter, so notifications fire and
    /// the ID setters resolve linked objects. ID, Timer, the subtask list and the child count are
    /// not copied.
    /// </summary>
    public void CopyProperties(Task t, bool copyParentID, bool copyCompleted) {
      if (ContextID != t.ContextID) {
        ContextID = t.ContextID;
      }
      if (Added != t.Added) {
        Added = t.Added;
      }
      if (Modified != t.Modified) {
        Modified = t.Modified;
      }
      if (Due != t.Due) {
        Due = t.Due;
      }
      if (Length != t.Length) {
        Length = t.Length;
      }
      if (ProjectID != t.ProjectID) {
        ProjectID = t.ProjectID;
      }
      if (GoalID != t.GoalID) {
        GoalID = t.GoalID;
      }
      if (copyParentID && ParentID != t.ParentID) {
        ParentID = t.ParentID;
      }
      if (Order != t.Order) {
        Order = t.Order;
      }
      if (IsOpen != t.IsOpen) {
        IsOpen = t.IsOpen;
      }
      if (Priority != t.Priority) {
        Priority = t.Priority;
      }
      if (RepAdvanced != t.RepAdvanced) {
        RepAdvanced = t.RepAdvanced;
      }
      if (Frequency != t.Frequency) {
        Frequency = t.Frequency;
      }
      if (Regenerate != t.Regenerate) {
        Regenerate = t.Regenerate;
      }
      if (Star != t.Star) {
        Star = t.Star;
      }
      if (Start != t.Start) {
        Start = t.Start;
      }
      if (Status != t.Status) {
        Status = t.Status;
      }
      // Completion is applied with doRepeat false, so copying a completed task never creates a
      // repeat.
      if (copyCompleted && Completed != t.Completed) {
        completedDate = t.Completed;
        SetComplete(completedDate != DateTime.MinValue, false, false);
      }
      if (Title != t.Title) {
        Title = t.Title;
      }
      if (Note != t.Note) {
        Note = t.Note;
      }
      if (Tag != t.Tag) {
        Tag = t.Tag;
      }
      // Reminder comes after Due so that the noon default in the Reminder setter looks at the
      // copied due date.
      if (Reminder != t.Reminder) {
        Reminder = t.Reminder;
      }
    }

    /// <summary>
    /// A zero date means undated. A zero time gives the local date alone. Otherwise the time stamp
    /// by itself carries the full local date and time, matching what SavePropertiesToToodleTask
    /// writes.
    /// </summary>
    private DateTime DateTimeFromToodle(double date, double time) {
      if (date == 0.0) {
        return DateTime.MinValue;
      }
      else if (time == 0.0) {
        return Net.Toodledo.Toodledo.ConvertFromUnixTimestamp(date, DateTimeKind.Local).Date;
      }
      else {
        // The Toodledo date will match the local date, but we may adjust local time to precisely matching Toodledo's time
        return Net.Toodledo.Toodledo.ConvertFromUnixTimestamp(time, DateTimeKind.Local);
      }
    }

    /// <summary>
    /// Properties are set through their setters, so bindings update and the ID setters resolve
    /// project, context, goal and parent. Setting ID first also renumbers any existing subtasks.
    /// </summary>
    public void LoadPropertiesFromToodleTask(Net.Toodledo.Task t, bool copyID) {

      if (copyID) {
        // The Angel ID is the same as the Toodle ID
        ID = t.ID;
      }

      ContextID = t.ContextID;

      // Because Toodle has no time for added, we will just check for date.  If we do equal, leave
      // the old one as-is so we don't erase the time
      DateTime ta = Net.Toodledo.Toodledo.ConvertFromUnixTimestamp(t.Added, DateTimeKind.Local);
      // Only the date is compared: if the remote date matches, the local Added value keeps its
      // time of day.
      if (added.Date != ta.Date) {
        Added = ta.Date;
      }
      // Modified is treated as a UTC stamp and shown in local time, while the other stamps are
      // read as local.
      Modified = Net.Toodledo.Toodledo.ConvertFromUnixTimestamp(t.Modified, DateTimeKind.Utc).ToLocalTime();
      Due = DateTimeFromToodle(t.DueDate, t.DueTime);
      Length = t.Length;
      ProjectID = t.FolderID;
      GoalID = t.GoalID;
      ParentID = t.ParentID;
      Priority = (PriorityType)t.Priority;

      // XML may have a repeat, but have the frequency enum not parsed yet
      Frequency = FrequencyType.None;

      // Because Toodle has no time for completedDate, we will just check for date.  If we do equal, leave
      // the old one as-is so we don't erase the time
      DateTime tc = Net.Toodledo.Toodledo.ConvertFromUnixTimestamp(t.Completed, DateTimeKind.Local);
      // Frequency was set to None just above, so if this Completed assignment moves the task into
      // completion, the SetComplete call inside the setter finds no repeat and DoRepeat does not
      // run during a load. The real frequency is assigned right after.
      if (completedDate.Date != tc.Date) {
        Completed = tc.Date;
      }
      Frequency = ParseToodleRepeat(t.Repeat);
      Regenerate = (t.RepeatFrom == 1);
      Star = t.Star;
      Start = DateTimeFromToodle(t.StartDate, t.StartTime);
      Status = (StatusType)t.Status;
      // Loaded after Due so that the noon default in the Reminder setter sees the incoming due
      // date.
      Reminder = (ReminderType)t.Reminder;

      Title = t.Title;
      // $$$ Toodledo.NET already unescapes XML encoding now
      string inputString = t.Note;
      if (!String.IsNullOrEmpty(inputString)) {
        // The literal entity text is turned into a plain space; a null or empty note is stored as
        // "".
        inputString = inputString.Replace("&nbsp;", " ");
        Note = inputString;
      }
      else {
        Note = "";
      }
      Tag = t.Tag;
    }

    /// <summary>
    /// Writes plain values with no notifications. Dates are sent as Unix stamps, with a separate
    /// time stamp only when a time is set.
    /// </summary>
    public void SavePropertiesToToodleTask(Net.Toodledo.Task tt) {

      tt.ContextID = ContextID;
      // 43200 seconds is 12 hours, so the stamp points to midday of the date; shifting it by less
      // than 12 hours cannot change the calendar day.
      tt.Added = Net.Toodledo.Toodledo.ConvertToUnixTimestamp(Added.Date) + 43200; // Add half a day to ensure local display is consistent
      tt.Modified = Net.Toodledo.Toodledo.ConvertToUnixTimestamp(Modified.ToUniversalTime());
      if (Due == DateTime.MinValue) {
        tt.DueDate = 0;
        tt.DueTime = 0;
      }
      else if (Due == Due.Date) {
        // A due value at exactly midnight counts as date-only, so DueTime is sent as zero, which
        // DateTimeFromToodle reads back as a date.
        tt.DueDate = Net.Toodledo.Toodledo.ConvertToUnixTimestamp(Due.Date) + 43200;
        tt.DueTime = 0;
      }
      else {
        tt.DueDate = Net.Toodledo.Toodledo.ConvertToUnixTimestamp(Due.Date) + 43200;
        // The time stamp holds the full local date and time, and DateTimeFromToodle reads it back
        // alone.
        tt.DueTime = Net.Toodledo.Toodledo.ConvertToUnixTimestamp(Due);
      }
      if (Start == DateTime.MinValue) {
        tt.StartDate = 0;
        tt.StartTime = 0;
      }
      else if (Start == Start.Date) {
        tt.StartDate = Net.Toodledo.Toodledo.ConvertToUnixTimestamp(Start.Date) + 43200;
        tt.StartTime = 0;
      }
      else {
        tt.StartDate = Net.Toodledo.Toodledo.ConvertToUnixTimestamp(Start.Date) + 43200;
        tt.StartTime = Net.Toodledo.Toodledo.ConvertToUnixTimestamp(Start);
      }
      tt.Length = Length;
      tt.FolderID = ProjectID;
      tt.GoalID = GoalID;
      tt.ID = ID;
      tt.ParentID = ParentID;
      tt.Priority = (int)Priority;
      tt.Order = Order;

      switch (Frequency) {
      case FrequencyType.None:
        tt.Repeat = "";
        break;
      case FrequencyType.WithParent:
        tt.Repeat = "With Parent";
        break;
      case FrequencyType.Weekdays:
        tt.Repeat = "Every Weekday";
        break;
      default:
        // Each remaining frequency is sent as its enum name, for example "Biweekly", which
        // ParseToodleRepeat maps back to the same value.
        tt.Repeat = Frequency.ToString();
        break;
      }

      tt.RepeatFrom = Regenerate ? 1 : 0;

      tt.Star = Star;
      tt.Status = (int)Status;
      tt.Completed = Net.Toodledo.Toodledo.ConvertToUnixTimestamp(Completed);
      tt.Reminder = (int)Reminder;
      tt.Title = ToToodleString(Title, 255);
      tt.Tag = ToToodleString(Tag, 255);
      tt.Note = Note; // Toodledo.NET now handles XML encoding
      tt.Ref = id < 0 ? -id : id;  // This is exported as "Load2" - NOT our permanent ID, so we need to have this temporarily
      tt.Children = Children;
    }

    /// <summary>
    /// Null or empty text is returned unchanged. A maxLength of zero or less means no limit;
    /// otherwise longer text is cut to that many characters.
    /// </summary>
    private string ToToodleString(string s, int maxLength) {
      if (String.IsNullOrEmpty(s)) {
        return s;
      }

      if (maxLength > 0 && s.Length > maxLength) {
        return s.Substring(0, maxLength);
      }
      else {
        return s;
      }
    }

    #region IEditableObject and INotifyPropertyChanged Members

    public void BeginEdit() {
      // do nothing
    }

    /// <summary>
    /// BeginEdit and CancelEdit do nothing, so an edit is only reported when it ends, through the
    /// static EditCompleted event with the task as sender.
    /// </summary>
    public void EndEdit() {
      OnEditCompleted(this, EventArgs.Empty);
    }

    public void CancelEdit() {
      // do nothing
    }

    public static event EventHandler EditCompleted;
    protected virtual void OnEditCompleted(object sender, EventArgs e) {
      if (EditCompleted != null) {
        EditCompleted(this, e);
      }
    }

    /// <summary>
    /// Static, so setting it false silences PropertyChanged for every task at once. Notifications
    /// raised meanwhile are not recorded anywhere and are not replayed later.
    /// </summary>
    public static bool NotifyChanges = true;
    public event PropertyChangedEventHandler PropertyChanged {
      add {
        propertyChanged.AddHandler(value);
      }
      remove {
        propertyChanged.RemoveHandler(value);
      }
    }
    public void OnPropertyChanged(PropertyChangedEventArgs e) {
      if (NotifyChanges) {
        propertyChanged.NotifyChanged(e);
      }
    }

    #endregion

    #region XML Serialization


    /// <summary>
    /// Writes one Task element from the backing fields. ID, Title and Added are always written;
    /// other values are left out when they hold their defaults (0, MinValue, None, false, empty, or
    /// Medium priority), and Deserialize restores those same defaults.
    /// </summary>
    public void Serialize(XmlWriter w) {
      w.WriteStartElement("Task");

      w.WriteStartElement("ID");
      w.WriteValue(id);
      w.WriteEndElement();

      w.WriteElementString("Title", title);

      if (!String.IsNullOrEmpty(tag)) {
        w.WriteElementString("Tag", tag);
      }

      if (ProjectID != 0) {
        w.WriteStartElement("ProjectID");
        w.WriteValue(ProjectID);
        w.WriteEndElement();
      }

      if (ContextID != 0) {
        w.WriteStartElement("ContextID");
        w.WriteValue(ContextID);
        w.WriteEndElement();
      }

      if (GoalID != 0) {
        w.WriteStartElement("GoalID");
        w.WriteValue(GoalID);
        w.WriteEndElement();
      }

      if (ParentID != 0) {
        w.WriteStartElement("ParentID");
        w.WriteValue(ParentID);
        w.WriteEndElement();
      }

      if (Order != 0) {
        w.WriteStartElement("Order");
        w.WriteValue(Order);
        w.WriteEndElement();
      }

      if (IsOpen) {
        w.WriteStartElement("IsOpen");
        w.WriteValue(IsOpen);
        w.WriteEndElement();
      }

      w.WriteStartElement("Added");
      w.WriteValue(added);
      w.WriteEndElement();

      if (modified != DateTime.MinValue) {
        w.WriteStartElement("Modified");
        w.WriteValue(modified);
        w.WriteEndElement();
      }

      if (due != DateTime.MinValue) {
        w.WriteStartElement("Due");
        w.WriteValue(due);
        w.WriteEndElement();
      }

      if (start != DateTime.MinValue) {
        w.WriteStartElement("Start");
        w.WriteValue(start);
        w.WriteEndElement();
      }

      // Completed is written before Repeat and Reminder. Deserialize sets Completed through its
      // setter, and at that point the repeat and reminder fields are still unset, so no repeat is
      // created and the stored reminder is not wiped.
      if (completedDate != DateTime.MinValue) {
        w.WriteStartElement("Completed");
        w.WriteValue(completedDate);
        w.WriteEndElement();
      }

      if (repeat != FrequencyType.None) {
        w.WriteStartElement("Repeat");
        w.WriteValue((int)repeat);
        w.WriteEndElement();
      }

      if (regenerate) {
        w.WriteStartElement("Regenerate");
        w.WriteValue(regenerate);
        w.WriteEndElement();
      }

      if (!String.IsNullOrEmpty(RepAdvanced)) {
        w.WriteElementString("RepAdvanced", RepAdvanced);
      }

      if (status != StatusType.None) {
        w.WriteStartElement("Status");
        w.WriteValue((int)status);
        w.WriteEndElement();
      }

      if (length != 0) {
        w.WriteStartElement("Length");
        w.WriteValue(length);
        w.WriteEndElement();
      }

      if (timer != 0) {
        w.WriteStartElement("Timer");
        w.WriteValue(timer);
        w.WriteEndElement();
      }

      // Medium is left out because Deserialize starts every task at Medium.
      if (priority != PriorityType.Medium) {
        w.WriteStartElement("Priority");
        w.WriteValue((int)priority);
        w.WriteEndElement();
      }

      if (star == true) {
        w.WriteStartElement("Star");
        w.WriteValue(star);
        w.WriteEndElement();
      }

      if (reminder != ReminderType.None) {
        w.WriteStartElement("Reminder");
        w.WriteValue((int)reminder);
        w.WriteEndElement();
      }

      if (!String.IsNullOrEmpty(note)) {
        w.WriteElementString("Note", note);
      }

      w.WriteEndElement();
    }


    /// <summary>
    /// Reads child elements until the matching &lt;/Task&gt; end tag, then consumes it, leaving the
    /// reader after this task. Unknown elements and other nodes are passed over with Read.
    /// </summary>
    public static Task Deserialize(XmlReader r) {

      Task t = new Task();
      t.priority = PriorityType.Medium; // default is not 0, it's 1

      while (!r.EOF) {
        if (r.MoveToContent() == XmlNodeType.EndElement) {
          if (r.Name == "Task") {
            r.Read();
            break;
          }
          else {
            r.Read();
          }
        }
        else if (r.MoveToContent() == XmlNodeType.Element) {
          switch (r.Name) {
          case "ID":
            t.ID = r.ReadElementContentAsInt();
            // New tasks are numbered below every loaded local ID.
            if (t.ID < maxOwnID)
              maxOwnID = t.ID;
            break;
          case "Order":
            t.Order = r.ReadElementContentAsInt();
            break;
          case "Title":
            t.title = r.ReadElementString();
            break;
          case "Added":
            t.Added = r.ReadElementContentAsDateTime();
            break;
          case "Modified":
            t.Modified = r.ReadElementContentAsDateTime();
            break;
          case "Due":
            t.Due = r.ReadElementContentAsDateTime();
            break;
          case "Start":
            t.Start = r.ReadElementContentAsDateTime();
            break;
          case "Completed":
            // SetComplete inside this setter stamps the time as now, and then the setter stores
            // the loaded value.
            t.Completed = r.ReadElementContentAsDateTime();
            break;
          case "Status":
            t.status = (StatusType)r.ReadElementContentAsInt();
            break;
          case "Priority":
            t.priority = (PriorityType)r.ReadElementContentAsInt();
            break;
          case "Star":
            t.star = r.ReadElementContentAsBoolean();
            break;
          case "Tag":
            t.tag = r.ReadElementString();
            break;
          case "ProjectID":
            t.ProjectID = r.ReadElementContentAsInt();
            break;
          case "ContextID":
            t.ContextID = r.ReadElementContentAsInt();
            break;
          case "GoalID":
            t.GoalID = r.ReadElementContentAsInt();
            break;
          case "ParentID":
            // The setter looks the parent up in App.Tasks. If it is not loaded yet, the ID is kept
            // and the Parent getter resolves it later. ID comes first in the written order, so the
            // self-parent check sees the real id.
            t.ParentID = r.ReadElementContentAsInt();
            break;
          case "IsOpen":
            t.IsOpen = r.ReadElementContentAsBoolean();
            break;
          case "Repeat":
            int rep = r.ReadElementContentAsInt();
            // Older stored values are brought into range by removing a 100 and then a 50 offset;
            // anything still above 9 becomes 0. Examples: 153 gives 3, 57 gives 7, 12 gives 0.
            if (rep >= 100) {
              rep -= 100;
            }
            if (rep >= 50) {
              rep -= 50;
            }
            if (rep > 9) {
              rep = 0;
            }
            t.repeat = (FrequencyType)rep;
            break;
          case "Regenerate":
            t.regenerate = r.ReadElementContentAsBoolean();
            break;
          case "RepAdvanced":
            t.RepAdvanced = r.ReadElementString();
            break;
          case "Length":
            t.length = r.ReadElementContentAsInt();
            break;
          case "Timer":
            t.timer = r.ReadElementContentAsInt();
            break;
          case "Reminder":
            t.reminder = (ReminderType)r.ReadElementContentAsInt();
            break;
          case "Note":
            string s = r.ReadElementString();
            if (!String.IsNullOrEmpty(s)) {
              // XML reading turns line breaks into "\n", so they are turned back into the
              // platform's line ending for display.
              t.note = s.Replace("\n", Environment.NewLine);
            }
            else {
              t.note = "";
            }
            break;
          default:
            r.Read();
            break;
          }
        }
        else {
          r.Read();
        }
      }

      return t;
    }

    #endregion
  }
}
