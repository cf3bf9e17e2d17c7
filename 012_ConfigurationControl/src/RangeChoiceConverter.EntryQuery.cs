/*
 * Builds the selectable entries for a value on one device from entries, groups and a
 * RangeChoiceContext validator. If ReadRange throws InvalidOperationException, the value is
 * treated as unqualified. The second kind yields an auto squelch entry and possibly one extension
 * label. Other kinds yield a blank entry, then either every entry except the current one or each
 * channel from 1 to 16 that the validator accepts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using EvteTix.Config;

using ZalvaRel.Configuration;

internal abstract partial class RangeChoiceConverter : StringConverterValidate
{
    #region IStandardValuesSupported implementation.

    #region Protected implementation.

    private IEnumerable<KeyValuePair<int?, string>> CreateEntryQuery(int value, int deviceId, IDbCommand command)
    {
        // The count is loaded first because RangeChoiceItem.LoadEntries takes it as a parameter.
        var count = QueryCount(deviceId, command);
        var range = RangeChoiceItem.LoadEntries(command, deviceId, count);
        var module = RangeChoiceGroup.Load(command, deviceId);
        var validator = new RangeChoiceContext(range, module);

        var qualified = false;
        var index = new KeyValuePair<int, int>();

        try
        {
            index = ReadRange(command, value);
            qualified = true;
        }
        catch (InvalidOperationException)
        {
            qualified = false;
        }

        if (kind == ConverterKind.Second)
        {
            yield return new KeyValuePair<int?, string>(0, CultureResources.GetString("Static_AutoSquelch"));

            if (qualified && validator.IsExtensionValid(index.Key))
            {
                var included = module.Single(that => that.Slot == index.Key);
                // The group's index is zero-based, so a group at index 2 labels channel 3.
                var display = BuildLabel(range, index.Value, included.GetIndex() + 1);

                yield return new KeyValuePair<int?, string>(1, display);
            }
            yield break;
        }

        yield return new KeyValuePair<int?, string>(null, String.Empty);

        if (!qualified)
            yield break;

        // A pair value of 0 lists the other entries by id instead of channels, excluding the entry
        // whose id equals the pair's key.
        if (index.Value == 0)
        {
            using (var enumerator = range.Where(that => that.Id() != index.Key).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var that = enumerator.Current;

                    yield return new KeyValuePair<int?, string>(that.Id(), that.Label());
                }
            }
            yield break;
        }

        // The channel range is fixed at 1..16 inclusive, and each channel is checked against the
        // pair's key and the converter kind.
        for (int channel = 1; channel <= 16; ++channel)
        {
            if (!validator.IsPlacementValid(index.Key, channel, kind))
                continue;

            var display = BuildLabel(range, index.Value, channel);

            yield return new KeyValuePair<int?, string>(channel, display);
        }
    }
    #endregion
    #endregion
}
