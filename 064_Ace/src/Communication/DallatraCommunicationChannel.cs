/*
 * Opens and runs a byte channel to a device through a cloud relay. ResolveRelay posts signed
 * parameters to the cloud's authentication server and pulls the relay host and web key out of the
 * JSON reply. OpenRelay then connects a TcpClient to that host, optionally wraps it in TLS, sends
 * the serial number, port and key as JSON, and needs a non-empty reply before it starts background
 * reads. Received bytes go to DataReceived and errors go to ForwardException, while Write sends on
 * the shared relayStream under a lock. Close or Dispose clears relayStream, so BeginRead queues no
 * further reads.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Ace.DALLATRA;

namespace Ace.Communication
{
	public partial class DallatraCommunicationChannel : AbstractCommunicationChannel
	{
		private readonly DallatraCloud cloud;
		private readonly TcpClient tcpClient;
		/// <summary>
		/// Reused by every read, and DataReceived gets a slice of it, so its contents hold only
		/// until the next read is queued.
		/// </summary>
		private readonly byte[] readBuffer = new byte[4096];
		/// <summary>
		/// Serializes Write calls so bytes from concurrent writers do not interleave on the stream.
		/// </summary>
		private readonly object writeLock = new object();

		/// <summary>
		/// Null before OpenRelay and after Close or Dispose; readers take a local copy because
		/// another thread can clear it.
		/// </summary>
		private Stream relayStream;
		private IAsyncResult pendingRead = null;

		public DallatraCommunicationChannel(DallatraCloud cloud)
			: this(cloud, null) { }
		public DallatraCommunicationChannel(DallatraCloud cloud, TcpClient client)
		{
			this.cloud = cloud;
			// With no client given, a new unconnected TcpClient is created; Close and Dispose
			// release it either way.
			tcpClient = client ?? new TcpClient();
		}

		[Obsolete("Use two methods 'ResolveRelay' and 'OpenRelay' instead.")]
		public void Open(string serialNumber, string passcode, int port)
		{
			// Always opens the relay over TLS.
			OpenRelay(serialNumber, ResolveRelay(serialNumber, passcode), port, true);
		}

		public RelayData ResolveRelay(string serialNumber, string passcode)
		{
			var authParams = cloud.PrepareAuthenticationParams(serialNumber, passcode);
			string response;
			using (var client = new WebClient())
			{
				foreach (var header in cloud.GetHeaders())
					client.Headers.Add(header.Key, header.Value);

				// Sends the parameters as a form-encoded POST; a failing HTTP status makes
				// UploadValues throw WebException before any parsing.
				var data = client.UploadValues(cloud.AuthServer, "POST", authParams);
				response = Encoding.UTF8.GetString(data);
			}

			string newRelayServer = Deserialize(response, "newRelayServer");
			string newWebKey = Deserialize(response, "newWebKey");
			// Both fields must be present and non-empty; otherwise the reply is treated as an
			// error.
			if (!String.IsNullOrEmpty(newRelayServer) && !String.IsNullOrEmpty(newWebKey))
			{
				// The setters are internal, so callers outside the assembly get filled RelayData
				// only from here.
				var relayData = default(RelayData);
				relayData.SetRelayServer(newRelayServer);
				relayData.SetWebKey(newWebKey);
				relayData.SetProduct(Deserialize(response, "product"));
				return relayData;
			}

			string reason = null;
			Match m;
			string details = null;
			if (!String.IsNullOrEmpty(response) && response.IndexOf("errorDetail") >= 0)
			{
				Regex regex;
				regex = new Regex("errorDetail.*?200", RegexOptions.Singleline);
				m = regex.Match(response);
				details = m.Success ? m.Groups[1].Value : null;
				reason = Deserialize(response, "message");
			}
			// Without a message field a generic text is used, and the status is ProtocolError in
			// both cases.
			var ex = new WebException(reason ?? "Server error.", WebExceptionStatus.ProtocolError);
			if (!String.IsNullOrEmpty(details))
				ex.Data.Add("details", details);
			throw ex;
		}

		public void OpenRelay(string serialNumber, RelayData relayData, int port, bool secure)
		{
			// True means setup has not succeeded, so the finally block closes the channel; it is
			// set before connecting so an exception from Connect, TLS or the write leaves it true.
			var connected = false;
			try
			{
				connected = true;
				tcpClient.Connect(relayData.RelayServer, cloud.RelayPort);
				if (secure)
				{
					var stream = new SslStream(tcpClient.GetStream(), false, new RemoteCertificateValidationCallback(cloud.ValidateServerCertificate));
					this.relayStream = stream;
					// Certificate checks go to the cloud object, which can accept its configured
					// certificate.
					stream.AuthenticateAsClient(relayData.RelayServer);
				}
				else
					this.relayStream = tcpClient.GetStream();
				// credentials
				var json = BuildCredentialsJson(serialNumber, port, relayData.WebKey);
				var bytes = Encoding.UTF8.GetBytes(json);
				relayStream.Write(bytes, 0, bytes.Length);
				// The relay must answer the credentials with at least one byte; a zero-length read
				// means it closed the connection and is treated as a rejected handshake. The reply
				// content is not inspected.
				connected = relayStream.Read(readBuffer, 0, readBuffer.Length) == 0;
				if (connected)
					throw new InvalidDataException("Invalid handshake");
				// Reached only with the flag false, so the channel stays open.
				BeginRead();
			}
			finally
			{
				if (connected)
					Close();
			}
		}

		public void Close()
		{
			// Local copy so a concurrent AbandonStream clearing the field cannot cause a null
			// dereference.
			var stream = this.relayStream;
			if (stream != null)
				stream.Close();

			tcpClient.Close();
			// Clears relayStream so Write reports not connected and no further reads are queued.
			AbandonStream();
		}

		#region Json handling

		private static string Deserialize(string json, string name)
		{
			Regex r;
			// Captures everything after the quoted name and colon up to the first comma followed
			// by a line break, so a field is found only when a comma ends its line; e.g. the line
			// "product": "A1", yields "A1" with its quotes.
			r = new Regex("\"" + Regex.Escape(name) + "\" *: *(.*?),\\r?\\n", RegexOptions.Singleline);
			var m = r.Match(json);
			// A missing field yields null.
			return Deserialize(m.Success ? m.Groups[1].Value : null);
		}

		private static string Deserialize(string value)
		{
			if (String.IsNullOrEmpty(value))
				return value;

			Regex r;
			// Matches a double quote, a backslash followed by one non-u character, or a
			// backslash-u escape with four hex digits.
			r = new Regex(@"(\\(?:[^u]|u[0-9a-fA-F]{4})|"")", RegexOptions.Singleline);

			var matches = r.Matches(value);
			// Walks the matches from last to first so each Remove and Insert leaves the indexes of
			// earlier matches unchanged.
			for (int i = matches.Count - 1; i >= 0; i--)
			{
				var m = matches[i];
				int index = m.Index;
				string s = m.Value;
				switch (s)
				{
					case "\"":
					case @"\\":
						// A bare quote is dropped, and an escaped backslash keeps one backslash.
						value = value.Remove(index, 1);
						break;
					case @"\b":
						value = value.Remove(index, 2).Insert(index, "\b");
						break;
					case @"\f":
						value = value.Remove(index, 2).Insert(index, "\f");
						break;
					case @"\n":
						value = value.Remove(index, 2).Insert(index, "\n");
						break;
					case @"\r":
						value = value.Remove(index, 2).Insert(index, "\r");
						break;
					case @"\t":
						value = value.Remove(index, 2).Insert(index, "\t");
						break;
					default:
						// The four hex digits become one UTF-16 char, e.g. backslash-u0041 becomes
						// A.
						char c = (char)int.Parse(m.Value.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
						value = value.Remove(index, 6).Insert(index, new string(c, 1));
						break;
				}
			}

			return value;
		}

		private static string Serialize(string value)
		{
			var result = new StringBuilder();
			foreach (char c in value)
			{
				switch (c)
				{
					case '"':
					case '\\':
						result.Append('\\')
							  .Append(c);
						break;
					case '\b':
						result.Append(@"\b");
						break;
					case '\f':
						result.Append(@"\f");
						break;
					case '\n':
						result.Append(@"\n");
						break;
					case '\r':
						result.Append(@"\r");
						break;
					case '\t':
						result.Append(@"\t");
						break;
					default:
						// Control characters and everything above 127 are written as lowercase
						// backslash-u escapes, e.g. é becomes backslash-u00e9, so the output is
						// plain ASCII.
						if (c < ' ' || c > 127)
							result.AppendFormat(@"\u{0:x4}", (int)c);
						else
							result.Append(c);
						break;
				}
			}
			return result.ToString();
		}

		private static string BuildCredentialsJson(string id, int port, string key)
		{
			// e.g. id AB1, port 80 and key k give {"id":"AB1","port":80,"key":"k"}, with the port
			// written as a bare number.
			return String.Format("{{\"id\":\"{0}\",\"port\":{1},\"key\":\"{2}\"}}", Serialize(id), port, Serialize(key));
		}

		#endregion

		private void AbandonStream()
		{
			// Exchange hands the stream to exactly one caller, so concurrent Close and Dispose
			// calls dispose it once.
			var stream = Interlocked.Exchange(ref relayStream, null);
			if (stream != null)
				stream.Dispose();
		}

		private void ReadCallback(IAsyncResult result)
		{
			try
			{
				// The stream comes from the async state rather than the field, so a read that
				// finishes after Close still ends on the stream it began on.
				var stream = result.AsyncState as Stream;
				pendingRead = null;
				var read = stream.EndRead(result);

				// A zero-byte read means the relay closed the connection; the channel is disposed
				// before the error is forwarded.
				if (read == 0) // disconnected
				{
					Dispose(true);
					ForwardException(new EndOfStreamException());
					return;
				}

				if (read > 0) // data read
					DataReceived(readBuffer, 0, read);

				// The next read is queued only after DataReceived returns, because it reuses
				// readBuffer.
				BeginRead();
			}
			catch (Exception x)
			{
				// Errors from EndRead or DataReceived end the loop, since no further read is
				// queued.
				ForwardException(x);
			}
		}

		private void BeginRead()
		{
			// Snapshots relayStream; when it is already null the read loop stops here.
			var state = new ReceiveState();
			state.channel = this;
			state.stream = relayStream;
			if (state.stream != null)
				ThreadPool.QueueUserWorkItem(new WaitCallback(state.Run));
		}

		protected override void Dispose(bool explicitDispose)
		{
			try
			{
				if (explicitDispose)
				{
					((IDisposable)tcpClient).Dispose();
					AbandonStream();
				}
			}
			finally
			{
				base.Dispose(explicitDispose);
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			var stream = this.relayStream;
			if (stream == null)
				throw new IOException(ErrorMessages.NotConnected());
			lock (writeLock)
				stream.Write(buffer, offset, count);
		}

		private sealed partial class ReceiveState
		{
			public DallatraCommunicationChannel channel;
			public Stream stream;
		}

		/// <summary>
		/// Filled by ResolveRelay and passed to OpenRelay; a default instance has all fields null.
		/// </summary>
		public struct RelayData
		{
			private string relayServer;
			private string webKey;
			private string product;

			public string RelayServer
			{
				get { return relayServer; }
			}

			internal void SetRelayServer(string value)
			{
				relayServer = value;
			}

			public string WebKey
			{
				get { return webKey; }
			}

			internal void SetWebKey(string value)
			{
				webKey = value;
			}

			public string Product
			{
				get { return product; }
			}

			internal void SetProduct(string value)
			{
				product = value;
			}
		}
	}
}
