/*
 * Loads and stores a device's configuration parameters, which are an encoded connection string
 * plus an account code, and checks whether an account code is free for a device. Read builds a
 * ConfigurationParameters from the device's row, or asks the device's plugin activator for
 * defaults when the encoded column is null. Write changes the account code and encoded parameters
 * inside one transaction. After the commit, it finds the device's plugin and passes its manager
 * the trimmed account code. Every method opens its own connection, so no state is kept between
 * calls.
 */
using System;
using System.Data;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

internal sealed partial class AuthorizationParametersHelper : IUdAuthorizationParametersHelper
{
    /// <summary>
    /// Resolves a plugin by its Guid. Read uses it to reach an activator and Write to reach a
    /// manager.
    /// </summary>
    private readonly IRunningPlugins runningPlugins;
    private readonly ConnectionFactory connectionFactory;

    private AuthorizationParametersHelper(IRunningPlugins runningPlugins, ConnectionFactory connectionFactory)
    {
        this.runningPlugins = runningPlugins;
        this.connectionFactory = connectionFactory;
    }

    IUdConfigurationParameters IUdAuthorizationParametersHelper.Read(int deviceIdentifier)
    {
        using (IDbConnection connection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.yq(-1350913190);
                command.AddParameter(StringLookup.yq(-1350925346), DbType.Int32).Value = deviceIdentifier;
                using (IDataReader reader = command.ExecuteReader())
                {
                    // A device with no row gives null rather than default parameters.
                    if (!reader.Read())
                    {
                        return null;
                    }
                    // A null first column means no stored parameters. Column 1 must then hold the
                    // plugin Guid, and the activator's Configure, called with three nulls,
                    // supplies the result; DeviceIdentifier and AccountCode are not set on it
                    // here.
                    if (reader.IsDBNull(0))
                    {
                        return this.runningPlugins.GetPlugin(reader.GetGuid(1)).Resolve<IUdActivator>().Configure(null, null, null);
                    }
                    // At most 256 bytes are copied. GetBytes returns the count actually read, so a
                    // 100-byte value gives a length of 100 and only those bytes are decoded.
                    byte[] buffer = new byte[256];
                    int length = (int)reader.GetBytes(0, 0L, buffer, 0, buffer.Length);
                    string connectionString = Utilities.DecodeStringParameters(buffer, 0, length);
                    // A null account code becomes an empty string, so callers always get a
                    // non-null code from this path.
                    string accountCode = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                    return new ConfigurationParameters(connectionString) { DeviceIdentifier = deviceIdentifier, AccountCode = accountCode };
                }
            }
        }
    }

    void IUdAuthorizationParametersHelper.Write(IUdConfigurationParameters parameters, int deviceIdentifier)
    {
        using (IDbConnection connection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                using (IDbTransaction transaction = connection.BeginTransaction())
                {
                    command.Transaction = transaction;
                    // Both statements share the transaction, so a failure in the second also rolls
                    // back the account-code change.
                    try
                    {
                        UpdateAccountCode(command, deviceIdentifier, parameters.AccountCode);
                        // UpdateAccountCode leaves its parameters on the command; clearing them
                        // keeps them from going with the next statement.
                        command.Parameters.Clear();
                        command.CommandText = StringLookup.yq(-1350913304);
                        command.AddParameter(StringLookup.yq(-1350925346), DbType.Int32).Value = deviceIdentifier;
                        object encodedParameters = Utilities.EncodeStringParameters(parameters.ConnectionString);
                        // A null encoding is stored as a database null, because a null parameter
                        // value is not the same as DBNull for the provider.
                        command.AddParameter(StringLookup.yq(-1350913498), DbType.Binary).Value = encodedParameters ?? DBNull.Value;
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                    catch (Exception exception)
                    {
                        transaction.Rollback();
                        throw exception;
                    }
                }
            }
            // Runs after the commit, on the same open connection, so a failure here does not undo
            // the stored changes.
            using (IDbCommand pluginCommand = connection.CreateCommand())
            {
                pluginCommand.CommandText = StringLookup.yq(-1350913445);
                pluginCommand.AddParameter(StringLookup.yq(-1350925346), DbType.Int32).Value = deviceIdentifier;
                object pluginId = pluginCommand.ExecuteScalar();
                // With no plugin Guid stored, no manager is told. Otherwise the manager gets the
                // trimmed code, or null when the code is null.
                if (pluginId != null && pluginId != DBNull.Value)
                {
                    this.runningPlugins.GetPlugin((Guid)pluginId).Resolve<IUdManager>().UpdateCustomIdentifier(deviceIdentifier, parameters.AccountCode?.Trim());
                }
            }
        }
    }

    void IUdAuthorizationParametersHelper.AccountCodeUpdate(int deviceIdentifier, string accountCode)
    {
        using (IDbConnection connection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                // Runs outside any transaction, so the command's one or two statements are not
                // grouped.
                UpdateAccountCode(command, deviceIdentifier, accountCode);
            }
        }
    }

    bool IUdAuthorizationParametersHelper.ValidateAccountCode(IUdConfigurationParameters parameters)
    {
        // Trim is called directly, so AccountCode must not be null.
        return this.IsAccountCodeAvailable(parameters.DeviceIdentifier, parameters.AccountCode.Trim());
    }

    bool IUdAuthorizationParametersHelper.ValidateAccountCode(int deviceIdentifier, string accountCode)
    {
        return this.IsAccountCodeAvailable(deviceIdentifier, accountCode.Trim());
    }

    /// <summary>
    /// A null, empty or whitespace code runs a single command bound only to the device identifier.
    /// Otherwise the trimmed code and the identifier are bound. The command must arrive with no
    /// parameters, because these are added, not replaced.
    /// </summary>
    private static void UpdateAccountCode(IDbCommand command, int deviceIdentifier, string accountCode)
    {
        if (string.IsNullOrWhiteSpace(accountCode))
        {
            command.CommandText = StringLookup.yq(-1350913663);
            command.AddParameter(StringLookup.yq(-1350925531), DbType.Int32).Value = deviceIdentifier;
            command.ExecuteNonQuery();
            return;
        }
        command.CommandText = StringLookup.yq(-1350913595);
        command.AddParameter(StringLookup.yq(-1350925183), DbType.String).Value = accountCode.Trim();
        command.AddParameter(StringLookup.yq(-1350925531), DbType.Int32).Value = deviceIdentifier;
        // No affected rows means the first statement changed nothing, so a second command text
        // runs with the same two parameters.
        if (command.ExecuteNonQuery() == 0)
        {
            command.CommandText = StringLookup.yq(-1350913749);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Available means the scalar converts to 0. The device identifier is bound too, so for example
    /// a count of 1 gives false.
    /// </summary>
    private bool IsAccountCodeAvailable(int deviceIdentifier, string accountCode)
    {
        using (IDbConnection connection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.yq(-1350913914);
                command.AddParameter(StringLookup.yq(-1350913988), DbType.String).Value = accountCode;
                command.AddParameter(StringLookup.yq(-1350925346), DbType.Int32).Value = deviceIdentifier;
                return Convert.ToInt32(command.ExecuteScalar()) == 0;
            }
        }
    }

    private sealed partial class ConfigurationParameters : IUdConfigurationParameters, IUdTransaction, IDisposable
    {
        /// <summary>
        /// The connection string is fixed at construction. The account code and device identifier
        /// are filled in afterwards, by Read or by the caller.
        /// </summary>
        private readonly string connectionString;
        private string accountCode;
        private int deviceIdentifier;

        internal ConfigurationParameters(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public string ConnectionString
        {
            get
            {
                return this.connectionString;
            }
        }

        public string AccountCode
        {
            get
            {
                return this.accountCode;
            }
            set
            {
                this.accountCode = value;
            }
        }

        public int DeviceIdentifier
        {
            get
            {
                return this.deviceIdentifier;
            }
            set
            {
                this.deviceIdentifier = value;
            }
        }

        // The parameters are only held in memory until Write stores them, so there is nothing to
        // commit, undo or release here.
        public void Commit()
        {
        }

        public void Rollback()
        {
        }

        public void Dispose()
        {
        }
    }
}
