#region Using Directives

using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using BraleNix.Config;
using BraleNix.Utilities.common;

using ZalvaRel.Configuration;

#endregion

#region Class RangeValidator
/// <summary>
/// Checks and maintains a pair of configured values that serve as the lower
/// and the upper limit of a range.
/// </summary>
/// <typeparam name="T0">Value type of the configured values.</typeparam>
internal sealed class RangeValidator<T0> : IDisposable where T0 : IComparable<T0>
{
    #region Fields

    private EditRequest mRequest;
    private Regex mLowerRegex;
    private Regex mUpperRegex;

    private T0 mLower;
    private T0 mUpper;
    private Boolean mHasRange;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the class with the specified request.
    /// </summary>
    /// <param name="pRequest">
    /// Additional data required to create this instance.
    /// </param>
    public RangeValidator(EditRequest pRequest)
    {
        // The request must be set first, because every accessor below reads from it.
        mRequest = pRequest;

        // Patterns are built before the match check, which reads both of them.
        InitialiseTemplates(GetLowerTemplate(), GetUpperTemplate(), IsSuffixEnabled());

        // Limits are read from the database only for a value named like one end of a range; for
        // any other value the range stays unloaded and both Validate and TryUpdate pass through.
        if (MatchesAnyTemplate())
        {
            LoadRange();
        }
    }
    #endregion

    #region Methods
    #region Private Methods

    /// <summary>
    /// Gets the DB Command for access to DB.
    /// </summary>
    /// <returns>DB Command for access to DB.</returns>
    private IDbCommand GetSSTCommand()
    {
        return mRequest.GetCommand();
    }

    #region Accessor Methods

    /// <summary>
    /// Gets the name of the configured value.
    /// </summary>
    /// <returns>The name of the configured value.</returns>
    private string GetValueName()
    {
        return mRequest.GetName();
    }

    /// <summary>
    /// Gets the identifier of the record to which the configured value applies.
    /// </summary>
    /// <returns>The identifier of the record to which the configured value applies.</returns>
    private int GetPanelId()
    {
        return mRequest.GetRecordId();
    }

    /// <summary>
    /// Gets the name of the configurations column in the configurations 
    /// table.
    /// </summary>
    /// <returns>The name of the configurations column in the configurations 
    /// table.</returns>
    private string GetColumnName()
    {
        return mRequest.GetCaption();
    }

    /// <summary>
    /// Gets the name of the configurations table.
    /// </summary>
    /// <returns>The name of the configurations table.</returns>
    private string GetTableName()
    {
        return mRequest.GetTitle();
    }

    /// <summary>
    /// Gets the template for identifying the configured value that serves as
    /// the lower limit.
    /// </summary>
    /// <returns>The template for the lower limit value names.</returns>
    /// <seealso cref="GetUpperTemplate"/>
    private string GetLowerTemplate()
    {
        return mRequest.GetDescription();
    }

    /// <summary>
    /// Gets the template for identifying the configured value that serves as
    /// the upper limit.
    /// </summary>
    /// <returns>The template for the upper limit value names.</returns>
    /// <seealso cref="GetLowerTemplate"/>
    private string GetUpperTemplate()
    {
        return mRequest.GetNote();
    }

    /// <summary>
    /// Gets the comparison operator to use when verifying that the lower and
    /// the upper limit are in order.
    /// </summary>
    /// <returns>The comparison operator to use.</returns>
    private CompareOperator GetComparison()
    {
        return mRequest.GetSource();
    }

    /// <summary>
    /// Gets a value indicating whether the optional pattern part is appended
    /// to the templates.
    /// </summary>
    /// <returns><see langword="true"/> if the optional pattern part is
    /// appended; <see langword="false"/> otherwise.</returns>
    private bool IsSuffixEnabled()
    {
        return mRequest.GetIsEnabled();
    }

    #endregion
    #region Services

    #region Verification Services

    /// <summary>
    /// Determines whether the specified configured value matches the 
    /// <see cref="GetLowerTemplate">lower limit template</see>.
    /// </summary>
    /// <returns><see langword="true"/> if the configured value matches the
    /// lower limit template; <see langword="false"/> otherwise.</returns>
    private bool MatchesLowerTemplate()
    {
        return mLowerRegex.IsMatch(GetValueName());
    }

    /// <summary>
    /// Determines whether the specified configured value matches the 
    /// <see cref="GetUpperTemplate">upper limit template</see>.
    /// </summary>
    /// <returns><see langword="true"/> if the configured value matches the
    /// upper limit template; <see langword="false"/> otherwise.</returns>
    private bool MatchesUpperTemplate()
    {
        return mUpperRegex.IsMatch(GetValueName());
    }

