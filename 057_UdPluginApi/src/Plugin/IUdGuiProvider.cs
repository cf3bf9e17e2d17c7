/*
 * Lists supported GUI types, returns an untyped view per device and type, and closes a device's
 * view without a type.
 */
using System.Collections.Generic;
using UdPluginApi.Data;

namespace UdPluginApi.Plugin
{
    public interface IUdGuiProvider
    {
        IEnumerable<UdGuiType> GetSupportedGuiTypes();

        object GetView(IUdDevice device, UdGuiType guiType);

        void CloseView(IUdDevice device);
    }
}
