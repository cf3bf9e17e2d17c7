// Joined from EvteTix 012 (ContextMenuActions.cs) into the BraleNix family: the configuration tree's calendar editor
// action (ConfigService's SHOW_EXTERNAL_EDITOR case) over BraleNix's CalendarEventService.
using System.Data;
using System.Windows.Forms;
using Components.Api.Infrastructure;
using Components.Calendar.Scheduler;
using BraleNix.ConfigurationControl.ExternalCalendar;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl
{
  /// <summary>
  /// Opens the panel's scheduled events in a modal calendar editor and saves them when the dialog
  /// closes.
  /// </summary>
  public class ContextMenuActions
  {
    private readonly IDbCommand _dbCommand;
    private readonly IUdFailureLog _failureLog;
    private readonly bool _readOnlyMode;
    private readonly int _panelId;
    private readonly TypeMaker _typeMaker;

    public ContextMenuActions(IUdFailureLog failureLog, IDbCommand dbCommand, TypeMaker typeBuilder, int panelId, bool readOnly)
    {
      _failureLog = failureLog;
      _dbCommand = dbCommand;
      _typeMaker = typeBuilder;
      _panelId = panelId;
      _readOnlyMode = readOnly;
    }

    public void ShowExternalCalendarEditor()
    {
      IMINETECCalendarEvent events = new CalendarEventService(_failureLog, _panelId, _typeMaker, _dbCommand.Connection, _readOnlyMode);
      ICalendarComponent calendar = new CalendarSchedulerControl();
      calendar.Initialize(events, _readOnlyMode);
      ExternalCalendarForm EC =new ExternalCalendarForm();
      var _calendarSchedulerControl = (UserControl)calendar;
      _calendarSchedulerControl.Dock = DockStyle.Fill;
      EC.Controls.Add(_calendarSchedulerControl);
      EC.ShowDialog();
      // ShowDialog blocks until the form closes, so changes are committed only after editing ends
      // and never in read-only mode.
      if (!_readOnlyMode)
      {
        ((CalendarEventService)events).CommitChanges();
      }
    }

  }
}
