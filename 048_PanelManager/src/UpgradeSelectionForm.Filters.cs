// Joined from the EvteTix panel manager (015 UpgradeSelectionForm.Filters.cs) into the IXRIREL family.
using System;
using IXRIREL.Utilities;

internal sealed partial class UpgradeSelectionForm
{
    /// <summary>
    /// Message of a failed template load after the upgrade choice.
    /// </summary>
    internal string Error { get; set; }

    private sealed partial class ModelFirmwareFilter
    {
        /// <summary>
        /// True when the firmware of the model is an upgrade the form allows.
        /// </summary>
        internal bool AllowsUpgradeTo(string firmware)
        {
            return owner.CanUpgradeTo(model, firmware);
        }
    }

    private sealed partial class FirmwareListContext
    {
        internal bool AllowsUpgradeTo(string firmware)
        {
            return owner.CanUpgradeTo(model, firmware);
        }

        /// <summary>
        /// True for the templates of the context's model.
        /// </summary>
        internal bool IsOfModel(ConfigSource source)
        {
            return string.Equals(source.GetModel(), modelName, StringComparison.Ordinal);
        }
    }
}
