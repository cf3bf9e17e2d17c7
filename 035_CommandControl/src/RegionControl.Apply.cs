// The rest of RegionControl, written from its callers: the users' new region is written through the
// panel's user control, as the guarded actions of this framework run (retried while the control is busy;
// a failed action fails the control, and the next attempt throws).
using System;

internal sealed partial class RegionControl
{
    private void SynchronizeInvoke(Action action)
    {
        while (!RunGuarded(action))
        {
        }
    }

    /// <summary>
    /// Gives every selected user the region the view chose (args[0], null for none).
    /// </summary>
    private void ApplyRegions(object[] args)
    {
        GetControl().SetRegion(GetRegionAssignments(args));
    }
}
