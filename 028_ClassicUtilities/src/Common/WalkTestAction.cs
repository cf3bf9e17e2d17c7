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

        Retrieve = 11,

        InitialTest = 12,

        IniFinished = 13,

        StartTest = 14,

        SetFinished = 15,

        StopTest = 16,

        Stop = 17,

        TestUid = 18
    }
}
