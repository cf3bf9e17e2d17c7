namespace IXRIREL.Utilities
{
    public partial class ControlStatusChangedException
    {
        /// <summary>
        /// Serialization key of the changed control status.
        /// </summary>
        private const string StatusKey = "Status";
    }
}
