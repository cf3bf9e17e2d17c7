// ChoiceConverter's QueryEntries (GetEntries and HasEntry call it), joined from EvteTix 012's ChoiceValueConverter.QueryEntries onto 036's ReadPair, ChoiceItem, ChoiceGroup and ChoiceLookup.
using System.Collections.Generic;
using System.Data;
using System.Linq;

abstract partial class ChoiceConverter
{
    IEnumerable<KeyValuePair<int?, string>> QueryEntries(int output, int panelID, IDbCommand command)
    {
        var pair = this.ReadPair(command, panelID);

        var locations = ChoiceItem.LoadLocations(command, panelID);
        var slots = ChoiceGroup.LoadSlots(command, panelID);
        var lookup = new ChoiceLookup(locations, slots);

        foreach (var slot in slots)
        {
            // Only the group whose id matches the property's first key value yields choices.
            if (slot.GroupId() != output)
            {
                continue;
            }

            // Only locations inside the panel's range are offered, in number order.
            var choices = locations
                .Where(y => pair.Key <= y.GetNumber() && y.GetNumber() <= pair.Value)
                .Where(y => lookup.CanPlace(slot.GroupId(), y.GetNumber(), this.state))
                .OrderBy(y => y.GetNumber());

            foreach (var location in choices)
            {
                yield return new KeyValuePair<int?, string>(location.GetNumber(), location.ToString());
            }
        }
    }
}
