using System;

namespace Scheduler.Control
{
    /// <summary>
    /// Used to identify the destination page in the wizard.
    /// </summary>
    public enum WizardStep
    {
        /// <summary>
        /// Zero, so a default or unset WizardStep value reads as None.
        /// </summary>
        None = 0,

        TaskType,

        DateTime,

        DevicesAndActions,

        Finish
    };
}
