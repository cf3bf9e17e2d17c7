/// <summary>
/// Maps function types to the device type they act on, and back. functionDevices is the main table,
/// mapping many functions to one device, with None mapped to no device. deviceFunctions picks one
/// function per device for the reverse lookup. GetDevice and GetFunctions read functionDevices,
/// GetFunction reads deviceFunctions, and UsesSecondaryDevice builds on GetDevice.
/// </summary>
internal static class FunctionDeviceMap {
  /// <summary>
  /// A function missing from this table and FunctionType.None both read as no device through
  /// GetDevice.
  /// </summary>
  private static System.Collections.Generic.Dictionary<ZENBEZA.Utilities.FunctionType, System.Nullable<ZENBEZA.Utilities.ZENBEZADevices>> functionDevices
    = new System.Collections.Generic.Dictionary<ZENBEZA.Utilities.FunctionType, ZENBEZA.Utilities.ZENBEZADevices ? > {
      {
        ZENBEZA.Utilities.FunctionType.None, 
        default
      }
      , {
        ZENBEZA.Utilities.FunctionType.Set, 
        ZENBEZA.Utilities.ZENBEZADevices.AreasDev
      }, {
        ZENBEZA.Utilities.FunctionType.Unset, 
        ZENBEZA.Utilities.ZENBEZADevices.AreasDev
      }, {
        ZENBEZA.Utilities.FunctionType.Shunt, 
        ZENBEZA.Utilities.ZENBEZADevices.AreasDev
      }, {
        ZENBEZA.Utilities.FunctionType.ProhibitUnset, 
        ZENBEZA.Utilities.ZENBEZADevices.AreasDev
      }, {
        ZENBEZA.Utilities.FunctionType.Partset, 
        ZENBEZA.Utilities.ZENBEZADevices.AreasDev
      }, {
        ZENBEZA.Utilities.FunctionType.SecondPartset, 
        ZENBEZA.Utilities.ZENBEZADevices.AreasDev
      }, {
        ZENBEZA.Utilities.FunctionType.DoorBell, 
        ZENBEZA.Utilities.ZENBEZADevices.AreasDev
      }, {
        ZENBEZA.Utilities.FunctionType.RasControl, 
        ZENBEZA.Utilities.ZENBEZADevices.RasDev
      }, {
        ZENBEZA.Utilities.FunctionType.UserGroupControl, 
        ZENBEZA.Utilities.ZENBEZADevices.UserGrpDev
      }, {
        ZENBEZA.Utilities.FunctionType.UGAreaAccess, 
        ZENBEZA.Utilities.ZENBEZADevices.UserGrpDev
      }, {
        ZENBEZA.Utilities.FunctionType.Trigger, 
        ZENBEZA.Utilities.ZENBEZADevices.TriggerDev
      }, {
        ZENBEZA.Utilities.FunctionType.DoorRTE, 
        ZENBEZA.Utilities.ZENBEZADevices.DoorDev
      }, {
        ZENBEZA.Utilities.FunctionType.DoorLS, 
        ZENBEZA.Utilities.ZENBEZADevices.DoorDev
      }, {
        ZENBEZA.Utilities.FunctionType.DoorUnlocked, 
        ZENBEZA.Utilities.ZENBEZADevices.DoorDev
      }, {
        ZENBEZA.Utilities.FunctionType.DGAccess, 
        ZENBEZA.Utilities.ZENBEZADevices.DoorGroupDev
      }
    };

  /// <summary>
  /// Holds one chosen function per device, for example Set for AreasDev, even though seven
  /// functions map to AreasDev in functionDevices.
  /// </summary>
  private static System.Collections.Generic.Dictionary<System.Nullable<ZENBEZA.Utilities.ZENBEZADevices>, System.Nullable<ZENBEZA.Utilities.FunctionType>> deviceFunctions
    = new System.Collections.Generic.Dictionary<ZENBEZA.Utilities.ZENBEZADevices ? , ZENBEZA.Utilities.FunctionType ? > {
      {
        ZENBEZA.Utilities.ZENBEZADevices.AreasDev, 
        ZENBEZA.Utilities.FunctionType.Set
      }, {
        ZENBEZA.Utilities.ZENBEZADevices.RasDev, 
        ZENBEZA.Utilities.FunctionType.RasControl
      }, {
        ZENBEZA.Utilities.ZENBEZADevices.UserGrpDev, 
        ZENBEZA.Utilities.FunctionType.UserGroupControl
      }, {
        ZENBEZA.Utilities.ZENBEZADevices.TriggerDev, 
        ZENBEZA.Utilities.FunctionType.Trigger
      }, {
        ZENBEZA.Utilities.ZENBEZADevices.DoorDev, 
        ZENBEZA.Utilities.FunctionType.DoorUnlocked
      }, {
        ZENBEZA.Utilities.ZENBEZADevices.DoorGroupDev, 
        ZENBEZA.Utilities.FunctionType.DGAccess
      }
    };

  public static System.Nullable<ZENBEZA.Utilities.ZENBEZADevices> GetDevice(ZENBEZA.Utilities.FunctionType function) {
    System.Nullable<ZENBEZA.Utilities.ZENBEZADevices> device;
    // TryGetValue leaves device null on a miss, so an unknown function returns null rather than
    // throwing.
    functionDevices.TryGetValue(function, out device);
    return device;
  }

  public static System.Collections.Generic.List<ZENBEZA.Utilities.FunctionType> GetFunctions(System.Nullable<ZENBEZA.Utilities.ZENBEZADevices> device) {
    // Scans the whole table with nullable equality, so passing null returns a list holding only
    // None, and a device with no entry gives an empty list.
    return global::System.Linq.Enumerable.ToList(global::System.Linq.Enumerable.Select(global::System.Linq.Enumerable.Where(functionDevices, pair => pair.Value == device), pair => pair.Key));
  }

  public static System.Nullable<ZENBEZA.Utilities.FunctionType> GetFunction(System.Nullable<ZENBEZA.Utilities.ZENBEZADevices> device) {
    System.Nullable<ZENBEZA.Utilities.FunctionType> function;
    // A null device is answered before the lookup, and a device absent from deviceFunctions also
    // comes back null.
    if (!device.HasValue) return null;
    deviceFunctions.TryGetValue(device, out function);
    return function;
  }

  public static bool UsesSecondaryDevice(ZENBEZA.Utilities.FunctionType function) {
    var device = GetDevice(function);
    // GetValueOrDefault turns null into the enum's default value, so the HasValue test keeps an
    // unmapped function from matching if UserGrpDev is that default. The result is true for
    // UserGroupControl and UGAreaAccess.
    return device.GetValueOrDefault() == ZENBEZA.Utilities.ZENBEZADevices.UserGrpDev & device.HasValue;
  }
}
