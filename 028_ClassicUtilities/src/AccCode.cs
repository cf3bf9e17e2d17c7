using System;
using System.Data;
using UdPluginApi;
using UdPluginApi.Framework;

namespace Classic.Utilities
{
    /// <summary>
    /// The panel's account code (custom identifier), kept in t_Panel.P_Acct by the panel's
    /// Panel_Code, and handed on to the host's account records.
    /// </summary>
    public static class AccCode
    {
        public static string GetCustomIdentifier(int panelId, IDbCommand command)
        {
            command.Parameters.Clear();
            command.CommandText = "SELECT P_Acct FROM t_Panel WHERE Panel_Code = @ID";
            Extensions.AddParameter(command, "@ID", DbType.Int32).Value = panelId;
            object value = command.ExecuteScalar();
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        /// <summary>
        /// The custom identifier for a new account code of the panel.
        /// </summary>
        public static string GetCustomIdentifierAcc(int panelId, IDbCommand command, string accountCode)
        {
            return accountCode;
        }

        /// <summary>
        /// The custom identifier for a new system code of the panel.
        /// </summary>
        public static string GetCustomIdentifierSysCode(int panelId, IDbCommand command, string systemCode)
        {
            return systemCode;
        }

        public static void UpdateCustomIdentifier(IUdAccountValidatorHelper accountValidator, int panelId, string identifier, IDbCommand command)
        {
            command.Parameters.Clear();
            command.CommandText = "UPDATE t_Panel SET P_Acct = @ACC WHERE Panel_Code = @ID";
            Extensions.AddParameter(command, "@ACC", DbType.String, 255).Value = (object)identifier ?? DBNull.Value;
            Extensions.AddParameter(command, "@ID", DbType.Int32).Value = panelId;
            command.ExecuteNonQuery();
            accountValidator.AdjustAccountCode(panelId, identifier);
        }

        public static void UpdateApplicationCustomIdentifier(IUdAuthorizationParametersHelper authorizationHelper, IUdAccountValidatorHelper accountValidator, int panelId, string identifier, Guid applicationId, IDbCommand command)
        {
            authorizationHelper.AccountCodeUpdate(panelId, identifier);
        }
    }
}
