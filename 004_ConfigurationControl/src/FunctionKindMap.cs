/*
 * Groups function types into categories and decides whether two types belong to the same group.
 * FindKind looks a type up in a fixed table and returns null for types outside it. IsSameKind
 * compares two lookups, with AlarmOutPut excluded.
 */
using System.Collections.Generic;

using System.Windows.Forms;
using BraleNix.Utilities;

internal static partial class FunctionKindMap
{
	/// <summary>
	/// Several types share OrAndMask, so AndMask, OrMask, AlmRestore and MskRestore all count as
	/// one kind. Types not listed, such as LoopShort, have no kind.
	/// </summary>
	private static Dictionary<FunctionType, FunctionCategory> kindMap = new Dictionary<FunctionType, FunctionCategory>
	{
		[FunctionType.AlmMask] = FunctionCategory.AlarmOutPut,
		[FunctionType.AndMask] = FunctionCategory.OrAndMask,
		[FunctionType.OrMask] = FunctionCategory.OrAndMask,
		[FunctionType.AlmRestore] = FunctionCategory.OrAndMask,
		[FunctionType.MskRestore] = FunctionCategory.OrAndMask,
		[FunctionType.IPLinkStatus] = FunctionCategory.IPLinkAlarm,
		[FunctionType.ViewerOnOffline] = FunctionCategory.ViewerAlarm,
		[FunctionType.CANStatus] = FunctionCategory.NoImplement,
		[FunctionType.InnerError] = FunctionCategory.InnerError,
		[FunctionType.EarthLeakage] = FunctionCategory.EarthLeakage,
		[FunctionType.ACPowerFailure] = FunctionCategory.ACPowerFailure,
		[FunctionType.External] = FunctionCategory.ExternalOutput,
		[FunctionType.MatingOrganization] = FunctionCategory.MatingOrganization,
		[FunctionType.InnerError2] = FunctionCategory.InnerError2,
		[FunctionType.FireFightingRecovery] = FunctionCategory.FireFightingRecovery,
		[FunctionType.LinkageOutput] = FunctionCategory.LinkageOutput
	};

	public static FunctionCategory? FindKind(FunctionType functionType)
	{
		if (kindMap.TryGetValue(functionType, out var num))
		{
			return num;
		}
		return null;
	}

	public static bool IsSameKind(FunctionType first, FunctionType second)
	{
		FunctionCategory? firstKind = FindKind(first);
		FunctionCategory? secondKind = FindKind(second);
		// Returns false when either type is unmapped or either maps to AlarmOutPut, so AlmMask
		// does not match even itself, while AndMask and MskRestore do match.
		if (firstKind.HasValue && secondKind.HasValue)
		{
			FunctionCategory? kind = firstKind;
			FunctionCategory excluded = FunctionCategory.AlarmOutPut;
			if (!(kind.GetValueOrDefault() == excluded && kind.HasValue))
			{
				kind = secondKind;
				excluded = FunctionCategory.AlarmOutPut;
				if (!(kind.GetValueOrDefault() == excluded && kind.HasValue))
				{
					kind = firstKind;
					FunctionCategory? otherKind = secondKind;
					// Both values exist at this point, so this reduces to plain equality.
					return kind.GetValueOrDefault() == otherKind.GetValueOrDefault() && kind.HasValue == otherKind.HasValue;
				}
			}
		}
		return false;
	}
}
