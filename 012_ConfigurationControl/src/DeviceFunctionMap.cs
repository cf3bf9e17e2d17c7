using System.Collections.Generic;
using System.Linq;
using EvteTix.Utilities;

/// <summary>
/// Static class to manage the relation between ATS Device
/// and Function types
/// </summary>
static class DeviceFunctionMap
{
    /// <summary>
    /// Dictionary for relation between Function Types and
    /// Device types
    /// </summary>
    private static Dictionary<FunctionType, ATSDevices?> functions = new Dictionary<FunctionType, ATSDevices?>
    {
        { FunctionType.NO_FUNCTION, null },
        { FunctionType.ETU, ATSDevices.ETU1 },
        { FunctionType.WTIU, ATSDevices.ETU1 },
        { FunctionType.WTIU_Master, ATSDevices.ETU1 },
        { FunctionType.SecondWTIU_WTIU_Master, ATSDevices.ETU1 },
        { FunctionType.SecondWTIU_WTIU_Slave, ATSDevices.ETU1 },
        { FunctionType.RelayBox, ATSDevices.ETU1 },
        { FunctionType.Manual, ATSDevices.ETU1 },
        { FunctionType.CCTV, ATSDevices.CCTV },
        { FunctionType.TMC, ATSDevices.ETU2 },
        { FunctionType.PA, ATSDevices.ETU2 },
        { FunctionType.GPIOSpecific, ATSDevices.GPIO },
        { FunctionType.GPIO, ATSDevices.ESB },
        { FunctionType.MUU, ATSDevices.ESB },
        { FunctionType.WHP, ATSDevices.ESB },
        { FunctionType.EmergencyWhp, ATSDevices.ISW }
    };

    /// <summary>
    /// Dictionary for relation between Device types and
    /// Function types
    /// </summary>
    private static Dictionary<ATSDevices?, FunctionType?> devices = new Dictionary<ATSDevices?, FunctionType?>
    {
        { ATSDevices.ETU1 , FunctionType.ETU },
        { ATSDevices.CCTV , FunctionType.CCTV },
        { ATSDevices.ETU2 , FunctionType.TMC },
        { ATSDevices.GPIO , FunctionType.GPIOSpecific },
        { ATSDevices.ESB, FunctionType.WHP },
        { ATSDevices.ISW, FunctionType.EmergencyWhp },
    };

    /// <summary>
    /// Get device that hold the function type
    /// </summary>
    /// <param name="e">Function type to query</param>
    /// <returns>Device that hold the function type <see cref="ATSDevices"/></returns>
    public static ATSDevices? GetDevice(FunctionType e) => 
        functions.TryGetValue(e, out ATSDevices? n) ? n : (ATSDevices?)null;

    /// <summary>
    /// Get all function type for selected device
    /// </summary>
    /// <param name="e">Device type to query</param>
    /// <returns>All function type <see cref="FunctionType"/> for selected device <see cref="ATSDevices"/></returns>
    public static List<FunctionType> GetFunctions(ATSDevices? e) =>
        functions.Where(n => n.Value == e).Select(n => n.Key).ToList();

    /// <summary>
    /// Returns the representative function for a device kind, e.g. ETU1 gives ETU and ESB gives
    /// WHP. The reverse of GetFunctions only for that one entry; a null or unmapped device gives
    /// null.
    /// </summary>
    public static FunctionType? GetFunctionForDevice(ATSDevices? e) => 
        e.HasValue && devices.TryGetValue(e, out FunctionType? n) ? n : (FunctionType?)null;

    /// <summary>
    /// True only for functions whose device is ETU2, which in the map are TMC and PA. NO_FUNCTION
    /// maps to null and so gives false.
    /// </summary>
    public static bool IsSecondaryDevice(FunctionType e) => 
        GetDevice(e) == ATSDevices.ETU2;
}