    /// <summary>
    /// Determines whether the specified configured value matches either the 
    /// lower limit template or the upper limit template.
    /// </summary>
    /// <returns><see langword="true"/> if the configured value matches one of
    /// the templates; <see langword="false"/> otherwise.</returns>
    private bool MatchesAnyTemplate()
    {
        return MatchesLowerTemplate() || MatchesUpperTemplate();
    }

    /// <summary>
    /// Determines whether the lower and the upper limit values have been
    /// loaded.
    /// </summary>
    /// <returns><see langword="true"/> if both limit values have been loaded;
    /// <see langword="false"/> otherwise.</returns>
    private Boolean HasRange()
    {
        return mHasRange;
    }

    /// <summary>
    /// Gets the name of the configured value that stores the lower limit.
    /// </summary>
    /// <returns>The name of the configured value that stores the lower limit
    /// if the specified configured value matches a template;
    /// otherwise <see langword="null"/>.</returns>
    private String GetLowerName()
    {
        if (MatchesLowerTemplate())
        {
            return GetValueName();
        }
        if (MatchesUpperTemplate())
        {
            // The partner name swaps the prefix: the matching template's length is cut from the
            // front and the other template is put in its place. For example, with templates "Min"
            // and "Max", "MaxSpeed" gives "MinSpeed". This assumes the name starts with the
            // template text itself.
            return GetLowerTemplate() + GetValueName().Substring(GetUpperTemplate().Length);
        }
        return null;
    }

    /// <summary>
    /// Gets the name of the configured value that stores the upper limit.
    /// </summary>
    /// <returns>The name of the configured value that stores the upper limit
    /// if the specified configured value matches a template;
    /// otherwise <see langword="null"/>.</returns>
    private String GetUpperName()
    {
        if (MatchesLowerTemplate())
        {
            // Same prefix swap in the other direction, so "MinSpeed" gives "MaxSpeed" with those
            // templates.
            return GetUpperTemplate() + GetValueName().Substring(GetLowerTemplate().Length);
        }
        if (MatchesUpperTemplate())
        {
            return GetValueName();
        }
        return null;
    }


    #endregion
    /// <summary>
    /// Verifies the specified value against the other limit and shows an
    /// error message if the limits are out of order.
    /// </summary>
    /// <param name="pValue">The new value of the configured value.</param>
    /// <param name="pErrorTag">Resource key of the error message.</param>
    /// <returns><see langword="true"/> if the value is accepted;
    /// <see langword="false"/> otherwise.</returns>
    public bool Validate(object pValue, string pErrorTag)
    {
        // Without a loaded pair there is nothing to compare against, so any value is accepted.
        if (!MatchesAnyTemplate() || !HasRange())
        {
            return true;
        }

        bool isValid;
        T0 lhs, rhs;

        // A lower-limit name is checked first, so a name matching both templates is treated as the
        // lower limit. The new value always takes the place of the limit being edited, and the
        // comparison is always lower against upper.
        if (MatchesLowerTemplate())
        {
            // The cast throws if the edited value is not exactly T0.
            lhs = (T0)pValue;
            rhs = mUpper;
        }
        else
        {
            lhs = mLower;
            rhs = (T0)pValue;
        }

        switch (GetComparison())
        {
            case CompareOperator.Equal:
                isValid = lhs.CompareTo(rhs) == 0;
                break;
            case CompareOperator.Less:
                isValid = lhs.CompareTo(rhs) < 0;
                break;
            case CompareOperator.LessEqual:
                isValid = lhs.CompareTo(rhs) <= 0;
                break;
            case CompareOperator.Greater:
                isValid = lhs.CompareTo(rhs) > 0;
                break;
            case CompareOperator.GreaterEqual:
                isValid = lhs.CompareTo(rhs) >= 0;
                break;
            case CompareOperator.NotEqual:
                isValid = lhs.CompareTo(rhs) != 0;
                break;
            case CompareOperator.BetweenES:
                // A default upper value, such as zero for numbers, is taken as "no upper limit"
                // and always passes; otherwise the lower must be strictly below it.
                isValid = (lhs.CompareTo(rhs) < 0) || (rhs.CompareTo(default(T0)) == 0);
                break;
            case CompareOperator.BetweenGE:
                // As above, but an equal lower and upper are also accepted.
                isValid = (lhs.CompareTo(rhs) <= 0) || (rhs.CompareTo(default(T0)) == 0);
                break;
            default:
                // Unknown operators accept every value.
                isValid = true;
                break;
        }

        if (!isValid)
        {
            MessageBox.Show(null, CultureResources.GetString(pErrorTag),
                CultureResources.GetString(StringTable.bdb(-1942058599)), MessageBoxButtons.OK,
                MessageBoxIcon.Error);

            return false;
        }

        return true;
    }


