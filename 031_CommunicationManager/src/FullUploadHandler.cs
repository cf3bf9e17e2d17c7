internal sealed partial class FullUploadHandler : IFullUploadHandler {
    private readonly ActivityLog ErrorLog;
    private readonly UdPluginApi.Utilities.IUdFailureLog ufLog;
    private readonly RalroLin.Api.ILog ServiceLog;
    private readonly DeviceHandleRegistry Channel;
    internal FullUploadHandler(ActivityLog errorLog, UdPluginApi.Utilities.IUdFailureLog ufLog, RalroLin.Api.ILog serviceLog, DeviceHandleRegistry channel) {
        ErrorLog = errorLog;
        this.ufLog = ufLog;
        ServiceLog = serviceLog;
        Channel = channel;
    }
    /// <summary>
    /// Returns true as soon as the work is queued on the thread pool, not when the upload has
    /// finished. An unknown deviceId returns false. Any exception thrown while logging, looking up
    /// or queueing is logged and also ends in false.
    /// </summary>
    bool IFullUploadHandler.ExecuteFullUpload(int clientId, int deviceId) {
        FullUploadContext context = new FullUploadContext();
        context.owner = this;
        try {
            ErrorLog.LogEvent(LogCategory.Request, StringLookup.GetString(282934588), new object[] { clientId, deviceId });
            // The device is looked up straight into the context field, so the queued callback sees
            // the same handle that was found here.
            if (!Channel.TryGetDevice(deviceId, out context.device))
                return false;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(context.Run));
            return true;
        } catch (System.Exception e) {
            if (ufLog.LogOn)
                ufLog.Write(string.Format(StringLookup.GetString(282934640), clientId, deviceId, e));
            ErrorLog.LogException(e, CommunicationManager.Properties.Resources.FailedFullUploadCommand + " Message: " + e.Message);
        }
        return false;
    }
    private sealed partial class FullUploadContext {
        public FullUploadHandler owner;
        public ConnectionHandle device;
        public FullUploadContext() {
        }
    }
}
/// <summary>
/// Decodes Ascii85 text: each group of five characters from '!' to 'u' is a base-85 number that
/// becomes four bytes.
/// </summary>
internal static class Ascii85Decoder {
    /// <summary>
    /// Place values for the five digits of a group, most significant first.
    /// </summary>
    private static readonly uint[] power85 = new uint[] {
            85 * 85 * 85 * 85,
            85 * 85 * 85,
            85 * 85,
            85,
            1
        };

    public static byte[] Decode(string s) {
        if (s == null) {
            throw new System.Exception();
        }

        // The capacity is only an initial size estimate; the stream grows if it needs more room.
        using (var decoded = new System.IO.MemoryStream(s.Length * 4 / 5)) {
            int i = 0;
            uint tuple = 0;
            foreach (char c in s) {
                // 'z' is accepted only at the start of a group, where it stands for four zero
                // bytes. Anywhere else it fails the range check below.
                if (c == 'z' && i == 0) {
                    WriteTuple(decoded, 0, 0);
                    continue;
                }
                if (c < '!' || c > 'u') {
                    throw new System.Exception();
                }
                tuple = checked(tuple + unchecked((uint)((long)power85[i] * (c - '!'))));
                ++i;
                if (i == 5) {
                    WriteTuple(decoded, tuple, 0);
                    i = 0;
                    tuple = 0;
                }
            }
            // A lone trailing character cannot encode even one byte, so it is rejected.
            if (i == 1) {
                throw new System.Exception();
            }
            // A short final group is padded with the top digit, 84. For example, with three
            // characters (i == 3), digits 3 and 4 are padded and two bytes are clipped, leaving
            // two output bytes.
            if (i > 1) {
                for (int j = i; j < 5; ++j) {
                    tuple = checked(tuple + 84u * power85[j]);
                }
                WriteTuple(decoded, tuple, 5 - i);
            }
            return decoded.ToArray();
        }
    }
    /// <summary>
    /// Writes the tuple big-endian. bytesToClip drops that many low-order bytes.
    /// </summary>
    private static void WriteTuple(System.IO.Stream s, uint tuple, int bytesToClip) {
        s.WriteByte((byte)(tuple >> 24));
        if (bytesToClip == 3) {
            return;
        }
        s.WriteByte((byte)(tuple >> 16));
        if (bytesToClip == 2) {
            return;
        }
        s.WriteByte((byte)(tuple >> 8));
        if (bytesToClip == 1) {
            return;
        }
        s.WriteByte((byte)tuple);
    }
}
