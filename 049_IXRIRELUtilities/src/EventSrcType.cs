namespace IXRIREL.Utilities
{
    /// <summary>
    /// Numbers match the source codes in events, and the list has gaps. Keep the existing values.
    /// </summary>
    public enum EventSrcType
    {
        ZoneEventType = 1,
        AreaEventType = 2,
        RASEventType = 3,
        DGPEventType = 4,
        PanelEventType = 5,
        UserEventType = 6,
        OutputEventType = 7,
        FilterEventType = 8,
        UGEventType = 9,
        SystemEventType = 10,
        CSEventType = 15,
        ExternalTriggerType = 20,
        ExceptionEventType = 25,
        CalendarEventType = 27,
        FobEventType = 28,
        CameraEventType = 29
    }
}
