using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace EldeTec;

public enum FilterOperator
{
    EqualTo,
    Not,
    LessThan,
    NotLessThan,
    GreaterThan,
    NotGreaterThan,
    Or
}

/// <summary>
/// One clause of a filter string, such as "Priority = Top": the property, the operator and the
/// text compared against. An Or entry stands between clauses joined by " | ".
/// </summary>
public class SingleFilterInfo
{
    public string PropName;
    public FilterOperator OperatorValue;
    public object CompareValue;
}

/// <summary>
/// A binding list whose visible items are the subset of <see cref="OriginalList"/> that passes
/// <see cref="Filter"/>. Clauses are joined by <see cref="AND"/> or " | " (AND binds first); each
/// is "Property op value", op one of = (equal), ! (not equal), &lt; (less), { (not less),
/// &gt; (contains, or greater for non-text) and } (not &gt;). Values may be quoted with '.
/// </summary>
public class FilteredBindingList<T> : BindingList<T>
{
    public const string AND = " <AND> ";
    const string OR = "|";
    const string OPERATORS = "=!<{>}";

    // TagString and GoalHierarchy hold comma-separated lists; = matches one of their parts.
    static readonly string[] listProperties = { "TagString", "GoalHierarchy" };

    readonly List<T> originalList = new List<T>();
    string filter;
    List<SingleFilterInfo> filters;
    // While set, ClearItems empties only the visible list (used while a filter is applied).
    bool viewOnly;

    PropertyDescriptor sortProperty;
    ListSortDirection sortDirection;
    ListSortDescriptionCollection sortDescriptions;
    bool isSorted;

    /// <summary>
    /// Raised before an item leaves the list, with its visible index in NewIndex.
    /// </summary>
    public event ListChangedEventHandler Removing;

    /// <summary>
    /// Every item, visible or not.
    /// </summary>
    public List<T> OriginalList
    {
        get { return originalList; }
    }

    #region Filtering

    public string Filter
    {
        get { return filter; }
        set
        {
            filter = value;
            filters = SimpleParseFilterString(value);
            RefreshFilter(true);
        }
    }

    /// <summary>
    /// Rebuilds the visible list from OriginalList with the current filter.
    /// </summary>
    public void RefreshFilter(bool resetBindings)
    {
        bool raise = RaiseListChangedEvents;
        RaiseListChangedEvents = false;
        viewOnly = true;
        try
        {
            base.ClearItems();
            foreach (T item in originalList)
                _Add(item);
            ApplyFilter(filters);
        }
        finally
        {
            viewOnly = false;
            RaiseListChangedEvents = raise;
        }
        if (raise && resetBindings)
            ResetBindings();
    }

    /// <summary>
    /// Keeps the visible items that pass the filters.
    /// </summary>
    public virtual void ApplyFilter(List<SingleFilterInfo> filters)
    {
        List<T> visible = new List<T>();
        foreach (T item in this)
        {
            if (IsFiltered(item, filters))
                visible.Add(item);
        }
        ClearItems();
        foreach (T item in visible)
            _Add(item);
    }

    public bool IsFiltered(T item)
    {
        return IsFiltered(item, filters);
    }

    /// <summary>
    /// True when the item passes the filters: every clause of at least one Or group holds.
    /// </summary>
    public virtual bool IsFiltered(T item, List<SingleFilterInfo> allFilters)
    {
        if (allFilters == null || allFilters.Count == 0)
            return true;

        bool groupHolds = true;
        foreach (SingleFilterInfo info in allFilters)
        {
            if (info.OperatorValue == FilterOperator.Or)
            {
                if (groupHolds)
                    return true;
                groupHolds = true;
            }
            else if (groupHolds && !Matches(item, info))
            {
                groupHolds = false;
            }
        }
        return groupHolds;
    }

    /// <summary>
    /// Whether the item counts towards the number shown beside a filter; the filter string is
    /// the one the filters were parsed from.
    /// </summary>
    public virtual bool IsCounted(T item, List<SingleFilterInfo> filters, string filterString)
    {
        return IsFiltered(item, filters);
    }

