internal sealed partial class CommandBuilder
{
    private sealed class DisplayCommand : ISessionFactory
    {
        IPanelSession ISessionFactory.CreateSession(RecordSequence request)
        {
            // Both messages are created but never sent, so this step reports nothing to the panel.
            return new global::ActionStep(delegate
            {
                request.GetContext().CreateMessage("disable acceptSecurityChange:all");
                request.GetContext().CreateMessage("setdiagnoseallowedforservice");
            });
        }
    }
}
