/*
 * Sends one probe message, then one numbered attempt message for each index from 1 up to a limit
 * read from the loader context, and reports each send to the RetryCounter. When an attempt's reply
 * carries a particular id, that reply is sent on to the device as well.
 */
using System;
using System.Threading.Tasks;

internal sealed partial class CommandBuilder
{
    private sealed class RepeatedStep : ISessionFactory
    {
        IPanelSession ISessionFactory.CreateSession(RecordSequence request)
        {
            // The count is 1 + limit, matching the probe plus each attempt; a limit of 3 gives 4
            // calls.
            return new RetryCounter(request.GetContext(), ComputeRepeatCount(request), _ => RunRepeatedAsync(request, _));
        }

        private static int ParseLimit(RecordSequence request)
        {
            // int.Parse throws if the loaded text is null or not a whole number, and since this
            // also runs from CreateSession, session creation fails with it.
            return int.Parse(request.GetContext().GetLoaderContext().TryLoadIntegerValue(StringTable.tg(-1149617479)));
        }

        private static int ComputeRepeatCount(RecordSequence request)
        {
            return 1 + ParseLimit(request);
        }

        private async Task RunRepeatedAsync(RecordSequence request, Action onRepeat)
        {
            await SendProbeAsync(request);
            onRepeat();
            var limit = ParseLimit(request);
            for (var index = 1; index <= limit; index++)
            {
                await RepeatAttemptAsync(request, index);
                onRepeat();
            }
        }

        private async Task SendProbeAsync(RecordSequence request)
        {
            var message = request.GetContext().CreateMessage(StringTable.tg(-1149617830));
            await request.GetContext().SendMessageAsync(message);
        }

        private async Task RepeatAttemptAsync(RecordSequence request, int messageIndex)
        {
            var message = request.GetContext().CreateMessage(StringTable.tg(-1149617810));
            // Both properties carry the same index.
            message.SetProperty(StringTable.tg(-1149626336), 0, messageIndex);
            message.SetProperty(StringTable.tg(-1149626319), 0, messageIndex);
            var response = await request.GetContext().SendMessageAsync(message);
            if (StringComparer.Ordinal.Equals(StringTable.tg(-1149617804), response.Info.Id))
            {
                await request.GetContext().SendMessageAsync(response);
            }
        }
    }
}
