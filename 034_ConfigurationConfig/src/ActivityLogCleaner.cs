/*
 * Runs a one-shot cleanup of the actlog table on its own thread. It collects the ids of rows older
 * than a cutoff fixed at construction, passes each of those rows to an IActivityLogger made by the
 * supplied factory, then deletes rows older than that cutoff. Callers register listeners, call
 * Start once and may call Cancel. The worker reports status text, progress percentages and a final
 * exception-or-null to those listeners. One int status, changed through Interlocked, coordinates
 * Start, Cancel and the worker's checks, and all three phases share one connection that is
 * disposed when the worker ends.
 */
using UdPluginApi.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Data;
using RalroLin.Api;
using IActivityLogger = RalroLin.IActivityLogger;
using ZalvaRel.Extensions;

internal sealed class ActivityLogCleaner : IDisposable
{

    private readonly IUdFailureLog log;

    private readonly IDbConnection dbConnection;

    private readonly Func<DateTime, IActivityLogger> activityEventWriterFactory;

    /// <summary>
    /// Cutoff in UTC: rows whose event_date is strictly earlier are selected, exported and deleted.
    /// </summary>
    private readonly DateTime thresholdTimeStamp;

    private readonly Thread workerThread;

    /// <summary>
    /// Ids collected by readLogIds in event_date order; filled only on the worker thread, and its
    /// count decides whether the export and delete phases run.
    /// </summary>
    private readonly List<long> logIds;

    /// <summary>
    /// Lifecycle flag, accessed only through Interlocked and VolatileRead: 0 before Start, 1 once
    /// started, 2 after Cancel. Nothing resets it, so after a normal finish it stays 1.
    /// </summary>
    private int status;

    /// <summary>
    /// Each listener chain is replaced whole by the compare-exchange loops below and read once into
    /// a local before it is invoked.
    /// </summary>
    private Action<string> statusChanged;

    private Action<int> progressChanged;

    private Action<Exception> operationException;


    internal ActivityLogCleaner(IDbConnection dbConnection, IUdFailureLog log, int daysToKeep, Func<DateTime, IActivityLogger> activityEventWriterFactory)
    {
        this.dbConnection = dbConnection;
        this.log = log;

        this.activityEventWriterFactory = activityEventWriterFactory;

        // Example: daysToKeep 30 at local noon gives local noon thirty days earlier, converted to
        // UTC for the query parameter; a negative value moves the cutoff into the future.
        DateTime threshold = DateTime.Now;
        threshold = threshold.AddDays(-daysToKeep);
        thresholdTimeStamp = threshold.ToUniversalTime();

        // The thread is only created here and Start runs it. Because IsBackground is left false,
        // it keeps the process alive until the work ends.
        workerThread = new Thread(workerMethod);
        logIds = new List<long>();
    }

    /// <summary>
    /// Explicit implementation that only disposes the connection; it neither stops nor waits for
    /// the worker.
    /// </summary>
    void IDisposable.Dispose()
    {
        dbConnection.Dispose();
    }

    /// <summary>
    /// Adds a status-text listener without a lock: it combines with the chain it read and retries
    /// if another thread swapped the field in the meantime, so concurrent adds are not lost.
    /// </summary>
    internal void AddErrorListener(Action<string> action)
    {
        Action<string> current = statusChanged;
        Action<string> previous;
        do
        {
            previous = current;
            Action<string> combined = (Action<string>)Delegate.Combine(previous, action);
            current = Interlocked.CompareExchange(ref statusChanged, combined, previous);
        }
        while (current != previous);
    }


