internal sealed partial class CommandBuilder
{
    private sealed class DisplayCommand : ISessionFactory
    {
        IPanelSession ISessionFactory.CreateSession(RecordSequence request)
        {
            // Both messages are sent to the panel in turn, each counted once its reply is in.
            return new RetryCounter(request.GetContext(), 2, async onSent =>
            {
                await request.GetContext().SendMessageAsync(request.GetContext().CreateMessage("disable acceptSecurityChange:all"));
                onSent();
                await request.GetContext().SendMessageAsync(request.GetContext().CreateMessage("setdiagnoseallowedforservice"));
                onSent();
            });
        }
    }
}
