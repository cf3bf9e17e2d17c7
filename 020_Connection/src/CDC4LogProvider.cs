using SYTELOR.Panel.Connection.Log;
using SYTELOR.Panel.Connection.Log.Event;
using SYTELOR.Panel.Connection.Log.Provider;
using SYTELOR.Utilities.Configuration;
using SYTELOR.Utilities.Firmware;
using DatabaseConfigurationLoader = SYTELOR.Config.DatabaseConfigurationLoader;

/// <summary>
/// Builds a panel control for a session over a gateway for the given ids.
/// </summary>
internal delegate SYTELOR.Utilities.IPanelControl PanelControlFactory(
    PanelControlSession session,
    SYTELOR.Panel.Connection.CDC4Connection gateway,
    int[] ids);
