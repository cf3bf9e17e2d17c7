/*
 * Holds the settings for reaching the cloud service and supplies what the relay channel needs:
 * extra HTTP headers, a TLS certificate check and signed authentication parameters. The signature
 * chains HMAC-SHA256 over the current UTC time, the auth server's path and query and the device
 * id, starting from the configured signature key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Ace.DALLATRA
{
	public class DallatraCloud
	{
		private readonly Uri authServer;
		private readonly string apiKey;

		/// <summary>
		/// Must be 1 to 64 bytes; PrepareAuthenticationParams throws when it is null or outside
		/// that range.
		/// </summary>
		private readonly byte[] sigKey;

		private readonly int port;

		private readonly string appType;

		private readonly string appVersion;

		private readonly X509Certificate cert;

		public DallatraCloud(string authServer, int relayPort, string appType, string appVersion, string apiKey, byte[] sigKey, X509Certificate certificate)
		{
			this.authServer = new Uri(authServer, UriKind.Absolute);
			this.port = relayPort;
			this.appType = appType;
			this.appVersion = appVersion;
			this.apiKey = apiKey;
			this.sigKey = sigKey;
			this.cert = certificate;
		}

		/// <summary>
		/// Leaves the signature key null, so PrepareAuthenticationParams throws on every call.
		/// </summary>
		[Obsolete("Using contructor without 'signature key' make the instance unusable")]
		public DallatraCloud(string authServer, int relayPort, string appType, string appVersion)
			: this(authServer, relayPort, appType, appVersion, null, null, null) { }

		[Obsolete("Using contructor without 'signature key' make the instance unusable")]
		public DallatraCloud(string authServer, int relayPort, string appType, string appVersion, X509Certificate certificate)
			: this(authServer, relayPort, appType, appVersion, null, null, certificate) { }

		public string AuthServer
		{
			// Returns the string exactly as given to the constructor, not the normalized URI.
			get { return authServer.OriginalString; }
		}

		public int RelayPort
		{
			get { return port; }
		}

		public string AppType
		{
			get { return appType; }
		}

		public string AppVersion
		{
			get { return appVersion; }
		}

		public X509Certificate Certificate
		{
			get { return cert; }
		}

		public virtual IEnumerable<KeyValuePair<string, string>> GetHeaders()
		{
			// The API key header is sent only when a key was configured.
			if (apiKey != null)
				yield return new KeyValuePair<string, string>("X-Api-Key", apiKey);
		}

		public virtual bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// Only exact flag values are matched; a combination such as a name mismatch plus chain
			// errors falls through to rejection.
			switch (sslPolicyErrors)
			{
				case SslPolicyErrors.None:
					return true;
				case SslPolicyErrors.RemoteCertificateChainErrors:
					// Accepts an untrusted chain only if one of its elements has the same hash
					// string as the configured certificate.
					if (Certificate != null)
					{
						var certHash = Certificate.GetCertHashString();
						foreach (var certKey in chain.ChainElements)
						{
							if (certKey.Certificate.Thumbprint == certHash)
								return true;
						}
					}
					return false;
			}
			return false;
		}

		public NameValueCollection PrepareAuthenticationParams(string id, string passcode)
		{
			if (sigKey == null)
				throw new InvalidOperationException("Using contructor without 'signature key' make the instance unusable");
			if (sigKey.Length == 0 || sigKey.Length > 64)
				throw new InvalidOperationException("Signature key should be [1..64].");
			string now;
			{
				var utcNow = DateTime.UtcNow;
				// Round-trip format keeps UTC with a Z suffix and seven fractional digits; the
				// same string is sent as date and fed into the signature.
				now = utcNow.ToString("o", CultureInfo.InvariantCulture);
			}
			var authParams = new NameValueCollection
			{
				{ "sn", id },
				{ "hippa", passcode },
				{ "cl_type", AppType },
				{ "cl_version", AppVersion },
				{ "date", now }
			};

			var algorithmName = "HMACSHA256";
			var hash = sigKey;
			// Each step's 32-byte output keys the next: h1 = HMAC(sigKey, now), h2 = HMAC(h1, path
			// and query), sign = HMAC(h2, id).
			foreach (var data in new[] { now, authServer.PathAndQuery, id })
			{
				// A new instance per step, disposed right after use.
				var algorithm = (KeyedHashAlgorithm)CryptoConfig.CreateFromName(algorithmName);
				try
				{
					algorithm.Key = hash;
					hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(data));
				}
				finally
				{
					algorithm.Dispose();
				}
			}
			// The Base64 digest is sent with every occurrence of the looked-up string removed.
			var sig = Convert.ToBase64String(hash).Replace(StringLookup.bx(-371261902), String.Empty);
			authParams.Add("sign", sig);

			return authParams;
		}

	}
}
