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
        CameraEventType = 29,
        // The event sources 045's event value editor names; declared nowhere in the tree, numbered here in name order; GpsAcc apart, as the editor also reads GpsAcc + 5, + 10, + 13 and + 14.
        DateTimeChanged = 30,
        EdsFrameRate = 31,
        EdsHeight = 32,
        EdsTime = 33,
        ExternalProcess = 34,
        FileOp = 35,
        GpsAcc = 50,
        GpsLat = 37,
        GpsLong = 38,
        VUBrightness = 39,
        VUContrast = 40,
        VURGBStrength = 41
    }
}
