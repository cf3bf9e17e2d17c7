/*
 * Gathers connection parameters from a ConfigSource and normalises them as it reads. A certificate
 * that cannot be loaded becomes null, an unrecognised host becomes null and an out-of-range port
 * becomes -1. Non-positive timeouts fall back to defaults. IsValid then reports whether every
 * required value survived, so callers check it before relying on the getters.
 */
using System.Security.Cryptography.X509Certificates;
using System;
using System.IO;
using System.Reflection;
using UdPluginApi.Utilities;

internal sealed class ConnectionSettings
{
	private readonly X509Certificate _certificate;

	private readonly string _host;

	private readonly int _port;

	private readonly string _clientId;

	private readonly string _clientSecret;

	private readonly int _connectTimeout;

	private readonly int _responseTimeout;

	private readonly int _sendTimeout;

	private readonly int _idleTimeout;

	private readonly int _retryDelay;

	internal ConnectionSettings(IUdFailureLog log, ConfigSource source)
	{
		// With a null source, certificate, host and credentials stay null and port stays 0.
		// IsValid is then false, but the timeouts still get their defaults.
		if (source != null)
		{
			_certificate = LoadCertificate(log, source.Certificate());
			_host = ValidateHost(source.Host());
			_port = ValidatePort(source.Port());
			_clientId = source.Login();
			_clientSecret = source.Password();
			// Each timeout comes from a differently named source value and falls back to its
			// default when zero or negative. For example, a LoginTimeout of 0 gives 5000.
			_connectTimeout = OrDefault(source.LoginTimeout(), 5000);
			_responseTimeout = OrDefault(source.ConnectTimeout(), 90000);
			_sendTimeout = OrDefault(source.QuitTimeout(), 5000);
			_idleTimeout = OrDefault(source.Ping(), 30000);
			_retryDelay = OrDefault(source.Pong(), 5000);
		}
		else
		{
			_connectTimeout = 5000;
			_responseTimeout = 90000;
			_sendTimeout = 5000;
			_idleTimeout = 30000;
			_retryDelay = 5000;
		}
	}

	internal bool IsValid()
	{
		if (_certificate != null && _host != null && _port > 0 && _port <= 65536 && !string.IsNullOrEmpty(_clientId))
		{
			return !string.IsNullOrEmpty(_clientSecret);
		}
		return false;
	}

	internal X509Certificate Certificate()
	{
		return _certificate;
	}

	internal string Host()
	{
		return _host;
	}

	internal int Port()
	{
		return _port;
	}

	internal string ClientId()
	{
		return _clientId;
	}

	internal string ClientSecret()
	{
		return _clientSecret;
	}

	internal int ConnectTimeout()
	{
		return _connectTimeout;
	}

	internal int ResponseTimeout()
	{
		return _responseTimeout;
	}

	internal int SendTimeout()
	{
		return _sendTimeout;
	}

	internal int IdleTimeout()
	{
		return _idleTimeout;
	}

	internal int RetryDelay()
	{
		return _retryDelay;
	}

	private static X509Certificate LoadCertificate(IUdFailureLog log, string fileName)
	{
		if (string.IsNullOrEmpty(fileName))
		{
			return null;
		}
		// The name is resolved against the directory of the executing assembly, so "a.cer" is
		// looked up beside it. A rooted name replaces that directory in Path.Combine.
		string text = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName));
		try
		{
			return X509Certificate.CreateFromCertFile(text);
		}
		catch (Exception ex)
		{
			// The failure is logged only when LogOn is set. Null is returned either way, which
			// makes IsValid false.
			if (log.LogOn)
			{
				log.Write(string.Format(StringLookup.GetString(282937482), text, ex));
			}
			return null;
		}
	}

	private static string ValidateHost(string host)
	{
		// Uri.CheckHostName returns Unknown for null, empty or malformed names, and these are
		// stored as null.
		if (Uri.CheckHostName(host) == UriHostNameType.Unknown)
		{
			return null;
		}
		return host;
	}

	private static int ValidatePort(int port)
	{
		if (port <= 0 || port > 65535)
		{
			return -1;
		}
		return port;
	}

	private static int OrDefault(int value, int defaultValue)
	{
		if (value <= 0)
		{
			return defaultValue;
		}
		return value;
	}
}
