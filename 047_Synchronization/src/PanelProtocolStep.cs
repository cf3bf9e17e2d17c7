/*
 * Configures a panel synchronization pass and builds the steps it runs. The constructor sets the
 * mode: storing basics sets both the Database and Panel flags, otherwise only Panel is set. That
 * value, read back through UpdateIndicators, controls the property status mask sent to the panel
 * and which steps are created. CreateSteps shares one CounterCache across the input, reader, alarm
 * and network steps, one UUM data object across the reader and network steps, and one card format
 * cache across the PIN policy steps.
 */
using IXRIREL.Panel.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using UdPluginApi.Utilities;

internal sealed class PanelProtocolStep : AbstractUpdater
{
    /// <summary>
    /// storeBasics true gives PanelMode.Database | PanelMode.Panel, and false gives PanelMode.Panel
    /// alone.
    /// </summary>
    internal PanelProtocolStep(IDbConnection connection, PanelConnection panelConnection, IUdProgressIndicator progressIndicator, bool storeBasics) : base(connection, panelConnection, progressIndicator, storeBasics ? PanelMode.Database | PanelMode.Panel : PanelMode.Panel, null)
    {
    }

    protected internal override void SendProtocolMode()
    {
        // The narrower NonVoltatile mask is chosen only when both mode flags are set and the panel
        // reports protocol 23 or later. Panel-only mode, or both flags at protocol 22, falls back
        // to All.
        PermissionFlags propertyStatusMask = (UpdateIndicators == (PanelMode.Database | PanelMode.Panel) && base.PanelConnection.Info.PanelVersion.Protocol >= 23) ? PermissionFlags.NonVoltatile : PermissionFlags.All;
        base.PanelConnection.SetPropertyStatusMask(propertyStatusMask, ResourceLookup.String(42287403));
    }

    protected internal override IPanelStep[] CreateSteps()
    {
        List<IPanelStep> executors = new List<IPanelStep>();
        ReaderPropertyAccessRightsCache readerPropertyAccessRightsCache = new ReaderPropertyAccessRightsCache(Connection, base.PanelConnection, UpdateIndicators);
        readerPropertyAccessRightsCache.SetLoginRequiredHandler(new Action(this.LoginRequired));
        executors.Add(readerPropertyAccessRightsCache);
        CounterCache counterCache = new CounterCache(base.PanelConnection);
        // The DGP input configuration step is added only in combined Database and Panel mode.
        if (UpdateIndicators == (PanelMode.Database | PanelMode.Panel))
        {
            DGPInputConfigCache dGPInputConfigCache = new DGPInputConfigCache(base.PanelConnection, counterCache);
            executors.Add(dGPInputConfigCache);
        }
        UumData currentUumData = this.CreateUumExecutor(executors);
        IList<ReaderConfig> latestOnlinePhysicalLogicalConfig = this.GetLatestOnlinePhysicalLogicalConfig();
        for (int i = 0; i < latestOnlinePhysicalLogicalConfig.Count; i++)
        {
            executors.Add(new ReaderConfig.ReaderExecutor(latestOnlinePhysicalLogicalConfig[i], currentUumData, counterCache));
        }
        for (int j = 0; j < latestOnlinePhysicalLogicalConfig.Count; j++)
        {
            if (latestOnlinePhysicalLogicalConfig[j].HasFingerPrint())
            {
                executors.Add(new ReaderConfig.FingerKeypadExecutor(latestOnlinePhysicalLogicalConfig[j], counterCache));
            }
        }
        for (int k = 0; k < latestOnlinePhysicalLogicalConfig.Count; k++)
        {
            executors.Add(new ReaderConfig.AlarmPanelExecutor(latestOnlinePhysicalLogicalConfig[k], counterCache));
        }
        // Buzzer steps are added in reverse reader order, so readers A, B, C yield buzzer steps
        // for C, B, A.
        for (int num = latestOnlinePhysicalLogicalConfig.Count - 1; num >= 0; num--)
        {
            executors.Add(new ReaderConfig.BuzzerExecutor(latestOnlinePhysicalLogicalConfig[num]));
        }
        CardFormatParameterSetCache cardFormatParameterSetCache = new CardFormatParameterSetCache();
        for (int l = 0; l < latestOnlinePhysicalLogicalConfig.Count; l++)
        {
            executors.Add(new ReaderConfig.PinPolicyExecutor(latestOnlinePhysicalLogicalConfig[l], cardFormatParameterSetCache));
        }
        // The flag is true whenever the mode is not the combined one, which with this constructor
        // means Panel-only.
        executors.Add(new PanelNetworkExecutor(new Action<Exception>(this.OnPanelCommandFailure), Connection, base.PanelConnection, UpdateIndicators != (PanelMode.Database | PanelMode.Panel), currentUumData, counterCache));
        executors.Add(new CopyLogicalConfigToPanelNetworkByDeviceExecutor(Connection, base.PanelConnection));
        return executors.ToArray();
    }
}
