/*
 * Holds five newline-separated connection values (username, password, token, PIN, account code) in
 * one array, and writes them back out through ToString. The values come from a connection string
 * or from another IUdConfigurationParameters. Each position has a matching predicate in validate.
 * The private indexer runs that predicate on every set and throws ArgumentException on failure,
 * while the constructors copy split text without checking it. IsValidConfiguration parses text
 * into a throwaway instance and runs each predicate in turn.
 */
using System;
using System.Text.RegularExpressions;

using UdPluginApi.Data;
using ZalvaRel.IoC;
using ZENBEZA.Panel.Connection;

/// <summary>Implementa a interface de dados de configuração entre um cliente e o driver de configuração.</summary>
sealed class ConnectionSettings : IUdConfigurationParameters, IUdTransaction
{
	#region Fields	

	/// <summary>
	/// Stays 0 when built from text; only the interface constructor and the DeviceIdentifier setter
	/// change it.
	/// </summary>
	private int identifier = 0;

	/// <summary>
	/// Positions match validate one for one, so both arrays must stay at length 5; these defaults
	/// remain wherever the input text supplies fewer lines.
	/// </summary>
	private string[] parameters = new string[]
	{
		String.Empty,
		String.Empty,
		Evaluation.InetDefaultServerName,
		Evaluation.InetDefaultServerName,
		String.Empty,			// 4 - Account code!!! Account code is always the last
	};

	#endregion

	#region .ctor

	internal ConnectionSettings(String text)
	{
		if (!String.IsNullOrEmpty(text))
		{
			String[] parameters = text.Split('\n');

			// Copies at most five lines without validating them: a six-line string loses its sixth
			// line, and a two-line string keeps the defaults at positions 2 to 4.
			Array.Copy(parameters, this.parameters, Math.Min(parameters.Length, this.parameters.Length));
		}
	}

	internal ConnectionSettings(IUdConfigurationParameters configurationParameters)
	{
		if (null != configurationParameters)
		{
			this.identifier = configurationParameters.DeviceIdentifier;

			String[] parameters = configurationParameters.ConnectionString.Split('\n');

			Array.Copy(parameters, this.parameters, Math.Min(parameters.Length, this.parameters.Length));

			// Goes through the validating setter, so an invalid account code throws
			// ArgumentException, and a valid one replaces whatever the fifth line of the
			// connection string held.
			this.SetAccountCode(configurationParameters.AccountCode ?? String.Empty);
		}
	}

	#endregion

	#region Validate

	private static readonly Predicate<String>[] validate = new Predicate<String>[]
	{
		IsValidUsername,
		IsValidPassword,
		IsValidShortKey,
		IsValidShortKey,
		IsValidAccountCode,
	};

	internal bool IsFieldValid(int index)
	{
		return validate[index].Invoke(this.parameters[index]);
	}

	internal static bool IsValidConfiguration(String connectionString)
	{
		ConnectionSettings validator = new ConnectionSettings(connectionString);

		for (int i = 0; i < validator.parameters.Length; i++)
		{
			// Stops at the first bad field; a null or empty string keeps the empty default
			// username, which fails IsValidUsername, so the result is false.
			if (false == validator.IsFieldValid(i))
				return false;
		}

		return true;
	}

	#endregion

	#region Getter/Setter parameters

	internal String GetUsername()
	{
		return this[0];
	}

	internal void SetUsername(String value)
	{
		this[0] = value;
	}

	internal String GetPassword()
	{
		return this[1];
	}

	internal void SetPassword(String value)
	{
		this[1] = value;
	}

	internal String GetToken()
	{
		return this[2];
	}

	internal void SetToken(String value)
	{
		this[2] = value;
	}

	internal String GetPin()
	{
		return this[3];
	}

	internal void SetPin(String value)
	{
		this[3] = value;
	}

	internal String GetAccountCode()
	{
		return this[4];
	}

	internal void SetAccountCode(String value)
	{
		this[4] = value;
	}

	[System.Runtime.CompilerServices.IndexerName("Parameters")]
	private String this[int i]
	{
		get
		{
			return this.parameters[i];
		}
		set
		{
			// An index outside 0 to 4 throws from the validate array before anything is written.
			if (false == validate[i].Invoke(value))
				throw new ArgumentException(Evaluation.ReaderInvalidParameter);

			this.parameters[i] = value;
		}
	}

	#endregion

	#region IUdDllParameters

	/// <summary>Converte os parâmetros de conexão da sonda em uma string de inicialização.</summary>
	public override String ToString()
	{
		return String.Join(Evaluation.ReaderNewLine.ToString(), this.parameters);
	}

	#endregion

	#region Validate static 

	internal static bool IsValidUsername(String ipAddress)
	{
		return !String.IsNullOrWhiteSpace(ipAddress)
			&& 0 == StringComparer.Ordinal.Compare(ipAddress, ipAddress.Trim())
			&& false == ipAddress.Contains(Evaluation.ReaderSeparator)
			&& Regex.IsMatch(ipAddress, Evaluation.ReaderIpV4RegexPattern);
	}

	internal static bool IsValidPassword(String serviceOrHost)
	{
		return IsValidConnectionParameter(serviceOrHost, 4, 32, Evaluation.ReaderValidServerNameCharList);
	}

	internal static bool IsValidShortKey(String ipInterface)
	{
		return IsValidConnectionParameter(ipInterface, 0, 12, Evaluation.ReaderValidServerNameCharList);
	}

	internal static bool IsValidAccountCode(String accountId)
	{
		return IsValidConnectionParameter(accountId, 0, 16, Evaluation.ReaderValidAccountIDCharList);
	}

	static bool IsValidConnectionParameter(String data, int minimumLength, int maximumLength, string invalidCharsList)
	{
		if (null == data)
			return false;

		// Example: IsValidPassword("abc") fails because 3 < 4, while IsValidShortKey("") passes
		// because its minimum is 0.
		if ((data.Length < minimumLength) || (data.Length > maximumLength))
			return false;

		// Any character of data that appears in the list makes the value invalid.
		return false == Array.Exists(data.ToCharArray(), value => (-1 != invalidCharsList.IndexOf(value)));
	}

	#endregion

	#region IUdConfigurationParameters

	String IUdConfigurationParameters.ConnectionString
	{
		get { return this.ToString(); }
	}

	String IUdConfigurationParameters.AccountCode
	{
		get
		{
			return this.GetAccountCode();
		}
		set
		{
			SetAccountCode(value);
		}
	}

	#endregion

	#region IIdentifier

	public int DeviceIdentifier
	{
		get { return this.identifier; }
		set { this.identifier = value; }
	}

	#endregion

	#region ITransaction

	/// <summary>
	/// Setters write straight into the array, so Commit and Rollback leave the current values
	/// unchanged.
	/// </summary>
	void IUdTransaction.Commit()
	{
	}

	void IUdTransaction.Rollback()
	{
	}

	void IDisposable.Dispose()
	{
	}

	#endregion
}
