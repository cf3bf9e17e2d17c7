/*
 * Builds an ordered list of panel sessions from the cache entries the device connection's reader
 * yields, then runs them one after another and records the device's identity in the database. For
 * every entry with a name it first adds a session that posts a numbered status line, then hands
 * AddSessions one RecordSequence per expanded range value, or a single one with 0. RecordSequence
 * objects get this builder and call back into it for the loader context, messages, database
 * commands and response checks. Progress is the sum of each step's GetTimeout() over the sum of
 * their GetPort() values, which is fixed at construction.
 */
using Ace;
using Ace.Ats;
using SYTELOR.Panel.Connection;
using SYTELOR.Utilities.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class CommandBuilder
{
    private readonly IUdProgressIndicator progressIndicator;
    private readonly IDbConnection dbConnection;
    private readonly CDC4Connection deviceConnection;
    private readonly CacheEntryReader itemSource;
    /// <summary>
    /// Number of named entries, shown as the total in each status line.
    /// </summary>
    private readonly int totalSteps;
    /// <summary>
    /// Sum of GetPort() over all steps, fixed once the constructor ends; ReportProgress divides by
    /// it.
    /// </summary>
    private readonly long totalWeight;
    private readonly IPanelSession[] steps;
    /// <summary>
    /// Filled lazily by GetOrCreateHandler, with one instance per known model string.
    /// </summary>
    private readonly IDictionary<string, IMessageFilter> handlerCache = new Dictionary<string, IMessageFilter>();
    private readonly ILoaderContext loaderContext;

    internal CommandBuilder(IUdProgressIndicator indicator, IDbConnection database, CDC4Connection connection, ConfigSource configSource)
    {
        // Holds the config source, this builder and the session list being filled; AddSessions is
        // bound from this same object.
        var state = new LoaderState();
        state.loaderSource = configSource;
        state.owner = this;
        progressIndicator = indicator;
        dbConnection = database;
        deviceConnection = connection;
        // This must be set before the next line, which reads it through GetLoaderContext().
        loaderContext = PanelModelData.ValueOf(connection.Info.Model).GetLoaderContext(connection.Info.ToDisplayString());
        itemSource = new CacheEntryReader(connection.GetHexConverter(), connection.GetAsciiEncoder(), GetLoaderContext());
        state.steps = new List<IPanelSession>();
        var count = 0;

        Action<RecordSequence> addSessions = state.AddSessions;
        foreach (IPanelInfo panel in itemSource.GetEntries())
        {
            var stepName = panel.GetPanelName();
            if (!string.IsNullOrEmpty(stepName))
            {
                // Each named entry gets a fresh stepNumber captured by its closure, so the third
                // named entry reports 3. totalSteps is read when the closure runs, after it is
                // assigned below.
                var stepNumber = count += (1);
                state.steps.Add(new global::ActionStep(delegate
                {
                    ReportStatus(stepNumber, stepName);
                }));
            }

            var added = false;
            foreach (var value in ExpandPairs(panel.GetRangeMap()))
            {
                addSessions(new RecordSequence(this, panel, value));
                added = true;
            }

            // An entry whose range map yields no values still gets one sequence, built with 0.
            if (!added)
            {
                addSessions(new RecordSequence(this, panel, 0));
            }
        }

        totalSteps = count;
        steps = state.steps.ToArray();
        // Computed from the finished array, so every session, status ones included, adds to the
        // weight.
        totalWeight = steps.Sum((Func<IPanelSession, long>)((IPanelSession _) => _.GetPort()));
    }

    internal ILoaderContext GetLoaderContext()
    {
        return loaderContext;
    }

    internal int GetDeviceNumber()
    {
        return deviceConnection.GetPanelId();
    }

    internal IDbCommand CreateDbCommand()
    {
        return dbConnection.CreateCommand();
    }

    internal IMessage CreateMessage(string text)
    {
        return deviceConnection.CreateMessage(text);
    }

    internal Task<IMessage> SendMessageAsync(IMessage message)
    {
        return deviceConnection.SendMessage(message);
    }

    internal DeviceDiscoveryData GetDeviceInfo()
    {
        return deviceConnection.Info;
    }

    internal static IEnumerable<int> ExpandPairs(IEnumerable<KeyValuePair<int, int>> ranges)
    {
        return new IntRangeEnumerator(-2) { ranges = ranges };
    }

    /// <summary>
    /// Steps are awaited strictly in order; if one throws, the remaining steps and the database
    /// update are skipped.
    /// </summary>
    internal async Task LoadAsync()
    {
        for (var index = 0; index < steps.Length; index++)
        {
            await steps[index].RunAsync();
        }

        SaveDeviceRecord();
    }

    internal void ReportCompletion()
    {
        ReportProgress(null);
    }

    /// <summary>
    /// Sends the request and sorts the reply by id. A reply ending with one suffix and carrying a
    /// result other than 1 only raises a warning and returns. A reply equal to a second id with a
    /// result other than 1 throws. Any other reply throws with the formatted message attached.
    /// </summary>
    internal async Task HandleResponseAsync(IMessage request)
    {
        var response = await SendMessageAsync(request);
        if (response.Info.Id.EndsWith(StringTable.tg(-1149627023)))
        {
            var result = (int)response.GetProperty(StringTable.tg(-1149627060), 0, typeof(int));
            if (result != 1)
            {
                Exception warning = new AtsFaultException(StringTable.tg(-1149618073));
                warning.Data.Add(StringTable.tg(-1149618089), request.Info.Id);
                warning.Data.Add(StringTable.tg(-1149617755), response.Info.Id);
                warning.Data.Add(StringTable.tg(-1149617742), string.Format(StringTable.tg(-1149617789), response.GetProperty(StringTable.tg(-1149627060), 0, typeof(string)), result));
                progressIndicator.Warn(string.Empty, warning);
            }
        }
        else if (response.Info.Id.Equals(StringTable.tg(-1149617773)))
        {
            var result = (int)response.GetProperty(StringTable.tg(-1149617665), 0, typeof(int));
            if (result != 1)
            {
                throw new AtsFaultException(StringTable.tg(-1149618073))
                {
                    Data =
                    {
                        { StringTable.tg(-1149617755), response.Info.Id },
                        { StringTable.tg(-1149617742), result.ToString() }
                    }
                };
            }
        }
        else
        {
            throw new AtsFaultException(StringTable.tg(-1149617716))
            {
                Data =
                {
                    { StringTable.tg(-1149618089), request.Info.Id },
                    { StringTable.tg(-1149617755), response.Info.Id },
                    { StringTable.tg(-1149617742), MessageFormatter.Format(response) }
                }
            };
        }
    }

    internal IMessageFilter GetOrCreateHandler(string model)
    {
        // Checked first because a null key would make the dictionary lookup throw.
        if (model == null)
        {
            return null;
        }
        if (handlerCache.TryGetValue(model, out var handler))
        {
            return handler;
        }
        switch (model)
        {
            case "MBD2950":
                handler = new ModeHandler();
                break;
            case "VCI3000":
                handler = new ProfileHandler();
                break;
            case "Tec22":
                handler = new AbortOutputThresholdRule();
                break;
            case "Eriez VE1":
                handler = new ThresholdRule();
                break;
            // Unmatched models return null and are not cached, so later calls go through the
            // switch again.
            default:
                return null;
        }
        handlerCache.Add(model, handler);
        return handler;
    }

    internal IEnumerable<ISessionFactory> BuildCheckSteps(IPanelInfo panel, string key)
    {
        return new SettingCommandEnumerator(-2) { panel = panel, direction = key };
    }

    internal IEnumerable<IPanelOperations> BuildAccessSteps(IPanelInfo panel, int first, int second)
    {
        return new ChannelCommandEnumerator(-2)
        {
            builder = this,
            panel = panel,
            startRow = first,
            slotCount = second
        };
    }

    private void ReportStatus(int number, string name)
    {
        // For example, step 2 of 5 named Zone gives "    2/5: Zone".
        ReportProgress(string.Format("    {0}/{1}: {2}", number, totalSteps, name));
    }

    private void ReportProgress(string status)
    {
        var done = steps.Sum((Func<IPanelSession, long>)((IPanelSession _) => _.GetTimeout()));
        // Long arithmetic, multiplied before dividing so the quotient is not truncated to 0 early;
        // done 37 over a weight of 120 gives 3700 / 120 = 30.
        var percent = 100 * done / totalWeight;
        progressIndicator.Progress((int)percent, status);
    }

    private void SaveDeviceRecord()
    {
        using (var command = dbConnection.CreateCommand())
        {
            command.CommandText = "UPDATE utilization SET model=@model, version=@version, serial_number=@serial_number, panel_mode=@panel_mode WHERE panel_id=@panel_id";
            // Values are passed as typed parameters, and the text parameters carry size limits of
            // 16 and 20.
            command.AddParameter("@panel_id", DbType.Int32).Value = deviceConnection.GetPanelId();
            command.AddParameter("@model", DbType.String, 16).Value = GetDeviceInfo().Model;
            command.AddParameter("@version", DbType.String, 20).Value = GetDeviceInfo().Version;
            command.AddParameter("@serial_number", DbType.String, 20).Value = GetDeviceInfo().SerialNumber;
            // Mode 0 is stored as NULL; any other value is stored less 48, so 51 becomes 3.
            command.AddParameter("@panel_mode", DbType.Int32).Value = ((GetDeviceInfo().Mode == 0) ? ((object)DBNull.Value) : ((object)(GetDeviceInfo().Mode - 48)));
            command.ExecuteNonQuery();
        }
    }

    private sealed partial class LoaderState
    {
        public ConfigSource loaderSource;

        public CommandBuilder owner;

        public List<IPanelSession> steps;
    }
}
