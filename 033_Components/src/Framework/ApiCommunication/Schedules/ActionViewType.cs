namespace Components.Framework.ApiCommunication.Schedules
{
    /// <summary>
    /// View types the panel gives a function besides KnownParameterTypes (0 default, 1 mode,
    /// 2 matrix). Speak-in-progress functions block the other functions of their group.
    /// </summary>
    public static class ActionViewType
    {
        public const int HP_SpeakInProgress = 3;
    }
}
