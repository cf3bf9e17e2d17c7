using System;
using Classic.CommandControl;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

/// <summary>
/// The rest of the device session: the command context's members for its views and transfers (matched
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

    // ConfigurationViewCommand (1): the configuration view.
    void CommandContext.ShowConfigurationView()
    {
        this.ShowConfigurationView();
    }

    // BackgroundTransferCommand (8, read from panel, connected): the background transfer.
    void CommandContext.StartBackgroundTransfer(object[] args)
    {
        this.StartBackgroundTransfer(args);
    }

    // FullUploadCommand (6, read from panel, connected): the full upload.
    void CommandContext.StartFullUpload()
    {
        this.StartFullUpload();
    }

    // RestorePointCommand (14, browse panel data, schedulable): a restore point.
    void CommandContext.CreateRestorePoint(object[] args)
    {
        this.CreateRestorePoint(args);
    }

    // DisarmAllCommand (12, command and control actions): the disarm-all script.
    void CommandContext.RunDisarmAllScript(object[] args)
    {
        this.RunDisarmAllScript(args);
    }

    // RestorePointComparisonCommand (13): the restore point comparison.
    void CommandContext.ShowRestorePointComparison(object[] args)
    {
        this.ShowRestorePointComparison(args);
    }

    // LogUploadCommand (3, uploading event log, connected): the event log upload.
    void CommandContext.StartLogUpload()
    {
        this.StartLogUpload();
    }

    // ArmAllCommand (11, command and control actions): the arm-all script.
    void CommandContext.RunArmAllScript(object[] args)
    {
        this.RunArmAllScript(args);
    }
}
