// The other half of StartupDeviceControl, which no part holds: written from its callers (its Activate and
// Deactivate actions and the activation context the loop runs on): an output is switched on or off on the
// panel's output test control, one at a time, and the control is ready again afterwards.
using System;
using System.Threading;

internal sealed partial class StartupDeviceControl
{
    private void Activate(short output)
    {
        Activate(ActivationState.Activating, output, id => GetDevice().Activate(id), UiResources.ResourceText78());
    }

    private void Deactivate(short output)
    {
        Activate(ActivationState.Deactivating, output, id => GetDevice().Deactivate(id), UiResources.ResourceText79());
    }

    private sealed partial class ActivationContext
    {
        /// <summary>
        /// Retries the switch until the control takes it; a refused switch is logged with its
        /// label. The control is ready again in every case.
        /// </summary>
        internal void Run(object state)
        {
            CompletionState completion = new CompletionState();
            completion.Context = this;
            try
            {
                while (!Owner.TryExecute(() => completion.IsCompleted = completion.Context.Predicate(completion.Context.DeviceId)))
                {
                    Thread.Sleep(0);
                }

                if (!completion.IsCompleted)
                {
                    Owner.SendText(Label);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Interlocked.Exchange(ref Owner.reseting, 1);
                Owner.SendModeView(ActivationState.Ready);
            }
        }
    }
}
