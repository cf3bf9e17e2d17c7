/*
 * Runs an inverted walk test and collects its results. Each OnData event from the controller is
 * stored by id and moves the progress on. On completion the entries are rendered into a report
 * document and saved. Progress goes to 1 when started and 2 while receiving, then follows the
 * entry count across 2 to 100. _invActive makes sure the report is requested from the controller
 * only once, and _hasData tells readers when the test has completed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using BraleNix.Utilities;
using BraleNix.Config;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed partial class ReportSource : ControlOperationBase<IControlInvertedWalktest, TestMode>
{
    /// <summary>
    /// 0 before start, 1 after StartReport was requested, 2 once the receiving state is entered.
    /// </summary>
    private int _invActive;

    private volatile bool _hasData;

    /// <summary>
    /// Keyed by result id, so a repeated id replaces its earlier entry.
    /// </summary>
    private readonly IDictionary<int, ResultEntry> _invertedWalktest = new Dictionary<int, ResultEntry>();

    /// <summary>
    /// Passes an empty related-system list to the base and registers the file handler that
    /// SaveDocument uses.
    /// </summary>
    internal ReportSource(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int theCommandIndex, TestMode isCommand,
        EventHandler<EventUdDeviceControlProgressChangedParameters> deviceControlProgressDelegate, EventHandler<EventUdDeviceLog> deviceLogDelegate, EventHandler<EventUdFileParameters> fileDelegate)
        : base(failureLog, activeSystem, theCommandIndex, isCommand, new int[0], deviceControlProgressDelegate, deviceLogDelegate, ControlFlags.System, ControlState.InvertedWalkTest)
    {
        SetFileHandler(fileDelegate);
    }

    internal bool IsReportReady()
    {
        return _hasData;
    }

    /// <summary>
    /// Writes one root element that holds each stored entry, in the dictionary's enumeration order.
    /// </summary>
    internal void WriteReport(XmlWriter writer)
    {
        writer.WriteStartDocument();
        writer.WriteStartElement(ResourceStrings.Get(366773339));
        foreach (ResultEntry entry in _invertedWalktest.Values)
        {
            entry.Write(writer);
        }
        writer.WriteEndElement();
        writer.WriteEndDocument();
    }

    protected override void AttachListeners(IControlInvertedWalktest controller)
    {
        base.AttachListeners(controller);
        controller.OnData += new OnInvertedWalkTestData(Report);
    }

    protected override void DetachListeners(IControlInvertedWalktest controller)
    {
        base.DetachListeners(controller);
        // Removing a new delegate instance works because delegates for the same method and target
        // compare equal.
        controller.OnData -= new OnInvertedWalkTestData(Report);
    }

    protected internal override void OnControlStateEnter(ControlState state)
    {
        switch (state)
        {
            case ControlState.InvertedWalkTestStarted:
                Update(1);

                // Only the first Started transition clears _hasData and requests the report.
                if (Interlocked.CompareExchange(ref _invActive, 1, 0) == 0)
                {
                    _hasData = false;
                    GetController().StartReport();
                }
                break;

            case ControlState.InvertedWalkTestReceiving:
                Thread.VolatileWrite(ref _invActive, 2);
                Update(2);
                break;

            case ControlState.InvertedWalkTestCompleted:
                _hasData = true;
                Update(100);

                // Complete runs before rendering. RenderReportBytes is given this source.
                Complete();
                var array = ReportExporter.RenderReportBytes(this);

                SaveDocument(array, UdPluginApi.ContentType.Text, UdPluginApi.DocumentType.CommandReport);
                NotifyView(ControlViewAction.Completed);
                break;
        }
    }

    protected internal override void OnControlStateExit(ControlState state)
    {
    }

    /// <summary>
    /// Scales index from the range 0..capacity onto startAt..endAt with integer division, then
    /// clamps it to both ends. Example: 64 of 128 on 2..100 gives 64*98/128 = 49, plus 2 = 51. Any
    /// index of 129 or more ends up at 100.
    /// </summary>
    private static int DistributeQuantum(int index, int capacity, int startAt, int endAt)
    {
        int val = (index * (endAt - startAt) / capacity) + startAt;
        if (val < startAt) { return startAt; }
        if (val > endAt) { return endAt; }
        return val;
    }

    private void Report(int id, bool passed, int seconds, string text)
    {
        _invertedWalktest[id] = new ResultEntry(id, passed, seconds, text);
        // Progress follows the number of distinct ids, with 128 treated as a full test.
        Update(DistributeQuantum(_invertedWalktest.Count, 128, 2, 100));
    }

    protected internal override string GetStatusText(TestMode command)
    {
        return ConfigValues.InvertedWalkTestText();
    }

    protected internal override string[] GetDescriptors(TestMode command)
    {
        return null;
    }

    protected internal override void BindActions(TestMode command)
    {
    }

    private sealed partial class ResultEntry
    {
        private readonly int id;
        private readonly bool passed;
        private readonly TimeSpan duration;
        private readonly string text;

        internal ResultEntry(int id, bool passed, int seconds, string text)
        {
            this.id = id;
            this.passed = passed;
            // Seconds are kept as a TimeSpan.
            this.duration = TimeSpan.FromSeconds(seconds);
            this.text = text;
        }
    }
}
