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
