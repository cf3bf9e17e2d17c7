using System;
using System.Collections.Generic;
using System.Data;
using ClassicPlugin;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

/// <summary>
/// Class to be able to detect the device.
/// It must implement IUdProbe.
/// </summary>
internal sealed class DeviceProbe: IUdProbe
{
    #region Fields
    /// <summary>
    /// Object that is able to create a connection with the database.
    /// It's send by the constructor.
    /// </summary>
    IUdDbConnectionFactory connectionFactory;
    /// <summary>
    /// Log for failures.
    /// </summary>
    IUdFailureLog failureLog;
    /// <summary>
    /// Object used to know some information about the environment.
    /// </summary>
    IUdEnvironmentInfo environmentInfo;
    /// <summary>
    /// Object who can be used to know some system defined settings.
    /// </summary>
    IUdSysConfig sysConfig;
    #endregion Fields

    #region Constructor
    /// <summary>
    /// Constructor. Initializes the object.
    /// </summary>
    /// <param name="p_oDbConnectionFactory">Object that is able to create a connection with the database.</param>
    /// <param name="p_oFailureLog">Log for failures.</param>
    /// <param name="p_oEnvironmentInfo">Object used to know some information about the environment.</param>
    /// <param name="p_oSysConfig">Object who can be used to know some system defined settings.</param>
    internal DeviceProbe(IUdDbConnectionFactory p_oDbConnectionFactory, IUdFailureLog p_oFailureLog, IUdEnvironmentInfo p_oEnvironmentInfo, IUdSysConfig p_oSysConfig)
    {
        // The references are stored as given, with no null check; Find, Detect and Configure use
        // them later.
        connectionFactory = p_oDbConnectionFactory;
        failureLog = p_oFailureLog;
        environmentInfo = p_oEnvironmentInfo;
        sysConfig = p_oSysConfig;
    }
    #endregion Constructor

    #region IUdProbe Members
    /// <summary>
    /// Property that indicates if the device's discovering is supported.
    /// </summary>
    bool IUdProbe.DiscoverSupported
    {
        // Always false, so the host should not expect this probe to find devices on its own.
        get { return false; }
    }

    /// <summary>
    /// Method to handle the configuration interchange.
    /// </summary>
    /// <param name="p_sConfiguration">Current configuration to edit.</param>
    /// <param name="p_sSerial">Serial data used to build the authorization configuration.</param>
    /// <returns>The edited configuration, null if there is no serial data
    /// or the edition was cancelled.</returns>
    string IUdProbe.Configure(string p_sConfiguration, string p_sSerial)
    {
        // Without serial data no authorization builder can be made, so null is returned before any
        // dialog opens, the same as a cancel.
        if (p_sSerial == null)
        {
            return null;
        }

        // Initialized only because it is passed as an out argument; the dialog sets the real
        // value.
        bool bCancelled = false;
        AuthorizationConfigurationBuilder oAuthorizationConfigurationBuilder = new AuthorizationConfigurationBuilder(environmentInfo, p_sSerial);
        // The null argument and false flag are passed as they stand; what they select is decided
        // inside the dialog.
        IUdConfigurationParameters oConnectionParameters = AuthorizationDialog.EditConfiguration(environmentInfo, sysConfig, p_sConfiguration, oAuthorizationConfigurationBuilder, null, false, out bCancelled);
        
        // On cancel null is returned instead of the parameters, so the caller keeps its current
        // configuration.
        if (bCancelled)
        {
            return null;
        }

        // The parameters go back to the caller as their string form.
        return oConnectionParameters.ToString();
    }


    /// <summary>
    /// Converts the pre-Daldetia configuration into the Daldetia configuration.
    /// </summary>
    /// <param name="p_sOldConfiguration">The pre-Daldetia configuration.</param>
    /// <returns>The Daldetia configuration.</returns>
    string IUdProbe.ConvertActivatorConfiguration(string p_sOldConfiguration)
    {
        // The old configuration is returned unchanged; both formats are treated as identical here.
        return p_sOldConfiguration;
    }

    /// <summary>
    /// Detects the device reachable through the given connection.
    /// </summary>
    /// <param name="p_oConnection">Connection to the device.</param>
    /// <param name="p_sConfiguration">Configuration used to build the authorization configuration.</param>
    /// <returns>Information about the detected device.</returns>
    IUdDeviceInfo IUdProbe.Detect(IUdConnection p_oConnection, string p_sConfiguration)
    {
        // The configuration string is handed to the builder in the place where Configure passes
        // serial data. The trailing false is passed as it stands.
        IUdDeviceInfo oDevice = ClassicDevice.ProbePanel(failureLog, p_oConnection, new AuthorizationConfigurationBuilder(environmentInfo, p_sConfiguration), false);

        return oDevice;
    }

    /// <summary>
    /// Method to find serials of devices depending on specified criteria.
    /// </summary>
    /// <param name="p_sCriteria">Criteria used to find the devices.</param>
    /// <returns>List of IDs (Device ID) that meets the criteria.</returns>
    int[] IUdProbe.Find(string p_sCriteria)
    {
        // A new connection is opened per call and disposed when the query returns or throws.
        using (IDbConnection oDbConnection = connectionFactory.CreateConnection())
        {
            return ClassicDevice.QueryIdsByCode(oDbConnection, p_sCriteria);
        }
    }
    #endregion IUdProbe Members
}
