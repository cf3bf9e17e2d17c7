// The rest of OutputTestControl (OutputTestControl.cs holds its state and its test runner): the
// tests the service actions start and stop, the work item that runs one, and the control's command
// and code types (OutputTestCommand, OutputTestCode), which no part holds: written from OutputTestControl's calls.
using System;
using System.Threading;
using EvteTix.CommandControl;

/// <summary>
/// The output test's command: the control is begun ready.
/// </summary>
internal enum OutputTestCommand
{
    Ready = 0
}

/// <summary>
/// The output test's controller codes (none is raised).
/// </summary>
internal enum OutputTestCode
{
    None = 0
}

internal sealed partial class OutputTestControl
{
    /// <summary>
    /// Switches the output on for the test.
    /// </summary>
    private void RunTest(short address)
    {
        RunTest(ActivationMode.Activate, address, output => GetControl().Activate(output), ActivationMode.Activate.ToString());
    }

    /// <summary>
    /// Switches the output off again.
    /// </summary>
    private void StopTest(short address)
    {
        RunTest(ActivationMode.Deactivate, address, output => GetControl().Deactivate(output), ActivationMode.Deactivate.ToString());
    }

    private sealed partial class ActionClosure
    {
        /// <summary>
        /// Runs the panel's command for the output, then goes back to idle and shows the mode the
        /// output is in: the test's mode when the panel took it, Enabled otherwise.
        /// </summary>
        internal void Run(object state)
        {
            PendingActionState result = new PendingActionState { pending = this };

            try
            {
                owner.RunGuarded(() => result.completed = callback(address));
                owner.LogMessage(text + " " + address);
            }
            finally
            {
                Interlocked.Exchange(ref owner.activationState, 1);
                owner.RaiseValueEvent(result.completed ? result.pending.state : ActivationMode.Enabled);
            }
        }
    }
}
