// Joined from BraleNix's ControlOperationBase (003): the operation layer of the control framework, whose
// controls run one command on each of their indexes and report the progress. Its members take the names
// ZENBEZA's controls call them by.
using System;

using ZENBEZA.Utilities;

internal abstract class IndexedProgressControl<TControl, TCmd> : ControlBase<TControl, TCmd>
    where TControl : IControlGeneric
    where TCmd : struct
{
    protected Action<short> alarmIdSink;

    protected int[] itemIds;

    protected ControlState targetState;

    internal IndexedProgressControl(
        UdPluginApi.Utilities.IUdFailureLog failureLog, 
        IActiveSystemControl activeSystem, 
        int deviceIdentifier,
        TCmd command,
        int[] inputIndexes,
        EventHandler<UdPluginApi.Events.EventUdDeviceControlProgressChangedParameters> progressChanged,
        EventHandler<UdPluginApi.Events.EventUdDeviceLog> deviceLog
        /* parent class specific args */ , 
        ControlMode deviceType,
        ControlState executingState)
        : base(
        failureLog,
        activeSystem,
        deviceIdentifier,
        command,
        inputIndexes,
        progressChanged,
        deviceLog,
        null,
        deviceType)
    {
        // Cloned so that later changes to the caller's array do not alter the items being
        // processed.
        this.itemIds = (int[])inputIndexes.Clone();
        this.targetState = executingState;
        // Virtual call made from the constructor, so it runs before the derived constructor body.
        // Actions must read derived fields only when they are invoked.
        this.BindActions(command);
    }
    #region -- View report handling --

    protected internal override void OnControlState(ControlState newViewState)
    {
        // Loop over all input ids (either just one, or multiple ones)
        for (int i = 0; i < itemIds.Length; i++)
        {
            int index = itemIds[i];
            // Ids outside 0 to 32766 are skipped, and no progress is reported for them.
            if (index < 0 || index >= short.MaxValue) continue;

            short id = (short)index;

            try
            {
                // Invoke the command for that input id
                if (!RunGuarded(delegate { alarmIdSink(id); })) break;
            }
            catch (Exception)
            {
                // A throwing item stops the loop, but 100 is still reported and the operation
                // still ends.
                break;
            }
            
            // Progress counts the items before this one. For example, with 4 ids it reports 0, 25,
            // 50 and 75, then 100.
            LogProgress(i * 100 / itemIds.Length);
        }
        LogProgress(100);

        CompleteOperation();
    }


    protected internal override void OnControlStateFailed(ControlState newViewState)
    {
        // nothing to do.
    }
    #endregion
}
