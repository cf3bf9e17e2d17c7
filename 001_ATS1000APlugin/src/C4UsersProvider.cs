/*
 * Supplies C4 user data by building a PanelManager over the given context on each call and
 * returning its user list. The master generator GUID and the name prefix are fixed values derived
 * from numeric constants.
 */
using System;
using System.Collections.Generic;
using UdPluginApi.Framework;
using UdPluginApi.Utilities.C4;
using IXRIREL.PanelManager;


internal sealed class C4UsersProvider : IUdC4UsersProvider
{
    public C4UsersProvider()
    {
    }

    Guid IUdC4UsersProvider.MasterGenerator => new Guid(1258787522.ToAbonentString());

    string IUdC4UsersProvider.NamePrefix => 1258787501.ToAbonentString();

    IEnumerable<UdC4UserData> IUdC4UsersProvider.GetC4Users(IUdContext context)
    {
        var manager = new IXRIREL.PanelManager.PanelManager(context);
        return manager.GetC4Users();
    }
}
