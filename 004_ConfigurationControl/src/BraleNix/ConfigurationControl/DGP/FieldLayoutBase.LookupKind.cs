// Joined from EvteTix 012 (FieldLayoutBase.LookupKind.cs): the base of DGPSensor_PID's field layouts.
internal partial class FieldLayoutBase
{
    /// <summary>
    /// How a field's value is picked: no lookup, the default editor, or a combo box.
    /// </summary>
    internal enum LookupKind
    {
        None,
        Default,
        Combo
    }
}
