using System.Globalization;

internal sealed partial class PanelMapping
{
    /// <summary>
    /// The rest of a zone's delay-matrix entry: its number texts and the values one selectable delay gives the zone.
    /// The class's other half is not in the tree: the delays (dw...) are read as decimal or 0x-hex numbers, the slot
    /// values (Sad...) the same way with an empty text as 0, and an entry gives the same values for every selectable
    /// delay.
    /// </summary>
    private sealed partial class MappingEntry
    {
        internal SlotSet GetValue(int selDelay)
        {
            return new SlotSet(entryId, defaultDelay, defaultSlots, outputDelay, outputSlots,
                programDelay, programSlots, detectorDelay, detectorSlots);
        }

        private static int Parse(string text)
        {
            text = text.Trim();
            return text.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase)
                ? int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : int.Parse(text, CultureInfo.InvariantCulture);
        }

        private static int Prepare(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? 0 : Parse(text);
        }
    }
}
