/// <summary>
/// Maps function types to a smaller set of states so that functions sharing a state can be treated
/// as matching. AccessLevel, Action, SystemAccessLevel and SystemAction all map to the AccessLevel
/// state and TimeZone maps to None, while every other listed function maps to its like-named state.
/// FindState returns the mapped state, or null for a function type not in the map. AreSameState is
/// true only when both types map to the same state and neither is None or unmapped, so TimeZone
/// against TimeZone gives false while Action against SystemAccessLevel gives true. The map is
/// static, built once, and nothing here changes it.
/// </summary>
static class FunctionStates
{
    internal enum EType { None, AccessLevel, LockdownSchedule, HolidayGroup, CardHolder, InvalidCardFormat, Reader, Point, QuickCardNumberUsers, CardHolderImageWidth, QuickCardNumberIncrement, QuickCardNumberColumns, CardHolderImageHeight };

    static System.Collections.Generic.Dictionary<ZENBEZA.Utilities.FunctionType, EType> functionMap = new System.Collections.Generic.Dictionary<ZENBEZA.Utilities.FunctionType, EType>{
        { ZENBEZA.Utilities.FunctionType.TimeZone, EType.None },
        { ZENBEZA.Utilities.FunctionType.AccessLevel, EType.AccessLevel },
        { ZENBEZA.Utilities.FunctionType.Action, EType.AccessLevel },
        { ZENBEZA.Utilities.FunctionType.SystemAccessLevel, EType.AccessLevel },
        { ZENBEZA.Utilities.FunctionType.SystemAction, EType.AccessLevel },
        { ZENBEZA.Utilities.FunctionType.LockdownSchedule, EType.LockdownSchedule },
        { ZENBEZA.Utilities.FunctionType.HolidayGroup, EType.HolidayGroup },
        { ZENBEZA.Utilities.FunctionType.CardHolder, EType.CardHolder },
        { ZENBEZA.Utilities.FunctionType.InvalidCardFormat, EType.InvalidCardFormat },
        { ZENBEZA.Utilities.FunctionType.Reader, EType.Reader },
        { ZENBEZA.Utilities.FunctionType.Point, EType.Point },
        { ZENBEZA.Utilities.FunctionType.QuickCardNumberUsers, EType.QuickCardNumberUsers },
        { ZENBEZA.Utilities.FunctionType.QuickCardNumberColumns, EType.QuickCardNumberColumns },
        { ZENBEZA.Utilities.FunctionType.QuickCardNumberIncrement, EType.QuickCardNumberIncrement },
        { ZENBEZA.Utilities.FunctionType.CardHolderImageHeight, EType.CardHolderImageHeight },
        { ZENBEZA.Utilities.FunctionType.CardHolderImageWidth, EType.CardHolderImageWidth }
    };

    public static EType? FindState(ZENBEZA.Utilities.FunctionType pValue)
    {
        EType state;
        if (functionMap.TryGetValue(pValue, out state))
        {
            return state;
        }
        return null;
    }

    public static bool AreSameState(ZENBEZA.Utilities.FunctionType pValue, ZENBEZA.Utilities.FunctionType pCheckFunction)
    {
        EType? value = FindState(pValue);
        EType? checkFunction = FindState(pCheckFunction);

        if ((value != null && value != EType.None) && (checkFunction != null && checkFunction != EType.None))
        {
            return value == checkFunction;
        }
        return false;

    }
}
