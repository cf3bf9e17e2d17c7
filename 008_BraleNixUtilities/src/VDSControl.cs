using System;
using System.Collections.Generic;
using UdPluginApi;
using UdPluginApi.Controls;
using UdPluginApi.Utilities;
using BraleNix.Utilities;
using BraleNix.Config;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Data arrives in chunks; offset places each chunk within the picture of that session, and len
    /// gives how many bytes of data count.
    /// </summary>
    public delegate void PictureChunkDelegate(int sessionId, int offset, byte[] data, int len);
    public delegate void SessionCompletedDelegate(int sessionId, int status);
    public delegate void PebMemoryStatusDelegate(int sessionId, int pebIndex, int pictures, int totalMem, int freeMem);
    /// <summary>
    /// Expired and time report a zone's state during an inverted walk test.
    /// </summary>
    public delegate void OnInvertedWalkTestData(int zone, bool expired, int time, string name);
    public delegate void LogEventDelegate(DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details);
    public delegate void PebDeletionProgressDelegate(int sessionId, int pebId, int percent);

    public delegate bool StartDelegate();

    public interface IDeviceDiscoveryData
    {
        string Model { get; }
        string Version { get; }
        string SerialNumber { get; }
        int Language { get; }
        string Name { get; }
        EncryptionMode EncryptionMode { get; }
        string MacAddress { get; }
        string CustomIdentifier { get; }
        string Barcode { get; }
        bool FlexibleNumbering { get; }
        bool ExtendedMode { get; }
    }

    /// <summary>
    /// ATS panel model IDs
    /// </summary>
    public enum PanelModel
    {
        /// <summary>
        /// Numbers are fixed model IDs; 5 is not used, so new members must not reuse or renumber
        /// existing values.
        /// </summary>
        ATS1500A = 1,
        ATS1500AIP = 2,
        ATS3500A = 3,
        ATS3500AIP = 4,
        ATS4500AIP = 6,
        ATS1500AVIP = 7,
        ATS3500AVIP = 8,
        ATS4500AVIP = 9,
        LUNA_V2 = 10,
        Unknown = 0
    }

    

    public interface IUserInfo : IPanelControl, IDisposable
    {
        /// <summary>
        /// Null when the value is not known.
        /// </summary>
        int? Index { get; }
        string Name { get; }
        int? Language { get; }
    }

    public interface IValueTranslator
    {
        string FormatValue(string format, string value);
    }

    public interface IControlUnsetArea : IControlGeneric, IPanelControl, IDisposable
    {
        bool UnsetAreas();
        /// <summary>
        /// Pass true for the first item and false for each next one.
        /// </summary>
        ControlAreaAlarm GetEvent(bool getFirst);
        /// <summary>
        /// The id comes from the ControlAreaAlarm read by GetEvent.
        /// </summary>
        bool ConfirmEvent(short eventId);
    }

    public interface IControlSetArea : IControlGeneric, IPanelControl, IDisposable
    {
        bool SetAreas();
        /// <summary>
        /// Fault, active and inhibited lists are read the same way, first call true and then false.
        /// </summary>
        ControlAreaAlarm GetFault(bool getFirst);
        ControlAreaAlarm GetActive(bool getFirst);
        ControlAreaAlarm GetInhibited(bool getFirst);

        bool InhibitFault(short eventId);
        bool InhibitActive(short eventId);

        /// <summary>
        /// Sets areas despite faults or active zones that would otherwise block setting.
        /// </summary>
        bool ForcedSetAreas();
    }

    // The area controls BraleNix's command and control (003) and its session (006) name, on the set
    // of areas above.
    public interface IControlFullSetArea : IControlSetArea
    {
    }

    public interface IControlPartSetArea : IControlSetArea
    {
    }

    public interface IControlSecondPartSetArea : IControlSetArea
    {
    }

    public interface IControlWalkTest : IControlGeneric, IPanelControl, IDisposable
    {
        ControlAreaAlarm GetWalkList(bool getFirst);
        ControlAreaAlarm GetWalkEvent(bool getFirst);
        ControlAreaAlarm GetWalkResult(bool getFirst);

        bool StartWalk(bool reporting);
        int GetWalkWarnTime();
        bool AddZone(int zoneIndex);
    }
    /// <summary>
    /// Clear is 0, so Set is 1 and Toggle is 2.
    /// </summary>
    public enum WalkTestMode
    {
        Clear = 0,
        Set,
        Toggle
    }
    public interface IControlWalkTestMode : IControlGeneric, IPanelControl, IDisposable
    {
        bool ChangeWalkTestMode(WalkTestMode mode);
    }

    public interface IControlTestCall : IControlGeneric, IPanelControl, IDisposable
    {
        bool StartTest(int index);
        /// <summary>
        /// The short value is meant to be read as a TestCallState.
        /// </summary>
        short GetTestState();

        /// <summary>
        /// The receiver, line, account and authentication code the test call uses (003
        /// TestCallControl shows them).
        /// </summary>
        CSInfo GetCSInfo(int index);
    }

    public interface IControlUser : IControlGeneric, IPanelControl, IDisposable
    {
        bool SetSmsControl(int userNumber, bool enable);
        bool SetSmsReporting(int userNumber, int mode);

        string GetPhoneNumber(int userNumber);
        bool SetPhoneNumber(int userNumber, string phoneNumber);

        bool SetPin(int userNumber, string pin);

        KeyValuePair<int, string>[] GetAvailableRegions();
        int? GetRegion(int userNumber);
        /// <summary>
        /// A null region in a pair gives that user no region.
        /// </summary>
        bool SetRegion(IEnumerable<KeyValuePair<int, int?>> userRegionPairs);
    }

    /// <summary>
    /// None is 0 and the rest count up from it, so inserting a member shifts every later value.
    /// </summary>
    public enum TestCallState
    {
        None = 0,
        Ready,
        LineFault,
        NoDialTone,
        NoHandshake,
        NoKissoff,
        CallSuccess,
        Ack,
        Handshake,
        Dialing,
        Error,
        // The names 003's test call dialog (DeviceOperationDialog) uses: waiting for the call,
        // and a call that failed.
        StandBy = Ready,
        Malfunction = Error,
        // 003's test call control: no state read yet.
        Undefined = -1
    }

    public interface IControlZone : IControlGeneric, IPanelControl, IDisposable
    {
        bool Isolate(short zoneId);
        bool UnIsolate(short zoneId);

        bool Inhibit(short zoneId);
        bool UnInhibit(short zoneId);

        bool Shunt(short zoneId);
        bool UnShunt(short zoneId);
    }

    public interface IMonitorControl : IPanelControl, IDisposable
    {
        bool Start();
        bool Stop();
        bool Pause();
    }
}
