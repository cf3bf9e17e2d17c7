using System;
using System.Text.RegularExpressions;
using System.Data;
using System.Windows.Forms;

using ZalvaRel.Configuration;

using EvteTix.Config;

/// <summary>Utility class for comparison of two related configured fields</summary>
/// <typeparam name="T0">Type of compared field</typeparam>
internal sealed class DbRangeValidator<T0> : IDisposable where T0 : IComparable<T0>
{
    /// <summary>Constructor</summary>
    /// <param name="parameters">Parameters of compared fields</param>
    public DbRangeValidator(QueryParameters parameters)
    {
        // Every later query reads from these parameters, so they must be stored before the field
        // patterns are built and the configured values read.
        mProhibitedPedSensorData = parameters;

        InitRegexpStrings(SourceFieldName(), TargetFieldName(), IsLimitRequired());

        // Configured values are read only when the selected field belongs to this source/target
        // pair; otherwise ValuesFilled stays false and Validate and TryStore do nothing.
        if (SourceFieldMatch() || TargetFieldMatch())
        {
            ReadConfigValues();
        }
    }

    /// <summary>Gets DB command</summary>
    private IDbCommand DBCmd()
    { 
        return mProhibitedPedSensorData.GetCommand();
    }

    /// <summary>Gets selected field name</summary>
    private string PropertyKeyFieldName()
    { 
        return mProhibitedPedSensorData.GetText();
    }

    /// <summary>Gets selected key value</summary>
    private int PropertyKeyValue()
    {
        return mProhibitedPedSensorData.GetSize();
    }

    /// <summary>Gets source table name</summary>
    private string SensorTableName()
    { 
        return mProhibitedPedSensorData.GetTitle();
    }

    /// <summary>Gets key field name</summary>
    private string KeyFieldName()
    { 
        return mProhibitedPedSensorData.GetCode();
    }

    /// <summary>Gets source field name</summary>
    private string SourceFieldName()
    { 
        return mProhibitedPedSensorData.GetPrefix();
    }

    /// <summary>Gets target field name</summary>
    private string TargetFieldName()
    { 
        return mProhibitedPedSensorData.GetSuffix();
    }

    /// <summary>gets operator</summary>
    private CompareOperator Operator()
    {
        return mProhibitedPedSensorData.GetContext();
    }

    /// <summary>Gets if limit is required</summary>
    private bool IsLimitRequired()
    {
        return mProhibitedPedSensorData.GetActive();
    }

    /// <summary>Checks for field name match in source field</summary>
    private bool SourceFieldMatch()
    {
        return mSourceExpression.IsMatch(PropertyKeyFieldName());
    }

    /// <summary>Checks for field name match in target field</summary>
    private bool TargetFieldMatch()
    {
        return mTargetExpression.IsMatch(PropertyKeyFieldName());
    }

    /// <summary>Checks if range check is ok</summary>
    private bool IsRangeChecked()
    { 
        // The range check applies only when the selected field name matches the source or the
        // target pattern.
        return SourceFieldMatch() || TargetFieldMatch();
    }

    /// <summary>Gets source field name needed for validation</summary>
    /// <remarks>Called when PropertyKeyFieldName() matching TargetFieldName() was tested</remarks>
    private string SourceFieldNameNeed()
    {
        // The source pattern is tested first, so a name that matches both patterns is treated as
        // the source side.
        if (SourceFieldMatch())
        {
            return PropertyKeyFieldName();
        }
        else if (TargetFieldMatch())
        {
            // The partner name keeps the part after the prefix, so the source and target fields of
            // one pair share that trailing part.
            return SourceFieldName() + PropertyKeyFieldName().Substring(TargetFieldName().Length);
        }
        return null;
    }

