/// <summary>
/// Base manager info built from the native format GUID that ExportManager checks.
/// </summary>
internal sealed class NativeManagerInfo : UdPluginApi.Data.UdNativeManagerInfo
{
    internal NativeManagerInfo() :
            base(new System.Guid(StringLookup.kt(2076192041)), StringLookup.kt(2076190146))
    {
    }
}
