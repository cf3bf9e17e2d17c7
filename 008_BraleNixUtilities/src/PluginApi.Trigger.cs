namespace BraleNix.Utilities
{
    // stub
    //=====================================================
    /// <summary>
    /// Provides control of intrusion panel outputs: activation and deactivation.
    /// </summary>
    public interface IControlOutputTrigger : IControlGeneric
    {
        bool Activate(short outputId);

        bool Deactivate(short outputId);

        /// <summary>
        /// Schedule variants of Activate and Deactivate for the same output.
        /// </summary>
        bool SheduleActivate(short outputId);

        bool SheduleDeactivate(short outputId);
    }
}
