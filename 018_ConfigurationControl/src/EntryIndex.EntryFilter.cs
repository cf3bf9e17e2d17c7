internal sealed partial class EntryIndex
{
    /// <summary>
    /// Selects the entries of the location mapping document: the revert elements to read and, in
    /// each, the mapping child that holds the target values.
    /// </summary>
    internal sealed class EntryFilter
    {
        internal static readonly EntryFilter All = new EntryFilter("/LocMap/Revert", "Mapping");

        internal static readonly EntryFilter Location206 = new EntryFilter("/LocMap/Revert[@device='206']", "Mapping");

        internal static readonly EntryFilter Location620 = new EntryFilter("/LocMap/Revert[@device='620']", "Mapping");

        private EntryFilter(string revertElement, string mappingElement)
        {
            RevertElement = revertElement;
            MappingElement = mappingElement;
        }

        internal string RevertElement { get; }

        internal string MappingElement { get; }
    }
}
