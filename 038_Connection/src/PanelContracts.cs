/*
 * Declares the panel-side contracts: control creation, indexed and named lookups, query execution,
 * permission flags, a database context, settings readers, status and flag sources, and callback
 * delegates that carry progress, warnings or values between components.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZENBEZA.Utilities;
using ZENBEZA.Panel.Connection;

internal interface IControlFactory
{
    /// <summary>
    /// The generic constraint gives callers a typed control; the ControlFactory delegate below
    /// takes the same cache and argument array but returns a plain IPanelControl.
    /// </summary>
    T CreateControl2<T>(PanelDeviceCache cache, int[] arguments) where T : IPanelControl;
}

internal interface IIndexedValues
{
    int GetMinimum();
    int GetMaximum();
    int GetCount();
    void SetValue(string name, int value);
    bool TryGetValue(int index, out int value);
}

internal interface INamedIndexLookup
{
    IEnumerable<string> GetKeys();
    bool TryGetIndex(string key, out int index);
}

internal interface IQueryExecutor
{
    void ExecuteQuery(Action<Exception> warn, IDbConnection connection, PanelConnection panel, int limit);
}

/// <summary>
/// Each member is its own bit, so permissions combine with OR; for example Upload | Download is 3,
/// and None is the empty set.
/// </summary>
[Flags]
internal enum PanelPermissions
{
    None = 0,
    Upload = 1,
    Download = 2,
    LogRead = 4,
    Control = 8,
    Diagnostics = 16,
    Monitor = 32,
    FirmwareUpgrade = 64,
    SkipChangeEncryption = 128,
    /// <summary>
    /// Asked with Control when command and control logs in again after a reset (PanelDeviceCache).
    /// </summary>
    Reconnect = 256,
}

internal interface IEntryLookup
{
    ConfigDocument FindEntry(string name);
}

internal delegate void PanelAction();

internal interface IDatabaseContext
{
    IDbConnection GetDbConnection();
    PanelConnection GetConnection();
    int GetRetryLimit();
    void ReportError(Exception error);
}

internal delegate void PanelEventHandler(object sender, ProgressEventArgs e);

/// <summary>
/// The dictionary is passed by ref, so the callback may replace the caller's dictionary itself, not
/// just change its entries.
/// </summary>
internal delegate void LoadCallback(ref Dictionary<string, bool> items, Action<int, string> progress, Action<Exception> warn);

internal interface IPanelSettings
{
    int GetBaudRate();
    int GetDataBits();
    int GetTimeout();
    int GetRetryCount();
    bool IsEnabled();
    bool IsReadOnly();
    int GetPort();
    bool IsSecure();
    string GetHostName();
    int GetPollInterval();
    int GetMaxRecords();
    bool IsAutoSync();
    bool IsLogging();
    /// <summary>
    /// Nullable, so duplex mode has a third, unset state besides true and false.
    /// </summary>
    bool? GetDuplexMode();
}

internal delegate object ValueProvider();

internal delegate IPanelControl ControlFactory(PanelDeviceCache cache, int[] arguments);

internal interface IPanelStatusSource
{
    ConnectionProbe GetProbe();
    bool IsReady();
    bool IsConnected();
}

internal interface IChangeSubscriber
{
    void Subscribe(Action<int> onValue, Action<string> onText);
}

internal interface IPanelFlags
{
    bool IsOnline();
    bool IsAuthorized();
    bool IsLocked();
    bool IsBusy();
}
