/*
 * Runs a reset sequence against the panel: a probe message, then attempts numbered 1 through a
 * count loaded from the loader context, each reported to the RetryCounter once sent. Replies to an
 * attempt whose id matches a set value are sent back to the device.
 */
using System;
using System.Threading.Tasks;

internal sealed partial class CommandBuilder
{
    private sealed class ResetCommand : ISessionFactory
    {
        IPanelSession ISessionFactory.CreateSession(RecordSequence request)
        {
            // GetAttemptCount adds 1 for the probe, so with a loaded count of 2 the counter
            // expects 3 reports: the probe, attempt 1 and attempt 2.
            return new RetryCounter(request.GetContext(), GetAttemptCount(request), _ => RetryAsync(request, _));
        }

        private static int ParseCountValue(RecordSequence request)
        {
            return int.Parse(request.GetContext().GetLoaderContext().TryLoadIntegerValue(StringTable.tg(-1149617607)));
        }

        private static int GetAttemptCount(RecordSequence request)
        {
            return 1 + ParseCountValue(request);
        }

        private async Task RetryAsync(RecordSequence request, Action onAttempt)
        {
            await SendProbeAsync(request);
            onAttempt();
            // The value is parsed again here, and the loop runs zero times when it is 0 or less.
            var attemptLimit = ParseCountValue(request);
            for (var attemptIndex = 1; attemptIndex <= attemptLimit; attemptIndex++)
            {
                await AttemptAsync(request, attemptIndex);
                onAttempt();
            }
        }

        private async Task SendProbeAsync(RecordSequence request)
        {
            var message = request.GetContext().CreateMessage(StringTable.tg(-1149617445));
            await request.GetContext().SendMessageAsync(message);
        }

        private async Task AttemptAsync(RecordSequence request, int messageIndex)
        {
            var message = request.GetContext().CreateMessage(StringTable.tg(-1149617427));
            message.SetProperty(StringTable.tg(-1149626336), 0, messageIndex);
            message.SetProperty(StringTable.tg(-1149626319), 0, messageIndex);
            var response = await request.GetContext().SendMessageAsync(message);
            // The comparison is ordinal, so case must match exactly.
            if (StringComparer.Ordinal.Equals(StringTable.tg(-1149617422), response.Info.Id))
            {
                await request.GetContext().SendMessageAsync(response);
            }
        }
    }
}
