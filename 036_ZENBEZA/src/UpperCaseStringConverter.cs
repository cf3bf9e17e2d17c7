using System;
using System.Linq;


/// <summary>
/// Validates numeric text and stores and shows values in upper case.
/// </summary>
internal sealed class UpperCaseStringConverter : ZalvaRel.Configuration.StringConverterValidate
{
    /// <summary>
    /// <see cref="ZalvaRel.Configuration.StringConverterValidate.Validate(PropBag, String)"/>
    /// </summary>
    /// <param name="iMB">SettingsRecordData descendant containing setting of property (descendant of PropertySpecDescriptor) </param>
    /// <param name="iAnswer">Checked input</param>
    /// <returns>True if input is valid, false otherwise</returns>
    public override bool Validate(ZalvaRel.Configuration.PropBag iMB /*unused*/, String iAnswer)
    {
        // Accepts up to six significant digits after any leading zeros, or all zeros. For example,
        // "000123" and "0" pass, while "1234567", "" and "-1" fail.
        string expr = "^0*[1-9][0-9]{0,5}$|^0+$";
        return System.Text.RegularExpressions.Regex.IsMatch(iAnswer, expr);
    }
    /// <summary>
    /// <see cref="ZalvaRel.Configuration.StringConverter.ConvertTo(ITypeDescriptorContext, CultureInfo, Object, Type)"/>
    /// </summary>
    /// <param name="iContext">An ITypeDescriptorContext that provides a format context. You can use this object to get additional information about the environment from which this converter is being invoked. This parameter or properties of this parameter can be null</param>
    /// <param name="iCulture">A CultureInfo. If null is passed, the current culture is assumed</param>
    /// <param name="iValue">The Object to convert</param>
    /// <param name="iType">The Type to convert the value parameter to</param>
    /// <returns>Converted value</returns>
    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext iContext /*unused*/, System.Globalization.CultureInfo iCulture /*unused*/, Object iValue, Type iType /*unused*/)
    {
        // Back to upper case string, e.g. in cifx43 => CIFX43, asij3r => ASIJ3R
        return iValue.ToString().ToUpper();
    }
    
    /// <summary>
    /// <see cref="ZalvaRel.Configuration.StringConverter.ConvertFrom(ITypeDescriptorContext, CultureInfo, Object)"/>
    /// </summary>
    /// <param name="iContext">An ITypeDescriptorContext that provides a format context. You can use this object to get additional information about the environment from which this converter is being invoked. This parameter or properties of this parameter can be null</param>
    /// <param name="iCulture">The CultureInfo to use as the current culture. If null is passed, the current culture is assumed</param>
    /// <param name="iValue">The Object to convert</param>
    /// <returns>Converted value</returns>
    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext iContext /*unused*/, System.Globalization.CultureInfo iCulture /*unused*/, Object iValue)
    {
        // Throws NullReferenceException if iValue is null.
        return iValue.ToString().ToUpper();
    }
}
