/*
 * Follows an inverted walk test through control-state notifications. On the first start it clears
 * the completed flag and asks the device for the report. Records arriving through OnData are
 * stored by number and drive progress. On completion it marks the report ready, builds an XML
 * report and sends it as a file. The records dictionary is filled by the data handler and read by
 * WriteReport.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZENBEZA.Utilities;

sealed partial class InvertedWalkTestControl : IndexedProgressControl<IControlInvertedWalktest, DeviceTestKind2>
{
    /// <summary>
    /// Keyed by record number, so a repeated number replaces the earlier entry and does not raise
    /// the count used for progress.
    /// </summary>
    private readonly IDictionary<int, ReportEntry> records = new Dictionary<int, ReportEntry>();
    /// <summary>
    /// Volatile because IsReportReady may read it from another thread than the state handler.
    /// </summary>
    private volatile bool completed;
    /// <summary>
    /// 0 before start, 1 after the first start notification, 2 after stop.
    /// </summary>
    private int state;

    #region Protected

    /// <summary>
    /// Uses an empty area list and ControlState.Mask; passedRecords receives the finished report
    /// file.
    /// </summary>
    internal InvertedWalkTestControl(IUdFailureLog failureLog, IActiveSystemControl enginesModel
        , int index, DeviceTestKind2 command, EventHandler<EventUdDeviceControlProgressChangedParameters> progress
        , EventHandler<EventUdDeviceLog> deviceLog, EventHandler<EventUdFileParameters> passedRecords)
        : base(failureLog, enginesModel, index, command, new int[0], progress, deviceLog, ControlMode.Indexed, ControlState.Mask)
    {
        SetFileHandler(passedRecords);
    }

    internal bool IsReportReady()
    {
        return completed;
    }

    /// <summary>
    /// Writes one root element, and each ReportEntry writes its own child element inside it.
    /// </summary>
    internal void WriteReport(XmlWriter writer)
    {
        writer.WriteStartDocument();
        writer.WriteStartElement(ResourceDecoder.GetString(1698626950));
        foreach (var record in records.Values)
        {
            record.SetXmlRecord(writer);
        }
        writer.WriteEndElement();
        writer.WriteEndDocument();
    }

    /// <summary>
    /// The base runs first, then the record handler is attached; detaching mirrors this.
    /// </summary>
    protected override void OnControlAttached(IControlInvertedWalktest control)
    {
        base.OnControlAttached(control);
        control.OnData += OnRecordReceived;
    }

    protected override void OnControlDetached(IControlInvertedWalktest control)
    {
        base.OnControlDetached(control);
        control.OnData -= OnRecordReceived;
    }

    protected internal override void OnControlState(ControlState controlState)
    {
        switch (controlState)
        {
            case ControlState.InvertedWalkTestStart:
                LogProgress(1);
                // The compare-and-swap from 0 to 1 lets only the first start notification reset
                // the flag and request the report.
                if (Interlocked.CompareExchange(ref state, 1, 0) == 0)
                {
                    completed = false;
                    GetControl().StartReport();
                }
                break;
            case ControlState.InvertedWalkTestStop:
                Thread.VolatileWrite(ref state, 2);
                LogProgress(2);
                break;
            case ControlState.InvertedWalkTestComplete:
                completed = true;
                LogProgress(100);
                CompleteOperation();
                byte[] report = DeviceTestReporter.CreateReport(this);
                SendFile(report, ContentType.Xml, DocumentType.InvertedWalkTestReport);
                ReportViewChange(ControlViewAction.Completed);
                break;
        }
    }

    protected internal override void OnControlStateFailed(ControlState controlState)
    {
    }

    protected internal override string GetDescription(DeviceTestKind2 command)
    {
        return LocalizedStrings.GetResourceText090();
    }

    protected internal override string[] GetArguments(DeviceTestKind2 command)
    {
        return null;
    }

    protected internal override void BindActions(DeviceTestKind2 command)
    {
    }

    #endregion Protected

    #region Private

    /// <summary>
    /// Maps value linearly from 0..total onto minimum..maximum and clamps the result. For example,
    /// Scale(64, 128, 2, 100) = 64*98/128 + 2 = 51, and any count above 128 gives 100.
    /// </summary>
    private static int Scale(int value, int total, int minimum, int maximum)
    {
        int result = value * (maximum - minimum) / total + minimum;
        if (result < minimum)
            return minimum;
        if (result > maximum)
            return maximum;
        return result;
    }

    private void OnRecordReceived(int number, bool passed, int seconds, string caption)
    {
        records[number] = new ReportEntry(number, passed, seconds, caption);
        // Progress assumes 128 records for a full test and starts at 2, just above the start and
        // stop markers.
        LogProgress(Scale(records.Count, 128, 2, 100));
    }

    #endregion Private

    private sealed partial class ReportEntry
    {
        private readonly int number;
        private readonly bool passed;
        private readonly TimeSpan duration;
        private readonly string caption;

        internal ReportEntry(int number, bool passed, int seconds, string caption)
        {
            this.number = number;
            this.passed = passed;
            // The seconds are stored as a TimeSpan for the report.
            this.duration = TimeSpan.FromSeconds(seconds);
            this.caption = caption;
        }
    }
}
