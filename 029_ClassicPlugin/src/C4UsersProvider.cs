/// <summary>
/// Implements the C4 users provider interface explicitly. The generator GUID and the name prefix
/// are built from constant keys on every read, and each GetC4Users call creates a new PanelManager
/// for the given context and returns its users.
/// </summary>
internal sealed class C4UsersProvider : UdPluginApi.Utilities.C4.IUdC4UsersProvider
{
    public C4UsersProvider()
    {
    }

    System.Guid UdPluginApi.Utilities.C4.IUdC4UsersProvider.MasterGenerator
    {
        get
        {
            return new System.Guid(StringLookup.kt(2076191253));
        }
    }

    string UdPluginApi.Utilities.C4.IUdC4UsersProvider.NamePrefix
    {
        get
        {
            return StringLookup.kt(2076191290);
        }
    }

    System.Collections.Generic.IEnumerable<UdPluginApi.Utilities.C4.UdC4UserData> UdPluginApi.Utilities.C4.IUdC4UsersProvider.GetC4Users(UdPluginApi.Framework.IUdContext context)
    {
        return new Classic.PanelManager.PanelManager(context).GetC4Users();
    }
}
