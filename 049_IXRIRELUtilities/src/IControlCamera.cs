/*
 * A camera control whose picture, directory, take-picture, deletion and memory operations each
 * start with a Begin call that returns an int. OperationStart, CancelOperation and every event
 * except OnLogEvent carry an int session id. Picture data arrives as chunks with an offset, a
 * buffer and a length. Directory chunks carry a picture id, size, time, zone, alarm type and image
 * sequence. GetPebs and GetCameras return their arrays directly.
 */
using System;
using IXRIREL.Utilities.common;

namespace IXRIREL.Utilities
{
    public delegate void PictureChunkDelegate(int sessionId, int offset, byte[] data, int len);
    public delegate void DirectoryChunkDelegate(int sessionId, int pictureId, int size, DateTime dateTime, int zoneIndex, int alarmType, int imageSequence);
    public delegate void SessionCompletedDelegate(int sessionId, int status);
    public delegate void PebMemoryStatusDelegate(int sessionId, int pebIndex, int pictures, int totalMem, int freeMem);
    public delegate void PebDeletionProgressDelegate(int sessionId, int pebId, int percent);
    public delegate void LogEventDelegate(DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details);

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
        void OperationStart(int sessionId);
        int DeleteAllPEBPicturesBegin(int PEBId);
        int GetMemoryStatusBegin(int PEBid);
        PEBData[] GetPebs();
        CameraData[] GetCameras(int PEBId);
    }
}
