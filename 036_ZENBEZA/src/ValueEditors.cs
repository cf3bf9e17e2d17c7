// The value converters and editors EditorTypeProvider maps that exist in no part (minutes/numeric-string/value-format/auth-code
// converters, CustomValueEditor, DeviceFilterEditorBase's three filters), written from their names.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZalvaRel.Configuration;

/// <summary>
/// Shows a number of minutes as hours and minutes; takes "M" or "H:M" back.
/// </summary>
internal sealed class MinutesDurationConverter : StringConverterValidate
{
    public override bool Validate(PropBag bag, string text)
    {
        return Regex.IsMatch(text, "^(?:[0-9]{1,3}:)?[0-5]?[0-9]$");
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (value == null || value is DBNull || value.ToString() == string.Empty)
            return string.Empty;
        int minutes = Convert.ToInt32(value);
        return string.Format("{0}h {1}m", minutes / 60, minutes % 60);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        string text = value as string;
        if (text == null)
            return base.ConvertFrom(context, culture, value);
        string[] parts = text.Split(':');
        if (parts.Length == 1)
            return int.Parse(parts[0], CultureInfo.InvariantCulture);
        return int.Parse(parts[0], CultureInfo.InvariantCulture) * 60 + int.Parse(parts[1], CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// A text value made only of digits (it is kept as text, so leading zeros stay).
/// </summary>
internal sealed class NumericStringConverter : StringConverterValidate
{
    public override bool Validate(PropBag bag, string text)
    {
        return Regex.IsMatch(text, "^[0-9]*$");
    }
}

/// <summary>
/// Shows a stored number in the user's number format and reads it back in that format.
/// </summary>
internal sealed class ValueFormatConverter : StringConverterValidate
{
    public override bool Validate(PropBag bag, string text)
    {
        decimal number;
        return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out number);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (value == null || value is DBNull || value.ToString() == string.Empty)
            return string.Empty;
        return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString("N0", CultureInfo.CurrentCulture);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        string text = value as string;
        if (text == null)
            return base.ConvertFrom(context, culture, value);
        return (int)decimal.Parse(text, NumberStyles.Number, CultureInfo.CurrentCulture);
    }
}

/// <summary>
/// An authorisation code: digits shown as they are, stored as a number.
/// </summary>
internal sealed class AuthCodeConverter : StringConverterValidate
{
    public override bool Validate(PropBag bag, string text)
    {
        return Regex.IsMatch(text, "^[0-9]{1,9}$");
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        string text = value as string;
        if (text == null)
            return base.ConvertFrom(context, culture, value);
        return int.Parse(text, CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// Takes a value of the user's own in a text box (Enter closes it).
/// </summary>
internal sealed class CustomValueEditor : DropDownEditorBase<TextBox>
{
    protected override TextBox CreateControl(ITypeDescriptorContext context, object value)
    {
        TextBox textBox = new TextBox();
        textBox.Text = value == null || value is DBNull ? string.Empty : value.ToString();
        textBox.KeyPress += (sender, e) =>
        {
            if (e.KeyChar == '\r')
                EditorService.CloseDropDown();
        };
        return textBox;
    }

    protected override object ReadValue(TextBox control, object value)
    {
        return control.Text;
    }
}

/// <summary>
/// Filters devices: checks any of the property's devices; the value is the comma list of the
/// checked devices' indexes. The three filters are the three filter properties.
/// </summary>
internal abstract partial class DeviceFilterEditorBase : CheckedListEditorBase
{
    internal sealed class FirstFilterEditor : DeviceFilterEditorBase
    {
    }

    internal sealed class SecondFilterEditor : DeviceFilterEditorBase
    {
    }

    internal sealed class ThirdFilterEditor : DeviceFilterEditorBase
    {
    }
}
