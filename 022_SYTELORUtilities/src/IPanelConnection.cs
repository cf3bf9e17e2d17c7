/*
 * Contract for one panel connection. It creates flags updaters, runs device operations and get
 * operations, opens typed control over areas, and sends raw messages whose reply arrives as a
 * task.
 */
namespace SYTELOR.Utilities
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "external usage")]
    [SuppressMessage("Microsoft.Naming", "CA1030:UseEventsWhereAppropriate", Justification = "Nonsense suggestions")]    
    public interface IPanelConnection
    {        
        IFlagsUpdater CreateFlagsUpdater();

        /// <summary>
        /// commandId chooses the command for deviceType, deviceList names the target devices, and
        /// args carries any extra values; info reports progress and warn reports failures.
        /// </summary>
        void PerformOperation(CDC4Devices deviceType, int commandId, int[] deviceList, Action<int, string> info, Action<Exception> warn, object[] args);

        /// <summary>
        /// Returns an untyped object, so callers must cast the result for the operation they asked
        /// for.
        /// </summary>
        object PerformGetOperation(GetOperation operation);

        /// <summary>
        /// T must implement IPanelControl; areas is a params array, so a call may pass none.
        /// </summary>
        T BeginControl<T>(params int[] areas)
            where T : IPanelControl;

        /// <summary>
        /// Sends the message of the given id and data (IMessage.GetData) to the panel; the task gives the
        /// panel's reply (written from 020's PanelCommandBase, its caller).
        /// </summary>
        Task<Ace.IMessage> CreateMessage(string id, byte[] data);
    }
}
