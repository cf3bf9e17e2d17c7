/*
 * For every record key whose PresenceSupervision value is absent or false, sends a message
 * carrying that key as object/id, then counts the key.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

internal sealed partial class CommandBuilder
{
    private sealed class IteratedStep : ISessionFactory
    {
        IPanelSession ISessionFactory.CreateSession(RecordSequence request)
        {
            // The expected count is the key count, which matches one onItem call per key below.
            return new RetryCounter(request.GetContext(), request.EnumerateKeys().Count(), _ => IterateAsync(request, _));
        }

        private async Task IterateAsync(RecordSequence request, Action onItem)
        {
            foreach (var id in request.EnumerateKeys())
            {
                if (request.GetValue("PresenceSupervision", id) == null || !System.Convert.ToBoolean(request.GetValue("PresenceSupervision", id)))
                {
                    var message = request.GetContext().CreateMessage(StringTable.tg(-1149626753));
                    message.SetProperty("object/id", 0, id);
                    await request.GetContext().SendMessageAsync(message);
                }

                // This is called for skipped keys too, so progress reaches the expected count.
                onItem();
            }
        }
    }
}
