/*
 * Declares what a panel connection offers its callers and the parts it works with. A connection
 * runs device commands, typed get and set operations, live event listening and area control.
 * Separate interfaces describe an observer of panel status, a grid of status rows and columns, and
 * a formatter for stored values.
 */
using System;
using System.Collections.Generic;

namespace Classic.Utilities
{
    public interface IPanelConnection
    {
        IFlagsUpdater CreateFlagsUpdater();
        /// <summary>
        /// Returns nothing, so any results come back through the info callback as a number and
        /// text, and exceptions through warn.
        /// </summary>
        void PerformOperation(ATSDevices deviceType, int commandId, int[] deviceList, Action<int, string> info, Action<Exception> warn, object[] args);

        bool PerformSetOperation(SetOperation operation, object value);
        object PerformGetOperation(GetOperation operation);

        void AddLiveEventListener(ILiveEventListener liveEvent);
        void SetLiveEventLog(bool enabled);

        /// <summary>
        /// The type argument picks the control to begin and must implement IPanelControl. Because
        /// areas is a params array, callers may pass no areas at all.
        /// </summary>
        T BeginControl<T>(params int[] areas) where T : IPanelControl;
    }

    public interface IPanelStatusObserver
    {
        void Warn(Exception warning);
        bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details);
    }

    public interface IStatusControl
    {
        void InitControl(bool verticalNames);
        void AddTextColumn(string header, string id);
        void AddStatusColumn(string header, string id);
        void UpdateStatuses(int rowIndex, IDictionary<string, bool> statuses);
        void SetStatusImages(System.Drawing.Image positive, System.Drawing.Image negative, System.Drawing.Image neutral);
        void AddImageRow(string name, int id);
        void SetRowsToDisable(int[] ids);
        void SetContextMenu(System.Windows.Forms.ContextMenuStrip menu);
        void AddTextRow(int rowId, object[] texts);
        void AssignDataSource(System.Collections.IList dataSrc);
        int[] GetSelectedRows();
        void SetColumnsOrderList(List<ColumnOrder> order);
        List<ColumnOrder> GetColumnsOrder();
        void CleanUp();
        void SetEnabled(bool enable);
    }

    public interface IValueTranslator
    {
        string FormatValue(string format, string value);
    }

}
