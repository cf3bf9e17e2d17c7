/*
 * Sends a quit message over a message channel and waits for the peer's reply as a polling
 * operation. Start subscribes four channel handlers and OnComplete removes the same four, so the
 * two lists must stay in step. A status reply ends the operation with no exception. When
 * closeOnCompletion is set, the completion callback gets the channel as its state and closes it.
 */
using UdPluginApi.Utilities;

internal sealed class ShutdownNotifier : PollingOperation
{
    private readonly ConnectionSettings settings;

    /// <summary>
    /// Without closeOnCompletion, both the callback and the state are null, so the channel stays
    /// open after the operation ends.
    /// </summary>
    internal ShutdownNotifier(IUdFailureLog failureLog, ConnectionSettings settings, MessageChannel channel, bool closeOnCompletion) : base(failureLog,
            channel,
            closeOnCompletion ? new System.AsyncCallback(OnQuitCompleted) : null,
            closeOnCompletion ? channel : null) =>
        this.settings = settings;

    /// <summary>
    /// The quit message is built anew on every call and sent with the send timeout from the
    /// settings.
    /// </summary>
    internal void SendQuitMessage() =>
            HandlePoll(CreateQuitMessage(),
                    settings.SendTimeout());

    protected override void Start(MessageChannel channel)
    {
        channel.onApplicationData += HandleData;
        channel.onPong += HandlePong;
        channel.onError += FailWith;
        channel.onStatus += OnStatus;
    }

    protected override void OnComplete(MessageChannel channel)
    {
        channel.onApplicationData -= HandleData;
        channel.onPong -= HandlePong;
        channel.onError -= FailWith;
        channel.onStatus -= OnStatus;
    }

    /// <summary>
    /// The status contents are not read; any status reply counts as success.
    /// </summary>
    private void OnStatus(garrilix.ixviro.messages.srp.Status status)
    {
        Finish();
        SetException(null);
    }

    private static garrilix.ixviro.messages.srp.MessageContainer CreateQuitMessage() =>
            new garrilix.ixviro.messages.srp.MessageContainer()
            {
                type = garrilix.ixviro.messages.srp.MessageContainer.MsgType.QUIT,
                quit = new garrilix.ixviro.messages.srp.Quit()
                {
                    reason = StringLookup.GetString(282937550),
                },
            };

    private static void OnQuitCompleted(System.IAsyncResult result)
    {
        MessageChannel channel = result.AsyncState as MessageChannel;

        (result as ShutdownNotifier).GetException();
        channel.Close();
    }
}
