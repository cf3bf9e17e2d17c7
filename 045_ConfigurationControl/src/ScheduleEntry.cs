/*
 * Holds one schedule entry's fields behind get and set methods and renders them as text. ToString
 * and both Build methods split the start, a count of minutes, into hours and minutes and format
 * them with StringTable patterns. The detail and short texts add notes only when the entry is
 * active, and the recurrence only when it repeats. Clone copies every field into a new entry.
 */
using System;
using System.Text;

using IXRIREL.Config;

sealed class ScheduleEntry : ICloneable
{
  private string _title;
  /// <summary>
  /// Start time as total minutes. Displays use /60 for the hour and %60 for the minute; for
  /// example, 605 gives 10 and 5.
  /// </summary>
  private int _startMinutes;
  private string _room;
  private bool _isRepeating;
  private string _recurrence;
  private DayOfWeek _day;
  private string _notes;
  private bool _isActive;

  public string GetTitle()
  {
    return _title;
  }

  public void SetTitle(string title)
  {
    _title = title;
  }

  public int GetStartMinutes()
  {
    return _startMinutes;
  }

  public void SetStartMinutes(int startMinutes)
  {
    _startMinutes = startMinutes;
  }

  public string GetRoom()
  {
    return _room;
  }

  public void SetRoom(string room)
  {
    _room = room;
  }

  public bool GetIsRepeating()
  {
    return _isRepeating;
  }

  public void SetIsRepeating(bool isRepeating)
  {
    _isRepeating = isRepeating;
  }

  public string GetRecurrence()
  {
    return _recurrence;
  }

  public void SetRecurrence(string recurrence)
  {
    _recurrence = recurrence;
  }

  public DayOfWeek GetDay()
  {
    return _day;
  }

  public void SetDay(DayOfWeek day)
  {
    _day = day;
  }

  public string GetNotes()
  {
    return _notes;
  }

  public void SetNotes(string notes)
  {
    _notes = notes;
  }

  public bool GetIsActive()
  {
    return _isActive;
  }

  public void SetIsActive(bool isActive)
  {
    _isActive = isActive;
  }

  public override string ToString()
  {
    // For example, a start of 75 formats as hour 1 and minute 15, placed after the title and
    // followed by the room.
    return string.Format(StringTable.qj(-877442564), GetTitle(), GetStartMinutes() / 60, GetStartMinutes() % 60, GetRoom());
  }

  public string BuildDetailText()
  {
    StringBuilder text = new StringBuilder();
    // Each line pairs a caption looked up through CultureResources with its value, and the same
    // line pattern is reused for title, room, notes and recurrence.
    text.AppendFormat(StringTable.qj(-877442658), CultureResources.GetString(StringTable.qj(-877442642)), GetTitle());
    text.AppendFormat(StringTable.qj(-877442653), CultureResources.GetString(StringTable.qj(-877442743)),
                      GetStartMinutes() / 60, GetStartMinutes() % 60);
    text.AppendFormat(StringTable.qj(-877442658), CultureResources.GetString(StringTable.qj(-877442727)), GetRoom());
    // Notes appear only for active entries and the recurrence only for repeating ones; the short
    // text applies the same rules.
    if (GetIsActive())
      text.AppendFormat(StringTable.qj(-877442658), CultureResources.GetString(StringTable.qj(-877442717)), GetNotes());
    if (GetIsRepeating())
      text.AppendFormat(StringTable.qj(-877442658), CultureResources.GetString(StringTable.qj(-877442703)), GetRecurrence());
    return text.ToString();
  }

  public string BuildShortText()
  {
    StringBuilder text = new StringBuilder();
    // The short text opens with time and title and no caption lookup, then adds the room with its
    // caption.
    text.AppendFormat(StringTable.qj(-877442815), GetStartMinutes() / 60, GetStartMinutes() % 60, GetTitle());
    text.AppendFormat(StringTable.qj(-877442658), CultureResources.GetString(StringTable.qj(-877442727)), GetRoom());
    if (GetIsActive())
      text.AppendFormat(StringTable.qj(-877442658), CultureResources.GetString(StringTable.qj(-877442717)), GetNotes());
    if (GetIsRepeating())
      text.AppendFormat(StringTable.qj(-877442658), CultureResources.GetString(StringTable.qj(-877442703)), GetRecurrence());
    return text.ToString();
  }

  /// <summary>
  /// Start minutes and day are copied along with the other fields.
  /// </summary>
  public object Clone()
  {
    // Each field is set on a fresh entry, so later setter calls on the copy leave this instance
    // unchanged.
    ScheduleEntry copy = new ScheduleEntry();
    copy.SetIsRepeating(GetIsRepeating());
    copy.SetIsActive(GetIsActive());
    copy.SetNotes(GetNotes());
    copy.SetRecurrence(GetRecurrence());
    copy.SetRoom(GetRoom());
    copy.SetTitle(GetTitle());
    copy.SetStartMinutes(GetStartMinutes());
    copy.SetDay(GetDay());
    return copy;
  }
}
