using System.ComponentModel;

namespace EldeTec;

/// <summary>
/// How a task repeats. The order matches Task.FrequencyList and the numbers stored in the task
/// file; NotSet marks a value not given (printing skips it).
/// </summary>
[TypeConverter(typeof(FrequencyTypeConverter))]
public enum FrequencyType
{
    NotSet = -1,
    None = 0,
    Weekly,
    Monthly,
    Yearly,
    Daily,
    Weekdays,
    Biweekly,
    Bimonthly,
    Semiannually,
    Quarterly,
    [Description("With Parent")]
    WithParent
}

[TypeConverter(typeof(EnumTypeConverter))]
public enum PriorityType
{
    Negative = -1,
    Low = 0,
    Medium = 1,
    High = 2,
    Top = 3
}

[TypeConverter(typeof(StatusTypeConverter))]
public enum StatusType
{
    NotSet = -1,
    None = 0,
    [Description("Next Action")]
    NextAction,
    Active,
    Planning,
    Delegated,
    Waiting,
    Hold,
    Postponed,
    Someday,
    Canceled,
    Reference
}

/// <summary>
/// Minutes before the due time at which a reminder falls due.
/// </summary>
[TypeConverter(typeof(ReminderTypeConverter))]
public enum ReminderType
{
    NotSet = -1,
    [Description("No reminder")]
    None = 0,
    [Description("1 minute")]
    Mins1 = 1,
    [Description("15 minutes")]
    Mins15 = 15,
    [Description("30 minutes")]
    Mins30 = 30,
    [Description("45 minutes")]
    Mins45 = 45,
    [Description("60 minutes")]
    Hours1 = 60,
    [Description("90 minutes")]
    Mins90 = 90,
    [Description("2 hours")]
    Hours2 = 120,
    [Description("3 hours")]
    Hours3 = 180,
    [Description("4 hours")]
    Hours4 = 240,
    [Description("1 day")]
    Days1 = 1440,
    [Description("2 days")]
    Days2 = 2880,
    [Description("3 days")]
    Days3 = 4320,
    [Description("4 days")]
    Days4 = 5760,
    [Description("5 days")]
    Days5 = 7200,
    [Description("6 days")]
    Days6 = 8640,
    [Description("1 week")]
    Weeks1 = 10080,
    [Description("2 weeks")]
    Weeks2 = 20160,
    [Description("30 days")]
    Days30 = 43200
}

/// <summary>
/// Goal levels; a contributing goal sits one level below the goal it contributes to.
/// </summary>
public enum GoalType
{
    Null = 0,
    None,
    Lifetime,
    LongTerm,
    ShortTerm
}

/// <summary>
/// Values of Task.RepeatType.
/// </summary>
public static class RepeatType
{
    public const int None = 0, Regular = 1, Completable = 2;
}
