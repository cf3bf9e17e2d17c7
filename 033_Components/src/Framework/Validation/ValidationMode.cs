namespace Components.Framework.Validation
{
    /// <summary>
    /// Indicates how deep validation should go
    /// </summary>
    public enum ValidationMode
    {
        /// <summary>
        /// Normal is the lighter check and Detailed the fuller one.
        /// </summary>
        Normal,
        Detailed
    }
}
