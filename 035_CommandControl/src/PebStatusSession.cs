// Written from its caller (PirCamPictureControl's PEB status): asks a PEB unit for its memory status; the
// unit, its stored pictures and its free memory go to the progress handlers while the session runs (as
// BraleNix 003's command handler passes them on), and the session completes with the panel's result.
using System;
using System.Threading;
using UdPluginApi.Utilities;
using ZENBEZA.Utilities;

internal sealed class PebStatusSession : OperationBase
{
    private readonly int pebId;
    private int sessionId = int.MinValue;
    private Action<int, int, int> progressHandlers;

    internal PebStatusSession(IUdFailureLog failureLog, Func<IControlCamera> controlProvider, IDisplayState displayState, int pebId)
        : base(failureLog, controlProvider, displayState)
    {
        this.pebId = pebId;
    }

    internal void AddProgressHandler(Action<int, int, int> handler)
    {
        Action<int, int, int> current = progressHandlers;
        Action<int, int, int> comparand;
        do
        {
            comparand = current;
            var combined = (Action<int, int, int>)Delegate.Combine(comparand, handler);
            current = Interlocked.CompareExchange(ref progressHandlers, combined, comparand);
        }
        while (current != comparand);
    }

    internal void RemoveProgressHandler(Action<int, int, int> handler)
    {
        Action<int, int, int> current = progressHandlers;
        Action<int, int, int> comparand;
        do
        {
            comparand = current;
            var removed = (Action<int, int, int>)Delegate.Remove(comparand, handler);
            current = Interlocked.CompareExchange(ref progressHandlers, removed, comparand);
        }
        while (current != comparand);
    }

    protected override void SubscribeEvents()
    {
        GetControl().OnPebMemoryStatus += OnPebMemoryStatus;
        GetControl().OnSessionCompleted += OnSessionCompleted;
    }

    protected override void UnsubscribeEvents()
    {
        GetControl().OnPebMemoryStatus -= OnPebMemoryStatus;
        GetControl().OnSessionCompleted -= OnSessionCompleted;
    }

    protected override void StartOperation()
    {
        sessionId = GetControl().GetMemoryStatusBegin(pebId);
        GetControl().OperationStart(sessionId);
    }

    protected override bool TryCancel()
    {
        return GetControl().CancelOperation(sessionId);
    }

    private void OnPebMemoryStatus(int session, int pebIndex, int pictures, int totalMem, int freeMem)
    {
        if (session != sessionId)
        {
            return;
        }

        progressHandlers?.Invoke(pebIndex, pictures, freeMem);
    }

    private void OnSessionCompleted(int session, int result)
    {
        if (session == sessionId)
        {
            Complete(result);
        }
    }
}