    /// <summary>Gets target field name needed for validation</summary>
    /// <remarks>Called when PropertyKeyFieldName() matching SourceFieldName() was tested</remarks>
    private string TargetFieldNameNeed()
    {
        if (SourceFieldMatch())
        {
            // This is the same rule in the other direction: the source prefix is replaced by the
            // target prefix and the trailing part is kept.
            return TargetFieldName() + PropertyKeyFieldName().Substring(SourceFieldName().Length);
        }
        else if (TargetFieldMatch())
        {
            return PropertyKeyFieldName();
        }
        return null;
    }

    /// <summary>compares field value</summary>
    /// <param name="value">Field value check to be compared</param>
    /// <param name="messageName">String resource name of message to be shown in case of limit value conflict</param>
    public bool Validate(object value, string messageName)
    {
        // A field outside the pair, or a pair whose values could not both be read as T0, is
        // accepted without any comparison.
        if (!IsRangeChecked() || !IsValuesFilled())
        {
            return true;
        }            

        T0 SourceValue, TargetValue;
        bool IsOk;

        // The edited value takes the place of its own side, and the stored configured value stands
        // in for the partner side.
        if (SourceFieldMatch())
        {
            SourceValue = (T0) value;
            TargetValue = mConfiguredTargetValue;
        }
        else
        {                
            SourceValue = mConfiguredSourceValue;
            TargetValue = (T0) value;
        }

        // Each operator describes TargetValue relative to SourceValue, which is why the CompareTo
        // signs look inverted. For example, with Greater, source 3 and target 5 give CompareTo <
        // 0, so the pair is accepted.
        switch (Operator())
        {
            case CompareOperator.Equal:
                IsOk = SourceValue.CompareTo(TargetValue) == 0;    // TargetValue == SourceValue;
                break;
            case CompareOperator.Greater:
                IsOk = SourceValue.CompareTo(TargetValue) < 0;     // TargetValue > SourceValue;
                break;
            case CompareOperator.GreaterOrEqual:
                IsOk = SourceValue.CompareTo(TargetValue) <= 0;    // TargetValue >= SourceValue;
                break;
            case CompareOperator.Lesser:
                IsOk = SourceValue.CompareTo(TargetValue) > 0;     // TargetValue < SourceValue;
                break;
            case CompareOperator.LesserOrEqual:
                IsOk = SourceValue.CompareTo(TargetValue) >= 0;    // TargetValue <= SourceValue;
                break;
            case CompareOperator.NotEqual:
                IsOk = SourceValue.CompareTo(TargetValue) != 0;    // TargetValue != SourceValue;
                break;
            case CompareOperator.NotLesser:
                // A default (zero) target counts as valid here, so a zero target is accepted
                // whatever the source holds.
                IsOk = SourceValue.CompareTo(TargetValue) < 0 || TargetValue.CompareTo(default(T0)) == 0;     // TargetValue > SourceValue OR TargetValue == 0
                break;
            case CompareOperator.NotGreater:
                IsOk = SourceValue.CompareTo(TargetValue) <= 0 || TargetValue.CompareTo(default(T0)) == 0;    // TargetValue >= SourceValue OR TargetValue == 0
                break;
            // An operator not listed here never blocks the edit.
            default:
                IsOk = true;
                break;
        }

        if (IsOk)
        {
            return true;
        }

        // The message box has no owner window, and the caller receives false so that it can reject
        // the edit.
        MessageBox.Show(null, CultureResources.GetString(messageName), CultureResources.GetString(StringLookup.Lookup(653570549)), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
        return false;            
    }

    /// <summary>Change compared fields</summary>
    /// <param name="value">Field value check to be compared</param>
    /// <param name="sourceSetter">source field setter function that behaves accordingly</param>
    /// <param name="targetSetter">target field setter function that behaves accordingly</param>
    public bool TryStore(object value, Func<Triple<T0>,T0> sourceSetter, Func<Triple<T0>,T0> targetSetter)
    {
        // False means nothing was stored, either because this field is not part of the pair or
        // because its values were not read.
        if (!IsRangeChecked() || !IsValuesFilled())
        {
            return false;
        }

        if (SourceFieldMatch())
        {
            // If no setter is given for the edited side, that side never changes its partner.
            if (sourceSetter == null)
            {
                return false;
            };
            // The setter receives the configured source value, the configured target value and the
            // new edited value, and it returns the value wanted for the partner field.
            T0 NewValue = sourceSetter(new Triple<T0>(mConfiguredSourceValue, mConfiguredTargetValue, (T0) value));

            // The partner is written only when the returned value differs from its stored value,
            // so an unchanged result performs no database write.
            if (!NewValue.Equals(mConfiguredTargetValue))
            {
                SaveConfigValue(TargetFieldNameNeed(), NewValue);
                return true;
            }
        } 
        else if (TargetFieldMatch())
        {
            if (targetSetter == null)
            {
                return false;
            };
            T0 NewValue = targetSetter(new Triple<T0>(mConfiguredSourceValue, mConfiguredTargetValue, (T0)value));
            
            if (!NewValue.Equals(mConfiguredSourceValue))
            {
                SaveConfigValue(SourceFieldNameNeed(), NewValue);
                return true;
            }
        }
        return false;
    }

    /// <summary>Read source and target configured values</summary>
    private void ReadConfigValues()
    {
        object Value1 = ZalvaRel.Configuration.DBMgr.GetSingleValueFromTable(DBCmd(), SensorTableName(), KeyFieldName(), PropertyKeyValue(), SourceFieldNameNeed());
        object Value2 = ZalvaRel.Configuration.DBMgr.GetSingleValueFromTable(DBCmd(), SensorTableName(), KeyFieldName(), PropertyKeyValue(), TargetFieldNameNeed());
        // Both values must be of type T0; if either is null or of another type, the pair stays
        // unfilled and the check is skipped.
        ValuesFilled = false;

        if (Value1 is T0 && Value2 is T0)
        {
            mConfiguredSourceValue = (T0) Value1;
            mConfiguredTargetValue = (T0) Value2;
            ValuesFilled = true;
        }                       
    }

    /// <summary>Save configured value according to field name</summary>
    /// <param name="fieldName">Filed name of field to have new value</param>
    /// <param name="value">New configured value of field</param>
    private void SaveConfigValue(string fieldName, T0 value)
    {            
        ZalvaRel.Configuration.DBMgr.SetSingleValueInTable<T0>(DBCmd(), SensorTableName(), KeyFieldName(), PropertyKeyValue(), fieldName, value);
    }

    /// <summary>Initializes field match checking</summary>
    /// <param name="sourceField">Source field name left side</param>
    /// <param name="targetField">Target field name right side</param>
    /// <param name="limitRequired">if true limit required </param>
    private void InitRegexpStrings(string sourceField, string targetField, bool limitRequired)
    {
        // Both patterns come from the same format with the field prefix inserted, plus an extra
        // suffix only when a limit is required. Matching ignores case.
        mSourceExpression = new Regex(string.Format(StringLookup.Lookup(653553196), sourceField, limitRequired ? StringLookup.Lookup(653553187) : string.Empty), RegexOptions.IgnoreCase);
        mTargetExpression = new Regex(string.Format(StringLookup.Lookup(653553196), targetField, limitRequired ? StringLookup.Lookup(653553187) : string.Empty), RegexOptions.IgnoreCase);
    }

    /// <summary> Gets if values are filled</summary>
    private bool IsValuesFilled()
    {
        return ValuesFilled;
    }

    /// <summary>Default dispose</summary>
    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    /// <summary>Source of comparison</summary>
    private Regex mSourceExpression;

    /// <summary>Target of comparison</summary>        
    private Regex mTargetExpression;

    /// <summary>Initialized parameters of compared fields</summary>
    private readonly QueryParameters mProhibitedPedSensorData;

    /// <summary>Configured source value</summary>
    private T0 mConfiguredSourceValue;

    /// <summary>Configured target value</summary>
    private T0 mConfiguredTargetValue;

    /// <summary>Configured values from database</summary>
    private bool ValuesFilled;
}
