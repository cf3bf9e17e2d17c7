/// <summary>
/// Device status interface
/// </summary>
internal interface IDeviceStatus
{
  /// <summary>
  /// Reports whether the device can accept work.
  /// </summary>
  bool IsReady();

  object GetState();

  void Reset();
}
