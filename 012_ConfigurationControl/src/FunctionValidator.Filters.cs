using System.Collections.Generic;
using EvteTix.ConfigurationControl.Functions;
using EvteTix.Utilities;

/// <summary>
/// The filters FunctionValidator's conflict checks select with.
/// </summary>
internal sealed partial class FunctionValidator
{
    private sealed partial class TypeFilter
    {
        public bool IsSameKind(FunctionData data)
        {
            return (FunctionType)data.Function == FunctionKind;
        }
    }

    private sealed partial class ArgumentFilter
    {
        public bool Matches(FunctionAssignment assignment)
        {
            return (FunctionType)assignment.GetFunctionData().Function == FunctionKind;
        }
    }

    private sealed partial class ResultHolder
    {
        public bool HasKey(KeyValuePair<FunctionGroupMap.FunctionGroup, int> entry)
        {
            return entry.Key == Key.Key;
        }
    }
}
