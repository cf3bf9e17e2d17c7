/// <summary>
/// Holds a start and end hour and minute with an enabled flag.
/// </summary>
sealed class RangeSettings
{
  public int StartHour;
  public int StartMinute;
  public int EndHour;
  public int EndMinute;
  public bool IsEnabled;
}
