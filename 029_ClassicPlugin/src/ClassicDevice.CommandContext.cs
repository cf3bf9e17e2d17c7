using System;
using Classic.CommandControl;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

/// <summary>
/// The rest of the device session: the commands' short names for its views and transfers (matched
/// by the command's id, permission and state rule), the command and control view ShowPluginControl
/// shows, and the tree node the configuration view opens on.
/// </summary>
internal sealed partial class ClassicDevice
{
    /// <summary>
    /// The command and control view (024), built on first use and kept.
    /// </summary>
    private CommandControl commandControl;

    /// <summary>
    /// Tree node the configuration view selects when it opens: the one the last view had selected.
    /// </summary>
    private int selectedTreeNode;

    private void CreateCommandControl()
    {
        if (commandControl == null)
        {
            IServiceProvider context = (IServiceProvider)this.GetContext();
            commandControl = new CommandControl(ServiceProviderExtensions.Resolve<IUdFailureLog>(context), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(context), ServiceProviderExtensions.Resolve<IUdContextAuthorization>(context).IsAuthorized);
        }
    }

    // Open (1): the configuration view.
    void CommandContext.Open()
    {
        this.ShowConfigurationView();
    }

    // Retry (8, read from panel, connected): the background transfer.
    void CommandContext.Open(object[] args)
    {
        this.StartBackgroundTransfer(args);
    }

    // Disconnect (6, read from panel, connected): the full upload.
    void CommandContext.Clear()
    {
        this.StartFullUpload();
    }

    // Clear (14, browse panel data, schedulable): a restore point.
    void CommandContext.Clear(object[] args)
    {
        this.CreateRestorePoint(args);
    }

    // Save (12, command and control actions): the disarm-all script.
    void CommandContext.Save(object[] args)
    {
        this.RunDisarmAllScript(args);
    }

    // Import (13): the restore point comparison.
    void CommandContext.Import(object[] args)
    {
        this.ShowRestorePointComparison(args);
    }

    // Reset (3, uploading event log, connected): the event log upload.
    void CommandContext.Export()
    {
        this.StartLogUpload();
    }

    // Export (11, command and control actions): the arm-all script.
    void CommandContext.Export(object[] args)
    {
        this.RunArmAllScript(args);
    }
}
