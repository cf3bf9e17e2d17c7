/*
 * Sends one message per record key whose PresenceSupervision value is missing or false, and
 * reports each key to the RetryCounter as it goes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

internal sealed partial class CommandBuilder
{
    private sealed class CountedStep : ISessionFactory
    {
        IPanelSession ISessionFactory.CreateSession(RecordSequence request)
        {
            // The count given equals the number of onItem calls, one per key, whether the key is
            // sent or skipped.
            return new RetryCounter(request.GetContext(), request.EnumerateKeys().Count(), _ => RunCountedAsync(request, _));
        }

        private async Task RunCountedAsync(RecordSequence request, Action onItem)
        {
            foreach (var id in request.EnumerateKeys())
            {
                // Keys with supervision on are skipped here but still counted below.
                if (request.GetValue("PresenceSupervision", id) == null || !System.Convert.ToBoolean(request.GetValue("PresenceSupervision", id)))
                {
                    var message = request.GetContext().CreateMessage(StringTable.tg(-1149626681));
                    message.SetProperty("object/id", 0, id);
                    await request.GetContext().SendMessageAsync(message);
                }

                onItem();
            }
        }
    }
}