    public bool TryUpdate(object pValue, Func<RangeState<T0>, T0> pLower, Func<RangeState<T0>, T0> pHigher)
    {
        // Returns false when nothing is stored: the value has no partner or the pair could not be
        // loaded.
        if (!MatchesAnyTemplate() || !HasRange())
        {
            return false;
        }

        if (MatchesLowerTemplate())
        {
            if (pLower == null)
            {
                return false;
            }

            // The callback gets the stored limits and the new value and returns the value the
            // upper limit should take; the upper limit is written only when that differs from what
            // is stored.
            var lDefaultValue = pLower(new RangeState<T0>(mLower, mUpper, (T0)pValue));
            if (!lDefaultValue.Equals(mUpper))
            {
                StoreValue(GetUpperName(), lDefaultValue);
                return true;
            }
        }
        else if (MatchesUpperTemplate())
        {
            if (pHigher == null)
            {
                return false;
            }

            // Mirror of the lower case: the callback proposes a lower limit, which is written only
            // when it changes.
            var lDefaultValue = pHigher(new RangeState<T0>(mLower, mUpper, (T0)pValue));
            if (!lDefaultValue.Equals(mLower))
            {
                StoreValue(GetLowerName(), lDefaultValue);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines the lower and the upper limit values using 
    /// the <see cref="GetLowerName">lower limit value name</see> and the
    /// <see cref="GetUpperName">upper limit value name</see>.
    /// </summary>
    private void LoadRange()
    {
        object lMinConfValue = DBMgr.GetSingleValueFromTable(GetSSTCommand(),
            GetTableName(), GetColumnName(), GetPanelId(),
            GetLowerName());
        object lMaxConfValue = DBMgr.GetSingleValueFromTable(GetSSTCommand(),
            GetTableName(), GetColumnName(), GetPanelId(),
            GetUpperName());

        // Both stored values must already have type T0; a missing value or one of another type,
        // such as a boxed int read for a long range, leaves the range unloaded.
        if ((lMinConfValue is T0) && (lMaxConfValue is T0))
        {
            mLower = (T0)lMinConfValue;
            mUpper = (T0)lMaxConfValue;
            mHasRange = true;
        }
        else
        {
            mHasRange = false;
        }
    }

    private void StoreValue(String pName, T0 pValue)
    {
        DBMgr.SetSingleValueInTable(GetSSTCommand(),
            GetTableName(), GetColumnName(), GetPanelId(),
            pName, pValue);
    }

    /// <summary>
    /// Initialises the patterns for matching the lower and the upper limit
    /// values.
    /// </summary>
    /// <param name="pConfKeyMatchTemplate">
    /// Template for the names of the lower limit values.
    /// </param>
    /// <param name="pMinOrMaxConfKeyMatchTemplate">
    /// Template for the names of the upper limit values.
    /// </param>
    /// <param name="pAppendSuffix">
    /// Value indicating whether the optional pattern part is appended.
    /// </param>
    /// <seealso cref="GetLowerTemplate"/>
    /// <seealso cref="GetUpperTemplate"/>
    private void InitialiseTemplates(string pConfKeyMatchTemplate, string pMinOrMaxConfKeyMatchTemplate, bool pAppendSuffix)
    {
        // Both patterns use the same format with the template and optional suffix inserted, and
        // matching ignores case. The template is inserted as given, so regex characters in it keep
        // their regex meaning.
        mLowerRegex = new Regex(string.Format(StringTable.bdb(-1941990983),
            pConfKeyMatchTemplate,
            pAppendSuffix ? StringTable.bdb(-1941991002) : String.Empty),
            RegexOptions.IgnoreCase);
        mUpperRegex = new Regex(string.Format(StringTable.bdb(-1941990983),
            pMinOrMaxConfKeyMatchTemplate,
            pAppendSuffix ? StringTable.bdb(-1941991002) : String.Empty),
            RegexOptions.IgnoreCase);
    }

    #endregion
    #endregion
    #region Descructors

    /// <seealso cref="System.IDisposable"/>
    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    #endregion
    #endregion
}
#endregion

#region Class RangeState
// GENERIC MIN/MAX VALUE
internal sealed class RangeState<T0>
{

    #region Fields

    private T0 mLower;
    private T0 mUpper;
    private T0 mCurrent;

    #endregion

    #region Constructors

    public RangeState(T0 pLower, T0 pUpper, T0 pCurrent)
    {
        // Each value is only stored; the three are not checked against one another.
        SetLower(pLower);
        SetUpper(pUpper);
        SetCurrent(pCurrent);
    }
    #endregion

    #region Methods

    public T0 GetLower()
    {
        return mLower;
    }

    public void SetLower(T0 pLower)
    {
        mLower = pLower;
    }

    public T0 GetUpper()
    {
        return mUpper;
    }

    public void SetUpper(T0 pHigher)
    {
        mUpper = pHigher;
    }

    public T0 GetCurrent()
    {
        return mCurrent;
    }

    public void SetCurrent(T0 pCurrent)
    {
        mCurrent = pCurrent;
    }
    #endregion
}
#endregion
