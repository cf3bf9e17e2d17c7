using UdPluginApi.Framework;
using UdPluginApi.Plugin;

/// <summary>
/// Plugin default parameters class to fill db record with it.
/// </summary>
internal sealed class DefaultParameterProvider : IUdDefaultParameters
{
    #region Members
    /// <summary>
    /// Environment data member.
    /// </summary>
    private readonly IUdEnvironmentInfo m_environment_info;
    #endregion

    #region Accessors
    /// <summary>
    /// Accessor.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    string IUdDefaultParameters.this[string name]
    {
        get
        {
            // Returns fixed defaults for known parameter names and null for any other name.
            if (name == StringLookup.kt(2076191319))
            {
                return StringLookup.kt(2076192235);
            }//if
            if (name == StringLookup.kt(2076191341) || name == StringLookup.kt(2076192134))
            {
                return StringLookup.kt(2076192255);
            }//if
            if (name == StringLookup.kt(2076192159))
            {
                return StringLookup.kt(2076192002);
            }//if
            if (name == "Classic_IsExtendedMultidrop")
            {
                // Extended multidrop is on by default only for a standalone, single-user
                // installation.
                return (m_environment_info.IsStandalone && !m_environment_info.IsMultiuser).ToString();
            }//if
            if (name == StringLookup.kt(2076192213))
            {
                return StringLookup.kt(2076192021);
            }//if
            if (name == StringLookup.kt(2076192228))
            {
                return StringLookup.kt(2076192027);
            }//if
            return null;
        }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Memberwise constructor.
    /// </summary>
    /// <param name="environment_info"></param>
    internal DefaultParameterProvider(IUdEnvironmentInfo environment_info)
    {
        m_environment_info = environment_info;
    }
    #endregion
}
