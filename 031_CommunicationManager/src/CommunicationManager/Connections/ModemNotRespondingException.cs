/*
 * An exception that carries only a message, which it passes to the base Exception unchanged.
 */
using System;

namespace CommunicationManager.Connections {
    public class ModemNotRespondingException : Exception {
        public ModemNotRespondingException(string message) : base(message) {

        }
    }
}
