using System;
using System.Collections.Generic;
using System.Xml;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// Provides the scheduler commands and the connection parameters supported by the plugin.
/// </summary>
internal sealed class SchedulerInfo : IUdSchedulerInfo
{
    #region IUdSchedulerInfo Members
    /// <summary>
    /// Gets the numeric identifier of a scheduler command.
    /// </summary>
    /// <param name="name">The name of the scheduler command for which to get the numeric identifier.</param>
    /// <returns>The numeric identifier of the scheduler command if it is supported; otherwise, zero.</returns>
    int IUdSchedulerInfo.GetCommandIdentifier(string name)
    {
        // Lower-casing uses the current culture, so a name matches only if the decoded constant is
        // itself lower case under that culture; comparisons below are exact and case-sensitive.
        var lowerName = name.ToLower();

        // Each name maps to one identifier, and GetCommandName maps the same constants back, so a
        // new command must be added to both methods with the same pair.
        if (lowerName == StringDecoder.Decode(-721630683))
        {
            return 4;
        }

        if (lowerName == StringDecoder.Decode(-721630631))
        {
            return 3;
        }

        if (lowerName == StringDecoder.Decode(-721630638))
        {
            return 5;
        }

        if (lowerName == StringDecoder.Decode(-721630652))
        {
            return 6;
        }

        if (lowerName == StringDecoder.Decode(-721630601))
        {
            return 14;
        }

        if (lowerName == StringDecoder.Decode(-721630623))
        {
            return 7;
        }

        if (lowerName == StringDecoder.Decode(-721630569))
        {
            return 16;
        }

        if (lowerName == StringDecoder.Decode(-721630583))
        {
            return 17;
        }

        if (lowerName == StringDecoder.Decode(-721630534))
        {
            return 18;
        }

        if (lowerName == StringDecoder.Decode(-721630551))
        {
            return 19;
        }

        if (lowerName == StringDecoder.Decode(-721630502))
        {
            return 20;
        }

        if (lowerName == StringDecoder.Decode(-721630522))
        {
            return 100;
        }

        if (lowerName == StringDecoder.Decode(-721630479))
        {
            return 5001;
        }

        if (lowerName == StringDecoder.Decode(-721631971))
        {
            return 5003;
        }

        if (lowerName == StringDecoder.Decode(-721631992))
        {
            return 5005;
        }

        if (lowerName == StringDecoder.Decode(-721631947))
        {
            return 5007;
        }

        // Zero means the name is unsupported; no command uses zero as its identifier.
        return 0;
    }

    /// <summary>
    /// Gets the human readable name of a scheduler command.
    /// </summary>
    /// <param name="identifier">The numeric identifier of the scheduler command for which to get the human readable name.</param>
    /// <returns>The name if it's supported; otherwise, the numeric identifier as a string.</returns>
    string IUdSchedulerInfo.GetCommandName(int identifier)
    {
        // Must stay the exact inverse of GetCommandIdentifier: every constant paired here with an
        // identifier has to return that identifier there.
        switch (identifier)
        {
            case 4:
                return StringDecoder.Decode(-721630683);

            case 3:
                return StringDecoder.Decode(-721630631);

            case 5:
                return StringDecoder.Decode(-721630638);

            case 6:
                return StringDecoder.Decode(-721630652);

            case 14:
                return StringDecoder.Decode(-721630601);

            case 7:
                return StringDecoder.Decode(-721630623);

            case 16:
                return StringDecoder.Decode(-721630569);

            case 17:
                return StringDecoder.Decode(-721630583);

            case 18:
                return StringDecoder.Decode(-721630534);

            case 19:
                return StringDecoder.Decode(-721630551);

            case 20:
                return StringDecoder.Decode(-721630502);

            case 100:
                return StringDecoder.Decode(-721630522);

            case 5001:
                return StringDecoder.Decode(-721630479);

            case 5003:
                return StringDecoder.Decode(-721631971);

            case 5005:
                return StringDecoder.Decode(-721631992);

            case 5007:
                return StringDecoder.Decode(-721631947);

            default:
                // Unknown identifiers are returned as their decimal text, for example 42 gives
                // "42", so callers always receive a non-null name.
                return identifier.ToString();
        }
    }

    /// <summary>
    /// Gets the connection parameters from an XML configuration.
    /// </summary>
    /// <param name="configuration">An XML configuration.</param>
    /// <returns>The connection parameters.</returns>
    IUdConfigurationParameters IUdSchedulerInfo.GetConnectionParameters(XmlNode configuration)
    {
        // Starting from an empty profile keeps the default values of the parameters for any
        // element that is missing from the configuration.
        var parameters = new ConfigurationParameters(string.Empty);

        foreach (XmlNode node in configuration.ChildNodes)
        {
            // Element names are compared ignoring case; each setter validates its value and throws
            // ArgumentException when the text breaks its rule, which ends the whole read.
            if (node.Name.Equals(StringDecoder.Decode(-721631905), StringComparison.InvariantCultureIgnoreCase))
            {
                parameters.SetUserName(node.InnerText);
            }
            else if (node.Name.Equals(StringDecoder.Decode(-721631919), StringComparison.InvariantCultureIgnoreCase))
            {
                parameters.SetPassword(node.InnerText);
            }
            else if (node.Name.Equals(StringDecoder.Decode(-721631935), StringComparison.InvariantCultureIgnoreCase))
            {
                parameters.SetPin(node.InnerText);
            }
            else if (node.Name.Equals(StringDecoder.Decode(-721631887), StringComparison.InvariantCultureIgnoreCase))
            {
                parameters.SetAccountCode(node.InnerText);
            }
        }

        return parameters;
    }

    /// <summary>
    /// Gets the configured connection parameters from the device profile.
    /// </summary>
    /// <param name="deviceProfile">The connection string from the device profile.</param>
    /// <returns>The configured connection parameters from the device profile.</returns>
    Dictionary<string, string> IUdSchedulerInfo.GetConnectionParameters(string deviceProfile)
    {
        var parameters = new Dictionary<string, string>();
        // The profile is split on newlines into user name, password, PIN and account code, so
        // missing lines keep their defaults.
        var configuration = new ConfigurationParameters(deviceProfile);

        // Add throws if two of these decoded keys are equal, so each key must stay distinct.
        parameters.Add(StringDecoder.Decode(-721631897), configuration.GetPassword());
        parameters.Add(StringDecoder.Decode(-721631849), configuration.GetPin());
        parameters.Add(StringDecoder.Decode(-721631865), configuration.GetUserName());
        parameters.Add(StringDecoder.Decode(-721631815), configuration.GetAccountCode());

        return parameters;
    }

    #endregion
}