    /// <summary>
    /// Counts the items that a filter would show. Safe to call from a worker thread: it reads a
    /// copy of the list. A leading AND is allowed.
    /// </summary>
    public int CountFilteredItemsFor(string filterString)
    {
        List<SingleFilterInfo> parsed = SimpleParseFilterString(filterString);
        T[] snapshot;
        lock (originalList)
            snapshot = originalList.ToArray();
        int count = 0;
        foreach (T item in snapshot)
        {
            if (IsCounted(item, parsed, filterString))
                count++;
        }
        return count;
    }

    /// <summary>
    /// Shows or hides one item after it changed. Returns whether it is now visible.
    /// </summary>
    public bool Refilter(T item)
    {
        bool visible = IsFiltered(item);
        int index = Items.IndexOf(item);
        if (visible && index < 0)
        {
            int position = originalList.IndexOf(item);
            int at = 0;
            while (at < Items.Count && originalList.IndexOf(Items[at]) < position)
                at++;
            base.InsertItem(at, item);
        }
        else if (!visible && index >= 0)
        {
            base.RemoveItem(index);
        }
        return visible;
    }

    /// <summary>
    /// Adds an item to the visible list only.
    /// </summary>
    protected void _Add(T item)
    {
        base.InsertItem(Items.Count, item);
    }

    /// <summary>
    /// Splits a filter string into its clauses, with an Or entry where " | " joins two. An empty
    /// filter gives null.
    /// </summary>
    public static List<SingleFilterInfo> SimpleParseFilterString(string filter)
    {
        if (string.IsNullOrEmpty(filter) || filter.Trim().Length == 0)
            return null;

        List<SingleFilterInfo> result = new List<SingleFilterInfo>();
        string and = AND.Trim();
        StringBuilder clause = new StringBuilder();
        bool quoted = false;
        int i = 0;
        while (i <= filter.Length)
        {
            bool atEnd = i == filter.Length;
            bool isAnd = !atEnd && !quoted && string.CompareOrdinal(filter, i, and, 0, and.Length) == 0;
            bool isOr = !atEnd && !quoted && string.CompareOrdinal(filter, i, OR, 0, OR.Length) == 0;
            if (atEnd || isAnd || isOr)
            {
                SingleFilterInfo info = ParseClause(clause.ToString());
                if (info != null)
                    result.Add(info);
                clause.Length = 0;
                if (isOr && result.Count > 0)
                    result.Add(new SingleFilterInfo { OperatorValue = FilterOperator.Or });
                i += atEnd ? 1 : isAnd ? and.Length : OR.Length;
                continue;
            }
            if (filter[i] == '\'')
                quoted = !quoted;
            clause.Append(filter[i]);
            i++;
        }
        return result;
    }

    static SingleFilterInfo ParseClause(string clause)
    {
        clause = clause.Trim();
        int op = 0;
        while (op < clause.Length && (char.IsLetterOrDigit(clause[op]) || clause[op] == '_'))
            op++;
        string name = clause.Substring(0, op);
        while (op < clause.Length && char.IsWhiteSpace(clause[op]))
            op++;
        if (name.Length == 0 || op >= clause.Length || OPERATORS.IndexOf(clause[op]) < 0)
            return null;

        string value = clause.Substring(op + 1).Trim();
        if (value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\'')
            value = value.Substring(1, value.Length - 2);

        FilterOperator oper;
        switch (clause[op])
        {
            case '=': oper = FilterOperator.EqualTo; break;
            case '!': oper = FilterOperator.Not; break;
            case '<': oper = FilterOperator.LessThan; break;
            case '{': oper = FilterOperator.NotLessThan; break;
            case '>': oper = FilterOperator.GreaterThan; break;
            default: oper = FilterOperator.NotGreaterThan; break;
        }
        return new SingleFilterInfo { PropName = name, OperatorValue = oper, CompareValue = value };
    }

