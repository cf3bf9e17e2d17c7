internal sealed partial class CommandBuilder
{
    private sealed partial class ActionStep : ISessionFactory
    {
        IPanelSession ISessionFactory.CreateSession(RecordSequence request)
        {
            // Each session gets its own context holding this request, and that context's
            // ReportCompletion is the callback handed to the session.
            return new global::ActionStep(new ActionStepContext { request = request }.ReportCompletion);
        }

        internal sealed partial class ActionStepContext
        {
            public RecordSequence request;
        }
    }
}
