using System;
using Classic.Config;
using ZalvaRel.Configuration;
using UdPluginApi.Framework;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// This class validates integer and returns its value.
/// </summary>
internal class AccountCodeConverter : StringConverterValidate
{
    /// <summary>
    /// To use authorization parameters helper.
    /// </summary>
    private readonly IUdAuthorizationParametersHelper mAuthorizationHelper;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="AccountCodeConverter"/> class
    /// with the authorization parameters helper passed in.
    /// </summary>
    /// <param name="authorizationHelper">it is
    /// IUdAuthorizationParametersHelper object.</param>
    internal AccountCodeConverter(IUdAuthorizationParametersHelper authorizationHelper)
    {
        this.mAuthorizationHelper = authorizationHelper;
    }

    /// <summary>
    /// This validates a [0~65535] number as an account code.
    /// </summary>
    /// <param name="bag">Information such as
    /// DataTable, panel type and
    /// PanelID in Property grid as bag.</param>
    /// <param name="str">Strings to validate.</param>
    /// <returns>true / false.</returns>
    public override bool Validate(PropBag bag, string str)
    {
        int result;

        // Text that is not an integer, including empty text, is rejected before any database
        // access.
        if (!int.TryParse(str, out result))
        {
            return false;
        }

        // The code must fit in an unsigned 16-bit value, 0 to 65535.
        if (result < 0 || result > 65535)
        {
            return false;
        }

        // The account code is only accepted if it passes the authorization helper for the system
        // code read from this panel.
        var sysCode = global::Classic.Utilities.AccCode.GetCustomIdentifierSysCode(
            bag.PanelID, bag.DBCommand, str);

        return this.mAuthorizationHelper.ValidateAccountCode(bag.PanelID, sysCode);
    }

    /// <summary>
    /// Specifies whether this converter can convert
    /// an object to the given destination type using
    /// the context.
    /// </summary>
    /// <param name="context">Format context.</param>
    /// <param name="destinationType">Data type to convert.</param>
    /// <returns>true.</returns>
    public override bool CanConvertTo(
        System.ComponentModel.ITypeDescriptorContext context,
        Type destinationType)
    {
        // Both conversion directions are always allowed; bad input is caught in ConvertFrom
        // instead.
        return true;
    }

    /// <summary>
    /// Specifies whether this converter can convert an object
    /// of the given type to the type.
    /// </summary>
    /// <param name="context">Format context.</param>
    /// <param name="sourceType">Data type to convert.</param>
    /// <returns>true.</returns>
    public override bool CanConvertFrom(
        System.ComponentModel.ITypeDescriptorContext context,
        Type sourceType)
    {
        return true;
    }

    /// <summary>
    /// Converts the given value object to the
    /// specified type, using the arguments.
    /// </summary>
    /// <param name="context">Format context.</param>
    /// <param name="culture">Culture info for
    /// globalization.</param>
    /// <param name="value">Value to convert.</param>
    /// <param name="destinationType">Data type to convert.</param>
    /// <returns>Converted value to string.</returns>
    public override object ConvertTo(
        System.ComponentModel.ITypeDescriptorContext context,
        System.Globalization.CultureInfo culture,
        object value,
        Type destinationType)
    {
        if (value == null)
        {
            return null;
        }

        return value.ToString();
    }

    /// <summary>
    /// Converts the given value to the object, using the context.
    /// </summary>
    /// <param name="context">Format context.</param>
    /// <param name="culture">Culture info for
    /// globalization.</param>
    /// <param name="value">Value to convert.</param>
    /// <returns>Converted value to integer.</returns>
    public override object ConvertFrom(
        System.ComponentModel.ITypeDescriptorContext context,
        System.Globalization.CultureInfo culture,
        object value)
    {
        if (value == null)
        {
            return null;
        }

        var str = value.ToString();

        int intVal;
        // Surrounding spaces and leading zeros are dropped before validating, so " 0042" is
        // checked as "42".
        if (int.TryParse(str.Trim(), out intVal))
        {
            str = intVal.ToString();
        }

        // It throws an exception if it doesn't
        // satisfy the properties range.
        var bag = (PropBag)context.Instance;
        // Invalid text throws, and the property grid shows the message and keeps the old value.
        if (!this.Validate(bag, str))
        {
            throw new ArgumentException(
                CultureResources.GetString("EXC_INVALID_INPUT"));
        }

        // The stored value is an integer, not the text that was typed.
        return intVal;
    }
}