    static bool Matches(T item, SingleFilterInfo info)
    {
        PropertyDescriptor property = TypeDescriptor.GetProperties(typeof(T)).Find(info.PropName, false);
        if (property == null || item == null)
            return false;
        object value = property.GetValue(item);
        string compareText = info.CompareValue as string ?? Convert.ToString(info.CompareValue);
        bool isText = property.PropertyType == typeof(string);
        string text = isText ? (string)value ?? "" : null;

        switch (info.OperatorValue)
        {
            case FilterOperator.EqualTo:
            case FilterOperator.Not:
                bool equal;
                if (isText)
                    equal = string.Equals(text, compareText, StringComparison.OrdinalIgnoreCase)
                        || (listProperties.Contains(property.Name)
                            && text.Split(',').Any(part => string.Equals(part.Trim(), compareText, StringComparison.OrdinalIgnoreCase)));
                else
                    equal = Compare(property, value, compareText) == 0;
                return equal == (info.OperatorValue == FilterOperator.EqualTo);
            case FilterOperator.LessThan:
            case FilterOperator.NotLessThan:
                int order = isText ? string.CompareOrdinal(text, compareText) : Compare(property, value, compareText);
                bool less = order < 0 && order != NotComparable;
                return less == (info.OperatorValue == FilterOperator.LessThan);
            default:
                bool greater = isText
                    ? text.IndexOf(compareText, StringComparison.OrdinalIgnoreCase) >= 0
                    : Compare(property, value, compareText) > 0;
                return greater == (info.OperatorValue == FilterOperator.GreaterThan);
        }
    }

    const int NotComparable = int.MinValue;

    /// <summary>
    /// Compares a value with text converted to the property's type (enum values by name or
    /// display name); NotComparable when the text does not convert.
    /// </summary>
    static int Compare(PropertyDescriptor property, object value, string compareText)
    {
        foreach (string candidate in new[] { compareText, compareText.Replace(" ", "") })
        {
            try
            {
                return CompareValues(value, property.Converter.ConvertFromInvariantString(candidate));
            }
            catch (Exception)
            {
            }
        }
        return NotComparable;
    }

