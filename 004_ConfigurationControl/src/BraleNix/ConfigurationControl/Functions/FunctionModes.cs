/*
 * Maps each function type to a table of selectable modes, keyed by an int index, and converts
 * between stored mode values and those indexes. The constructor fills the table up front for two
 * groups of function types, and each group shares one table built from an enum type. For other
 * types, GetFunctionModes falls back first to a static table of definition names resolved through
 * typeMaker, then to device lists for the types that ModeIsDeviceIndex flags. GetModeIndex and
 * FillFunctionMode undo each other: with setFirstIndexToOne set, an index is one above the stored
 * Mode, while device-based types pass the device index through unchanged.
 */
using BraleNix.Utilities;
using System;
using System.Collections.Generic;
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl.Functions
{
    public class FunctionModes
    {
        /// <summary>
        /// Cache of mode tables per function type. Entries may hold null, and one table instance is
        /// shared by several function types, so changing a returned table changes it for every type
        /// that shares it.
        /// </summary>
        private readonly Dictionary<FunctionType, Dictionary<int, object>> functionTypeModes;
        private readonly TypeMaker typeMaker;
        private readonly Dictionary<string, List<ItemData>> devices;
        private readonly Type userCodeRequired;
        private readonly Type pressConfirm;
        /// <summary>
        /// When true, every enum-based mode index is one above the stored value; device indexes are
        /// never shifted.
        /// </summary>
        private readonly bool setFirstIndexToOne;

        public FunctionModes(
            TypeMaker typeMaker,
            Dictionary<string, List<ItemData>> devices,
            Type userCodeRequired,
            Type pressConfirm,
            bool setFirstIndexToOne)
        {
            this.functionTypeModes = new Dictionary<FunctionType, Dictionary<int, object>>();
            this.typeMaker = typeMaker;
            this.devices = devices;
            this.userCodeRequired = userCodeRequired;
            this.pressConfirm = pressConfirm;
            this.setFirstIndexToOne = setFirstIndexToOne;

            // Built once and shared by the eleven types added below. When userCodeRequired is
            // null, a null entry is still stored, so GetFunctionModes returns null for these types
            // without reaching its fallbacks.
            var userCodeRequiredModes = userCodeRequired != null ? this.GetEntryModes(userCodeRequired) : null;

            this.functionTypeModes.Add(FunctionType.ForcePass, userCodeRequiredModes);
            this.functionTypeModes.Add(FunctionType.Relock, userCodeRequiredModes);
            this.functionTypeModes.Add(FunctionType.LockDown, userCodeRequiredModes);
            this.functionTypeModes.Add(FunctionType.LockDownCancel, userCodeRequiredModes);
            this.functionTypeModes.Add(FunctionType.Timed, userCodeRequiredModes);
            this.functionTypeModes.Add(FunctionType.StairAccessControl, userCodeRequiredModes);
            this.functionTypeModes.Add(FunctionType.GuestPass, userCodeRequiredModes);
            this.functionTypeModes.Add(FunctionType.StockTrade, userCodeRequiredModes);
            this.functionTypeModes.Add(FunctionType.AuxiliaryOutput, userCodeRequiredModes);
            this.functionTypeModes.Add(FunctionType.Antipassback, userCodeRequiredModes);
            this.functionTypeModes.Add(FunctionType.LockoutSuspension, userCodeRequiredModes);

            // Shared by the three push-style types. A null pressConfirm likewise stores null
            // entries, which block the fallbacks in GetFunctionModes.
            var pressConfirmModes = pressConfirm != null ? this.GetEntryModes(pressConfirm) : null;

            this.functionTypeModes.Add(FunctionType.Push, pressConfirmModes);
            this.functionTypeModes.Add(FunctionType.PushAndHold, pressConfirmModes);
            this.functionTypeModes.Add(FunctionType.Pulse, pressConfirmModes);
        }

        /// <summary>
        /// Definition names for function types whose mode enum is built on demand through
        /// typeMaker. ToggleSwitch and StockTradeWithCanceling are looked up with the same key.
        /// </summary>
        private static Dictionary<FunctionType, string> functionTypeDefs = new Dictionary<FunctionType, string>
        {
            { FunctionType.AuxiliaryLock1, StringTable.bdb(-1942076393) },
            { FunctionType.AuxiliaryLock2, StringTable.bdb(-1942076402) },
            { FunctionType.StockTradeWithCanceling, StringTable.bdb(-1942075415) },
            { FunctionType.ToggleSwitch, StringTable.bdb(-1942075415) },
            { FunctionType.TimePass, StringTable.bdb(-1942075426) },
            { FunctionType.SetOperatingMode, StringTable.bdb(-1942075472) },
        };

        public Dictionary<int, object> GetFunctionModes(FunctionType functionType)
        {
            Dictionary<int, object> modes;

            // Types filled by the constructor or cached earlier return here, including stored null
            // entries.
            if (!this.functionTypeModes.TryGetValue(functionType, out modes))
            {
                string typeDef;
                functionTypeDefs.TryGetValue(functionType, out typeDef);

                if (typeDef != null)
                {
                    var typeDefType = this.typeMaker.GetDefType(typeDef);
                    modes = this.GetEntryModes(typeDefType);
                    // Only definition-based tables are cached; device-based tables are rebuilt on
                    // every call.
                    this.functionTypeModes.Add(functionType, modes);
                }
                else
                {
                    List<ItemData> devicesByType = null;

                    switch (functionType)
                    {
                    case (FunctionType.CallButton):
                    case (FunctionType.DoorPosition):
                        // The Dictionary indexer throws KeyNotFoundException if devices has no
                        // list under this key.
                        devicesByType = this.devices[StringTable.bdb(-1942075477)];
                        break;
                    case (FunctionType.InputControl):
                        devicesByType = this.devices[StringTable.bdb(-1942075492)];
                        break;
                    }

                    // A function type found in neither table nor this switch leaves modes null, so
                    // the method returns null.
                    if (devicesByType != null)
                    {
                        modes = new Dictionary<int, object>();

                        foreach (var device in devicesByType)
                        {
                            // Keyed by each device's own index, so two devices with the same index
                            // make Add throw ArgumentException.
                            modes.Add(device.index, device);
                        }
                    }
                }
            }

            return modes;
        }

        /// <summary>
        /// Builds a table from every member of an enum type, keyed by its numeric value plus one
        /// when setFirstIndexToOne is set; for example, a member with value 0 gets key 1. The
        /// unboxing cast to int requires the enum's underlying type to be int.
        /// </summary>
        private Dictionary<int, object> GetEntryModes(Type type)
        {
            var modes = new Dictionary<int, object>();

            foreach (var item in Enum.GetValues(type))
            {
                var itemStr = item.ToString();
                var itemValue = (int)Enum.Parse(type, itemStr);
                modes.Add(itemValue + (this.setFirstIndexToOne ? 1 : 0), item);
            }

            return modes;
        }

        /// <summary>
        /// For device-based types this returns deviceIndex and ignores selectedMode. Otherwise it
        /// shifts selectedMode, so 2 becomes 3 with setFirstIndexToOne set, and a null selectedMode
        /// stays null.
        /// </summary>
        public int? GetModeIndex(FunctionType functionType, int? selectedMode, int deviceIndex)
        {
            if (this.ModeIsDeviceIndex(functionType))
            {
                return deviceIndex;
            }

            return this.setFirstIndexToOne ? selectedMode + 1 : selectedMode;
        }

        /// <summary>
        /// Reverses GetModeIndex: with setFirstIndexToOne set, a modeIndex of 3 stores Mode 2. For
        /// device-based types the index goes to DeviceIndex unchanged.
        /// </summary>
        public FunctionData FillFunctionMode(FunctionData functionData, FunctionType functionType, int? modeIndex)
        {
            if (modeIndex != null)
            {
                if (this.ModeIsDeviceIndex(functionType))
                {
                    functionData.DeviceIndex = (int)modeIndex;
                }
                else
                {
                    functionData.Mode = this.setFirstIndexToOne ? (int)modeIndex - 1 : (int)modeIndex;
                }
            }
            else
            {
                // A null index resets Mode to 0 for every type, device-based ones included, and
                // leaves DeviceIndex as it was.
                functionData.Mode = 0;
            }

            return functionData;
        }

        /// <summary>
        /// Must list the same types as the device switch in GetFunctionModes, so that the indexes
        /// offered there are read back as device indexes.
        /// </summary>
        private bool ModeIsDeviceIndex(FunctionType functionType)
        {
            switch (functionType)
            {
                case (FunctionType.CallButton):
                case (FunctionType.InputControl):
                case (FunctionType.DoorPosition):
                    return true;
            }

            return false;
        }
    }
}