    /// <summary>
    /// Same retry pattern for removal; removing a delegate that is not in the chain leaves the
    /// chain unchanged.
    /// </summary>
    internal void RemoveErrorListener(Action<string> action)
    {
        Action<string> current = statusChanged;
        Action<string> previous;
        do
        {
            previous = current;
            Action<string> reduced = (Action<string>)Delegate.Remove(previous, action);
            current = Interlocked.CompareExchange(ref statusChanged, reduced, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Overload of the same name for progress listeners, which receive percentages from 0 to 100.
    /// </summary>
    internal void AddErrorListener(Action<int> action)
    {
        Action<int> current = progressChanged;
        Action<int> previous;
        do
        {
            previous = current;
            Action<int> combined = (Action<int>)Delegate.Combine(previous, action);
            current = Interlocked.CompareExchange(ref progressChanged, combined, previous);
        }
        while (current != previous);
    }


    internal void RemoveErrorListener(Action<int> action)
    {
        Action<int> current = progressChanged;
        Action<int> previous;
        do
        {
            previous = current;
            Action<int> reduced = (Action<int>)Delegate.Remove(previous, action);
            current = Interlocked.CompareExchange(ref progressChanged, reduced, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Overload for completion listeners: they get the exception that ended the run, or null after
    /// a successful run.
    /// </summary>
    internal void AddErrorListener(Action<Exception> action)
    {
        Action<Exception> current = operationException;
        Action<Exception> previous;
        do
        {
            previous = current;
            Action<Exception> combined = (Action<Exception>)Delegate.Combine(previous, action);
            current = Interlocked.CompareExchange(ref operationException, combined, previous);
        }
        while (current != previous);
    }


    internal void RemoveErrorListener(Action<Exception> action)
    {
        Action<Exception> current = operationException;
        Action<Exception> previous;
        do
        {
            previous = current;
            Action<Exception> reduced = (Action<Exception>)Delegate.Remove(previous, action);
            current = Interlocked.CompareExchange(ref operationException, reduced, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Only the first call moves status from 0 to 1 and starts the thread. Any later call throws,
    /// including after Cancel, so an instance runs once.
    /// </summary>
    internal void Start()
    {
        if (Interlocked.CompareExchange(ref status, 1, 0) != 0)
        {
            throw new InvalidOperationException();
        }

        workerThread.Start();
    }

    /// <summary>
    /// Moves status from 1 to 2 and disposes the connection so database work on it stops; the
    /// worker sees status 2 at its next check. A repeat call, or a call after a finished run, just
    /// disposes again; a call before Start throws.
    /// </summary>
    internal void Cancel()
    {
        int old = Interlocked.CompareExchange(ref status, 2, 1);

        if (old == 1 || old == 2)
        {
            dbConnection.Dispose();
        }
        else
        {
            throw new InvalidOperationException();
        }
    }


    /// <summary>
    /// VolatileRead makes the worker see a Cancel made on another thread instead of a cached value.
    /// </summary>
    private bool isRunning()
    {
        return Thread.VolatileRead(ref status) == 1;
    }


    private bool isCanceled()
    {
        return Thread.VolatileRead(ref status) == 2;
    }



    /// <summary>
    /// Invokes progress listeners on the worker thread. The field is copied to a local so a
    /// concurrent remove cannot null it between the test and the call. A throwing listener is
    /// logged when log.LogOn is set and then swallowed, so the run continues.
    /// </summary>
    private void reportProgreass(int progressPercentages)
    {
        Action<int> progressChanged = this.progressChanged;

        if (progressChanged != null)
        {
            try
            {
                progressChanged(progressPercentages);
            }
            catch (Exception x)
            {
                if (log.LogOn)
                {
                    log.Write(String.Format("JobActivityCleanup.reportProgressChanged() - Warning: Exception while progress changed: \r\n{0}\r\n  Exception: {1}", progressPercentages, x));
                }
            }
        }
    }

    /// <summary>
    /// Same guarded call for status text; the worker passes an empty string when it finishes.
    /// </summary>
    private void reportStatus(string status)
    {
        Action<string> statusChanged = this.statusChanged;

        if (statusChanged != null)
        {
            try
            {
                statusChanged(status);
            }
            catch (Exception x)
            {
                if (log.LogOn)
                {
                    log.Write(String.Format("JobActivityCleanup.reportStatusChanged() - Warning: Exception while status changed: \r\n{0}\r\n  Exception: {1}", status, x));
                }
            }
        }
    }

    /// <summary>
    /// Same guard for the completion callback, which workerMethod calls once per run.
    /// </summary>
    private void reportException(Exception exception)
    {
        Action<Exception> operationException = this.operationException;
        if (operationException != null)
        {
            try
            {
                operationException(exception);
            }
            catch (Exception x)
            {
                if (log.LogOn)
                {
                    log.Write(String.Format("JobActivityCleanup.reportOperationException() - Warning: Exception while error raised: \r\n{0}\r\n  Exception: {1}", exception, x));
                }
            }
        }
    }


    /// <summary>
    /// Each phase checks for cancel before the next one runs, so a cancel never reaches the delete;
    /// a cancel found there is reported as an OperationCanceledException.
    /// Progress runs 0, 20, then 20 to 80 while exporting, then 80, then 100.
    /// </summary>
    private void workerMethod()
    {
        // These flag checks, together with the isRunning checks inside each phase, let a cancel
        // stop work early; the throw routes it to the catch.
        try
        {
            if (isCanceled())
            {
                throw new OperationCanceledException();
            }

            reportProgreass(0);

            readLogIds();

            if (isCanceled())
            {
                throw new OperationCanceledException();
            }

            reportProgreass(20);

            processSelectedRowIds();

            if (isCanceled())
            {
                throw new OperationCanceledException();
            }

            reportProgreass(80);

            deleteSelectedRowIds();

            if (isCanceled())
            {
                throw new OperationCanceledException();
            }

            reportProgreass(100);
            reportStatus(String.Empty);
            // Null tells completion listeners that the run succeeded.
            reportException(null);
        }
        catch (Exception exception)
        {
            // Any failure, including the OperationCanceledException thrown above, goes to the
            // listeners instead of escaping the thread.
            reportException(exception);
        }
        finally
        {
            // The connection is disposed on every path, so an instance cannot be reused.
            dbConnection.Dispose();
        }
    }


    private void readLogIds()
    {
        reportStatus(ConfigurationConfig.Properties.Resources.ReadingActivityLogToClean);

        using (IDbCommand selectCommand = dbConnection.CreateCommand())
        {
            // ORDER BY event_date keeps the ids oldest first, which is also the order the export
            // writes them in.
            selectCommand.CommandText = "SELECT log_Id FROM actlog WHERE event_date < ? ORDER BY event_date ";
            IDbDataParameter paramCutDatum = selectCommand.AddParameter("?", DbType.DateTime);

            paramCutDatum.Value = thresholdTimeStamp;

            selectCommand.Prepare();
            using (IDataReader reader = selectCommand.ExecuteReader())
            {
                // The isRunning test stops reading as soon as Cancel sets status 2. workerMethod
                // then throws instead of using the partial list.
                while (reader.Read() && isRunning())
                {
                    long id = reader.GetInt64(0);
                    logIds.Add(id);
                }
            }
        }
    }

    /// <summary>
    /// Exports each collected row through a writer made by the factory for the same cutoff and
    /// disposed after the loop. One prepared command is executed again for each id, with only the
    /// parameter value changed.
    /// </summary>
    private void processSelectedRowIds()
    {
        reportStatus(ConfigurationConfig.Properties.Resources.ExportingSelectedActivityEvents);

        if (logIds.Count > 0 && isRunning())
        {
            using (IActivityLogger activityEventWriter = activityEventWriterFactory(thresholdTimeStamp))
            {
                using (IDbCommand selectCommand = dbConnection.CreateCommand())
                {
                    selectCommand.CommandText =

                        "SELECT " +
                        "a.EVENT_DATE, " +
                        "a.SOURCE_NAME, " +
                        "b.GBM_USER_NAME AS ORIGINATOR_USER_NAME_BY_ID, " +
                        "a.ORIGINATOR_USER_NAME, " +
                        "a.ORIGINATOR_USER_NAME AS ORIGINATOR_USER_NAME_BY_NAME, " +
                        "a.DATA_1, " +
                        "a.GROUP_ID, " +
                        "a.CUSTOMER_ID, " +
                        "a.SITE_ID, " +
                        "a.DATA_2 " +
                        "FROM " +
                        "actlog AS a LEFT OUTER JOIN " +
                        "userman AS b ON a.OWNER_USER_ID = b.USER_ID " +
                        "WHERE " +
                        "a.LOG_ID = ?" +
                        "";

                    IDbDataParameter paramLogId = selectCommand.AddParameter("?", DbType.Int64);

                    selectCommand.Prepare();

                    int count = logIds.Count;
                    int lastProgressPercentages = 20;

                    int index;
                    for (index = 0; isRunning() && index < count; index += 1)
                    {
                        // Maps index 0..count-1 onto 20..79. For example, count 3 gives 20, 40 and
                        // 60, and the first is skipped because it equals the starting value. With
                        // count 200, index 3 still gives 20 and index 4 gives 21, so only changes
                        // are reported.
                        int currentProgressPercentages = (20 + (index * 60 / count));
                        if (currentProgressPercentages != lastProgressPercentages)
                        {
                            lastProgressPercentages = currentProgressPercentages;
                            reportProgreass(currentProgressPercentages);
                        }

                        paramLogId.Value = logIds[index];

                        IDataReader reader = selectCommand.ExecuteReader();
                        try
                        {
                            // An id whose row no longer exists returns no row and is skipped.
                            if (reader.Read())
                            {
                                DateTime timeStamp = reader.GetDateTime(0);
                                // Text columns map NULL to an empty string and GROUP_ID maps NULL
                                // to null, while EVENT_DATE and CUSTOMER_ID are read without a
                                // NULL check. Columns 3 and 4 both select a.ORIGINATOR_USER_NAME.
                                string sourceName = !reader.IsDBNull(1) ? reader.GetString(1) : String.Empty;
                                string originatorUserName_byId = !reader.IsDBNull(2) ? reader.GetString(2) : String.Empty;
                                string originatorUserName_byName = !reader.IsDBNull(3) ? reader.GetString(3) : String.Empty;
                                string originatorUserName_inUpdateScript = !reader.IsDBNull(4) ? reader.GetString(4) : String.Empty;
                                string systemSubIdAsString = !reader.IsDBNull(5) ? reader.GetString(5) : String.Empty;
                                int? groupIdentifier = !reader.IsDBNull(6) ? reader.GetInt32(6) : (int?)null;
                                int customerIdentifier = reader.GetInt32(7);
                                string siteIdentifierAsString = !reader.IsDBNull(8) ? reader.GetString(8) : String.Empty;
                                string idFromBascDbAsString = !reader.IsDBNull(9) ? reader.GetString(9) : String.Empty;

                                // The value from column 4 is passed before the value from column
                                // 3, unlike their order in the query.
                                ActivityEvent activityEvent = new ActivityEvent(sourceName, originatorUserName_byId, originatorUserName_inUpdateScript, originatorUserName_byName, systemSubIdAsString, groupIdentifier, customerIdentifier, siteIdentifierAsString, idFromBascDbAsString);
                                activityEvent.Timestamp = timeStamp;

                                activityEventWriter.LogActivity(activityEvent);
                            }
                        }
                        finally
                        {
                            if (reader != null)
                            {
                                reader.Dispose();
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Deletes by the same cutoff date rather than by the collected ids. The list only decides
    /// whether the delete runs, so an empty selection deletes nothing.
    /// </summary>
    private void deleteSelectedRowIds()
    {
        reportStatus(ConfigurationConfig.Properties.Resources.DeletingSelectedActivityEvents);

        if (logIds.Count > 0 && isRunning())
        {
            using (IDbCommand deleteCommand = dbConnection.CreateCommand())
            {
                deleteCommand.CommandText = "DELETE FROM actlog WHERE event_date < ?";

                IDbDataParameter paramCutDatum = deleteCommand.AddParameter("?", DbType.DateTime);

                paramCutDatum.Value = thresholdTimeStamp;

                deleteCommand.Prepare();
                deleteCommand.ExecuteNonQuery();
            }
        }
    }
}
