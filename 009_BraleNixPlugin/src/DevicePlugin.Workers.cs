// The halves of DevicePlugin's nested helpers that no file of the tree holds (their fields are in
// DevicePlugin.cs): the shared delegates and the workers' Run methods, written from their callers.
// Each worker runs on the thread pool the transfer its command queued (the progress title it starts
// with names the same job as the one-step commands: read, write, panel-master and download-master
// synchronisation), with the options of the transfer dialog.
using System;
using System.Collections.Generic;
using System.Data;
using UdPluginApi;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed partial class DevicePlugin
{
  private sealed partial class SharedDelegates
  {
    internal int GetIdentifier(DeviceEntry entry) => entry.Identifier;

    // The command states before the first state change: those of a device in no state yet.
    internal bool GetState(DeviceEntry entry) => entry.IsAvailable(UdDeviceState.None);

    // The selected devices are passed on by index, as RunDeviceOperation reads them.
    internal object GetIdentifier(UIDeviceData device) => device.Index;
  }

  private sealed partial class DeviceCommandState
  {
    internal void Run(object state)
    {
      this.Operation = (connection, indicator) => this.Owner.panelConnection.SelectedRead(connection, indicator, this.Upload, this.Synchronize, this.SynchronizeConfiguration, this.PassCode);
      this.Owner.RunOperation(this.Operation, ResourceStrings.LocalizedText92(), (IUdProgressIndicator) null);
    }
  }

  private sealed partial class AccountCodeWorkerState
  {
    internal void Run(object state)
    {
      this.Operation = (connection, indicator) => this.Owner.panelConnection.SelectedWrite(connection, indicator, this.Upload, this.Synchronize, this.SynchronizeConfiguration, this.PassCode);
      this.Owner.RunOperation(this.Operation, ResourceStrings.LocalizedText82(), (IUdProgressIndicator) null);
    }
  }

  private sealed partial class ConfigurationTransferState
  {
    internal void Run(object state)
    {
      this.Operation = (connection, indicator) => this.Owner.panelConnection.SynchronizationPanelMaster(connection, indicator, this.Upload, this.Synchronize, this.SynchronizeConfiguration, this.PassCode);
      this.Owner.RunOperation(this.Operation, ResourceStrings.LocalizedText84(), (IUdProgressIndicator) null);
    }
  }

  private sealed partial class ConnectionUpdateState
  {
    internal void Run(object state)
    {
      this.Operation = (connection, indicator) => this.Owner.panelConnection.SynchronizationDLMaster(connection, indicator, this.Upload, this.Synchronize, this.SynchronizeConfiguration, this.PassCode);
      this.Owner.RunOperation(this.Operation, ResourceStrings.LocalizedText84(), (IUdProgressIndicator) null);
    }
  }

  private sealed partial class ConfigurationWorkerState
  {
    internal void Run(object state)
    {
      this.Operation = (connection, indicator) => this.Owner.panelConnection.SynchronizationPanelMaster(connection, indicator, true, this.Encrypt, true, false);
      this.Owner.RunOperation(this.Operation, ResourceStrings.LocalizedText84(), (IUdProgressIndicator) null);
    }
  }

  private sealed partial class CdcReadWriteWorker
  {
    internal void Run(object state)
    {
      this.Wrapper = (connection, indicator) => this.Operation(connection, indicator, this.DeviceIndexes.ToArray());
      this.Owner.RunOperation(this.Wrapper, ResourceStrings.LocalizedText88(), (IUdProgressIndicator) null);
    }
  }
}
