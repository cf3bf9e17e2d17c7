/*
 * Camera picture and PEB memory sessions. Every Begin method returns an int, and results arrive
 * through events; all of them except OnDirectoryChunk and OnLogEvent carry a sessionId first.
 * CancelOperation and OperationStart take that sessionId, and GetPebs and GetCameras list the PEB
 * units and the cameras of one of them.
 */
using System;
using ZENBEZA.Utilities.common;

namespace ZENBEZA.Utilities
{
	/// <summary>
	/// The byte count comes as len, apart from the array, so a receiver copies len bytes at offset
	/// rather than relying on data.Length.
	/// </summary>
	public delegate void PictureChunkDelegate(int sessionId, int offset,  byte[] data, int len);

	public delegate void SessionCompletedDelegate(int sessionId, int status);

	public delegate void PebMemoryStatusDelegate(int sessionId, int pebIndex, int pictures, int totalMem, int freeMem);

	public delegate void PebDeletionProgressDelegate(int sessionId, int pebId, int percent);

	public interface IControlCamera : IControlGeneric, IPanelControl, IDisposable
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
