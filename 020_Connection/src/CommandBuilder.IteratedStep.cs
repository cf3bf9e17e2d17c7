using System;
using System.Linq;
using System.Threading.Tasks;

internal sealed partial class CommandBuilder
{
    private sealed class IteratedStep : ISessionFactory
    {
        IPanelSession ISessionFactory.CreateSession(RecordSequence request)
        {
            return new RetryCounter(request.nt(), request.azs().Count(), _ => IterateAsync(request, _));
        }

        private async Task IterateAsync(RecordSequence request, Action onItem)
        {
            foreach (var id in request.azs())
            {
                if (request.nt("PresenceSupervision", id) == null || !System.Convert.ToBoolean(request.nt("PresenceSupervision", id)))
                {
                    var message = request.nt().CreateMessage(StringTable.tg(-1149626753));
                    message.SetProperty("object/id", 0, id);
                    await request.nt().SendMessageAsync(message);
                }

                onItem();
            }
        }
    }
}
