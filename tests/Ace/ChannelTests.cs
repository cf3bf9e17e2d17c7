using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Ace;
using Ace.Communication;
using Xunit;

namespace Tests.Ace
{
    /// <summary>
    /// The loopback channel tests run on their own: with the other test classes running beside them,
    /// Mono's thread pool can hold a datagram's receive callback past the wait.
    /// </summary>
    [CollectionDefinition("Loopback", DisableParallelization = true)]
    public class LoopbackCollection
    {
    }

    [Collection("Loopback")]
    public class ChannelTests
    {
        [Fact]
        public void QuotedTextAfterAStrayByteIsTaken()
        {
            var frame = new FrameBuffer(4, 64);

            Assert.False(frame.Stuff((byte)'x'));
            foreach (byte b in Encoding.ASCII.GetBytes("\"OK\""))
                Assert.True(frame.Stuff(b));
            Assert.Equal("OK", frame.GetQuotedText());
        }

        private sealed class Collector : ICommunicationChannelListener
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly ManualResetEventSlim Received = new ManualResetEventSlim();

            public void OnData(object sender, CommunicationChannelDataReceivedEventArgs eventArgs)
            {
                Text.Append(Encoding.ASCII.GetString(eventArgs.Buffer, eventArgs.Offset, eventArgs.Count));
                Received.Set();
            }

            public void OnError(object sender, UnhandledExceptionEventArgs eventArgs)
            {
            }
        }

        [Fact]
        public void TcpChannelConnectsWritesAndReceives()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                int port = ((IPEndPoint)server.LocalEndpoint).Port;
                using (var channel = new TcpCommunicationChannel("127.0.0.1", port))
                using (var peer = server.AcceptTcpClient())
                {
                    var collector = new Collector();
                    Assert.True(channel.AddListener(collector));

                    channel.Write(Encoding.ASCII.GetBytes("ping"), 0, 4);
                    var buffer = new byte[4];
                    peer.GetStream().ReadTimeout = 5000;
                    int read = 0;
                    while (read < 4) read += peer.GetStream().Read(buffer, read, 4 - read);
                    Assert.Equal("ping", Encoding.ASCII.GetString(buffer));

                    peer.GetStream().Write(Encoding.ASCII.GetBytes("pong"), 0, 4);
                    Assert.True(collector.Received.Wait(5000));
                    Assert.Equal("pong", collector.Text.ToString());
                }
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>
        /// A field of the relay server's reply is read as its plain text, without the quotes.
        /// </summary>
        [Fact]
        public void RelayReplyFieldIsReadAsPlainText()
        {
            MethodInfo deserialize = typeof(DallatraCommunicationChannel).GetMethod("Deserialize", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(string), typeof(string) }, null);
            string reply = "{\r\n\"newRelayServer\": \"relay1.example.com\",\r\n\"newWebKey\": \"K1\"\r\n}";
            Assert.Equal("relay1.example.com", deserialize.Invoke(null, new object[] { reply, "newRelayServer" }));
        }

        [Fact]
        public void UdpChannelSendsAndReceivesDatagrams()
        {
            using (var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int peerPort = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
                int localPort;
                using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    localPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
                }

                using (var channel = new UdpCommunicationChannel())
                {
                    var collector = new Collector();
                    channel.AddListener(collector);
                    channel.Open("127.0.0.1", peerPort, localPort);

                    channel.Write(Encoding.ASCII.GetBytes("ping"), 0, 4);
                    peer.Client.ReceiveTimeout = 5000;
                    IPEndPoint from = null;
                    Assert.Equal("ping", Encoding.ASCII.GetString(peer.Receive(ref from)));
                    Assert.Equal(localPort, from.Port);

                    peer.Send(Encoding.ASCII.GetBytes("pong"), 4, new IPEndPoint(IPAddress.Loopback, localPort));
                    Assert.True(collector.Received.Wait(5000));
                    Assert.Equal("pong", collector.Text.ToString());
                }
            }
        }
    }
}
