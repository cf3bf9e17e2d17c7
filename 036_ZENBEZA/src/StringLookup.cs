// Joined from EvteTix 012 (StringLookup.cs, the stand-in of EvteTix's string table) for what is joined from 012
// (ValueConstraint and the DGP page forms DeviceEditorDialog, DgpFobNamer, HardwareStateTypeEditor): their hidden names
// stay EvteTix's numbers and stop here.
/// <summary>
/// The configuration editor's string table, called by number. The table and its decoder are not in
/// the tree: each call gives the number itself as text.
/// </summary>
internal static class StringLookup
{
    internal static string Lookup(int id)
    {
        return "#" + id;
    }
}
