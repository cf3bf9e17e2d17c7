namespace Scheduler.Control
{
    /// <summary>
    /// Keys of the scheduler's shared texts.
    /// </summary>
    internal enum SchedulerLanguage
    {
        CultureManagerDefault
    }

    /// <summary>
    /// The shared text table is not in the tree: Text gives the key's number ("#" + n).
    /// </summary>
    internal static class Localizer
    {
        internal static string Text(SchedulerLanguage key)
        {
            return "#" + (int)key;
        }
    }
}
