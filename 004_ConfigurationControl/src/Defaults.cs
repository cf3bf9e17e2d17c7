// The configurator's plain-named messages, captions and page titles (no part has them); called by AtsDeviceConfigurator
// (edit checks, DGP sub-device pages), SensorPropertyEditor (item captions), UIDCTimeZone and TimeZoneNAC (the time zone of
// offset 0, the "none" entry). Written as plain text from their names and uses.

/// <summary>
/// Plain texts of the device configurator: message-box texts and captions, the titles of a DGP's sub-device pages
/// and the caption formats of their numbered items ({0} is the item number; the assigned DGP/RAS formats also take
/// the block number {1} and the position in the block {2}).
/// </summary>
internal static class Defaults
{
    public static string WarningCaption()
    {
        return "Warning";
    }

    public static string CodeCapacityExceededMessage()
    {
        return "The panel holds as many user codes as the code length allows. No further code can be added.";
    }

    public static string CardFormatConfirmationFormat()
    {
        return "The card number {0} will be stored as {1} ({2} format). Continue?";
    }

    public static string DoorModeChangeNotAllowedMessage()
    {
        return "The door cannot be changed to or from this mode here.";
    }

    public static string ZonesTitle()
    {
        return "Zones";
    }

    public static string FobsTitle()
    {
        return "Fobs";
    }

    public static string MacroLogicTitle()
    {
        return "Macro logic";
    }

    public static string ScheduledActionsTitle()
    {
        return "Scheduled actions";
    }

    public static string RegionConfigurationTitle()
    {
        return "Region configuration";
    }

    public static string AssignedInputsTitle()
    {
        return "Assigned inputs";
    }

    public static string AssignedOutputsTitle()
    {
        return "Assigned outputs";
    }

    public static string AssignedDgpTitle()
    {
        return "Assigned DGPs";
    }

    public static string AssignedRasTitle()
    {
        return "Assigned RAS";
    }

    public static string CommPathsTitle()
    {
        return "Communication paths";
    }

    public static string AlarmControlLevelTitle()
    {
        return "Alarm control levels";
    }

    public static string LiftsControlLevelTitle()
    {
        return "Lift control levels";
    }

    public static string DoorsTitle()
    {
        return "Doors";
    }

    public static string DoorReadersTitle()
    {
        return "Door readers";
    }

    public static string LiftsTitle()
    {
        return "Lifts";
    }

    public static string FloorInputsTitle()
    {
        return "Floor inputs";
    }

    public static string FloorOutputsTitle()
    {
        return "Floor outputs";
    }

    public static string InputsTitle()
    {
        return "Inputs";
    }

    public static string OutputsTitle()
    {
        return "Outputs";
    }

    public static string ReadersTitle()
    {
        return "Readers";
    }

    public static string ZoneCaptionFormat()
    {
        return "Zone {0}";
    }

    public static string FobCaptionFormat()
    {
        return "Fob {0}";
    }

    public static string MacroLogicCaptionFormat()
    {
        return "Macro logic {0}";
    }

    public static string ScheduledActionCaptionFormat()
    {
        return "Scheduled action {0}";
    }

    public static string RegionConfigurationCaptionFormat()
    {
        return "Region configuration {0}";
    }

    public static string DoorCaptionFormat()
    {
        return "Door {0}";
    }

    public static string AssignedInputCaptionFormat()
    {
        return "Assigned input {0}";
    }

    public static string AssignedOutputCaptionFormat()
    {
        return "Assigned output {0}";
    }

    public static string AssignedDgpCaptionFormat()
    {
        return "Assigned DGP {0} (block {1}, position {2})";
    }

    public static string AssignedRasCaptionFormat()
    {
        return "Assigned RAS {0} (block {1}, position {2})";
    }

    public static string DoorReaderCaptionFormat()
    {
        return "Door reader {0}";
    }

    public static string CommPathCaptionFormat()
    {
        return "Communication path {0}";
    }

    public static string AlarmControlLevelCaptionFormat()
    {
        return "Alarm control level {0}";
    }

    public static string LiftCaptionFormat()
    {
        return "Lift {0}";
    }

    public static string LiftControlLevelCaptionFormat()
    {
        return "Lift control level {0}";
    }

    public static string FloorCaptionFormat()
    {
        return "Floor {0}";
    }

    /// <summary>
    /// UIDCTimeZone's text for time-zone offset 0: the panel's default time zone.
    /// </summary>
    public static string DefaultTimeZoneText()
    {
        return "Default";
    }

    /// <summary>
    /// TimeZoneNAC's entry for no time zone (key 0).
    /// </summary>
    public static string TimeZoneNAC_None
    {
        get { return "None"; }
    }

    /// <summary>
    /// SelectionDialog's text of a schedule entry ({0} is its number).
    /// </summary>
    public static string GetItemFormat()
    {
        return "Schedule {0}";
    }
}
