/*
 * Type converters turn enum values, folders, contexts, goals and times into the text a grid shows,
 * and turn that text back into values. EnumTypeConverter renders each enum value as its
 * Description or name, and parses strings by matching them against those texts. The Status,
 * Frequency and Reminder subclasses bind it to one enum and check a few fixed strings before the
 * general match. TitleTypeConverter and TimeTypeConverter add parsing from strings only, resolving
 * titles against the program's lists and times through DateTime.Parse.
 */
using System;
using System.Globalization;
using System.ComponentModel;

namespace EldeTec;

/// <summary>
/// Shows enum values by their Description (e.g. "Next Action", "60 minutes"), else by name, and
/// reads either back.
/// </summary>
public class EnumTypeConverter : EnumConverter
{
    public EnumTypeConverter(Type type)
        : base(type)
    {
    }

    /// <summary>
    /// Enum.GetName returns null for a value with no defined member, such as a combined-flag value
    /// or a number cast outside the enum. That case shows Convert.ToString's text instead of a
    /// description.
    /// </summary>
    public string GetDisplayName(object value)
    {
        string name = Enum.GetName(EnumType, value);
        if (name == null)
            return Convert.ToString(value);
        DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(
            EnumType.GetField(name), typeof(DescriptionAttribute));
        return description != null ? description.Description : name;
    }

    public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
        Object value, Type destinationType)
    {
        // Only a value of exactly this enum type goes through GetDisplayName; an int or any other
        // value still takes EnumConverter's own conversion.
        if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
            return GetDisplayName(value);
        return base.ConvertTo(context, culture, value, destinationType);
    }

    public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
        Object value)
    {
        // The string is compared case-insensitively with every value's display text, so "next
        // action" finds the member described as "Next Action". If two members share a text, the
        // first in Enum.GetValues order wins. Unmatched strings and non-strings fall to
        // EnumConverter's own parsing.
        if (value is string)
        {
            foreach (object item in Enum.GetValues(EnumType))
            {
                if (string.Equals(GetDisplayName(item), (string)value, StringComparison.OrdinalIgnoreCase))
                    return item;
            }
        }
        return base.ConvertFrom(context, culture, value);
    }
}

public class StatusTypeConverter : EnumTypeConverter
{
    /// <summary>
    /// Fixes the enum type so the converter can be built without arguments.
    /// </summary>
    public StatusTypeConverter()
        : base(typeof(StatusType))
    {
    }

    public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
        Object value)
    {
        // An exact, case-sensitive check ahead of the general display-text search; any other
        // spelling still reaches that search.
        if (value is string && ((string)value) == "Next Action")
        {
            return StatusType.NextAction;
        }

        return base.ConvertFrom(context, culture, value);
    }
}

public class FrequencyTypeConverter : EnumTypeConverter
{
    public FrequencyTypeConverter()
        : base(typeof(FrequencyType))
    {
    }

    public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
        Object value)
    {
        if (value is string)
        {
            // These two texts are matched exactly before the general search, which handles every
            // other string.
            if (((string)value) == "With Parent")
            {
                return FrequencyType.WithParent;
            }
            if (((string)value) == "Weekdays")
            {
                return FrequencyType.Weekdays;
            }
        }

        return base.ConvertFrom(context, culture, value);
    }
}

public class ReminderTypeConverter : EnumTypeConverter
{
    public ReminderTypeConverter()
        : base(typeof(ReminderType))
    {
    }

    public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
        Object value)
    {
        // Fixed table from combo texts to members, compared case-sensitively; "60 minutes" gives
        // Hours1 and "No reminder" gives None. Unlisted strings and non-strings reach the general
        // display-text search.
        if (value is string) switch (value as string)
            {
                case "No reminder":
                    return ReminderType.None;
                case "1 minute":
                    return ReminderType.Mins1;
                case "15 minutes":
                    return ReminderType.Mins15;
                case "30 minutes":
                    return ReminderType.Mins30;
                case "45 minutes":
                    return ReminderType.Mins45;
                case "60 minutes":
                    return ReminderType.Hours1;
                case "90 minutes":
                    return ReminderType.Mins90;
                case "2 hours":
                    return ReminderType.Hours2;
                case "3 hours":
                    return ReminderType.Hours3;
                case "4 hours":
                    return ReminderType.Hours4;
                case "1 day":
                    return ReminderType.Days1;
                case "2 days":
                    return ReminderType.Days2;
                case "3 days":
                    return ReminderType.Days3;
                case "4 days":
                    return ReminderType.Days4;
                case "5 days":
                    return ReminderType.Days5;
                case "6 days":
                    return ReminderType.Days6;
                case "1 week":
                    return ReminderType.Weeks1;
                case "2 weeks":
                    return ReminderType.Weeks2;
                case "30 days":
                    return ReminderType.Days30;
            }

        return base.ConvertFrom(context, culture, value);
    }
}

/// <summary>
/// Reads a folder, context or goal back from its title, the text that the grids' combo cells
/// show. Mono's grid hands that text to the task through this converter.
/// </summary>
public class TitleTypeConverter : TypeConverter
{
    /// <summary>
    /// Selects the list a title is resolved in: Project, Context, or for any other type, Goal.
    /// </summary>
    Type type;

    public TitleTypeConverter(Type type)
    {
        this.type = type;
    }

    /// <summary>
    /// Declaring strings convertible lets callers hand edited text to ConvertFrom.
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
        Object value)
    {
        // A title is compared exactly with the null item's title first; any other title is passed
        // to the matching list's Find.
        string title = value as string;
        if (title == null)
            return base.ConvertFrom(context, culture, value);
        // The null item heads each combo list and is not in the program's lists.
        if (type == typeof(Project))
            return title == Project.NullProject.Title ? Project.NullProject : App.Projects.Find(title);
        if (type == typeof(Context))
            return title == Context.NullContext.Title ? Context.NullContext : App.Contexts.Find(title);
        return title == Goal.NullGoal.Title ? Goal.NullGoal : App.Goals.Find(title);
    }
}

/// <summary>
/// Reads a start or due time back from the text of the task grid's time combos, as its
/// OnCellParsing does: no text or "None" is no time.
/// </summary>
public class TimeTypeConverter : TimeSpanConverter
{
    public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
        Object value)
    {
        string time = value as string;
        if (time == null)
            return base.ConvertFrom(context, culture, value);
        if (time == "" || time == "None")
            return TimeSpan.Zero;
        // Other text goes through DateTime.Parse with the current culture, and only the time of
        // day is kept. In an English culture "2:30 PM" yields 14:30:00, and any date part is
        // dropped. Text that cannot be parsed throws FormatException.
        return DateTime.Parse(time).TimeOfDay;
    }
}
