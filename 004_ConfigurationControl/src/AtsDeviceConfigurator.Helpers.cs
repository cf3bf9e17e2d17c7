// The configurator's private helpers that its file calls but lacks (AtsDeviceConfigurator.cs: card check, schedule
// range partners, sub-device page refresh, linked-device deletion, address normalisation); written from their call sites.
using System;
using System.Data;
using BraleNix.Utilities;
using ZalvaRel.Extensions;

internal sealed partial class AtsDeviceConfigurator
{
  /// <summary>
  /// A card byte that holds no data: a card of such bytes only is stored as an empty string.
  /// </summary>
  private static bool IsEmptyCardByte(byte value)
  {
    return value == 0;
  }

  /// <summary>
  /// The end a schedule range takes when its start is edited: it moves up to the new start when the start passes it.
  /// </summary>
  private static int GetRangeStart(RangeState<int> range)
  {
    return Math.Max(range.GetUpper(), range.GetCurrent());
  }

  /// <summary>
  /// The end a schedule range keeps when its start is edited within it.
  /// </summary>
  private static int GetRangeEnd(RangeState<int> range)
  {
    return range.GetUpper();
  }

  /// <summary>
  /// The start a schedule range takes when its end is edited: it moves down to the new end when the end passes it.
  /// </summary>
  private static int GetRangeLimit(RangeState<int> range)
  {
    return Math.Min(range.GetLower(), range.GetCurrent());
  }

  /// <summary>
  /// Refreshes the controller of a saved sub-device page: the same controller statement as UpdateControllerRecord,
  /// run on the command the page was saved with.
  /// </summary>
  private static void RefreshSubDevice(IDbCommand command, int controllerId)
  {
    command.Parameters.Clear();
    command.CommandText = StringTable.Get(-1942052241);
    command.AddParameter(StringTable.Get(-1942052316), DbType.Int32).Value = controllerId;
    command.ExecuteNonQuery();
    command.Parameters.Clear();
  }

  /// <summary>
  /// Device types linked to a controller (doors and lifts): deleting them with a controller removes its linked devices.
  /// </summary>
  private static bool IsLinkedDeviceType(ATSDevices deviceType)
  {
    return deviceType == DoorDevice || deviceType == LiftDevice;
  }

  /// <summary>
  /// Address mode 1 keeps a fixed address; an empty mode is 2 (AfterPropertyChanged), which assigns one.
  /// </summary>
  private static bool UsesFixedAddress(int mode)
  {
    return mode == 1;
  }
}
