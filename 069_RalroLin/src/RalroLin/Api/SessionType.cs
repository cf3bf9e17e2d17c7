/*
 * Types of communication session: Service through Loger take 0 to 4, and the trailing names are
 * aliases that share those values.
 */
namespace RalroLin.Api
{
    /// <summary>
    /// Describes a type of communication session.
    /// </summary>
    public enum SessionType
    {
        /// <summary>
        /// User session, in which a device is dialog'ed.
        /// </summary>
        Service,

        /// <summary>
        /// UD Client (Configurator) session.
        /// </summary>
        Client,

        /// <summary>
        /// Session of scheduled task.
        /// </summary>
        Scheduler,

        /// <summary>
        /// File converter.
        /// </summary>
        Converter,

        /// <summary>
        /// Master journal.
        /// </summary>
        Loger,

        // The programs' own names for their sessions.
        Primary             = Service,
        /// <summary>
        /// Primary and ServicesManager both equal Service, which is 0.
        /// </summary>
        ServicesManager     = Service,
        /// <summary>
        /// ClientApp and the three names after it all equal Client (1); with duplicate values,
        /// Enum.ToString may return any of these names for 1.
        /// </summary>
        ClientApp           = Client,
        NormalLogging       = Client,
        Dedicated           = Client,
        ManualCloseEveryUse = Client
    }
}
