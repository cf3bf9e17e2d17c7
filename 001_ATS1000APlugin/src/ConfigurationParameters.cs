/*
 * Holds a four-line connection string as an array of lines, each with its own length and
 * character-set rule. Lines are parsed by splitting on newline, read and written through
 * validating per-line accessors, and joined back into the connection string. The fourth line also
 * serves as the account code. The transaction and dispose members do nothing, since edits go
 * straight into the array.
 */
using System;

using UdPluginApi.Data;

internal sealed class ConfigurationParameters : IUdConfigurationParameters, IUdTransaction, IDisposable
{
    private int _deviceIdentifier;
    /// <summary>
    /// Defaults for any line the input does not supply; lines two and three share one default.
    /// </summary>
    private readonly string[] _parameters =
    {
        ResourceKeys.rb(1258784295), ResourceKeys.rb(1258784300), ResourceKeys.rb(1258784300), string.Empty
    };

    /// <summary>
    /// Copies at most four newline-separated parts without validating them. For example, "A\nB"
    /// sets lines one and two and leaves three and four at their defaults, and a fifth part is
    /// dropped. A null or empty string keeps all defaults.
    /// </summary>
    internal ConfigurationParameters(string connectionString)
    {
        if (!string.IsNullOrEmpty(connectionString))
        {
            var elements = connectionString.Split('\n');
            Array.Copy(elements, _parameters, Math.Min(elements.Length, _parameters.Length));
        }
    }

    internal ConfigurationParameters(IUdConfigurationParameters connection)
    {
        if (connection != null)
        {
            _deviceIdentifier = connection.DeviceIdentifier;
            var connectionString = connection.ConnectionString.Split('\n');
            Array.Copy(connectionString, _parameters, Math.Min(connectionString.Length, _parameters.Length));
            // Goes through the validating setter, so an account code that breaks the fourth-line
            // rule throws ArgumentException here.
            ConnectionLine4(connection.AccountCode ?? string.Empty);
        }
    }

    /// <summary>
    /// Indexed by line position; lines two and three share one rule.
    /// </summary>
    private static readonly Predicate<string>[] _validators = { ValidateFirstLine, ValidateSecondLine, ValidateSecondLine, ValidateFourthLine };

    internal bool ValidateLine(int getter)
    {
        return _validators[getter](_parameters[getter]);
    }

    /// <summary>
    /// Parses without throwing, then checks the lines in order and returns false at the first
    /// failure.
    /// </summary>
    internal static bool IsValidConfiguration(string connectionString)
    {
        var connection = new ConfigurationParameters(connectionString);
        for (var getter = 0; getter < connection._parameters.Length; getter++)
        {
            if (!connection.ValidateLine(getter))
                return false;
        }
        return true;
    }

    internal string ConnectionLine1()
    {
        return this[0];
    }

    internal void ConnectionLine1(string value)
    {
        this[0] = value;
    }

    internal string ConnectionLine2()
    {
        return this[1];
    }

    internal void ConnectionLine2(string value)
    {
        this[1] = value;
    }

    internal string ConnectionLine3()
    {
        return this[2];
    }

    internal void ConnectionLine3(string value)
    {
        this[2] = value;
    }

    internal string ConnectionLine4()
    {
        return this[3];
    }

    internal void ConnectionLine4(string value)
    {
        this[3] = value;
    }

    /// <summary>
    /// The getter returns whatever is stored, including parsed lines that were never validated. The
    /// setter rejects any value that fails that line's rule and leaves the old value in place.
    /// </summary>
    private string this[int index]
    {
        get { return _parameters[index]; }
        set
        {
            if (!_validators[index](value))
                throw new ArgumentException(ResourceKeys.rb(1258784257));
            _parameters[index] = value;
        }
    }

    public override string ToString()
    {
        return string.Join(ResourceKeys.rb(1258784481), _parameters);
    }

    internal static bool ValidateFirstLine(string value)
    {
        return IsValidValue(value, 4, 10, ResourceKeys.rb(1258784489));
    }

    internal static bool ValidateSecondLine(string value)
    {
        return IsValidValue(value, 0, 12, ResourceKeys.rb(1258784472));
    }

    internal static bool ValidateFourthLine(string value)
    {
        return IsValidValue(value, 0, 16, ResourceKeys.rb(1258784610));
    }

    /// <summary>
    /// Null fails. Otherwise the length must lie in the inclusive range, so line one accepts 4 to
    /// 10 characters, and every character must occur in the legal set. An empty string passes when
    /// the minimum is 0.
    /// </summary>
    private static bool IsValidValue(string value, int minimum, int maximum, string legalCharacters)
    {
        if (value == null)
            return false;
        if (value.Length < minimum || value.Length > maximum)
            return false;
        return !Array.Exists(value.ToCharArray(), character => legalCharacters.IndexOf(character) == -1);
    }

    string IUdConfigurationParameters.ConnectionString
    {
        get { return ToString(); }
    }

    string IUdConfigurationParameters.AccountCode
    {
        get { return ConnectionLine4(); }
        set { ConnectionLine4(value); }
    }

    public int DeviceIdentifier
    {
        get { return _deviceIdentifier; }
        set { _deviceIdentifier = value; }
    }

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
