/*
 * Translates between function types and the areas or devices they act on. SelectItemList picks
 * which prepared item list to offer for a function. GetAreaIndexes turns a function's stored bit
 * mask or device fields into one-based indexes, and ApplyAreaIndexes writes such indexes back, so
 * for each function group the two work in reverse. IsSupported answers from a fixed table of
 * functions.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using ZalvaRel.Extensions;

internal static class FunctionMapping

{

    /// <summary>

    /// Mapping of functions to their privilege.

    /// </summary>

    private static Dictionary<ZENBEZA.Utilities.FunctionType, bool> mFunctionWithPrivilegeMap 

        = new Dictionary<ZENBEZA.Utilities.FunctionType, bool>

        {

            { ZENBEZA.Utilities.FunctionType.EnterArmAreas, true },

            { ZENBEZA.Utilities.FunctionType.EnterDisarmAreas, true },

            { ZENBEZA.Utilities.FunctionType.EnterReset, true },

            { ZENBEZA.Utilities.FunctionType.ApplicationOvertakeAlarm, true },

            { ZENBEZA.Utilities.FunctionType.OpenDoor, true },

            { ZENBEZA.Utilities.FunctionType.ReleaseDoor, true },

            { ZENBEZA.Utilities.FunctionType.LockDoor, true },

            { ZENBEZA.Utilities.FunctionType.EnterCodeInFunction, true },

            { ZENBEZA.Utilities.FunctionType.ActivateGprs, true },

            { ZENBEZA.Utilities.FunctionType.DeactivateGprs, true },

            { ZENBEZA.Utilities.FunctionType.OpenDoorNotValidCard, true },

            { ZENBEZA.Utilities.FunctionType.ReleaseDoorNotValidCard, true },

            { ZENBEZA.Utilities.FunctionType.InhibitZone, true },

            { ZENBEZA.Utilities.FunctionType.Lockdown, true },

            { ZENBEZA.Utilities.FunctionType.GPRSDataForcedLightDisplay, true },

            { ZENBEZA.Utilities.FunctionType.EncryptedVoiceLogin, true },

            { ZENBEZA.Utilities.FunctionType.VoiceSystemBrowserLogOut, true },

            { ZENBEZA.Utilities.FunctionType.VoiceSystemBrowserForcedLogOut, true },

        };



    /// <summary>

    /// Get list of devices based on function and privileges.

    /// </summary>

    /// <param name="iDevices">Mapping from possible value of device to its textual representation.</param>

    /// <param name="iFunction">Function type.</param>

    /// <param name="iWithPrivilege">Determines if function is with or without privilege..</param>

    /// <returns>Correct list of devices based on the function and its privileges.</returns>

    public static List<ZalvaRel.Configuration.ItemData> SelectItemList(Dictionary<string, List<ZalvaRel.Configuration.ItemData>> iDevices, ZENBEZA.Utilities.FunctionType iFunction, bool iWithPrivilege)

    {

        // A function not listed below, such as AutoArmAreas or GPRSDataForcedLightDisplay, gets
        // null.
        List<ZalvaRel.Configuration.ItemData> result = null;



        switch (iFunction)

        {

            case ZENBEZA.Utilities.FunctionType.EnterArmAreas:

            case ZENBEZA.Utilities.FunctionType.EnterDisarmAreas:

            case ZENBEZA.Utilities.FunctionType.EnterCodeInFunction:

            case ZENBEZA.Utilities.FunctionType.InhibitZone:
                // Only this group depends on iWithPrivilege. A key missing from iDevices throws
                // KeyNotFoundException here and in every other case.
                result = iWithPrivilege ? iDevices[StringTable.GetString2(908858620)] : iDevices[StringTable.GetString2(908858585)];

                break;

            case ZENBEZA.Utilities.FunctionType.EnterReset:

            case ZENBEZA.Utilities.FunctionType.OpenDoor:

            case ZENBEZA.Utilities.FunctionType.ReleaseDoor:

            case ZENBEZA.Utilities.FunctionType.ActivateGprs:

            case ZENBEZA.Utilities.FunctionType.DeactivateGprs:

            case ZENBEZA.Utilities.FunctionType.OpenDoorNotValidCard:

            case ZENBEZA.Utilities.FunctionType.ReleaseDoorNotValidCard:

            case ZENBEZA.Utilities.FunctionType.Lockdown:

                // These functions use the same list as the privileged branch above, whatever
                // iWithPrivilege is.
                result = iDevices[StringTable.GetString2(908858620)];

                break;

            case ZENBEZA.Utilities.FunctionType.LiftsSetProfile:

                result = iDevices[StringTable.GetString2(908858510)];

                break;

            case ZENBEZA.Utilities.FunctionType.ApplicationOvertakeAlarm:

                result = iDevices[StringTable.GetString2(908858525)];

                break;

            case ZENBEZA.Utilities.FunctionType.UnlockDoor:

            case ZENBEZA.Utilities.FunctionType.LockDoor:
                // UnlockDoor and LockDoor share a list of their own, separate from the OpenDoor
                // and ReleaseDoor list.
                result = iDevices[StringTable.GetString2(908906466)];

                break;

            case ZENBEZA.Utilities.FunctionType.GPRSControl:

                result = iDevices[StringTable.GetString2(908858537)];

                break;

            case ZENBEZA.Utilities.FunctionType.ActivationCardValidation:

                result = iDevices[StringTable.GetString2(908858553)];

                break;

            case ZENBEZA.Utilities.FunctionType.EncryptedVoiceLogin:

            case ZENBEZA.Utilities.FunctionType.VoiceSystemBrowserLogOut:
            case ZENBEZA.Utilities.FunctionType.VoiceSystemBrowserForcedLogOut:
                // The three voice functions share one list.
                result = iDevices[StringTable.GetString2(908902741)];
                break;

        }



        return result;

    }



    ///

    /// <summary>

    /// Gets list of areas, groups, lifts or devices, depending on function and collects them into list of integers.

    /// </summary>

    /// <param name="iData">Function data.</param>

    /// <returns>List of integers, indexes of areas, groups, lifts or single index of device. Can be empty.</returns>

    public static List<int> GetAreaIndexes(ZENBEZA.ConfigurationControl.Functions.FunctionData iData)

    {

        List<int> indexes = new List<int>();



        BitArray mask = null;

        // Each group reads a different mask: Privileges, AreasAndGroups or AllAreas. These match
        // the fields ApplyAreaIndexes writes for the same functions.
        switch ((ZENBEZA.Utilities.FunctionType)iData.Function)

        {

            case ZENBEZA.Utilities.FunctionType.ApplicationOvertakeAlarm:
                mask = iData.Privileges;

                break;

            case ZENBEZA.Utilities.FunctionType.EnterArmAreas:

            case ZENBEZA.Utilities.FunctionType.EnterDisarmAreas:

            case ZENBEZA.Utilities.FunctionType.EnterCodeInFunction:

            case ZENBEZA.Utilities.FunctionType.InhibitZone:
                mask = iData.AreasAndGroups;

                break;

            case ZENBEZA.Utilities.FunctionType.EnterReset:

            case ZENBEZA.Utilities.FunctionType.LockDoor:

            case ZENBEZA.Utilities.FunctionType.OpenDoor:

            case ZENBEZA.Utilities.FunctionType.ReleaseDoor:

            case ZENBEZA.Utilities.FunctionType.ActivateGprs:

            case ZENBEZA.Utilities.FunctionType.DeactivateGprs:

            case ZENBEZA.Utilities.FunctionType.ActivationCardValidation:

            case ZENBEZA.Utilities.FunctionType.AutoArmAreas:

            case ZENBEZA.Utilities.FunctionType.AutoDisarmAreas:

            case ZENBEZA.Utilities.FunctionType.OpenDoorNotValidCard:

            case ZENBEZA.Utilities.FunctionType.ReleaseDoorNotValidCard:

            case ZENBEZA.Utilities.FunctionType.Lockdown:

            case ZENBEZA.Utilities.FunctionType.EncryptedVoiceLogin:

            case ZENBEZA.Utilities.FunctionType.VoiceSystemBrowserLogOut:
            case ZENBEZA.Utilities.FunctionType.VoiceSystemBrowserForcedLogOut:
                mask = iData.AllAreas;

                break;

        }



        if (mask != null)

        {

            for (int i = 0; i < mask.Length; i++)

            {

                // Bit i becomes index i + 1. For example, a mask with bits 0 and 2 set gives [1,
                // 3].
                if (mask[i])

                {

                    indexes.Add(i + 1);

                }

            }

        }

        else if (iData.Function == (int)ZENBEZA.Utilities.FunctionType.GPRSControl)

        {

            // GPRSControl has no mask and stores four device indexes, which are all returned in
            // order, zeros included.
            indexes.Add(iData.DeviceIndex);

            indexes.Add(iData.DeviceIndex2);

            indexes.Add(iData.DeviceIndex3);

            indexes.Add(iData.DeviceIndex4);

        }

        else if (iData.Function != (int)ZENBEZA.Utilities.FunctionType.GPRSDataForcedLightDisplay)

        {

            // Reached by every function without a mask except GPRSControl and
            // GPRSDataForcedLightDisplay; the latter gives an empty list.
            indexes.Add(iData.DeviceIndex);

        }



        return indexes;

    }



    ///

    /// <summary>

    /// Gets if function is with privilege or not.

    /// </summary>

    /// <param name="iFunction">Function type.</param>

    /// <returns>True if function is with privilege, otherwise false.</returns>

    public static bool IsSupported(ZENBEZA.Utilities.FunctionType iFunction)

    {

        // A function missing from the table counts as unsupported. ContainsKey keeps the indexer
        // from throwing KeyNotFoundException.
        return mFunctionWithPrivilegeMap.ContainsKey(iFunction) && mFunctionWithPrivilegeMap[iFunction];

    }



    ///

    /// <summary>

    /// Set properties (area, device indexes, etc.) of function based on list of integers.

    /// </summary>

    /// <param name="iData">Function data.</param>

    /// <param name="iFunction">Function type.</param>

    /// <param name="iIndexes">List of integers used for properties. These properties are set corresponding to the function type.</param>

    /// <returns>Function data with updated properties based on given parameters.</returns>

    public static ZENBEZA.ConfigurationControl.Functions.FunctionData ApplyAreaIndexes(

            ZENBEZA.ConfigurationControl.Functions.FunctionData iData,

            ZENBEZA.Utilities.FunctionType iFunction,

            List<int> iIndexes)

    {

        // Mask sizes differ: 128 bits for Privileges, 192 for AreasAndGroups and 64 for AllAreas,
        // so each index must lie in 1 to that size.
        switch (iFunction)

        {

            case ZENBEZA.Utilities.FunctionType.ApplicationOvertakeAlarm:

                iData.Privileges = CreateBitArray(iIndexes, 128);

                break;

            case ZENBEZA.Utilities.FunctionType.EnterArmAreas:

            case ZENBEZA.Utilities.FunctionType.EnterDisarmAreas:

            case ZENBEZA.Utilities.FunctionType.EnterCodeInFunction:

            case ZENBEZA.Utilities.FunctionType.InhibitZone:
                iData.AreasAndGroups = CreateBitArray(iIndexes, 192);

                break;

            case ZENBEZA.Utilities.FunctionType.EnterReset:

            case ZENBEZA.Utilities.FunctionType.LockDoor:

            case ZENBEZA.Utilities.FunctionType.OpenDoor:

            case ZENBEZA.Utilities.FunctionType.ReleaseDoor:

            case ZENBEZA.Utilities.FunctionType.ActivateGprs:

            case ZENBEZA.Utilities.FunctionType.DeactivateGprs:

            case ZENBEZA.Utilities.FunctionType.ActivationCardValidation:

            case ZENBEZA.Utilities.FunctionType.AutoArmAreas:

            case ZENBEZA.Utilities.FunctionType.AutoDisarmAreas:

            case ZENBEZA.Utilities.FunctionType.OpenDoorNotValidCard:

            case ZENBEZA.Utilities.FunctionType.ReleaseDoorNotValidCard:

            case ZENBEZA.Utilities.FunctionType.Lockdown:

            case ZENBEZA.Utilities.FunctionType.EncryptedVoiceLogin:

            case ZENBEZA.Utilities.FunctionType.VoiceSystemBrowserLogOut:
            case ZENBEZA.Utilities.FunctionType.VoiceSystemBrowserForcedLogOut:
                iData.AllAreas = CreateBitArray(iIndexes, 64);

                break;

            case ZENBEZA.Utilities.FunctionType.GPRSControl:

                // Only the first four indexes are used. With fewer, the remaining DeviceIndex
                // fields keep their old values.
                for (int i = 0; i < iIndexes.Count; i++)

                {

                    switch (i)

                    {

                        case 0:

                            iData.DeviceIndex = iIndexes[i];

                            break;

                        case 1:

                            iData.DeviceIndex2 = iIndexes[i];

                            break;

                        case 2:

                            iData.DeviceIndex3 = iIndexes[i];

                            break;

                        case 3:

                            iData.DeviceIndex4 = iIndexes[i];

                            break;

                    }

                }

                

                // Areas is cleared for GPRSControl, GPRSDataForcedLightDisplay and the default
                // case, but not for the mask-based functions.
                iData.Areas = 0;



                break;

            case ZENBEZA.Utilities.FunctionType.GPRSDataForcedLightDisplay:

                // No indexes are stored here, which matches the empty list GetAreaIndexes gives
                // for this function.
                iData.Areas = 0;



                break;

            default:

                iData.Areas = 0;



                // Only the first index is kept and an empty list stores 0. For example, [7, 9]
                // stores 7.
                iData.DeviceIndex = iIndexes.IsNullOrEmpty() ? 0 : iIndexes[0];

                break;

        }



        // The changes are carried by the returned value.
        return iData;

    }



    private static BitArray CreateBitArray(List<int> iIndexes, int iSize)

    {

        // Builds a mask of iSize bits in which index 1 sets bit 0. Duplicate indexes set the same
        // bit again. Index 0, a negative index or one above iSize throws
        // ArgumentOutOfRangeException; with size 64, index 65 throws.
        BitArray bits = new BitArray(iSize);

        foreach (int index in iIndexes)

        {

            bits[index - 1] = true;

        }

        return bits;

    }

}
