/*
 * Names the kinds of log event: Service through Software take 0 to 3 in declaration order, and the
 * monitor names are aliases of existing values.
 */
namespace RalroLin.Api
{
    /// <summary>
    /// This enumeration defines the application log events.
    /// </summary>
    public enum LogEventType
    {
        /// <summary>
        /// Service event.
        /// </summary>
        Service,

        /// <summary>
        /// Client event.
        /// </summary>
        Client,

        /// <summary>
        /// Scheduler event.
        /// </summary>
        Scheduler,
        /// <summary>
        /// Software follows Scheduler, so it is 3.
        /// </summary>
        Software,

        // The monitor's names: an event of the services, and the work of a scheduled task.
        Event = Service,
        /// <summary>
        /// Work equals Scheduler (2) and Event equals Service (0), so they do not add new values.
        /// </summary>
        Work = Scheduler
    }
}
