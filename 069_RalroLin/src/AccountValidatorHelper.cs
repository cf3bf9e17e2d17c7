/*
 * Reads and updates a device's account code, hardware GUID, panel code and panel id in the
 * database, and checks a panel version against the versions the probe reports for a device's
 * system identifier. Each database method opens its own connection from the connection factory and
 * disposes it before returning. The methods share no state beyond the four collaborators, so they
 * can be called in any order. AdjustAccountCode is the only path through other helpers: it reads
 * the parameters, changes the account code, passes them through the activator and writes the
 * result back. Lookups turn a missing row or a database null into null, an empty string or
 * Guid.Empty, depending on the method.
 */
using System;
using System.Data;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel.Extensions;

internal sealed partial class AccountValidatorHelper : IUdAccountValidatorHelper
{
    /// <summary>
    /// Supplies a fresh connection for each database call, so no connection or transaction outlives
    /// a single method.
    /// </summary>
    private readonly ConnectionFactory connectionFactory;
    private readonly IUdAuthorizationParametersHelper parametersHelper;
    private readonly IUdActivator activator;
    /// <summary>
    /// Used only by CheckPanelFirmware, which asks it for the versions known for a system
    /// identifier.
    /// </summary>
    private readonly IUdProbe probe;

    /// <summary>
    /// Stores the four collaborators as given, without checks, so a null one fails only when a
    /// method first uses it.
    /// </summary>
    private AccountValidatorHelper(ConnectionFactory connectionFactory, IUdAuthorizationParametersHelper parametersHelper, IUdActivator activator, IUdProbe probe)
    {
        this.connectionFactory = connectionFactory;
        this.parametersHelper = parametersHelper;
        this.activator = activator;
        this.probe = probe;
    }

    /// <summary>
    /// The parameters returned by Configure, not the ones read, are what Write stores, so any
    /// change the activator makes is kept along with the new account code.
    /// </summary>
    void IUdAccountValidatorHelper.AdjustAccountCode(int deviceIdentifier, string accountCode)
    {
        IUdConfigurationParameters param = this.parametersHelper.Read(deviceIdentifier);
        param.AccountCode = accountCode;
        param = this.activator.Configure(param);
        this.parametersHelper.Write(param, deviceIdentifier);
    }

