/*
 * Maps each function type to the set of modes a user can pick for it, and converts between a
 * picked list position and the stored mode or device index. The constructor fills a cache with
 * enum-based mode tables for door-control and confirm-style functions. GetFunctionModes reads that
 * cache, adds enum tables named in a static map on first request, or builds a table from a device
 * list for the three device-based types. GetModeIndex and FillFunctionMode undo each other and
 * apply the same optional one-based shift, which the constructor fixes for the object's lifetime.
 */
using System;
using System.Collections.Generic;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl.Functions
{
    public class FunctionModes
    {
        /// <summary>
        /// Cache from function type to a mode table keyed by mode index. Several keys share one
        /// dictionary instance, and a null value is a cached "no modes" answer that
        /// GetFunctionModes returns without trying any other source.
        /// </summary>
        private readonly Dictionary<FunctionType, Dictionary<int, object>> _functionModes;

        private readonly TypeMaker _uDefinitionTypeMaker;
        /// <summary>
        /// Device lists by category name; GetFunctionModes reads only the "SmartcardDevice" and
        /// "DoorSensor" entries.
        /// </summary>
        private readonly Dictionary<string, List<ItemData>> _devices;
        private Type _userCodeRequired;
        private Type _pressConfirm;
        /// <summary>
        /// When true, enum-based keys and mode indexes are one higher than the enum's integer
        /// value, so value 0 is shown as 1.
        /// </summary>
        private readonly bool _setFirstIndexToOne;

        public FunctionModes(TypeMaker typeMaker, Dictionary<string, List<ItemData>> devices, Type userCodeRequired, Type pressConfirm, bool setFirstIndexToOne)
        {
            _functionModes = new Dictionary<FunctionType, Dictionary<int, object>>();
            _uDefinitionTypeMaker = typeMaker;
            _devices = devices;
            _userCodeRequired = userCodeRequired;
            _pressConfirm = pressConfirm;
            _setFirstIndexToOne = setFirstIndexToOne;

            // Built once and stored under all eleven door-control keys below, so they share one
            // table; a null type stores null under each of them.
            var userCodeFunctionModes = userCodeRequired != null ? GetDictionaryFromEnumType(userCodeRequired) : null;

            _functionModes.Add(FunctionType.ToControlDoorLock, userCodeFunctionModes);
            _functionModes.Add(FunctionType.ToControlDoorLockTimeUnlock, userCodeFunctionModes);
            _functionModes.Add(FunctionType.ToControlDoorLockTimeLock, userCodeFunctionModes);
            _functionModes.Add(FunctionType.ToControlDoorLockByOperator, userCodeFunctionModes);
            _functionModes.Add(FunctionType.ToControlDoorUnlock, userCodeFunctionModes);
            _functionModes.Add(FunctionType.ToControlDoorUnlockTimeUnlock, userCodeFunctionModes);
            _functionModes.Add(FunctionType.ToControlDoorUnlockTimeLock, userCodeFunctionModes);
            _functionModes.Add(FunctionType.ToControlDoorUnlockByOperator, userCodeFunctionModes);
            _functionModes.Add(FunctionType.ToControlVirtualDoor, userCodeFunctionModes);
            _functionModes.Add(FunctionType.ToControlDoorByHandSlot, userCodeFunctionModes);
            _functionModes.Add(FunctionType.ToControlEnterOutRelayGuard, userCodeFunctionModes);

            // The three confirm-style functions share this table in the same way.
            var pressConfirmModes = pressConfirm != null ? GetDictionaryFromEnumType(pressConfirm) : null;

            _functionModes.Add(FunctionType.ToControlMonitor, pressConfirmModes);
            _functionModes.Add(FunctionType.ToControlAccountingTime, pressConfirmModes);
            _functionModes.Add(FunctionType.ToControlLockVideoByBrokenSensor, pressConfirmModes);
        }

        /// <summary>
        /// Function types whose mode enum is resolved by name only on first request and then cached
        /// in _functionModes; all six entries name the same definition.
        /// </summary>
        private static readonly Dictionary<FunctionType, string> _functionModeDefinitions = new Dictionary<FunctionType, string>
        {
            { FunctionType.ToControlOpenStateOutput, "UDeviceType.DS.OpenStateOutputMode"},
            { FunctionType.ToControlAlarmOutMaster, "UDeviceType.DS.OpenStateOutputMode"},
            { FunctionType.ToControlAlarmOutSlave, "UDeviceType.DS.OpenStateOutputMode"},
            { FunctionType.ToControlAlarmOutSlaveLineMaster, "UDeviceType.DS.OpenStateOutputMode"},
            { FunctionType.ToControlAlarmOutClientMode, "UDeviceType.DS.OpenStateOutputMode"},
            { FunctionType.ToControlAlarmOutSlaveMaster, "UDeviceType.DS.OpenStateOutputMode"},
        };

        public Dictionary<int, object> GetFunctionModes(FunctionType functionType)
        {
            Dictionary<int, object> modes;
            // A cache hit returns at once, even when the cached value is null.
            if (!_functionModes.TryGetValue(functionType, out modes))
            {
                {
                    string typeName;
                    _functionModeDefinitions.TryGetValue(functionType, out typeName);

                    // TryGetValue leaves typeName null for types not in the static map, so control
                    // falls through to the device-list cases.
                    if (typeName != null)
                    {
                        Type type = _uDefinitionTypeMaker.GetDefType(typeName);
                        modes = GetDictionaryFromEnumType(type);
                        // Caching the resolved table means later calls skip the type lookup.
                        _functionModes.Add(functionType, modes);
                        return modes;
                    }
                }

                List<ItemData> devices = null;

                if (functionType == FunctionType.ToControlWiegand
                    || functionType == FunctionType.ToControlMobilePushRtsp)
                {
                    // The indexer throws KeyNotFoundException if this category is missing from
                    // _devices.
                    devices = _devices["SmartcardDevice"];
                }

                if (functionType == FunctionType.ToControlSensorR)
                    devices = _devices["DoorSensor"];

                // Device tables are rebuilt on every call and never cached; a function type that
                // matches no case leaves modes null.
                if (devices != null)
                {
                    modes = new Dictionary<int, object>();

                    // Keys are device.index values, the same numbers GetModeIndex returns for
                    // these types; a repeated index makes Add throw ArgumentException.
                    foreach (var device in devices)
                        modes.Add(device.index, device);
                }
            }
            return modes;
        }

        private Dictionary<int, object> GetDictionaryFromEnumType(Type e)
        {
            var dictionary = new Dictionary<int, object>();

            // Example with the shift on: an enum with values 0, 1 and 2 gives keys 1, 2 and 3,
            // each mapping to the boxed enum value.
            foreach (var item in Enum.GetValues(e))
            {
                var itemName = item.ToString();
                // The unboxing cast needs the enum's underlying type to be int.
                var id = (int)Enum.Parse(e, itemName);
                dictionary.Add(id + (_setFirstIndexToOne ? 1 : 0), item);
            }
            return dictionary;
        }

        public int? GetModeIndex(FunctionType functionType, int? selectedMode, int deviceIndex)
        {
            // For device-based types the device index is the mode index. Otherwise the selected
            // mode goes up by one when the flag is set (2 becomes 3), and a null selection stays
            // null.
            return IsFunctionDefinedExternally(functionType) ? (int?)deviceIndex : (_setFirstIndexToOne ? selectedMode + 1 : selectedMode);
        }

        /// <summary>
        /// Undoes GetModeIndex on functionData in place and returns the same object: with the shift
        /// on, index 3 becomes Mode 2, while a device-based type stores the index unchanged as
        /// DeviceIndex.
        /// </summary>
        public FunctionData FillFunctionMode(FunctionData functionData, FunctionType functionType, int? modeIndex)
        {
            if (modeIndex != null)
            {
                if (IsFunctionDefinedExternally(functionType))
                {
                    functionData.DeviceIndex = modeIndex.Value;
                }
                else
                {
                    functionData.Mode = (_setFirstIndexToOne ? modeIndex.Value - 1 : modeIndex.Value);
                }
            }
            else
            {
                // A null index sets Mode to 0 for every function type and leaves DeviceIndex as it
                // was.
                functionData.Mode = 0;
            }
            return functionData;
        }

        /// <summary>
        /// Lists the same three types that GetFunctionModes serves from device lists, so the two
        /// checks must change together.
        /// </summary>
        private bool IsFunctionDefinedExternally(FunctionType e)
        {
            return e == FunctionType.ToControlWiegand
                || e == FunctionType.ToControlSensorR
                || e == FunctionType.ToControlMobilePushRtsp;
        }
    }
}
