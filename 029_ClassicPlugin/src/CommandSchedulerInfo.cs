/*
 * Maps scheduler command names to numeric command identifiers and back, and builds a device's
 * connection parameters through AuthorizationConfigurationBuilder. The name-to-identifier lookup
 * and the identifier-to-name switch use the same eight UdScheduler constants. One overload fills a
 * builder from child elements of an XML serial-data node. The other builds it from a serial string
 * and copies five values into a dictionary. Both overloads pass the environment info stored by the
 * constructor, and no other state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ClassicPlugin;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

/// <summary>
/// Gives scheduler information and provides command parameters.
/// </summary>
internal sealed class CommandSchedulerInfo: IUdSchedulerInfo
{
    /// <summary>
    /// Object used to know some information about the environment.
    /// </summary>
    IUdEnvironmentInfo environmentInfo;

    /// <summary>
    /// Constructor. Initializes all internal variable.
    /// </summary>
    /// <param name="p_oEnvironmentInfo">Is used to know more about the environment.</param>
    internal CommandSchedulerInfo(IUdEnvironmentInfo p_oEnvironmentInfo)
    {
        // Both GetConnectionParameters overloads hand this value to every builder they create.
        environmentInfo = p_oEnvironmentInfo;
    }

    /// <summary>
    /// Gets the command identifier indicating the type of command.
    /// </summary>
    /// <param name="p_sCommandName">Name of the command.</param>
    /// <returns>Identifier of command, 0 if the command is unknown.</returns>
    int IUdSchedulerInfo.GetCommandIdentifier(string p_sCommandName)
    {
        // Only the input is lowercased, with the current culture, so the match is case-insensitive
        // on the caller's side only; a null name throws here.
        String sTemp = p_sCommandName.ToLower();

        if (sTemp == UdScheduler.Redirect)
        {
            return (int)CommandIdentifier.Redirect;
        }
        else if (sTemp == UdScheduler.Reject)
        {
            return (int)CommandIdentifier.Reject;
        }
        else if (sTemp == UdScheduler.UpdateChart)
        {
            // The UpdateChart name maps to the UploadChart identifier, and GetCommandName maps it
            // back the same way.
            return (int)CommandIdentifier.UploadChart;
        }
        else if (sTemp == UdScheduler.UdFile)
        {
            return (int)CommandIdentifier.File;
        }
        else if (sTemp == UdScheduler.UpdateProgram)
        {
            return (int)CommandIdentifier.Program;
        }
        else if (sTemp == UdScheduler.Firmware)
        {
            return (int)CommandIdentifier.UploadFirmware;
        }
        else if (sTemp == UdScheduler.SetTime)
        {
            return (int)CommandIdentifier.SetTime;
        }
        else if (sTemp == UdScheduler.Load)
        {
            return (int)CommandIdentifier.Load;
        }

        // Any name matching none of the eight constants, including an empty string, yields 0.
        return 0;
    }

    /// <summary>
    /// Gets the command name by his identifier.
    /// </summary>
    /// <param name="p_iCommandId">Identifier of the command you need to known the name.</param>
    /// <returns>The name of the command</returns>
    string IUdSchedulerInfo.GetCommandName(int p_iCommandId)
    {
        // Each identifier returned by GetCommandIdentifier maps back to the constant that method
        // compared against.
        switch ((CommandIdentifier)p_iCommandId)
        {
            case CommandIdentifier.Redirect:
                return UdScheduler.Redirect;
            case CommandIdentifier.Reject:
                return UdScheduler.Reject;
            case CommandIdentifier.UploadChart:
                return UdScheduler.UpdateChart;
            case CommandIdentifier.File:
                return UdScheduler.UdFile;
            case CommandIdentifier.Program:
                return UdScheduler.UpdateProgram;
            case CommandIdentifier.UploadFirmware:
                return UdScheduler.Firmware;
            case CommandIdentifier.SetTime:
                return UdScheduler.SetTime;
            case CommandIdentifier.Load:
                return UdScheduler.Load;
            default:
                // Any other value, including 0 from an unknown name, gives an empty string rather
                // than an exception.
                return string.Empty;
        }
    }

    /// <summary>
    /// Gets the connection parameters from serial data XML.
    /// </summary>
    /// <param name="p_xSerialData">The the serial data XML (from database).</param>
    /// <returns>The connection parameters.</returns>
    IUdConfigurationParameters IUdSchedulerInfo.GetConnectionParameters(XmlNode p_xSerialData)
    {
        // The builder starts from an empty serial, so each property not set by the loop below
        // keeps whatever the builder derives from that.
        AuthorizationConfigurationBuilder oConnectionParameters = new AuthorizationConfigurationBuilder(environmentInfo, string.Empty);

        // Only direct children are read, and any element with a name not listed here is ignored;
        // if a name repeats, the last non-empty one wins.
        foreach (XmlNode oNode in p_xSerialData.ChildNodes)
        {
            // The name test ignores case, so an element named ConnectionPassword also matches.
            if (oNode.Name.Equals("CONNECTIONPASSWORD", StringComparison.InvariantCultureIgnoreCase))
            {
                // An empty or whitespace-free blank element leaves the builder's value untouched
                // instead of clearing it.
                if (!string.IsNullOrEmpty(oNode.InnerText))
                {
                    oConnectionParameters.ConnectionPassword = oNode.InnerText;
                }
            }
            else if (oNode.Name.Equals("ENCRIPTIONKEY", StringComparison.InvariantCultureIgnoreCase))
            {
                // This element name is the same key the dictionary overload writes, so the two
                // overloads must keep matching spellings.
                if (!string.IsNullOrEmpty(oNode.InnerText))
                {
                    oConnectionParameters.EncryptionKey = oNode.InnerText;
                }
            }
            else if (oNode.Name.Equals("EXTENDEDADDRESS", StringComparison.InvariantCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(oNode.InnerText))
                {
                    oConnectionParameters.ExtendedAddress = oNode.InnerText;
                }
            }
            else if (oNode.Name.Equals("MULTIDROP_ADDRESS", StringComparison.InvariantCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(oNode.InnerText))
                {
                    oConnectionParameters.MultidropAddress = oNode.InnerText;
                }
            }
            else if (oNode.Name.Equals("ACCOUNTCODE", StringComparison.InvariantCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(oNode.InnerText))
                {
                    oConnectionParameters.AccountCode = oNode.InnerText;
                }
            }
        }

        // The builder itself is returned as the IUdConfigurationParameters result.
        return oConnectionParameters;
    }

    Dictionary<string, string> IUdSchedulerInfo.GetConnectionParameters(string p_sSerial)
    {
        Dictionary<string, string> oConnectionParameters = new Dictionary<string, string>();

        // The serial string goes straight to the builder, which supplies all five values read
        // below.
        AuthorizationConfigurationBuilder oAuthorizationConfigurationBuilder = new AuthorizationConfigurationBuilder(environmentInfo, p_sSerial);

        // The five keys are fixed and distinct, so Add cannot throw for a duplicate; a value may
        // still be whatever the builder property returns, including null.
        oConnectionParameters.Add("CONNECTIONPASSWORD", oAuthorizationConfigurationBuilder.ConnectionPassword);
        // The string form of the key is used here, while the XML overload sets EncryptionKey.
        oConnectionParameters.Add("ENCRIPTIONKEY", oAuthorizationConfigurationBuilder.EncryptionKeyString);
        oConnectionParameters.Add("EXTENDEDADDRESS", oAuthorizationConfigurationBuilder.ExtendedAddress);
        oConnectionParameters.Add("MULTIDROP_ADDRESS", oAuthorizationConfigurationBuilder.MultidropAddress);
        oConnectionParameters.Add("ACCOUNTCODE", oAuthorizationConfigurationBuilder.AccountCode);

        return oConnectionParameters;
    }
}