    /// <summary>
    /// Guid.Empty is treated as "no hardware ID" and runs a command bound to the device identifier
    /// alone. Any other GUID binds both values and may run a second command.
    /// </summary>
    void IUdAccountValidatorHelper.AdjustHwID(int deviceIdentifier, Guid guid)
    {
        using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                if (guid.Equals(Guid.Empty))
                {
                    dbCommand.CommandText = StringLookup.yq(-1350925339);
                    dbCommand.AddParameter(StringLookup.yq(-1350925531), DbType.Int32).Value = deviceIdentifier;
                    dbCommand.ExecuteNonQuery();
                }
                else
                {
                    dbCommand.CommandText = StringLookup.yq(-1350925483);
                    dbCommand.AddParameter(StringLookup.yq(-1350925531), DbType.Int32).Value = deviceIdentifier;
                    dbCommand.AddParameter(StringLookup.yq(-1350925695), DbType.Guid).Value = guid;
                    // No affected rows means the first statement found nothing to change, so a
                    // second command text runs with the same two parameters still bound.
                    if (dbCommand.ExecuteNonQuery() == 0)
                    {
                        dbCommand.CommandText = StringLookup.yq(-1350925649);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true when any version in the probe's list equals nPanelVersion. For example, a list
    /// of {3, 5} with version 5 gives true, and an empty list gives false. A null list makes
    /// Array.Exists throw ArgumentNullException.
    /// </summary>
    bool IUdAccountValidatorHelper.CheckPanelFirmware(int nPanelVersion, IUdDeviceInfo deviceInfo)
    {
        // Carries the wanted version into the predicate that Array.Exists calls for each element.
        PanelFirmwareScope scope = new PanelFirmwareScope();
        scope.PanelVersion = nPanelVersion;
        int[] list = this.probe.Find(deviceInfo.SystemIdentifier);
        return Array.Exists<int>(list, new Predicate<int>(scope.Matches));
    }

    Guid? IUdAccountValidatorHelper.GetHardwareIDByPanelCode(string panelCode)
    {
        object value;

        using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = StringLookup.yq(-1350925804);
                dbCommand.AddParameter(StringLookup.yq(-1350925918), DbType.String).Value = panelCode;
                value = dbCommand.ExecuteScalar();
                // ExecuteScalar gives null when the query returns no row, so null here means the
                // panel code was not found.
                if (value == null)
                {
                    return null;
                }
                // A row whose value is a database null is reported as Guid.Empty, which callers
                // can tell apart from no row at all.
                if (value == DBNull.Value)
                {
                    return new Guid?(Guid.Empty);
                }
                // The unboxing cast needs the provider to return a Guid; any other type throws
                // InvalidCastException.
                return new Guid?((Guid)value);
            }
        }
    }

    string IUdAccountValidatorHelper.GetPanelCodeByHardwareID(Guid hardwareId)
    {
        object value;

        using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = StringLookup.yq(-1350925865);
                dbCommand.AddParameter(StringLookup.yq(-1350925977), DbType.Guid).Value = hardwareId;
                value = dbCommand.ExecuteScalar();
            }
        }
        // No row and a database null both end as an empty string, so callers cannot tell them
        // apart.
        bool flag = value == null || value == DBNull.Value;
        string result;
        if (flag)
        {
            result = string.Empty;
        }
        else
        {
            result = value.ToString();
        }
        return result;
    }

    int? IUdAccountValidatorHelper.GetPanelId(Guid hid)
    {
        object value;

        using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                value = null;
                dbCommand.CommandText = StringLookup.yq(-1350926181);
                dbCommand.AddParameter(StringLookup.yq(-1350926124), DbType.Guid).Value = hid;
                value = dbCommand.ExecuteScalar();
                // Convert.ToInt32 accepts any numeric type the provider returns. No row or a
                // database null gives null.
                bool flag = value != null && value != DBNull.Value;
                if (flag)
                {
                    return new int?(Convert.ToInt32(value));
                }
            }
        }
        return null;
    }

    int? IUdAccountValidatorHelper.GetPanelId(string panelCode)
    {
        object value;

        using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                value = null;
                dbCommand.CommandText = StringLookup.yq(-1350926136);
                // This is bound under the same parameter name that IsAccountCodeInDB uses.
                dbCommand.AddParameter(StringLookup.yq(-1350926335), DbType.String).Value = panelCode;
                value = dbCommand.ExecuteScalar();
                bool flag = value != null && value != DBNull.Value;
                if (flag)
                {
                    return new int?(Convert.ToInt32(value));
                }
            }
        }
        return null;
    }

    string IUdAccountValidatorHelper.GetPanelName(int deviceIdentifier)
    {
        object value;

        using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = StringLookup.yq(-1350926281);
                dbCommand.AddParameter(StringLookup.yq(-1350926217), DbType.Int32).Value = deviceIdentifier;
                value = dbCommand.ExecuteScalar();
            }
        }
        bool flag = value == null || value == DBNull.Value;
        string result;
        if (flag)
        {
            result = string.Empty;
        }
        else
        {
            // Convert.ToString turns whatever type comes back into text.
            result = Convert.ToString(value);
        }
        return result;
    }

    /// <summary>
    /// A parameterless scalar query first yields a text that decides the statement. An empty text
    /// selects a fixed command text. Otherwise the text is placed four times between fixed pieces
    /// to build the command text. Either way, panelCode and oldID are then bound and the statement
    /// runs once.
    /// </summary>
    void IUdAccountValidatorHelper.HardwareIDToDatabase(Guid oldID, string panelCode)
    {
        using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = StringLookup.yq(-1350926230);
                // The scalar's ToString is called directly. A database null gives an empty string
                // through DBNull.ToString and takes the fixed-text branch.
                string text = dbCommand.ExecuteScalar().ToString();
                bool flag = text.Equals(string.Empty);
                if (flag)
                {
                    dbCommand.CommandText = StringLookup.yq(-1350924338);
                }
                else
                {
                    // The looked-up text goes into the command text itself, not into a parameter.
                    dbCommand.CommandText = string.Concat(new string[]
                    {
                        StringLookup.yq(-1350924602),
                        text,
                        StringLookup.yq(-1350924790),
                        text,
                        StringLookup.yq(-1350924710),
                        text,
                        StringLookup.yq(-1350924855),
                        text,
                        StringLookup.yq(-1350924983)
                    });
                }
                // Leaves exactly the two parameters bound below on the command, whichever branch
                // set the text.
                dbCommand.Parameters.Clear();
                dbCommand.AddParameter(StringLookup.yq(-1350925183), DbType.String).Value = panelCode;
                dbCommand.AddParameter(StringLookup.yq(-1350925137), DbType.Guid).Value = oldID;
                dbCommand.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// A null or empty code answers false without opening a connection.
    /// </summary>
    bool IUdAccountValidatorHelper.IsAccountCodeInDB(string accountCode)
    {
        bool result;

        bool flag = string.IsNullOrEmpty(accountCode);
        if (flag)
        {
            result = false;
        }
        else
        {
            using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
            {
                using (IDbCommand dbCommand = dbConnection.CreateCommand())
                {
                    dbCommand.CommandText = StringLookup.yq(-1350925091);
                    dbCommand.AddParameter(StringLookup.yq(-1350926335), DbType.String).Value = accountCode;
                    // True only when the scalar converts to exactly 1. A count of 0 or 2 gives
                    // false, and no row gives null, which Convert.ToInt32 turns into 0.
                    result = (Convert.ToInt32(dbCommand.ExecuteScalar()) == 1);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same exactly-1 rule as IsAccountCodeInDB, but Guid.Empty gets no shortcut and is
    /// queried like any other value.
    /// </summary>
    bool IUdAccountValidatorHelper.IsGuidInDB(Guid hardwareId)
    {
        bool result;
        using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = StringLookup.yq(-1350925265);
                dbCommand.AddParameter(StringLookup.yq(-1350926124), DbType.Guid).Value = hardwareId;
                result = (Convert.ToInt32(dbCommand.ExecuteScalar()) == 1);
            }
        }
        return result;
    }

    bool IUdAccountValidatorHelper.TryReadPanelCodeAndHardwareID(int deviceIdentifier, out string panelCode, out Guid hardwareId)
    {
        using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = StringLookup.yq(-1350911093);
                dbCommand.AddParameter(StringLookup.yq(-1350926217), DbType.Int32).Value = deviceIdentifier;
                using (IDataReader dataReader = dbCommand.ExecuteReader())
                {
                    // Only the first row is used. Column 0 must be text and column 1 a Guid; a
                    // null in either maps to an empty string or Guid.Empty.
                    if (dataReader.Read())
                    {
                        panelCode = (dataReader.IsDBNull(0) ? string.Empty : dataReader.GetString(0));
                        hardwareId = (dataReader.IsDBNull(1) ? Guid.Empty : dataReader.GetGuid(1));
                        return true;
                    }
                }
            }
        }
        // Reached only when no row was read. Here panelCode is null, not empty, which tells this
        // case apart from a row with a null panel code.
        panelCode = null;
        hardwareId = Guid.Empty;
        return false;
    }

    /// <summary>
    /// This helper holds no event log; the error goes to the trace output.
    /// </summary>
    void IUdAccountValidatorHelper.Error(int deviceId, int code, string format, params object[] args)
    {
        // deviceId and code are not part of the message. string.Format throws FormatException when
        // format refers to more arguments than args holds.
        System.Diagnostics.Trace.TraceError(string.Format(format, args));
    }

    private sealed partial class PanelFirmwareScope
    {
        /// <summary>
        /// Set before Matches is handed to Array.Exists; Matches compares each element against it.
        /// </summary>
        internal int PanelVersion;

        internal bool Matches(int version)
        {
            return version == PanelVersion;
        }
    }
}
