/*
 * Declares a factory delegate that builds a panel control from a session, a CDC4 connection and an
 * array of integer ids.
 */
using SYTELOR.Panel.Connection;
using SYTELOR.Panel.Connection.Log;
using SYTELOR.Utilities.Configuration;

internal delegate SYTELOR.Utilities.IPanelControl PanelControlFactory(
    PanelControlSession session,
    SYTELOR.Panel.Connection.CDC4Connection gateway,
    int[] ids);
