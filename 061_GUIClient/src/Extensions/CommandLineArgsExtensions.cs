using System;
using System.Data;
using GUIClient.Api;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

namespace GUIClient.Extensions
{
    /// <summary>
    /// Looks up the panel named on the command line.
    /// </summary>
    internal static class CommandLineArgsExtensions
    {
        /// <summary>
        /// The identifier of the panel whose panel code was given on the command line, or null when
        /// no code was given or no panel has it.
        /// </summary>
        internal static int? GetPanelId(this ICommandLineArgs args, IUdDbConnectionFactory appDbFactory)
        {
            if (string.IsNullOrEmpty(args.PanelCode))
                return null;

            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT [PANEL_ID] FROM [SYS_PANEL_CODE] WHERE [PANEL_CODE] = @CODE";
                command.AddParameter("@CODE", DbType.String).Value = args.PanelCode;
                object value = command.ExecuteScalar();
                return value == null || value == DBNull.Value ? (int?)null : Convert.ToInt32(value);
            }
        }
    }
}
