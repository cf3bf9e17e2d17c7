/*
 * Supplies C4 user data to the plugin framework through IUdC4UsersProvider. The generator GUID and
 * the name prefix come from resource strings, and a new Guid is parsed on each read. GetC4Users
 * resolves the template manager from the context and hands it to a PanelManager built on that same
 * context, which produces the users.
 */
using System;
using System.Collections.Generic;
using UdPluginApi.Framework;
using UdPluginApi.Utilities.C4;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

internal sealed class C4UserSource : IUdC4UsersProvider
{
    Guid IUdC4UsersProvider.MasterGenerator
    {
        get { return new Guid(ResourceStringDecoder.GetString(-523762393)); }
    }

    string IUdC4UsersProvider.NamePrefix
    {
        get { return ResourceStringDecoder.GetString(-523751798); }
    }

    IEnumerable<UdC4UserData> IUdC4UsersProvider.GetC4Users(IUdContext context)
    {
        UdDeviceTemplateManager templateManager = context.Resolve<UdDeviceTemplateManager>();
        ZENBEZA.PanelManager.PanelManager panelManager = new ZENBEZA.PanelManager.PanelManager(context);
        return panelManager.GetC4Users(templateManager);
    }
}
