/*
 * Supplies a fixed master generator GUID and name prefix from encoded strings, and lists C4 users
 * by building a new PanelManager over each call's context.
 */
using System;
using System.Collections.Generic;
using UdPluginApi.Framework;
using UdPluginApi.Utilities.C4;

internal sealed class C4UsersProvider : IUdC4UsersProvider
{
    public C4UsersProvider()
    {
    }

    Guid IUdC4UsersProvider.MasterGenerator => new Guid(StringDecoder.aap(-721631077));

    string IUdC4UsersProvider.NamePrefix => StringDecoder.aap(-721631058);

    IEnumerable<UdC4UserData> IUdC4UsersProvider.GetC4Users(IUdContext context)
        => new BraleNix.PanelManager.PanelManager(context).GetC4Users();
}
