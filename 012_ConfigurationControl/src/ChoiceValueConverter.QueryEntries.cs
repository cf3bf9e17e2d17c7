/*
 * Builds the list of selectable entries for a value on one device, each a nullable number paired
 * with display text. Locations and doors are loaded through the shared command and wrapped in a
 * ChoiceContext that decides which placements are allowed. If ReadLocationPair throws
 * InvalidOperationException, the value is treated as unqualified rather than as an error. The
 * second-slot kind yields a fixed auto squelch entry plus at most one controller entry. Every
 * other kind yields a blank entry and then each allowed location, ordered by number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using EvteTix.Config;

using ZalvaRel.Configuration;

internal abstract partial class ChoiceValueConverter : StringConverterValidate
{
    #region IStandardValuesSupported implementation.

    #region Protected implementation.

    private IEnumerable<KeyValuePair<int?, string>> QueryEntries(int value, int deviceId, IDbCommand command)
    {
        var range = ChoiceItem.LoadLocations(command, deviceId);
        var module = ChoiceItemFilter.LoadDoors(command, deviceId);
        var checker = new ChoiceContext(range, module);

        var qualified = false;
        var index = new KeyValuePair<int, int>();

        try
        {
            index = ReadLocationPair(command, value);
            qualified = true;
        }
        catch (InvalidOperationException)
        {
            // An unqualified value still gets the fixed first entry, but nothing that depends on
            // the pair.
            qualified = false;
        }

        if (kind == ChoiceSlot.Second)
        {
            yield return new KeyValuePair<int?, string>(0, CultureResources.GetString("IDControl_AutoSquelch"));

            if (qualified && checker.CanPlaceSecond(index.Key))
            {
                // Single throws unless exactly one door matches. The controller lookup tolerates a
                // miss and then yields nothing.
                var included = module.Single(that => that.Id == index.Key);
                var controller = range.SingleOrDefault(that => that.Number == included.Id);

                if (controller != null)
                {
                    var display = CultureResources.Format("IDControl_Bay_NoController", controller.ToString());

                    yield return new KeyValuePair<int?, string>(1, display);
                }
            }
            yield break;
        }

        yield return new KeyValuePair<int?, string>(null, string.Empty);

        if (!qualified)
            yield break;

        // The filter is lazy, so checker.CanPlace runs as each location is enumerated.
        var required = range.Where(that => checker.CanPlace(index.Key, that.Number, kind)).OrderBy(that => that.Number);
        using (var enumerator = required.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var that = enumerator.Current;
                var display = $@"{that.Number} {that.ToString()}";

                yield return new KeyValuePair<int?, string>(that.Number, display);
            }
        }
    }
    #endregion
    #endregion
}
