using System;
using System.Collections.Generic;
using UdPluginApi.Framework;
using UdPluginApi.Utilities.C4;

/// <summary>
/// The panel's users for a C4 export, read from the device backup (the BraleNix C4UsersProvider,
/// joined into the plug-in).
/// </summary>
internal sealed class C4UsersProvider : IUdC4UsersProvider
{
    Guid IUdC4UsersProvider.MasterGenerator => new Guid(StringTable.sl(-721631077));

    string IUdC4UsersProvider.NamePrefix => StringTable.sl(-721631058);

    IEnumerable<UdC4UserData> IUdC4UsersProvider.GetC4Users(IUdContext context)
        => new EvteTix.PanelManager.PanelManager(context).GetC4Users();
}
