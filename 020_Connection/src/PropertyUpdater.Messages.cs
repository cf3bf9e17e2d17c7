using System.Threading.Tasks;
using Ace;
using SYTELOR.Panel.Connection;

// The halves of PropertyUpdater that PropertyUpdater.cs lacks, written from its calls there: the kinds of its
// messages and the send of its context.

/// <summary>
/// What a device command's message carries besides the device's number (PropertyUpdater.Execute sets the
/// properties of each kind from the command's arguments).
/// </summary>
internal enum MessageKind
{
    None,
    ZoneList,
    Zone,
    Node,
    SetDateTime,
    Login,
    SetOutput,
    RequestCall,
    RequestCallback,
    LoginWithSettings
}

internal sealed partial class PropertyUpdater
{
    private sealed partial class PropertyUpdateContext
    {
        /// <summary>
        /// Sends the message on the connection and gives the panel's reply.
        /// </summary>
        public Task<IMessage> SendAsync()
        {
            return ((CDC4Connection)connection).SendMessage(message);
        }
    }
}
