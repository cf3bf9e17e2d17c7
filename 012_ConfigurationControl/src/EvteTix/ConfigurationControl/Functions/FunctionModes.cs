/*
 * Builds and caches, for each function type, a dictionary from mode index to mode object, which is
 * either an enum value or a device item. The constructor pre-fills the lock-style types from the
 * userCodeRequired enum and the door-open and relay types from the pressConfirm enum.
 * GetFunctionModes serves the cache first, then enum types named in xmlDefinedTypes (loaded
 * through typeMaker and cached), then the door or fingerprint reader device lists, which are not
 * cached. GetModeIndex and FillFunctionMode convert between FunctionData and these keys:
 * setFirstIndexToOne shifts keys up by one, and device-based types use DeviceIndex instead of
 * Mode.
 */
using System;
using System.Collections.Generic;
using EvteTix.Utilities;
using ZalvaRel.Configuration;

namespace EvteTix.ConfigurationControl.Functions
{
    public class FunctionModes
    {
        /// <summary>
        /// Values may be null when the constructor received a null enum type.
        /// </summary>
        Dictionary<FunctionType, Dictionary<int, object>> functionModes;
        private TypeMaker typeMaker;
        private Dictionary<string, List<ItemData>> devices;
        private Type userCodeRequired;
        private Type pressConfirm;
        private bool setFirstIndexToOne;

        public FunctionModes(TypeMaker typeMaker, Dictionary<string, List<ItemData>> devices, Type userCodeRequired, Type pressConfirm, bool setFirstIndexToOne)
        {
            functionModes = new Dictionary<FunctionType, Dictionary<int, object>>();
            this.typeMaker = typeMaker;
            this.devices = devices;
            this.userCodeRequired = userCodeRequired;
            this.pressConfirm = pressConfirm;
            this.setFirstIndexToOne = setFirstIndexToOne;

            // All eleven lock-style types share this one dictionary instance, or null when
            // userCodeRequired is null.
            var codeTypeValues = userCodeRequired != null ? GetValuesFromType(userCodeRequired) : null;
            functionModes.Add(FunctionType.LOCK, codeTypeValues);
            functionModes.Add(FunctionType.LOCKDOWN, codeTypeValues);
            functionModes.Add(FunctionType.QUICK_LOCK, codeTypeValues);
            functionModes.Add(FunctionType.QUICK_LOCKDOWN, codeTypeValues);
            functionModes.Add(FunctionType.HEAT_ENGINE, codeTypeValues);
            functionModes.Add(FunctionType.LOCK_PERMANENTLY, codeTypeValues);
            functionModes.Add(FunctionType.UNLOCK, codeTypeValues);
            functionModes.Add(FunctionType.OVERRIDE, codeTypeValues);
            functionModes.Add(FunctionType.LOCK_WITH_BUZZER, codeTypeValues);
            functionModes.Add(FunctionType.QUICK_LOCK_WITH_BUZZER, codeTypeValues);
            functionModes.Add(FunctionType.QUICK_LOCKDOWN_WITH_BUZZER, codeTypeValues);

            var confirmTypeValues = pressConfirm != null ? GetValuesFromType(pressConfirm) : null;
            functionModes.Add(FunctionType.OPEN_INPUT_DOOR, confirmTypeValues);
            functionModes.Add(FunctionType.ACTIVATE_RELAY, confirmTypeValues);
            functionModes.Add(FunctionType.DEACTIVATE_RELAY, confirmTypeValues);                        
        }

        /// <summary>
        /// Function types whose modes come from an enum type that typeMaker looks up by this name
        /// on first request.
        /// </summary>
        private static Dictionary<FunctionType, string> xmlDefinedTypes = new Dictionary<FunctionType, string>()
        {
            { FunctionType.TURN_OFF_VIDEO, "TurnOffVideoType" },
            { FunctionType.OPEN_ON_TIME, "OpenMode" },
            { FunctionType.MULTIPLE_DOORS_INTRUSION, "OpenMode" },
            { FunctionType.CUSTOM1, "FunctionModeType" },
            { FunctionType.CAMERA, "CameraModeType" },
            { FunctionType.ENABLE_PRIVILEGES, "EnablePrivilegesType" }
        };
        public Dictionary<int, object> GetFunctionModes(FunctionType functionType)
        {
            Dictionary<int, object> dict;
            // A stored null also counts as found, so null is returned without trying the other
            // sources.
            if (functionModes.TryGetValue(functionType, out dict))            
                return dict;

            string typeName;                   
            xmlDefinedTypes.TryGetValue(functionType, out typeName);
            if (typeName != null)
            {
                var type = typeMaker.GetDefType(typeName);
                dict = GetValuesFromType(type);
                // Cached, so later calls return this same dictionary.
                functionModes.Add(functionType, dict);
                return dict;
            }

            // The devices indexer throws KeyNotFoundException if the "Door" or "FingerPrintReader"
            // key is absent.
            List<ItemData> list = null;
            if (functionType == FunctionType.DOOR_EMERGENCY_TRIGGER ||
                functionType == FunctionType.DOOR_EMERGENCY_RESPONSE)
                list = devices["Door"];                      
            else if (functionType == FunctionType.FINGER_PRINT_READER_EMERGENCY_TRIGGER)
                list = devices["FingerPrintReader"];
            
            if (list != null)
            {
                // Rebuilt on every call because it is not cached; types that match no source
                // return null.
                dict = new Dictionary<int, object>();
                foreach (ItemData item in list)                
                    dict.Add(item.index, item);                
            }

            return dict;         
        }     

        private Dictionary<int, object> GetValuesFromType(Type type)
        {
            var dict = new Dictionary<int, object>();
            foreach (var item in Enum.GetValues(type))
            {
                var name = item.ToString();
                // Enum.Parse on the name yields the underlying value; for example, value 0 becomes
                // key 1 when setFirstIndexToOne is set.
                var value = (int)Enum.Parse(type, name);
                dict.Add(value + (setFirstIndexToOne ? 1 : 0), item);
            }
            return dict;
        }

        public int? GetModeIndex(FunctionType functionType, int? selectedMode, int deviceIndex)
        {
            // For device types the key is the device index, matching the item.index keys built in
            // GetFunctionModes.
            if (IsDevice(functionType))                
                return deviceIndex;
            // For example, selectedMode 2 becomes 3 when shifting; a null selectedMode stays null.
            return setFirstIndexToOne ? selectedMode + 1 : selectedMode;
        }

        public FunctionData FillFunctionMode(FunctionData functionData, FunctionType functionType, int? modeIndex)
        {
            // Reverses GetModeIndex: with shifting, key 3 is stored as Mode 2. A null index resets
            // Mode to 0 and leaves DeviceIndex unchanged.
            if (modeIndex != null) 
            {  
              if (IsDevice(functionType))
                functionData.DeviceIndex = modeIndex.Value;
              else
                functionData.Mode = setFirstIndexToOne ? modeIndex.Value - 1 : modeIndex.Value;
            } 
            else
                functionData.Mode = 0;
            // The same instance that was passed in, now modified.
            return functionData;
        }

        /// <summary>
        /// Lists the same three types as the device branch in GetFunctionModes, so keys and
        /// dictionaries stay in agreement.
        /// </summary>
        private bool IsDevice(FunctionType e)
        {
            switch (e)
            {
                case FunctionType.DOOR_EMERGENCY_TRIGGER:
                case FunctionType.DOOR_EMERGENCY_RESPONSE:
                case FunctionType.FINGER_PRINT_READER_EMERGENCY_TRIGGER:
                    return true;
                default:
                    return false;
            }
        }
    }
}
