/*
 * Lists restore kinds numbered from Initial (0); None is 8, so default(UdRestoreType) is Initial.
 */
namespace UdPluginApi.Data
{
    public enum UdRestoreType
    {
        Initial,
        Interim,
        Final,
        Standard,
        ArchiveAndData,
        Before,
        Automatic,
        Temporary,
        None,
        OpenClose,
        Scheduled,
        Open = Initial,
        Close = Final,
        Manual = Standard,
        Auto = Automatic
    }
}
