/*
 * Keeps a device's four connection settings (password, address, encryption key and account code)
 * in fixed slots of a string array, and converts them to and from a newline-separated connection
 * string. Constructors fill the slots with defaults, then overlay the split string without
 * validating it. Every later setter goes through the indexer, which checks the value with the
 * validator at the same index and throws ArgumentException on failure. IsValid rechecks all four
 * slots, and the transaction and dispose members do nothing because each change takes effect at
 * once.
 */
using System;
using System.Globalization;
using System.Text;
using UdPluginApi.Data;
using UdPluginApi.Framework;

using SYTELOR.PanelManager;

internal sealed class DeviceConfiguration
			: IUdConfigurationParameters, IUdTransaction, IDisposable
{
	private readonly string[] values;

	internal DeviceConfiguration(IUdEnvironmentInfo environmentInfo, IUdSysConfig sysConfig, IUdConfigurationParameters parameters)
	{
		values = CreateDefaults(environmentInfo, sysConfig);

		if (parameters != null)
		{
			// Parts beyond four are ignored and missing parts keep their defaults, so a two-line
			// string replaces only the password and address. These copied values are not
			// validated.
			string[] parts = parameters.ConnectionString.Split(new char[] { '\n' });
			Array.Copy(parts, values, Math.Min(parts.Length, values.Length));
			DeviceIdentifier = parameters.DeviceIdentifier;
			// Unlike the copied parts, this goes through the validating setter, so an invalid
			// account code throws ArgumentException; a null account code becomes empty.
			SetAccountCode(parameters.AccountCode ?? string.Empty);
		}
	}

	internal DeviceConfiguration(IUdEnvironmentInfo environmentInfo, IUdSysConfig sysConfig, string connectionString)
	{
		values = CreateDefaults(environmentInfo, sysConfig);

		if (connectionString != null)
		{
			string[] parts = connectionString.Split(new char[] { '\n' });
			Array.Copy(parts, values, Math.Min(parts.Length, values.Length));
		}
	}

	/// <summary>
	/// Order must match the slot indexes, since the indexer setter picks the validator by index.
	/// </summary>
	private static readonly Predicate<string>[] Validators =
	{
		IsValidPassword,
		IsValidAddress,
		IsValidEncryptionKey,
		IsValidAccountCode
	};

	private static string[] CreateDefaults(IUdEnvironmentInfo environmentInfo, IUdSysConfig sysConfig)
	{
		// Only the password default comes from the loaded plugin settings.
		PluginSettings settings = (PluginSettings)PluginSettings.Load(environmentInfo, sysConfig);

		return new string[]
				{
					settings.conectionPassword,
					"0",			// Address
					string.Empty,	// Encryption
					string.Empty		// Account Code
				};
	}

	internal string GetPassword()
	{
		return this[0];
	}

	internal void SetPassword(string value)
	{
		this[0] = value;
	}

	internal string GetAddressText()
	{
		return this[1];
	}

	internal void SetAddressText(string value)
	{
		this[1] = value;
	}

	internal string GetEncryptionKeyText()
	{
		return this[2];
	}

	internal void SetEncryptionKeyText(string value)
	{
		this[2] = value;
	}

	public string GetDecimalKeyText()
	{
		try
		{
			// Empty or invalid key text yields an empty string instead of an exception.
			if (!IsValidEncryptionKey(GetEncryptionKeyText()) || string.IsNullOrEmpty(GetEncryptionKeyText()))
			{
				return string.Empty;
			}

			// Each space-separated part is parsed as hex and rewritten as at least two lowercase
			// hex digits, so "0A 1B 2C 3D 4E 5" becomes "0a1b2c3d4e05". A part that int.Parse
			// rejects ends in the ArgumentException below; examples are an empty part from two
			// adjacent spaces, or an unspaced 16-digit key that overflows int.
			string[] parts = GetEncryptionKeyText().Split(' ');

			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];

				parts[i] = int.Parse(part, NumberStyles.HexNumber).ToString("x2");
			}

			return string.Join(string.Empty, parts);
		}
		catch
		{
			throw new ArgumentException(LocalizedResources.GetTextResource17());
		}
	}

	public string GetAccountCode()
	{
		return this[3];
	}

	public void SetAccountCode(string value)
	{
		this[3] = value;
	}

	public bool IsValid()
	{
		return IsValidAddress(GetAddressText())
				&& IsValidPassword(GetPassword())
				&& IsValidEncryptionKey(GetEncryptionKeyText())
				&& IsValidAccountCode(GetAccountCode());
	}

	/// <summary>
	/// Reads are unchecked. Writes run Validators[index] first; on failure they leave the slot
	/// unchanged and throw with the index in the message.
	/// </summary>
	private string this[int index]
	{
		get { return values[index]; }
		set
		{
			if (!Validators[index](value))
			{
				throw new ArgumentException("[" + index + "]");
			}

			values[index] = value;
		}
	}

	/// <summary>
	/// Reverses the constructors' newline split, so it round-trips as long as no value contains a
	/// newline.
	/// </summary>
	public override string ToString()
	{
		return string.Join("\n", values);
	}

	internal static bool IsValidPassword(string value)
	{
		// Exactly ten characters, each accepted by IsValidText.
		return IsValidText(value, 10, 10, "un-pw");
	}

	internal static bool IsValidAddress(string value)
	{
		// Accepts whole numbers 0 through 0x1FFFF (131071), so "131072" and "-1" fail; null or
		// whitespace is rejected before parsing.
		return !string.IsNullOrWhiteSpace(value)
				&& int.TryParse(value, out int address)
				&& address >= 0
				&& address <= 0x1FFFF;
	}

	internal static bool IsValidEncryptionKey(string value)
	{
		try
		{
			// Null makes GetBytes throw, which the catch turns into false. Non-ASCII characters
			// become '?' and fail the character test.
			byte[] bytes = Encoding.ASCII.GetBytes(value);

			if (bytes.Length == 0 || Array.TrueForAll(bytes, b => (b == '0')
															|| (b == '1')
															|| (b == '2')
															|| (b == '3')
															|| (b == '4')
															|| (b == '5')
															|| (b == '6')
															|| (b == '7')
															|| (b == '8')
															|| (b == '9')
															|| ((b >= 'A') && (b <= 'F'))
															|| ((b >= 'a') && (b <= 'f'))
															|| (b == ' ')))
			{
				// Empty text counts as no key. Otherwise the text must be hex digits and spaces
				// totalling 16 or 32 characters, so 17 characters fail.
				return (bytes.Length == 0) || (bytes.Length == 16) || (bytes.Length == 32);
			}
		}
		catch (Exception)
		{
		}

		return false;
	}

	internal static bool IsValidAccountCode(string value)
	{
		return IsValidText(value, 0, 30, "acct");
	}

	private static bool IsValidText(string value, int minLength, int maxLength, string label)
	{
		if (value == null)
		{
			return false;
		}

		// Null fails. Length must lie within [minLength, maxLength], so an account code may be
		// empty but a password must be exactly ten characters.
		if (value.Length < minLength || value.Length > maxLength)
		{
			return false;
		}

		return !Array.Exists(value.ToCharArray(), ch => !ch.IsUdCharacter() || (ch == '=') || (ch == '"'));
	}

	internal int ParseAddress()
	{
		// Throws if the address slot holds unchecked text from a connection string that int.Parse
		// rejects.
		return int.Parse(GetAddressText());
	}

	internal byte[] GetEncryptionKeyBytes()
	{
		string key = GetEncryptionKeyText();

		// Empty key text means no key, and gives null rather than an empty array.
		if (key.Length == 0)
		{
			return null;
		}

		// Returns the characters themselves as ASCII bytes, one per character, not the hex values
		// they spell.
		return Encoding.ASCII.GetBytes(key);
	}

	string IUdConfigurationParameters.ConnectionString => ToString();

	string IUdConfigurationParameters.AccountCode { get => GetAccountCode(); set => SetAccountCode(value); }
	public int DeviceIdentifier { get; set; }

	/// <summary>
	/// Commit, Rollback and Dispose do nothing: setters change the values at once, and nothing is
	/// held to release.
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
}
