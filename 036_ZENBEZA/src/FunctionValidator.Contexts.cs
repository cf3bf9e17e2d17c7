// The filters FunctionValidator's checks select with; joined from EvteTix's FunctionValidator.Filters.cs (012).
using System.Collections.Generic;
using ZENBEZA.ConfigurationControl.Functions;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// The filters FunctionValidator's conflict checks select with.
/// </summary>
internal sealed partial class FunctionValidator
{
    private sealed partial class FunctionTypeContext
    {
        public bool MatchesFunction(FunctionData data)
        {
            return (FunctionType)data.Function == FunctionKind;
        }
    }

    private sealed partial class ItemCheckContext
    {
        public bool MatchesSlot(FunctionSlot slot)
        {
            return (FunctionType)slot.GetFunction().Function == functionKind;
        }
    }

    private sealed partial class ConflictContext
    {
        public bool MatchesAddress(KeyValuePair<FunctionStates.State, int> entry)
        {
            return entry.Key == address.addressKey;
        }
    }

    private sealed partial class CaptionIdContext
    {
        public bool MatchesInput(ItemData itemData)
        {
            return itemData.value == captionId;
        }

        public bool MatchesLevel(ItemData itemData)
        {
            return itemData.value == captionId;
        }

        public bool MatchesVirtual(ItemData itemData)
        {
            return itemData.value == captionId;
        }
    }

    private sealed partial class IndexContext
    {
        public bool MatchesSync(ItemData itemData)
        {
            return itemData.value == position;
        }

        public bool MatchesOutput(ItemData itemData)
        {
            return itemData.value == position;
        }
    }
}
