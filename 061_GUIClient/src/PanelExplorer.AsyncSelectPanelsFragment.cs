/*
 * Selects a batch of devices for online work, one at a time in array order. Each device is first
 * locked for the current user and machine; a refused lock is logged as information, naming the
 * holding operator when one is known, and the device is skipped. A locked device is added to the
 * shared panel list and given bin data. It is then selected on every defined service while cs is
 * held, so these service calls never overlap with another holder of cs. A failure on one device is
 * logged and reported, and the loop moves on to the next id.
 */
using System;
using System.Threading.Tasks;

using RalroLin.Api;
using UdPluginApi;

using GUIClient.Api;

namespace GUIClient
{
    internal partial class PanelExplorer : System.Windows.Forms.Form, GUIClient.Api.ICommunicationServiceCallback, GUIClient.Api.IPanelExplorer, ISmartMessageReader
    {
        private async Task AsyncSelectPanels(int oldSelectedPanel, int[] newSelectedDevices)
        {
            foreach (int id in newSelectedDevices)
            {
                var newSelectedPanel = newPanels[id];

                if (!abt.deviceLocker.LockDevice(abt.appSession, EditLevel.Online, id,
                        abt.authorizationManager.GetUserName(), Environment.MachineName))
                {
                    string message = string.Format(Properties.Resources.PanelLocked, newSelectedPanel.Name);
                    string operatorName = abt.deviceLocker.GetOperatorName(id);
                    // An empty operator name leaves the message without the suffix.
                    if (operatorName != string.Empty)
                    {
                        message += ": " + operatorName;
                    }
                    abt.log.Add(new RalroLin.Api.LogEvent(983126, Program.ApplicationPlugin,
                        UdLogSeverity.Information, message));
                    continue;
                }

                try
                {
                    // PanelList.Add throws when the id is already listed, so the catch below
                    // reports it and the device is never selected on any service.
                    abt.panelList.Add(id, newSelectedPanel);

                    newSelectedPanel.DeviceBinData = abt.CreateDeviceBinData(newSelectedPanel.PanelType, id);

                    await cs.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        // The counter is set to the full number of defined services before any
                        // selection call is made.
                        newSelectedPanel.RegistrationCounter = abt.serviceManager.NumberOfDefinedServices;

                        using (var en = abt.serviceManager.GetEnumerator())
                        {
                            while (en.MoveNext())
                            {
                                var serviceClient = en.Current;
                                await abt.SelectDeviceOnServiceAsync(id, abt.DeviceAccessType, serviceClient).ConfigureAwait(false);
                            }
                        }
                    }
                    finally
                    {
                        cs.Release();
                    }
                }
                catch (Exception ex)
                {
                    if (abt.failureLog.LogOn)
                    {
                        abt.failureLog.Write(
                            $@"GUIClient.{
                                    nameof(PanelExplorer)
                                }.{
                                    nameof(AsyncSelectPanels)
                                }( {
                                    oldSelectedPanel
                                }, {
                                    newSelectedDevices
                                } ) FAILED. Exception: {ex}");
                    }
                    abt.AsyncSelectPanelShowError(ex.Message);
                }
            }
        }
    }
}
