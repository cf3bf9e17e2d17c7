using System;
using System.Collections.Generic;
using BraleNix.Utilities.common;

namespace BraleNix.Utilities
{
    // stub
    //=====================================================
    public interface IControlChangeDateTime : IControlGeneric
    {
        bool SetTimeDate(DateTime time);
    }

    // stub
    //=====================================================
    public interface IControlConfirmPendingEvents : IControlGeneric
    {
        bool StartConfirm();

        /// <summary>
        /// getFirst true starts at the first pending event; false moves to the next.
        /// </summary>
        ControlAreaAlarm GetEvent(bool getFirst);

        bool ConfirmEvent(short eventId);
    }

    // stub
    //=====================================================
    /// <summary>
    /// Provides managements of intrusion panel door:
    /// open, lock, unlock, disable, enable.
    /// </summary>
    public interface IControlDoor : IControlGeneric
    {
        bool Open(short doorId);

        bool TimeOpen(short doorId, byte timeOpen);

        bool Lock(short doorId);

        bool Unlock(short doorId);

        bool Disable(short doorId);

        bool Enable(short doorId);
    }

    // stub
    //=====================================================
    /// <summary>
    /// Performs engineer reset.
    /// The process of engineer reset consists in two consequent stages: requiring reset code (GetResetCode) and
    /// performing reset using this code (DoReset).
    /// </summary>
    public interface IControlEngineerReset : IControlGeneric
    {
        /// <summary>
        /// Must be called before DoReset, whose code comes from this call.
        /// </summary>
        int GetResetCode();

        void DoReset(int engineerResetCode);

        bool GetResetResult();
    }

    // stub
    //=====================================================
    public interface IControlFirmwareUpgrade : IControlGeneric
    {
        FirmwareUpgradeStatusData GetUpgradeStatus();

        string[] GetVersionStatus();

        void CloseSession();

        bool BeginUpdate();

        bool CancelUpdate();

        bool ExecuteUpdate();

        bool BeginAutoUpdate();

        List<DeviceData> GetDeviceNames(int deviceType);
    }

    // stub
    //=====================================================
    public enum DiagnosticsReportType
    {
        None = 0,
        Devices,
        Data
    }

    // stub
    //=====================================================
    public interface IControlSecureData : IControlGeneric
    {
        bool SetKey(int keyType, byte[] keyData);

        bool SetData(byte[] appName, bool secureMode, bool resetKeys, int appFile, int cardBitLimit);

        bool GetData(out byte[] appName, out bool secureMode, out bool resetKeys, out int appFile, out int cardBitLimit);

        bool SetCardConfig(bool secureConfigurationCard);

        // The extended card data of BraleNix's card readers (003 SecureDataControl), as ZENBEZA's
        // SetData20/GetData20: the data above with the facility code, pulse width and card format.
        bool SetData49(byte[] appName, bool secureMode, bool resetKeys, int appFile, int cardBitLimit, int facilityCode, int pulseWidth, bool format2, int format);

        bool GetData49(out byte[] appName, out bool secureMode, out bool resetKeys, out int appFile, out int cardBitLimit, out int facilityCode, out int pulseWidth, out bool format2, out int format);
    }

    /// <summary>
    /// The secure data control of a card reader's configuration card (003 SecureDataControl).
    /// </summary>
    public interface IControlConfigureSecureData : IControlSecureData
    {
    }

    // stub
    //=====================================================
    public interface IControlRemotePCConnection : IControlGeneric
    {
        bool StartPCConnection(short connectionId);

        bool StopPCConnection(short connectionId);
    }


    /// <summary>
    /// Raised for each directory entry of a picture session.
    /// </summary>
    public delegate void DirectoryChunkDelegate(int sessionId, int pictureId, int size, DateTime dateTime, int zoneIndex, int alarmType, int imageSequence);

    // stub
    //=====================================================
    /// <summary>
    /// Describes routines for camera managing. Allows downloading of images from intrusion panel:
    /// taking unscheduled pictures, downloading desired downloaded picture, etc.
    /// </summary>
    public interface IControlCamera : IControlGeneric
    {
        event PictureChunkDelegate OnPictureChunk;
        event DirectoryChunkDelegate OnDirectoryChunk;
        event SessionCompletedDelegate OnSessionCompleted;
        event PebMemoryStatusDelegate OnPebMemoryStatus;
        event PebDeletionProgressDelegate OnDeletionProgress;
        event LogEventDelegate OnLogEvent;

        int RequestPictureBegin(int cameraId, int pictureId, DateTime dateTime);

        int RequestDirectoryBegin(int camerId);

        bool CancelOperation(int sessionId);

        int TakePictureBegin(int camerId);

        /// <summary>
        /// Starts the session created by an earlier ...Begin call, using the id it returned.
        /// </summary>
        void OperationStart(int sessionId);

        int DeleteAllPEBPicturesBegin(int PEBId);

        int GetMemoryStatusBegin(int PEBid);

        PEBData[] GetPebs();

        CameraData[] GetCameras(int PEBId);
    }
}
