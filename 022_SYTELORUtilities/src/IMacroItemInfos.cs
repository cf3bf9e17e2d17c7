/*
 * Supplies the macro rule and output groups that MacroItemData.Find searches.
 */
namespace SYTELOR.Utilities
{
    using System.Collections.Generic;

    public interface IMacroItemInfos
    {
        IList<MacroItemData> Rules { get; }

        IList<MacroItemData> Outputs { get; }
    }
}
