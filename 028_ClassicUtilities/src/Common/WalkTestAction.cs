namespace Classic.Utilities.Common
{
    /// <summary>
    /// Commands for the walk test control
    /// </summary>
    public enum WalkTestAction
    {
        /// <summary>
        /// Get the list of areas
        /// </summary>
        GetAreas = 1,

        /// <summary>
        /// Get the list of zones
        /// </summary>
        GetZones = 2,

        /// <summary>
        /// Get the status of each area
        /// </summary>
        GetAreasStatus = 3,

        /// <summary>
        /// Start the engineer walk test
        /// </summary>
        StartEngWalkTest = 5,

        /// <summary>
        /// Stop the engineer walk test
        /// </summary>
        CancelEngWalkTest = 6,

        /// <summary>
        /// Start the user walk test
        /// </summary>
        StartUserWalkTest = 7,

        /// <summary>
        /// Stop the user walk test
        /// </summary>
        CancelUserWalkTest = 8,

        /// <summary>
        /// Close the dialog
        /// </summary>
        Close = 9,

        /// <summary>
        /// Check if the live event log is on
        /// </summary>
        CheckIfLiveLogIsOn = 10,

        // The names the walk-test form (024 WalkTestForm) sends its actions by: the form sends an action's number and
        // the walk-test controller (024 WalkTestController) reads it by its own names, so each is the action the
        // controller answers as the form expects (areas, an area's zones, the areas' status, start, cancel,
        // close).
        Retrieve = GetAreas,

        InitialTest = CancelEngWalkTest,

        IniFinished = StartEngWalkTest,

        StartTest = CancelUserWalkTest,

        SetFinished = StartUserWalkTest,

        StopTest = GetAreasStatus,

        Stop = Close,

        TestUid = GetZones,

        // The controller's names.
        UserStart = StartUserWalkTest,

        UserStop = CancelUserWalkTest,

        EngineerStart = StartEngWalkTest,

        EngineerStop = CancelEngWalkTest,

        SetLiveLog = CheckIfLiveLogIsOn,

        GetStatusInformation = GetAreasStatus
    }
}
