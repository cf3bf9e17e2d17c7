using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using UdPluginApi.Utilities;

/// <summary>
/// Opens a remote session to a panel through the TDA75 server: a TLS connection to the server,
/// the login, then the remote session request for the panel. Completes with the opened message
/// channel, or with the exception that stopped it.
/// </summary>
internal sealed class OpenOperation : CallbackAsyncResult
{
    private readonly IUdFailureLog failureLog;
    private readonly ConnectionSettings settings;
    private readonly string terminalId;
    private readonly string presetType;
    private MessageChannel channel;

    internal OpenOperation(IUdFailureLog failureLog, ConnectionSettings settings, string terminalId, string presetType, AsyncCallback callback, object state)
        : base(callback, state)
    {
        this.failureLog = failureLog;
        this.settings = settings;
        this.terminalId = terminalId;
        this.presetType = presetType;
    }

    internal void BeginAsyncOperation()
    {
        ThreadPool.QueueUserWorkItem(Run);
    }

    internal MessageChannel GetOpenedChannel()
    {
        return channel;
    }

    private void Run(object state)
    {
        try
        {
            TcpClient client = new TcpClient();
            client.Connect(settings.Host(), settings.Port());
            SslStream stream = new SslStream(client.GetStream(), false);
            X509CertificateCollection certificates = new X509CertificateCollection();
            if (settings.Certificate() != null)
            {
                certificates.Add(settings.Certificate());
            }
            stream.AuthenticateAsClient(settings.Host(), certificates, SslProtocols.Tls12, false);
            channel = new MessageChannel(failureLog, stream, settings.SendTimeout(), settings.IdleTimeout());

            LoginHandler login = new LoginHandler(failureLog, settings, channel, null, null);
            login.SendLogin();
            Exception exception = login.GetException();
            if (exception != null)
            {
                throw exception;
            }

            RemoteSessionHandler session = new RemoteSessionHandler(failureLog, settings, channel, null, null);
            session.SendRemoteSessionRequest(terminalId, presetType);
            exception = session.GetException();
            if (exception != null)
            {
                throw exception;
            }

            SetException(null);
        }
        catch (Exception e)
        {
            channel?.Close();
            channel = null;
            SetException(e);
        }
    }
}
