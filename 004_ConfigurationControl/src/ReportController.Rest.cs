// The halves of ReportController's two finders that the file calls but doesn't hold, written after ZENBEZA's (036
// ReportTreeController.cs: CheckExpanded's match and getParent).
using BraleNix.ConfigurationControl.Reports;

internal sealed partial class ReportController
{
    private sealed partial class ExpansionMatcher
    {
        /// <summary>
        /// The same device: index, type and database row.
        /// </summary>
        internal bool IsSameDevice(WPFGraphicalReportElement x)
        {
            return x.DeviceIndex.Equals(Element.DeviceIndex) && x.DeviceType.Equals(Element.DeviceType) && x.DBIndex.Equals(Element.DBIndex);
        }
    }

    private sealed partial class TargetFinder
    {
        /// <summary>
        /// The target's parent: matched on index and type only, so the first node with both values wins.
        /// </summary>
        internal bool IsParent(WPFGraphicalReportElement x)
        {
            return x.DeviceIndex.Equals(Target.ParentDeviceIndex) && x.DeviceType.Equals(Target.ParentDeviceType);
        }
    }
}
