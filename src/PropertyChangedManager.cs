using System.ComponentModel;

namespace EldeTec;

/// <summary>
/// Implemented by items that have a "none" or default value, such as the null context or goal.
/// </summary>
public interface IDefault
{
    bool IsDefault { get; }
}

/// <summary>
/// Holds the PropertyChanged handlers of an item and raises them with the item as the sender.
/// </summary>
public class PropertyChangedManager<T>
{
    readonly T owner;
    PropertyChangedEventHandler handlers;

    public PropertyChangedManager(T owner)
    {
        this.owner = owner;
    }

    public void AddHandler(PropertyChangedEventHandler handler)
    {
        handlers += handler;
    }

    public void RemoveHandler(PropertyChangedEventHandler handler)
    {
        handlers -= handler;
    }

    public void NotifyChanged(PropertyChangedEventArgs e)
    {
        handlers?.Invoke(owner, e);
    }
}
