/*
 * Exposes the connection's user info through IUserInfo, reading each value from the wrapped
 * PanelConnection on every access instead of storing it.
 */
using System;
using EvteTix.Panel.Connection;
using EvteTix.Utilities;
using UdPluginApi.Controls;

internal sealed class PanelUserInfo : IUserInfo, IPanelControl, IDisposable
{
    private readonly PanelConnection wrapper;

    private PanelUserInfo(PanelConnection wrapper)
    {
        this.wrapper = wrapper;
    }

    int? IUserInfo.Index => wrapper.GetUserInfoNumber();

    string IUserInfo.Name => wrapper.UserInfoName;

    int? IUserInfo.Language => wrapper.GetUserInfoCount();

    void IDisposable.Dispose()
    {
        ReleaseResources(true);
        GC.SuppressFinalize(this);
    }

    internal static IUserInfo Create(ControlRegistry registry, int[] ids)
    {
        // The ids argument is not used; the instance wraps whatever connection the registry
        // returns.
        return new PanelUserInfo(registry.GetConnection());
    }

    /// <summary>
    /// Releases nothing; Dispose still calls it and then suppresses finalization.
    /// </summary>
    protected internal void ReleaseResources(bool disposing)
    {
    }
}
