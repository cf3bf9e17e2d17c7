using System;
using System.Data;
using System.Text.RegularExpressions;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel.Extensions;

/// <summary>
/// Plugin account code validator to be used by Framework.
/// </summary>
internal sealed class AccountCodeValidator : IUdAccountCodeValidation
{
    #region member        
    /// <summary>
    /// Db member.
    /// </summary>
    private readonly IUdDbConnectionFactory m_database;

    /// <summary>
    /// Framework member.
    /// </summary>
    private readonly IUdAccountValidatorHelper m_swing;
    #endregion

    #region Constructor
    /// <summary>
    /// Memberwise constructor.
    /// </summary>
    /// <param name="database"></param>
    /// <param name="swing"></param>
    internal AccountCodeValidator(IUdDbConnectionFactory database, IUdAccountValidatorHelper swing)
    {
        m_database = database;
        m_swing = swing;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Request for the account code validation when logging into a physical device via outgoing connection.
    /// </summary>
    /// <param name="panel_stored_id"></param>
    /// <param name="hardware_id"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    UdAccVerificationStatus IUdAccountCodeValidation.VerifyOutPhysicalConnection(int panel_stored_id, Guid hardware_id, IUdDeviceInfo info)
    {
        string panel_code;
        Guid panel_hardware_id;
        // When the stored code cannot be read it counts as empty, so the device's code may be
        // adopted below.
        if (!m_swing.TryReadPanelCodeAndHardwareID(panel_stored_id, out panel_code, out panel_hardware_id))
        {
            panel_code = string.Empty;
        }//if

        // The site check is done before any account code is inspected, so a site mismatch wins
        // over every other result.
        if (!IsSiteOfPanel(info.SystemIdentifier, panel_stored_id))
        {
            return UdAccVerificationStatus.ExceptionInvalidName;
        }//If

        var custom_device_info = info as IUdCustomDeviceInfo;
        // A null, empty or dots-only custom identifier counts as no account code.
        if (
            custom_device_info != null &&
            (!string.IsNullOrEmpty(custom_device_info.CustomIdentifier) &&
             !Regex.IsMatch(custom_device_info.CustomIdentifier, @"^\.*$", RegexOptions.IgnoreCase)))
        {
            string read_account_code = custom_device_info.CustomIdentifier;
            if (string.IsNullOrEmpty(panel_code))
            {
                // Adopting a code that already belongs to another panel would duplicate it, so
                // that clash is reported instead.
                if (m_swing.IsAccountCodeInDB(read_account_code))
                {
                    if (string.IsNullOrEmpty(panel_code))
                    {
                        panel_code = m_swing.GetPanelName(panel_stored_id);
                    }//if
                    m_swing.Error(panel_stored_id, 0, LocalizedStrings.GetStringResource39(), panel_code);
                    return UdAccVerificationStatus.ExceptionAccountCodeClashDetected;
                }//if
                m_swing.AdjustAccountCode(panel_stored_id, read_account_code);
                return UdAccVerificationStatus.OkAccountCodeUpdated;
            }//if panel_code empty
            // Codes are matched case-insensitively; the hardware id is recorded only when no other
            // panel already holds it.
            if (String.Equals(read_account_code, panel_code, StringComparison.InvariantCultureIgnoreCase))
            {
                if (!m_swing.IsGuidInDB(hardware_id))
                {
                    m_swing.AdjustHwID(panel_stored_id, hardware_id);
                }//if
                return UdAccVerificationStatus.OkHwIdsentNowAndVerified;
            }//if
            return UdAccVerificationStatus.ExceptionDeviceAccountCodeMismatched;
        }//if
        return UdAccVerificationStatus.QuestionAccountCodeEmpty;
    }

    /// <summary>
    /// Request for the account code validation when a physical device connects via incoming connection.
    /// </summary>
    /// <param name="hardware_id"></param>
    /// <param name="info"></param>
    /// <param name="panel_file_name"></param>
    /// <returns></returns>
    UdAccVerificationStatus IUdAccountCodeValidation.VerifyInPhysicalConnection(Guid hardware_id, IUdDeviceInfo info, out string panel_file_name)
    {
        panel_file_name = string.Empty;
        var custom_device_info = info as IUdCustomDeviceInfo;
        if (custom_device_info != null &&
            (!string.IsNullOrEmpty(custom_device_info.CustomIdentifier) &&
             !Regex.IsMatch(custom_device_info.CustomIdentifier, @"^\.*$", RegexOptions.IgnoreCase)))
        {
            string read_account_code = custom_device_info.CustomIdentifier;
            if (m_swing.IsAccountCodeInDB(read_account_code))
            {
                // Even when the code is known, the panel must belong to the reported site;
                // otherwise the panel name goes back for the error message.
                int? stored_panel_id = m_swing.GetPanelId(read_account_code);
                if (stored_panel_id.HasValue && IsSiteOfPanel(info.SystemIdentifier, stored_panel_id.Value))
                {
                    return UdAccVerificationStatus.OkHwIdsentNowAndVerified;
                }//if
                panel_file_name = (stored_panel_id != null) ? m_swing.GetPanelName(stored_panel_id.Value) : info.DisplayIdentifier;
                return UdAccVerificationStatus.ExceptionInvalidName;
            }//if
            return UdAccVerificationStatus.ExceptionAccountCodeNotFound;
        }//if
        return UdAccVerificationStatus.QuestionAccountCodeEmpty;
    }

    /// <summary>
    /// Checks in the DB that the site read from the device belongs to the stored panel.
    /// </summary>
    /// <param name="siteFromScanner"></param>
    /// <param name="panelId"></param>
    /// <returns></returns>
    private bool IsSiteOfPanel(string siteFromScanner, int panelId)
    {
        if (siteFromScanner == null)
        {
            return false;
        }//if
        using (IDbConnection connection = m_database.CreateConnection())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.kt(2076192715);
                command.AddParameter("PanelId", DbType.Int32).Value = panelId;
                // Only the first four characters of the site are compared; a shorter site is
                // passed whole.
                command.AddParameter("SiteFromScanner", DbType.String).Value = siteFromScanner.Substring(0, Math.Min(4, siteFromScanner.Length));

                // The query's scalar must be exactly 1 for a match; null converts to 0 and counts
                // as no match.
                return Convert.ToInt32(command.ExecuteScalar()) == 1;
            }//using
        }//using
    }
    #endregion

    #region Account code
    /// <summary>
    /// Checks the account code format: null is invalid, empty is valid, otherwise
    /// a hex part of 0, 4 or 6 digits, '-' and a decimal part from 0 to 65535.
    /// </summary>
    /// <param name="accountCode"></param>
    /// <returns></returns>
    bool IUdAccountCodeValidation.ValidateAccFormat(string accountCode)
    {
        if (accountCode == null)
        {
            return false;
        }//if
        //
        if (accountCode.Length == 0)
        {
            return true;
        }//if
        //
        string[] split = accountCode.Split('-');
        // A non-empty code without '-' is rejected; extra '-' parts after the second are ignored.
        if (split.Length < 2)
        {
            return false;
        }
        //validate hex
        if (split[0].Length != 0 && split[0].Length != 4 && split[0].Length != 6)
        {
            return false;
        }
        if (Array.Exists(split[0].ToCharArray(), u => u != '0' && u != '1' && u != '2' && u != '3' && u != '4' && u != '5' && u != '6' && u != '7' && u != '8'
            && u != '9' && u != 'a' && u != 'A' && u != 'b' && u != 'B' && u != 'c' && u != 'C' && u != 'd' && u != 'D' && u != 'e'
            && u != 'E' && u != 'f' && u != 'F'))
        {
            return false;
        }
        //validate dec
        int dec;
        // int.TryParse rejects an empty decimal part, e.g. "1A2B-" fails while "-5" gives 5.
        if (!int.TryParse(split[1], out dec))
        {
            return false;
        }//if
        return dec >= 0 && dec <= 65535;
    }

    /// <summary>
    /// Checks for account code if null return true, if not null, perform RegExp on value.
    /// </summary>
    /// <param name="accountCode"></param>
    /// <returns></returns>
    bool IUdAccountCodeValidation.AccIsNullOrEmpty(string accountCode)
    {
        // A string made only of dots counts as empty, matching the checks used on connect.
        return string.IsNullOrEmpty(accountCode) || Regex.IsMatch(accountCode, @"^\.*$", RegexOptions.IgnoreCase);
    }
    #endregion
}
