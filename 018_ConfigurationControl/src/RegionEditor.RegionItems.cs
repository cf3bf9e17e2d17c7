/*
 * Lazily lists region choices: a leading zero entry, then one entry per index from 1 up to but not
 * including RegionIndexUnknown. For example, a value of 4 gives indexes 1, 2 and 3, and a value of
 * 1 or less gives only the leading entry.
 */
using System.Collections.Generic;

using SYTELOR.Config;

using ZalvaRel.Configuration;

internal sealed partial class RegionEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Enumerate the selectable regions.
    /// </summary>
    /// <returns>Regions</returns>
    private IEnumerable<UIDeviceData> GetRegionItems()
    {
        yield return new UIDeviceData(0, 0, CultureResources.GetString(""));

        var format = CultureResources.GetString("");
        for (var index = 1; index < valueTranslator.RegionIndexUnknown; index++)
        {
            yield return new UIDeviceData(index, index, string.Format(format, index));
        }
    }
}
