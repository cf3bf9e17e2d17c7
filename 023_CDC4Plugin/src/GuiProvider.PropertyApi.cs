/*
 * Tells the host which GUI types the plugin provides; the iterator yields only the dashboard GUI,
 * so no other GUI type is offered.
 */
#region Using directives

using System.Collections.Generic;
using System.Windows.Forms;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Gui;
using UdPluginApi.Plugin;
using ZalvaRel;
using SYTELOR.PanelManager;

#endregion

internal sealed class GuiProvider : IUdGuiProvider
{
    IEnumerable<UdGuiType> IUdGuiProvider.SupportedGuis
    {
        get
        {
            yield return UdGuiType.DashBoardGui;
        }
    }
}
