// Joined from EvteTix 012 (FieldLayoutBase.LookupKind.cs, the other part of DGPSensor_PID's field layout base) as
// TableLayoutBuilder's ValueScaleKind: None where 012's layouts give default(LookupKind), DUD_DEFAULT where they give
// LookupKind.Default (SingleLayoutBinder and PanelLayoutBinder as 012's SimpleLayoutEditor).
internal partial class TableLayoutBuilder
{
    /// <summary>
    /// How a device-point field's value is scaled: not at all, or the default way.
    /// </summary>
    internal enum ValueScaleKind
    {
        None,
        DUD_DEFAULT
    }
}
