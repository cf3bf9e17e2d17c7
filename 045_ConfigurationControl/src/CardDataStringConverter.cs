/*
 * Adapts card data text for a property grid by handing every parse and format step to
 * CardDataConverter. Validate reports whether parsing succeeds. ConvertTo reformats a stored
 * string into the presentation format. ConvertFrom checks the edited text by parsing it but stores
 * the text as typed.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using IXRIREL.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// A StringConverter that validates card data
/// </summary>
sealed class CardDataStringConverter : StringConverterValidate
{
  public override bool Validate(PropBag bag, string val)
  {
    try
    {
      // Only whether an exception is thrown matters here; the parsed result is discarded.
      CardDataConverter.Parse(val);
      return true;
    }
    catch (Exception)
    {
      return false;
    }
  }

  public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
  {
    // Null, DBNull and an empty string all show as empty, so they are never handed to the parser.
    if (value is DBNull || value == null) return string.Empty;

    string source = value.ToString();
    if (source.Length == 0) return string.Empty;

    return CardDataConverter.ToString(
      CardDataConverter.PresentationFormat,
      CardDataConverter.Parse(source));
  }

  public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
  {
    var image = value != null ? value.ToString() : null;
    if (string.IsNullOrEmpty(image)) return null;
    // Parsing acts only as a check: a parse exception reaches the caller, otherwise the unchanged
    // input string is returned rather than the parsed value.
    CardDataConverter.Parse(image);
    return image;
  }
}
