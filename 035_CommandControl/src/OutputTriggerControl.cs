/*
 * Starts output triggers for generator and ventilation. BindActions stores, in the inherited
 * alarmIdSink, the handler that matches the TriggerKind, and each handler sends one device call
 * for a pseudo address. GetDescription supplies the localized text for the same four kinds.
 */
using System;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZENBEZA.Utilities;

sealed class OutputTriggerControl : IndexedProgressControl<IControlOutputTrigger, TriggerKind>
{
    /// <summary>
    /// Passes ControlMode.Indexed and ControlState.OutputTrigger to the base; there is no other
    /// setup.
    /// </summary>
    internal OutputTriggerControl(IUdFailureLog failureLog, IActiveSystemControl enginesModel, int index
        , TriggerKind command, int[] area, EventHandler<EventUdDeviceControlProgressChangedParameters> progress
        , EventHandler<EventUdDeviceLog> deviceLog)
        : base(failureLog, enginesModel, index, command, area, progress, deviceLog, ControlMode.Indexed, ControlState.OutputTrigger)
    {
    }

    /// <summary>
    /// Kinds other than these four get no description (null).
    /// </summary>
    protected internal override string GetDescription(TriggerKind command)
    {
        switch (command)
        {
            case TriggerKind.GeneratorOn: return LocalizedStrings.GetResourceText119();
            case TriggerKind.GeneratorOff: return LocalizedStrings.GetResourceText120();
            case TriggerKind.VentilationOn: return LocalizedStrings.GetResourceText121();
            case TriggerKind.VentilationOff: return LocalizedStrings.GetResourceText122();
            default: return null;
        }
    }

    protected internal override string[] GetArguments(TriggerKind command)
    {
        return null;
    }

    /// <summary>
    /// Generator kinds use the direct Activate and Deactivate calls, and ventilation kinds use the
    /// Shedule variants. Any other kind leaves alarmIdSink unchanged.
    /// </summary>
    protected internal override void BindActions(TriggerKind command)
    {
        switch (command)
        {
            case TriggerKind.GeneratorOn: alarmIdSink = PerformShedulerGeneratorOn; break;
            case TriggerKind.GeneratorOff: alarmIdSink = PerformShedulerGeneratorOff; break;
            case TriggerKind.VentilationOn: alarmIdSink = PerformShedulerVentilationOn; break;
            case TriggerKind.VentilationOff: alarmIdSink = PerformShedulerVentilationOff; break;
        }
    }

    private void PerformShedulerGeneratorOn(short pseudoAddress)
    {
        GetControl().Activate(pseudoAddress);
    }

    private void PerformShedulerVentilationOn(short pseudoAddress)
    {
        GetControl().SheduleActivate(pseudoAddress);
    }

    private void PerformShedulerGeneratorOff(short pseudoAddress)
    {
        GetControl().Deactivate(pseudoAddress);
    }

    private void PerformShedulerVentilationOff(short pseudoAddress)
    {
        GetControl().SheduleDeactivate(pseudoAddress);
    }
}
