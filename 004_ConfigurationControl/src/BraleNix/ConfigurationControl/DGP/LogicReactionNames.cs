// Names ScheduleDialog (ConfigurationControl.DEVICES.LogicReactions.cs) uses that exist in no part, written from its
// calls: its title and label resource names, its query of a point's logic reactions, the query's parameter and the
// definition type of the reaction states.

/// <summary>
/// ScheduleDialog's title (a culture-resource name) and its query: each logic reaction of a point as name, state and
/// number.
/// </summary>
internal static partial class Strings
{
    public const string LOGIC_REACTION_TITLE = "LOGIC_REACTION_TITLE";
    public const string SELECT_LREACTIONS_QUERY = "SELECT NAME, WHEN_STATE, ID_INDEX FROM LOGIC_REACTIONS WHERE ID_POINT = @IdPoint ORDER BY ID_INDEX";
}

/// <summary>
/// The definition type of a logic reaction's states (read through the panel's TypeMaker).
/// </summary>
internal static class ExternalNames
{
    internal const string LREACTIONS = "LREACTIONS";
}

/// <summary>
/// The culture-resource name of a logic reaction's "when" text.
/// </summary>
internal static class LogicReaction
{
    internal const string WHENCOND = "WHENCOND";
}

namespace BraleNix.Config
{
    /// <summary>
    /// Parameter names of ScheduleDialog's query.
    /// </summary>
    internal static class mcons
    {
        internal const string FIELD_IDPOINT = "@IdPoint";
    }
}
