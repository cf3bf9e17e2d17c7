/*
 * Validates and saves an account code typed into a configuration property grid. Validate checks
 * the text's shape, then derives an account code through AccCode and asks the authorization helper
 * whether the panel accepts it, keeping any localized error in validationError. ConvertFrom acts
 * only when a query on the property bag's table reports the row enabled (value 1); it then calls
 * Validate and either writes the derived code through both update helpers or throws with the
 * stored error. ConvertTo and the CanConvert methods pass everything through unchanged.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;
using System;
using System.ComponentModel;
using System.Linq;
using Classic.Config;
using Classic.Utilities;
using UdPluginApi;
using UdPluginApi.Framework;

internal sealed class AccountCodeConverter2: ZalvaRel.Configuration.StringConverterValidate
{
    private readonly UdPluginApi.IUdAccountValidatorHelper accountValidator;
    private readonly UdPluginApi.Framework.IUdAuthorizationParametersHelper authorizationParameters;
    /// <summary>
    /// Written by each Validate call and read by ConvertFrom straight after its own Validate call;
    /// it is non-empty only when the authorization check failed, never because of a format problem.
    /// </summary>
    private string validationError = string.Empty;
    internal AccountCodeConverter2(UdPluginApi.IUdAccountValidatorHelper accountValidatorHelper, UdPluginApi.Framework.IUdAuthorizationParametersHelper authorizationParametersHelper)
    {
        this.accountValidator = accountValidatorHelper;
        this.authorizationParameters = authorizationParametersHelper;
    }

    public override bool Validate(ZalvaRel.Configuration.PropBag propBag, string text)
    {
        bool isValid = !string.IsNullOrEmpty(text);
        // Accepts a fixed string-table value or text of length 4 or 6. Every later check still
        // runs because &= does not short-circuit, so the lookup and authorization calls below
        // happen even for rejected text.
        isValid &= text.Equals(StringTable.ni(-593034499)) || text.Length == 4 || text.Length == 6;
        int number = -1;
        isValid &= int.TryParse(text, out number);
        // int.TryParse accepts a leading sign, so these checks reject text such as +123 or -123,
        // which has the right length and parses; 0123 passes and parses to 123.
        isValid &= !text.Contains('-');
        isValid &= !text.Contains('+');
        isValid &= number >= 0;
        string accountCode = Classic.Utilities.AccCode.GetCustomIdentifierAcc(propBag.PanelID, propBag.DBCommand, text);
        // The code derived from the text, not the raw text, is what the authorization helper
        // checks.
        if(!authorizationParameters.ValidateAccountCode(propBag.PanelID, accountCode))
        {
            isValid = false;
            validationError = Classic.Config.CultureResources.GetString(StringTable.ni(-593022612));
        }
        else
        {
            validationError = string.Empty;
        }

        return isValid;
    }

    /// <summary>
    /// Every source and destination type is reported as convertible, and ConvertTo hands the value
    /// back untouched.
    /// </summary>
    public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
    {
        return true;
    }

    public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
    {
        return true;
    }

    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
    {
        return value;
    }

    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        string _ = value.ToString();
        ZalvaRel.Configuration.PropBag propBag = (ZalvaRel.Configuration.PropBag)context.Instance;
        ZalvaRel.Configuration.TTableData tableData = propBag.AdditionlData;
        // The property bag's command is shared, so leftover parameters are cleared before its text
        // is replaced; the query uses the table name, the key field and only the first key value.
        propBag.DBCommand.Parameters.Clear();
        propBag.DBCommand.CommandText = string.Format(StringTable.ni(-593022643), tableData.tableName, tableData.keyFieldName, tableData.keyValuesList[0]);
        object enabled = propBag.DBCommand.ExecuteScalar();
        // A null result, DBNull or any value other than 1 skips validation and saving, and the
        // value is returned as is.
        if(enabled != null && enabled != System.DBNull.Value && System.Convert.ToUInt32(enabled) == 1u)
        {
            if(Validate(propBag, value.ToString()))
            {
                string accountCode = Classic.Utilities.AccCode.GetCustomIdentifierAcc(propBag.PanelID, propBag.DBCommand, value.ToString());
                Classic.Utilities.AccCode.UpdateCustomIdentifier(accountValidator, propBag.PanelID, accountCode, propBag.DBCommand);
                Classic.Utilities.AccCode.UpdateApplicationCustomIdentifier(authorizationParameters, accountValidator, propBag.PanelID, accountCode, new System.Guid(StringTable.ni(-593021284)), propBag.DBCommand);
            }
            else if(!string.IsNullOrEmpty(validationError))
            {
                // Reached only when authorization failed; a format failure leaves validationError
                // empty, so nothing is saved, nothing is thrown and the value is returned
                // unchanged.
                throw new System.ArgumentException(validationError);
            }
        }

        return value;
    }
}
