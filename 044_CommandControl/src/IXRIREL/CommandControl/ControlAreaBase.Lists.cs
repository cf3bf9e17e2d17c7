// The other half of ControlAreaBase, which no part holds: written from its callers (FullSetAreaControl's
// states, ControlAreaBase's own OnSet/OnUnset and EvaluateAlarms). Each list state shows the panel's
// items of one kind and lets the Inhibit action treat them (ZENBEZA's AreaControlBase, 035, has the
// same shape).
using System.Collections.Generic;

namespace IXRIREL.CommandControl
{
    internal abstract partial class ControlAreaBase<TControl>
    {
        /// <summary>
        /// The panel lists the faults that keep the areas from being set: they are shown, and
        /// Inhibit inhibits them. Continuing only refreshes the list.
        /// </summary>
        protected internal void ExitMonitorMode(bool continuing)
        {
            this.inhibited = this.OnSet;
            this.EvaluateAlarms(continuing, first => this.GetDevice().GetFault(first), AreaPhase.Faults, AreaState.Faults);
        }

        /// <summary>
        /// The panel lists the active items: they are shown, and Inhibit inhibits them.
        /// </summary>
        protected internal void EnterMonitorMode(bool continuing)
        {
            this.inhibited = this.OnUnset;
            this.EvaluateAlarms(continuing, first => this.GetDevice().GetActive(first), AreaPhase.ActiveStates, AreaState.ActiveStates);
        }

        /// <summary>
        /// The panel lists the inhibited items: they are shown, and Confirm sets the areas.
        /// </summary>
        protected internal void Reset(bool continuing)
        {
            this.inhibited = null;
            this.EvaluateAlarms(continuing, first => this.GetDevice().GetInhibited(first), AreaPhase.Inhibited, AreaState.Inhibited);
        }

        private void InhibitFaults(object events)
        {
            this.ProcessEvents((IEnumerator<short>)events, AreaState.Setting, eventId => this.GetDevice().InhibitFault(eventId));
        }

        private void InhibitActives(object events)
        {
            this.ProcessEvents((IEnumerator<short>)events, AreaState.Unsetting, eventId => this.GetDevice().InhibitActive(eventId));
        }
    }
}
