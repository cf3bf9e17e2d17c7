namespace IXRIREL.Utilities
{
    public interface IControlWalkTest : IControlGeneric
    {
        /// <summary>
        /// The walk list, events and results each take true for the first item and false for the
        /// next.
        /// </summary>
        ControlAreaAlarm GetWalkList(bool getFirst);
        ControlAreaAlarm GetWalkEvent(bool getFirst);
        ControlAreaAlarm GetWalkResult(bool getFirst);
        bool StartWalk(bool reporting);
        int GetWalkWarnTime();
        bool AddZone(int zoneIndex);
    }


    /// <summary>
    /// Toggle flips the current walk test mode, where Clear and Set choose it outright.
    /// </summary>
    public enum WalkTestMode
    {
        Clear,
        Set,
        Toggle,
        // 044 CommandControlView: the walk-test menu's normal, pretest and reset runs (their numbers
        // follow on, as no file gives them).
        Normal,
        Pretest,
        Reset
    }
}
