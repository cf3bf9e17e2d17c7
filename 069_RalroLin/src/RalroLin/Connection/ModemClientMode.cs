namespace RalroLin.Connection
{
    /// <summary>
    /// Defines the type of modem connection client connection.
    /// </summary>
    public enum ModemClientMode
    {
        /// <summary>
        /// Undefined not set.
        /// </summary>
        None = 0,

        /// <summary>
        /// Direct dial mode.
        /// </summary>
        Dial,

        /// <summary>
        /// Dial mode with callback.
        /// </summary>
        Callback
    }
}
