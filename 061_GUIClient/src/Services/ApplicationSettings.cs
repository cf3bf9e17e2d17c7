/*
 * Reads and writes application settings. The idle reset logging switch comes from the application
 * configuration file, and the idle warning lead is fixed. The idle timeout and anonymization
 * period are stored as text rows in the SYS_CONFIG table of the application database. Readers open
 * a connection per call and fall back to a default when a row is missing, unreadable or out of
 * range. Writers check the range first, then replace the row inside one transaction.
 */
using System;
using System.Configuration;
using System.Data;
using GUIClient.Api;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

namespace GUIClient.Services
{
    internal sealed class ApplicationSettings : IApplicationSettings
    {
        /// <summary>
        /// The allowed idle timeout is 2 to 24 hours, and 2 is also the fallback.
        /// </summary>
        private const int MinimumIdleTimeoutHours = 2;
        private const int MaximumIdleTimeoutHours = 24;
        /// <summary>
        /// Anonymization period range in days; a stored value outside it counts as anonymization
        /// being off.
        /// </summary>
        private const int MinimumAnonymizationPeriod = 1;
        private const int MaximumAnonymizationPeriod = 120;

        private readonly IUdDbConnectionFactory appDbFactory;

        internal ApplicationSettings(IUdDbConnectionFactory appDbFactory)
        {
            this.appDbFactory = appDbFactory;
        }

        bool IApplicationSettings.GetIdleLogReset()
        {
            const StringComparison stringComparison = StringComparison.OrdinalIgnoreCase;
            // Only "true", in any letter case, turns logging on. A missing key or any other text
            // gives false.
            return String.Equals(ConfigurationManager.AppSettings["Config/Idle/LogResets"], "true", stringComparison);
        }

        TimeSpan IApplicationSettings.GetIdleWarningPopupTime()
        {
            // Lead time of the idle warning before the timeout ends, fixed at 5 minutes.
            return TimeSpan.FromMinutes(5);
        }

        int IApplicationSettings.GetIdleTimeoutHours()
        {
            using (var connection = this.appDbFactory.CreateConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT VALUE FROM SYS_CONFIG WHERE ID='IDLETIMEOUT'";
                    using (var reader = command.ExecuteReader())
                    {
                        // No row, a NULL or non-numeric value, or a number outside 2..24 all give
                        // 2 hours. For example, "12" gives 12, while "30" gives 2.
                        if (!reader.Read())
                        {
                            return MinimumIdleTimeoutHours;
                        }
                        var numberAsString = reader.IsDBNull(0) ? null : reader.GetString(0);
                        int number;
                        if (!Int32.TryParse(numberAsString, out number))
                        {
                            return MinimumIdleTimeoutHours;
                        }
                        if (number < MinimumIdleTimeoutHours || number > MaximumIdleTimeoutHours)
                        {
                            return MinimumIdleTimeoutHours;
                        }
                        return number;
                    }
                }
            }
        }

        /// <summary>
        /// Throws for values outside 2..24 before the database is touched.
        /// </summary>
        void IApplicationSettings.SetIdleTimeoutHours(int value)
        {
            if (value < MinimumIdleTimeoutHours || value > MaximumIdleTimeoutHours)
            {
                throw new ArgumentOutOfRangeException();
            }
            using (var connection = this.appDbFactory.CreateConnection())
            {
                using (var transaction = connection.BeginTransaction())
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        // Delete then insert in one transaction, so after the commit exactly one
                        // IDLETIMEOUT row holds the new value.
                        command.CommandText = "DELETE SYS_CONFIG WHERE ID='IDLETIMEOUT'";
                        command.ExecuteNonQuery();
                        command.CommandText = "INSERT INTO SYS_CONFIG ( ID, VALUE ) VALUES ( 'IDLETIMEOUT', @VALUE )";
                        command.AddParameter("@VALUE", DbType.String).Value = value.ToString();
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Null means anonymization is off. That happens with no row, a NULL or non-numeric value,
        /// or a number outside 1..120 days.
        /// </summary>
        int? IApplicationSettings.GetAnonymizationPeriod()
        {
            using (var connection = this.appDbFactory.CreateConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT VALUE FROM SYS_CONFIG WHERE ID='ANONYMIZATION'";
                    using (var reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            return null;
                        }
                        var numberAsString = reader.IsDBNull(0) ? null : reader.GetString(0);
                        int number;
                        if (!Int32.TryParse(numberAsString, out number))
                        {
                            return null;
                        }
                        if (number < MinimumAnonymizationPeriod || number > MaximumAnonymizationPeriod)
                        {
                            return null;
                        }
                        return number;
                    }
                }
            }
        }

        /// <summary>
        /// Null removes the row, which turns anonymization off. A given value must lie within
        /// 1..120.
        /// </summary>
        void IApplicationSettings.SetAnonymizationPeriod(int? value)
        {
            if (value.HasValue && (value < MinimumAnonymizationPeriod || value > MaximumAnonymizationPeriod))
            {
                throw new ArgumentOutOfRangeException();
            }
            using (var connection = this.appDbFactory.CreateConnection())
            {
                using (var transaction = connection.BeginTransaction())
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = "DELETE SYS_CONFIG WHERE ID='ANONYMIZATION'";
                        command.ExecuteNonQuery();
                        // Without a value only the delete runs, and the commit leaves no row.
                        if (value.HasValue)
                        {
                            command.CommandText = "INSERT INTO SYS_CONFIG ( ID, VALUE ) VALUES ( 'ANONYMIZATION', @VALUE )";
                            command.AddParameter("@VALUE", DbType.String).Value = value.ToString();
                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                }
            }
        }
    }
}
