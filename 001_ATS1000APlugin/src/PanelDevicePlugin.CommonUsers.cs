using System;
using IXRIREL.Panel.Connection;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.IoC;

/// <summary>
/// The connection event the upload and the panel-master synchronization ask (047 PanelConnection, joined from EvteTix
/// 014), which 001's device class didn't implement: joined from EvteTix 010's plug-in (PanelPlugin.cs) and BraleNix
/// 009's: the common user database may be used when the host serves its settings.
/// </summary>
internal sealed partial class PanelDevicePlugin
{
    bool IPanelConnectionEvents.CommonUsers()
    {
        IUdCommonUsersSettings settings;
        return ServiceProviderExtensions.TryResolve<IUdCommonUsersSettings>((IServiceProvider)this.GetContext(), out settings);
    }
}
