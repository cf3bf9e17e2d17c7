/*
 * Runs an inverted walk test and turns its results into an XML report that is sent as a file.
 * Device data arrives through OnData, and AddRow stores it as one row per area id and turns the
 * row count into progress. OnStateEntered drives the run: the starting state asks the device to
 * start the report once, and the running state records that. The done state marks the test
 * finished, closes the control, builds the report bytes through ReportBuilder and sends them with
 * a ShowResult notification. WriteReport writes the stored rows under a single root element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UdPluginApi.Data;
using ZalvaRel;
using IXRIREL.Utilities;
using System.Threading;
using System.Xml;
using UdPluginApi;
namespace IXRIREL.CommandControl
{
    internal sealed partial class InvertedWalkTest : IteratedControl<IControlInvertedWalktest, InvertedWalkTestArgs>
    {
        /// <summary>
        /// Keyed by area id, so later data for the same area replaces its row instead of adding
        /// another.
        /// </summary>
        private readonly IDictionary<int, ReportRow> rows = new Dictionary<int, ReportRow>();
        /// <summary>
        /// 0 before the report is started, 1 after StartReport was requested, 2 once the test is
        /// running.
        /// </summary>
        private int reportState;
        /// <summary>
        /// Volatile so HasFinished reads the latest value OnStateEntered wrote.
        /// </summary>
        private volatile bool finished;
        internal InvertedWalkTest(UdPluginApi.Utilities.IUdFailureLog failureLog, IXRIREL.Utilities.IActiveSystemControl systemControl, int controlId, InvertedWalkTestArgs args, System.EventHandler<UdPluginApi.Events.EventUdDeviceControlProgressChangedParameters> progressHandler, System.EventHandler<UdPluginApi.Events.EventUdDeviceLog> logHandler, System.EventHandler<UdPluginApi.Events.EventUdFileParameters> fileHandler) : base(failureLog, systemControl, controlId, args, new int[0], progressHandler, logHandler, ControlMode2.Report, ControlState.InvertedWalkTest)
        {
            this.SetFileHandler(fileHandler);
        }

        internal bool HasFinished()
        {
            return finished;
        }

        internal void WriteReport(XmlWriter writer)
        {
            ICollection<ReportRow> reportRows = this.rows.Values;
            writer.WriteStartDocument();
            writer.WriteStartElement(ManifestStringTable.ResolveString(-1378802469));
            foreach (var row in reportRows)
            {
                row.Write(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        protected override void Subscribe(IControlInvertedWalktest control)
        {
            base.Subscribe(control);
            control.OnData += new IXRIREL.Utilities.OnInvertedWalkTestData(this.AddRow);
        }

        protected override void Unsubscribe(IControlInvertedWalktest control)
        {
            base.Unsubscribe(control);
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler added in Subscribe.
            control.OnData -= new IXRIREL.Utilities.OnInvertedWalkTestData(this.AddRow);
        }

        protected internal override void OnStateEntered(IXRIREL.Utilities.ControlState newState)
        {
            switch (newState)
            {
                case ControlState.InvertedWalkTestStarting:
                    this.DoProgress(1);
                    // Only the first entry into the starting state calls StartReport; once
                    // reportState is 1 or 2, later entries only report progress.
                    if (System.Threading.Interlocked.CompareExchange(ref this.reportState, 1, 0) == 0)
                    {
                        this.finished = false;
                        this.GetDevice().StartReport();
                    }
                    break;
                case ControlState.InvertedWalkTestRunning:
                    System.Threading.Thread.VolatileWrite(ref this.reportState, 2);
                    this.DoProgress(2);
                    break;
                case ControlState.InvertedWalkTestDone:
                    this.finished = true;
                    this.DoProgress(100);
                    UnsafeClose();
                    // Built after finished is set and the control is closed, from the rows
                    // gathered so far.
                    byte[] report = ReportBuilder.GetReportXml(this);
                    SendFile(report, ContentType.Xml, DocumentType.InvertedWalkTest);
                    NotifyView(ControlViewAction.ShowResult);
                    break;
                default:
                    break;
            }
        }

        protected internal override void OnStateConfirmed(IXRIREL.Utilities.ControlState oldState)
        {
            switch (oldState)
            {
                case ControlState.InvertedWalkTestStarting:
                case ControlState.InvertedWalkTestRunning:
                case ControlState.InvertedWalkTestDone:
                default:
                    break;
            }
        }

        private static int Scale(int value, int total, int minimum, int maximum)
        {
            // Integer arithmetic truncates, and total must not be zero. With total 128, minimum 2
            // and maximum 100: 1 row gives 98/128 = 0, so 2; 64 rows give 6272/128 = 49, so 51;
            // 200 rows give 153 + 2 = 155, clamped to 100.
            int scaled = (value * (maximum - minimum) / total) + minimum;
            if (scaled < minimum)
            {
                return minimum;
            }
            else
                if (scaled > maximum)
            {
                return maximum;
            }
            return scaled;
        }

        private void AddRow(int areaId, bool passed, int seconds, string text)
        {
            this.rows[areaId] = new ReportRow(areaId, passed, seconds, text);
            // Progress counts distinct areas against a fixed total of 128, spread over the range 2
            // to 100.
            this.DoProgress(Scale(this.rows.Count, 128, 2, 100));
        }

        protected internal override string GetLabel(InvertedWalkTestArgs args)
        {
            return UiResources.ResourceText57();
        }

        protected internal override string[] GetStatusKeys(InvertedWalkTestArgs args)
        {
            return null;
        }

        protected internal override void BindHandler(InvertedWalkTestArgs args)
        {
        }

        private sealed partial class ReportRow
        {
            private readonly bool passed;
            private readonly TimeSpan duration;
            private readonly string text;
            private readonly int areaId;
            internal ReportRow(int areaId, bool passed, int seconds, string text)
            {
                this.areaId = areaId;
                this.passed = passed;
                // The seconds are stored as a TimeSpan.
                this.duration = System.TimeSpan.FromSeconds(seconds);
                this.text = text;
            }
        }
    }
}
