/*
 * Runs a login exchange as a polling operation. SendLogin builds a login message with protocol
 * version 1.0 and the client id and secret from the connection settings, then passes it to
 * HandlePoll with the configured connect timeout. Start attaches this handler to the channel's
 * data, pong, error and status events, and OnComplete detaches the same four.
 */
using System;
using UdPluginApi.Utilities;
using garrilix.ixviro.messages.srp;

internal sealed class LoginHandler : PollingOperation
{
	private readonly ConnectionSettings settings;

	internal LoginHandler(IUdFailureLog log, ConnectionSettings configuration, MessageChannel protocol, AsyncCallback clientCallback, object state)
		: base(log, protocol, clientCallback, state)
	{
		settings = configuration;
	}

	internal void SendLogin()
	{
		MessageContainer stMsg = CreateLoginMessage();
		HandlePoll(stMsg, settings.ConnectTimeout());
	}

	protected override void Start(MessageChannel channel)
	{
		channel.onApplicationData += HandleData;
		channel.onPong += HandlePong;
		channel.onError += FailWith;
		channel.onStatus += HandleStatus;
	}

	protected override void OnComplete(MessageChannel channel)
	{
		channel.onApplicationData -= HandleData;
		channel.onPong -= HandlePong;
		channel.onError -= FailWith;
		channel.onStatus -= HandleStatus;
	}

	private MessageContainer CreateLoginMessage()
	{
		MessageContainer messageContainer = new MessageContainer();
		messageContainer.type = MessageContainer.MsgType.LOGIN;
		messageContainer.login = new Login();
		messageContainer.login.protocol_version = new ProtocolVersion();
		messageContainer.login.protocol_version.major = 1u;
		messageContainer.login.protocol_version.minor = 0u;
		messageContainer.login.credentials = new UsernamePasswordCredentials();
		messageContainer.login.credentials.username = settings.ClientId();
		messageContainer.login.credentials.password = settings.ClientSecret();
		return messageContainer;
	}
}
