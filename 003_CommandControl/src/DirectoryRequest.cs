using System;
using BraleNix.CommandControl.PirCam;
using BraleNix.Utilities;
using BraleNix.Utilities.common;
using UdPluginApi.Utilities;


/// <summary>
/// Lists the pictures on one camera and reports each entry, with progress counted against the
/// announced entry count.
/// </summary>
internal sealed class DirectoryRequest : CameraOperation
{
    readonly int m_camId;
    readonly ProgressInfo m_callback;
    int m_images;
    int m_directoryHandle;
    int m_imagesReceived;
    Action<int, PictureData> m_onPictureList;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="failureLog"></param>
    /// <param name="camera"></param>
    /// <param name="camId"></param>
    /// <param name="callback"></param>
    internal DirectoryRequest(IUdFailureLog failureLog, Func<IControlCamera> camera, int camId, ProgressInfo callback) : base(failureLog, camera, null)
    {
        m_camId = camId;
        // Assumed total until a directory chunk reports the real number of entries.
        m_images = 800;
        // Placeholder handle until StartOperation gets a real one, so events arriving earlier are
        // unlikely to match.
        m_directoryHandle = int.MinValue;
        m_callback = callback;
    }

    internal void AddChunkHandler(Action<int, PictureData> callback)
    {
        Action<int, PictureData> handler = m_onPictureList;
        Action<int, PictureData> original;
        // Lock-free add: retries until no other thread has changed the delegate in between.
        do
        {
            original = handler;
            Action<int, PictureData> updated = (Action<int, PictureData>)Delegate.Combine(original, callback);
            handler = System.Threading.Interlocked.CompareExchange<Action<int, PictureData>>(ref m_onPictureList, updated, original);
        }
        while ((object)handler != (object)original);
    }

    internal void RemoveChunkHandler(Action<int, PictureData> callback)
    {
        Action<int, PictureData> handler = m_onPictureList;
        Action<int, PictureData> original;
        do
        {
            original = handler;
            Action<int, PictureData> updated = (Action<int, PictureData>)Delegate.Remove(original, callback);
            handler = System.Threading.Interlocked.CompareExchange<Action<int, PictureData>>(ref m_onPictureList, updated, original);
        }
        while ((object)handler != (object)original);
    }

    #region IOperation

    /// <summary>
    /// Registers the camera events.
    /// </summary>
    protected override void SubscribeOperationEvents()
    {
        // Directory entries arrive through the OnDirectoryChunk event, the number of pictures
        // through OnPebMemoryStatus.
        Control().OnDirectoryChunk += Camera_OnDirectoryEntry;
        Control().OnSessionCompleted += Camera_OnSessionCompleted;
        Control().OnPebMemoryStatus += Camera_OnDirectoryChunk;
    }

    /// <summary>
    /// Unregisters the camera events.
    /// </summary>
    protected override void UnsubscribeOperationEvents()
    {
        Control().OnDirectoryChunk -= Camera_OnDirectoryEntry;
        Control().OnPebMemoryStatus -= Camera_OnDirectoryChunk;
        Control().OnSessionCompleted -= Camera_OnSessionCompleted;
    }

    protected override void StartOperation()
    {
        m_directoryHandle = Control().RequestDirectoryBegin(m_camId);
        Control().OperationStart(m_directoryHandle);
    }

    protected override bool CancelRequest()
    {
        return (Control().CancelOperation(m_directoryHandle));
    }

    void OnGetPicture(PictureData picture)
    {
        Action<int, PictureData> handler = m_onPictureList;
        if (handler != null)
        {
            handler(m_camId, picture);
        }
    }

    void IncrementImages()
    {
        var imagesReceived = System.Threading.Interlocked.Add(ref m_imagesReceived, 1);
        // The divisor never drops below the count received, so progress stays at or under 100. For
        // example, 3 of 800 gives 0, and 850 received gives 100.
        var percent = m_images;

        if (percent < imagesReceived) percent = imagesReceived;

        m_callback(((imagesReceived * 100) / percent));
    }

    void Camera_OnSessionCompleted(int handle, int status)
    {
        if (m_directoryHandle == handle)
        {
            Complete(status);
        }
    }

    void Camera_OnDirectoryChunk(int handle, int camId, int numEntries, int numRemaining, int eventCount)
    {
        if (m_directoryHandle == handle && numEntries > 0)
        {
            // Chunks with zero entries keep the previous total.
            m_images = numEntries;
        }
    }

    void Camera_OnDirectoryEntry(int handle, int imageId, int size, DateTime imageTime, int flags, int alarmType, int partNumber)
    {
        if (m_directoryHandle == handle)
        {
            // Next image id is always 0 for directory entries.
            var data = new PictureData(imageId, flags, imageTime, alarmType, size, partNumber, 0);
            OnGetPicture(data);
            IncrementImages();
        }
    }

    #endregion
}
