using System;
using System.Text.RegularExpressions;
using UdPluginApi.Data;

/// <summary>
/// Provides the connection parameters: user name, password, PIN and account code.
/// </summary>
internal sealed class ConfigurationParameters : IUdConfigurationParameters, IUdTransaction, IDisposable
{
    /// <summary>
    /// The numeric identifier of the device using the collection of parameters.
    /// </summary>
    private int _identifier;

    /// <summary>
    /// The user name, password, PIN and account code.
    /// </summary>
    private readonly string[] _parameters = new string[] { StringDecoder.Decode(-721619556), StringDecoder.Decode(-721619567), StringDecoder.Decode(-721619567), string.Empty };

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationParameters"/> class.
    /// </summary>
    /// <param name="deviceProfile">A device profile specifying the connection parameters.</param>
    internal ConfigurationParameters(string deviceProfile)
    {
        if (!string.IsNullOrEmpty(deviceProfile))
        {
            var subStrings = deviceProfile.Split('\n');
            // Only the first four lines are used; extra lines are ignored and missing lines keep
            // their defaults. Values copied this way are not validated.
            Array.Copy(subStrings, this._parameters, Math.Min(subStrings.Length, this._parameters.Length));
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationParameters"/> class.
    /// </summary>
    /// <param name="properties">A collection of parameters to initialize from.</param>
    internal ConfigurationParameters(IUdConfigurationParameters properties)
    {
        if (properties != null)
        {
            this._identifier = properties.DeviceIdentifier;

            var subStrings = properties.ConnectionString.Split('\n');
            Array.Copy(subStrings, this._parameters, Math.Min(subStrings.Length, this._parameters.Length));

            // The account code is set through the validating setter, so an invalid code from the
            // properties throws ArgumentException.
            this.SetAccountCode(properties.AccountCode ?? string.Empty);
        }
    }

    /// <summary>
    /// Array of predicates to check each parameter against.
    /// </summary>
    private static readonly Predicate<string>[] _rules =
    {
        IsValidUserName, IsValidPassword, IsValidPin, IsValidPin
    };

    /// <summary>
    /// Returns a value indicating whether a parameter satisfies its rule.
    /// </summary>
    /// <param name="index">The zero-based index identifying the parameter to check.</param>
    /// <returns><c>true</c> if the parameter identified by <paramref name="index"/> is valid; otherwise, <c>false</c>.</returns>
    internal bool IsValid(int index)
    {
        return _rules[index](this._parameters[index]);
    }

    /// <summary>
    /// Determines whether all parameters of a connection string are valid.
    /// </summary>
    /// <param name="value">The connection string to check.</param>
    /// <returns><c>true</c> if all parameters of <paramref name="value"/> are valid; otherwise, <c>false</c>.</returns>
    internal static bool AllValid(string value)
    {
        var parameters = new ConfigurationParameters(value);

        // Stops at the first invalid parameter, so a profile passes only when all four do.
        for (var index = 0; index < parameters._parameters.Length; index++)
        {
            if (!parameters.IsValid(index))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Gets the user name.
    /// </summary>
    /// <returns>The user name.</returns>
    internal string GetUserName()
    {
        return this[0];
    }

    /// <summary>
    /// Sets a new value of the user name.
    /// </summary>
    internal void SetUserName(string value)
    {
        this[0] = value;
    }

    /// <summary>
    /// Gets the password.
    /// </summary>
    /// <returns>The password.</returns>
    internal string GetPassword()
    {
        return this[1];
    }

    /// <summary>
    /// Sets a new value of the password.
    /// </summary>
    internal void SetPassword(string value)
    {
        this[1] = value;
    }

    /// <summary>
    /// Gets the PIN.
    /// </summary>
    /// <returns>The PIN.</returns>
    internal string GetPin()
    {
        return this[2];
    }

    /// <summary>
    /// Sets a new value of the PIN.
    /// </summary>
    internal void SetPin(string value)
    {
        this[2] = value;
    }

    /// <summary>
    /// Gets the account code.
    /// </summary>
    /// <returns>The account code.</returns>
    internal string GetAccountCode()
    {
        return this[3];
    }

    /// <summary>
    /// Sets a new value of the account code.
    /// </summary>
    internal void SetAccountCode(string value)
    {
        this[3] = value;
    }

    /// <summary>
    /// Gets or sets an individual parameter.
    /// </summary>
    private string this[int index]
    {
        get
        {
            return this._parameters[index];
        }

        set
        {
            // Every setter validates first; on failure the stored value stays unchanged.
            if (!_rules[index](value))
            {
                throw new ArgumentException(StringDecoder.Decode(-721619582));
            }

            this._parameters[index] = value;
        }
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // The separator joins the four parameters into the connection string, which the
        // constructors read back by splitting on a newline.
        return string.Join(StringDecoder.Decode(-721619550), this._parameters);
    }

    /// <summary>
    /// Validates a string value and returns a value indicating whether it conforms to a user name.
    /// </summary>
    /// <param name="value">The string to validate.</param>
    /// <returns><c>true</c> if <paramref name="value"/> is a valid user name; otherwise, <c>false</c>.</returns>
    internal static bool IsValidUserName(string value)
    {
        return IsValidText(value, 4, 10, StringDecoder.Decode(-721619494));
    }

    /// <summary>
    /// Validates a string value and returns a value indicating whether it conforms to an account code.
    /// </summary>
    /// <param name="value">The string to validate.</param>
    /// <returns><c>true</c> if <paramref name="value"/> is a valid account code; otherwise, <c>false</c>.</returns>
    internal static bool IsValidAccountCode(string value)
    {
        // Whitespace-only or empty codes are rejected before the length and pattern checks.
        return !string.IsNullOrWhiteSpace(value) &&
            value.Length <= 20 && Regex.IsMatch(value, StringDecoder.Decode(-721619515));
    }

    /// <summary>
    /// Validates a string value and returns a value indicating whether it conforms to a secret.
    /// </summary>
    /// <param name="value">The string to validate.</param>
    /// <returns><c>true</c> if <paramref name="value"/> is a valid secret; otherwise, <c>false</c>.</returns>
    internal static bool IsValidSecret(string value)
    {
        return IsValidText(value, 8, 32, StringDecoder.Decode(-721619472));
    }

    /// <summary>
    /// Validates a string value and returns a value indicating whether it conforms to a password.
    /// </summary>
    /// <param name="value">The string to validate.</param>
    /// <returns><c>true</c> if <paramref name="value"/> is a valid password; otherwise, <c>false</c>.</returns>
    internal static bool IsValidPassword(string value)
    {
        // A minimum length of zero allows an empty password of up to 12 characters.
        return IsValidText(value, 0, 12, StringDecoder.Decode(-721619472));
    }

    /// <summary>
    /// Validates a string value and returns a value indicating whether it conforms to a PIN.
    /// </summary>
    /// <param name="value">The string to validate.</param>
    /// <returns><c>true</c> if <paramref name="value"/> is a valid PIN; otherwise, <c>false</c>.</returns>
    internal static bool IsValidPin(string value)
    {
        return IsValidText(value, 0, 16, StringDecoder.Decode(-721619890));
    }

    /// <summary>
    /// Validates a string value and returns a value indicating whether its length lies within limits and it holds none of a set of characters.
    /// </summary>
    /// <param name="value">The string to validate.</param>
    /// <param name="minLength">The minimum permitted string length.</param>
    /// <param name="maxLength">The maximum permitted string length.</param>
    /// <param name="disallowedChars">The characters that must not occur in <paramref name="value"/>.</param>
    private static bool IsValidText(string value, int minLength, int maxLength, string disallowedChars)
    {
        // A null value always fails, so setters reject null rather than storing it.
        if (value == null)
        {
            return false;
        }

        if (value.Length < minLength || value.Length > maxLength)
        {
            return false;
        }

        // Any character from the disallowed set fails the value; an empty value contains none, so
        // it passes when the minimum length is zero.
        return !Array.Exists(value.ToCharArray(), character => disallowedChars.IndexOf(character) >= 0);
    }

    string IUdConfigurationParameters.ConnectionString
    {
        get
        {
            return this.ToString();
        }
    }

    string IUdConfigurationParameters.AccountCode
    {
        get
        {
            return this.GetAccountCode();
        }

        set
        {
            this.SetAccountCode(value);
        }
    }

    /// <summary>
    /// Gets or sets a value identifying the device using the collection of parameters.
    /// </summary>
    /// <value>A numeric identifier of the device using the collection of parameters.</value>
    public int DeviceIdentifier
    {
        get
        {
            return this._identifier;
        }

        set
        {
            this._identifier = value;
        }
    }

    /// <summary>
    /// The parameters are held only in memory, so committing, rolling back and disposing have
    /// nothing to do.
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