    static int CompareValues(object a, object b)
    {
        if (a == null)
            return b == null ? 0 : -1;
        if (b == null)
            return 1;
        if (a is IComparable comparable && a.GetType() == b.GetType())
            return Math.Sign(comparable.CompareTo(b));
        return Math.Sign(string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture));
    }

    #endregion

    #region Adding and removing

    protected override void InsertItem(int index, T item)
    {
        lock (originalList)
        {
            if (index < Items.Count)
                originalList.Insert(Math.Max(0, originalList.IndexOf(Items[index])), item);
            else
                originalList.Add(item);
        }
        base.InsertItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
        T item = Items[index];
        OnRemoving(index);
        lock (originalList)
            originalList.Remove(item);
        base.RemoveItem(index);
    }

    /// <summary>
    /// Removes the item whether or not the filter shows it.
    /// </summary>
    public new bool Remove(T item)
    {
        int index = Items.IndexOf(item);
        if (index >= 0)
        {
            RemoveItem(index);
            return true;
        }
        if (!originalList.Contains(item))
            return false;

        // A hidden item is shown silently for the length of the Removing event, so that its
        // handlers find it at NewIndex.
        bool raise = RaiseListChangedEvents;
        RaiseListChangedEvents = false;
        base.InsertItem(Items.Count, item);
        OnRemoving(Items.Count - 1);
        base.RemoveItem(Items.Count - 1);
        RaiseListChangedEvents = raise;
        lock (originalList)
            originalList.Remove(item);
        return true;
    }

    protected override void SetItem(int index, T item)
    {
        lock (originalList)
        {
            int original = originalList.IndexOf(Items[index]);
            if (original >= 0)
                originalList[original] = item;
        }
        base.SetItem(index, item);
    }

    protected override void ClearItems()
    {
        if (!viewOnly)
        {
            lock (originalList)
                originalList.Clear();
        }
        base.ClearItems();
    }

    protected virtual void OnRemoving(int index)
    {
        Removing?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
    }

    /// <summary>
    /// Moves a visible item: it is taken out at from, then inserted at to.
    /// </summary>
    public void MoveItem(int from, int to)
    {
        if (from == to || from < 0 || from >= Items.Count || to < 0 || to >= Items.Count)
            return;
        T item = Items[from];
        Items.RemoveAt(from);
        Items.Insert(to, item);
        lock (originalList)
        {
            originalList.Remove(item);
            if (to + 1 < Items.Count)
                originalList.Insert(originalList.IndexOf(Items[to + 1]), item);
            else
                originalList.Insert(originalList.IndexOf(Items[to - 1]) + 1, item);
        }
        if (RaiseListChangedEvents)
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, to, from));
    }

    /// <summary>
    /// Tells bound views that an item changed.
    /// </summary>
    public void OnItemChanged(T item)
    {
        int index = Items.IndexOf(item);
        if (index >= 0 && RaiseListChangedEvents)
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
    }

    /// <summary>
    /// Visible index of the item, or -1.
    /// </summary>
    public int Find(T item)
    {
        return Items.IndexOf(item);
    }

    #endregion

    #region Sorting

    protected override bool SupportsSortingCore
    {
        get { return true; }
    }

    protected override bool IsSortedCore
    {
        get { return isSorted; }
    }

    protected override PropertyDescriptor SortPropertyCore
    {
        get { return sortProperty; }
    }

    protected override ListSortDirection SortDirectionCore
    {
        get { return sortDirection; }
    }

    public string SortProperty
    {
        get { return sortProperty?.Name; }
    }

    public ListSortDirection SortDirection
    {
        get { return sortDirection; }
    }

    public void ApplySort(string propertyName, ListSortDirection direction)
    {
        PropertyDescriptor property = TypeDescriptor.GetProperties(typeof(T)).Find(propertyName, false);
        if (property != null)
            ApplySortCore(property, direction);
    }

    /// <summary>
    /// Sorts by several properties, the first deciding first.
    /// </summary>
    public void ApplySort(ListSortDescriptionCollection sorts)
    {
        if (sorts == null || sorts.Count == 0)
            return;
        sortDescriptions = sorts;
        sortProperty = sorts[0].PropertyDescriptor;
        sortDirection = sorts[0].SortDirection;
        SortBy(sorts.Cast<ListSortDescription>().ToArray());
    }

    protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
    {
        sortDescriptions = null;
        sortProperty = prop;
        sortDirection = direction;
        SortBy(new ListSortDescription(prop, direction));
    }

    protected override void RemoveSortCore()
    {
        isSorted = false;
        sortProperty = null;
        sortDescriptions = null;
    }

    /// <summary>
    /// Sorts again by the last sort applied.
    /// </summary>
    public void ReSort()
    {
        if (sortDescriptions != null)
            ApplySort(sortDescriptions);
        else if (sortProperty != null)
            ApplySortCore(sortProperty, sortDirection);
    }

    void SortBy(params ListSortDescription[] sorts)
    {
        Comparison<T> compare = (a, b) =>
        {
            foreach (ListSortDescription sort in sorts)
            {
                if (sort.PropertyDescriptor == null)
                    continue;
                int result = CompareValues(sort.PropertyDescriptor.GetValue(a), sort.PropertyDescriptor.GetValue(b));
                if (result != 0)
                    return sort.SortDirection == ListSortDirection.Ascending ? result : -result;
            }
            return 0;
        };
        List<T> sorted = originalList.OrderBy(x => x, Comparer<T>.Create(compare)).ToList();
        lock (originalList)
        {
            originalList.Clear();
            originalList.AddRange(sorted);
        }

        HashSet<T> visible = new HashSet<T>(Items);
        Items.Clear();
        foreach (T item in originalList)
        {
            if (visible.Contains(item))
                Items.Add(item);
        }
        isSorted = true;
        if (RaiseListChangedEvents)
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    #endregion
}
