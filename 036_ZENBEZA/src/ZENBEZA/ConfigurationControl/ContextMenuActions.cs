/*
 * Carries out context-menu commands for one panel: opening the schedule calendar, clearing filters
 * from selected entities, and editing an external calendar. The constructor captures the failure
 * log, database command, type builder, panel id, property parser, extra editors, change callback
 * and read-only flag, and the actions build on these. Dialogs are shown modally, so each method
 * returns only after the user closes them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Components.Api.Infrastructure;
using Components.Calendar.Scheduler;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl.ExternalCalendar;
using ZENBEZA.Utilities;

namespace ZENBEZA.ConfigurationControl
{
    public class ContextMenuActions
    {
        private readonly IUdFailureLog _failureLog;
        private readonly IDbCommand _dbCommand;
        private readonly TypeMaker _typeBuilder;
        private readonly int _panelId;
        private readonly XmlPropertyParser _propParser;
        private readonly TypeEditorClass _extraEditors;
        private readonly Action<EventUdConfigurationChanged> _configurationChanged;
        private readonly bool _readOnly;

        public ContextMenuActions(
            IUdFailureLog failureLog, IDbCommand dbCommand, TypeMaker typeBuilder, int panelId,
            XmlPropertyParser propParser, TypeEditorClass extraEditors,
            Action<EventUdConfigurationChanged> configurationChanged,
            bool readOnly)
        {
            _failureLog = failureLog;
            _dbCommand = dbCommand;
            _typeBuilder = typeBuilder;
            _panelId = panelId;
            _propParser = propParser;
            _extraEditors = extraEditors;
            _configurationChanged = configurationChanged;
            _readOnly = readOnly;
        }

        public void ShowCalendar(int sheduleIndex)
        {
            var w = new ScheduleBuilder(_failureLog, _dbCommand, _typeBuilder, _panelId, _propParser, _extraEditors);
            // The builder's GetDailySchedule method is handed over as a callback, so the form
            // reads daily schedules through the same builder whose items it lists.
            var externalCalender = new ScheduleForm(w.GetItems(), sheduleIndex, w.GetDailySchedule) { StartPosition = FormStartPosition.CenterParent };
            externalCalender.ShowDialog();
        }

        public void CleanFilters(ICollection<int> indexList)
        {
            // Cancel returns before any database change; OK processes every index in the list.
            if (MessageBox.Show(null, @"Do you wish to remove filters from selected entities?", @"Confirm", MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0) == DialogResult.Cancel)
                return;

            var changedIndexList = new List<int>();
            foreach (var index in indexList)
            {
                changedIndexList.Add(index);
                // Placeholder {2} is the panel id and {1} the entity index. The matched row is
                // therefore this panel's AlarmInput equal to the index, and its filter indexes are
                // reset to -1 and OverrideActiveFilter to 0.
                var query = string.Format(@"update {0} set FilterIndex=-1,EventFilterIndex=-1,OverrideActiveFilter=0  where PanelID = {2} and AlarmInput = {1}",
                    CultureResources.GetString("SQL_FireTable"), index, _panelId);
                DBMgr.ModifyData(_dbCommand, query);
                // Inside the same loop, each index also has its Zone device row removed.
                DeviceSqlHelper.DeleteDeviceRow(_panelId, ZENBEZADevices.Zone, index, _dbCommand);
            }
            // One event is raised after the loop with a copy of all processed indexes, not one per
            // entity. An empty indexList still raises it with an empty list, and nothing is raised
            // when no callback was given.
            _configurationChanged?.Invoke(new EventUdConfigurationChanged(CultureResources.GetString("ConfigurationControl_Zones"), new List<int>(changedIndexList), 201, _panelId));
        }

        public void ShowExternalCalendarEditor()
        {
            IMINETECCalendarEvent iMINETECCalendarEvent = new CalendarEventGateway(_failureLog, _panelId, _typeBuilder, _dbCommand.Connection, _readOnly);
            var calendar = new CalendarSchedulerControl();
            ((ICalendarComponent)calendar).Initialize(iMINETECCalendarEvent, _readOnly);
            var calendarForm = new ExternalCalendarForm();
            var cal = (UserControl)calendar;
            cal.Dock = DockStyle.Fill;
            calendarForm.Controls.Add(cal);
            calendarForm.ShowDialog();
            // Because the form is modal, changes are saved only after it closes, and only when the
            // editor is not read-only. The cast holds because the gateway was created as a
            // CalendarEventGateway above.
            if (!_readOnly)
                ((CalendarEventGateway)iMINETECCalendarEvent).SaveChanges();

        }
    }
}
