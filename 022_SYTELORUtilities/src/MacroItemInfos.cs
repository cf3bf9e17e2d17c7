namespace SYTELOR.Utilities
{
    using System.Collections.Generic;

    /// <summary>
    /// The kinds of items a macro condition and a macro output can name. The item tables of the
    /// panels are not part of the sources, so both lists are empty and conditions show their raw
    /// values.
    /// </summary>
    internal sealed class MacroItemInfos : IMacroItemInfos
    {
        public IList<MacroItemData> Rules { get; } = new List<MacroItemData>();

        public IList<MacroItemData> Outputs { get; } = new List<MacroItemData>();
    }
}
