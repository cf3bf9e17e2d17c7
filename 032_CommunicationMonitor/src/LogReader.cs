/*
 * Copies new failure log entries from a reader into a list view, newest at the top. Update asks
 * for a window of the latest entries big enough to cover everything since the last shown ID, drops
 * the ones already shown, and marshals the rest onto the view's UI thread. A monitor lock stops
 * overlapping updates: a call that finds it held returns without doing anything, and IsLocked lets
 * callers see that an update is running. lastDebugLogId holds the newest ID already shown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RalroLin;
using RalroLin.Api;

namespace CommunicationMonitor
{
    internal class LogReader
    {
        private const long BasisSize = 100;
        private const long MaxLogCount = 1000;

        private readonly object cs;
        private readonly IFailureLogReader failureLogReader;
        private readonly ListView logView;
        private long lastDebugLogId;

        internal LogReader(IFailureLogReader failureLogReader, ListView logView)
        {
            cs = new object();
            this.failureLogReader = failureLogReader;
            this.logView = logView;
        }

        /// <summary>
        /// Returns true when another thread holds the lock. When the lock is free, the probe takes
        /// it and releases it at once, so the answer may already be out of date when the caller
        /// uses it.
        /// </summary>
        internal bool IsLocked()
        {
            var lockTaken = false;
            try
            {
                Monitor.TryEnter(cs, ref lockTaken);
                return !lockTaken;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(cs);
            }
        }

        /// <summary>
        /// If an update is already running, this call skips rather than waits, so calls never queue
        /// up behind each other.
        /// </summary>
        internal void Update()
        {
            var lockTaken = false;
            try
            {
                Monitor.TryEnter(cs, ref lockTaken);

                if (lockTaken)
                    ProcessUpdate();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(cs);
            }
        }

        private void ProcessUpdate()
        {
            var lastLogId = failureLogReader.GetLastLogID();

            // A last ID below the stored one gives nothing, and the stored ID stays unchanged.
            if (lastLogId < lastDebugLogId)
                return;

            // Asks for the gap plus a margin of 100, capped at 1000. With lastDebugLogId 500 and
            // lastLogId 530 it asks for 130 entries; a gap of 5000 still asks for only 1000.
            var lastLogIdDelta = lastLogId - lastDebugLogId + BasisSize;

            var fromLogs = failureLogReader.GetLastLogs((int) Math.Min(MaxLogCount, lastLogIdDelta)).ToList();
            // Walks back from the end, removing entries whose ID is not above lastDebugLogId, and
            // stops at the first newer one. This relies on index 0 being the newest entry.
            for (var i = fromLogs.Count - 1; i >= 0; i--)
            {
                if (fromLogs[i].Item1 > lastDebugLogId)
                    break;
                fromLogs.RemoveAt(i);
            }

            var action = new Action<Tuple<long, DateTime, SessionType, string>[]>(UpdateView);
            if (fromLogs.Any())
            {
                // Invoke blocks until the UI thread has inserted the rows. Only after that does
                // the stored ID move forward to the first, newest entry.
                logView.Invoke(action, new object[] { fromLogs.ToArray() });
                lastDebugLogId = fromLogs[0].Item1;
            }
        }

        private void UpdateView(Tuple<long, DateTime, SessionType, string>[] items)
        {
            logView.BeginUpdate();

            // Inserts from the last item to the first, each at index 0, so the first array item
            // ends up on top. After each insert the view is trimmed from the bottom to 2000 rows.
            for (var i = items.Length - 1; i >= 0; i--)
            {
                var item = items[i];
                var listItem = new ListViewItem(new[]
                {
                    item.Item1.ToString(), item.Item2.ToString("F"), item.Item3.ToString(), item.Item4
                });
                listItem.Tag = item;
                logView.Items.Insert(0, listItem);

                while (logView.Items.Count > 2000)
                {
                    logView.Items.RemoveAt(logView.Items.Count - 1);
                }
            }

            logView.EndUpdate();
        }
    }
}
