// The shared-user code checks PanelRecordWriter makes before it inserts a shared user's record (IsCodeAvailable, IsSecondCodeAvailable), joined from EvteTix
// 012's EncryptedLookup (IsNumberAvailableAnyOrder, IsNumberAvailable; its SQL is hidden; CommonUserUpdate calls them by longer names) onto BraleNix's DEF_CON: a record
// (PANEL_ID, user DEVICE_NO) holds its two codes encrypted in AREA and AREA_NO.
using System;
using System.Collections.Generic;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using Duress = UdPluginApi.Utilities.CommonUsers.UdCommonUsers.Duress;

internal sealed partial class FieldWriter : IDisposable
{
    private readonly IUdPocketCipher cipher;
    private readonly IDbCommand command;
    private readonly HashSet<int> panelIds;

    internal FieldWriter(IUdPocketCipher cipher, DbSession session, IEnumerable<int> panelIds)
    {
        this.cipher = cipher;
        this.command = session.CreateCommand();
        this.panelIds = new HashSet<int>(panelIds);
    }

    /// <summary>
    /// True when no other user (<paramref name="userIndex"/> is the user being written) of the panels holds
    /// <paramref name="code"/> in either code column; with duress by the last digit, the codes one away are taken by
    /// anyone. A missing code is refused for user 1 only.
    /// </summary>
    internal bool IsCodeAvailable(string code, Duress duress, int userIndex)
    {
        if (code == null)
            return userIndex != 1;

        byte[] encrypted = cipher.EncryptData(code);
        if (IsHeld("AREA", encrypted, userIndex) || IsHeld("AREA_NO", encrypted, userIndex))
            return false;
        if (duress == Duress.IncLastDigit)
        {
            byte[] down = cipher.EncryptData(ShiftLastDigit(code, false));
            if (IsHeld("AREA", down, 0) || IsHeld("AREA_NO", down, 0))
                return false;
            byte[] up = cipher.EncryptData(ShiftLastDigit(code, true));
            if (IsHeld("AREA", up, 0) || IsHeld("AREA_NO", up, 0))
                return false;
        }
        return true;
    }

    /// <summary>
    /// As <see cref="IsCodeAvailable"/>, for the second code: the same code in the first column of another user, a code one away
    /// (duress by the last digit) in the second column of anyone, or the same code in the second column of another user
    /// refuses it.
    /// </summary>
    internal bool IsSecondCodeAvailable(string code, Duress duress, int userIndex)
    {
        if (code == null)
            return userIndex != 1;

        byte[] encrypted = cipher.EncryptData(code);
        if (IsHeld("AREA", encrypted, userIndex))
            return false;
        if (duress == Duress.IncLastDigit)
        {
            if (IsHeld("AREA_NO", cipher.EncryptData(ShiftLastDigit(code, false)), 0))
                return false;
            if (IsHeld("AREA_NO", cipher.EncryptData(ShiftLastDigit(code, true)), 0))
                return false;
        }
        return !IsHeld("AREA_NO", encrypted, userIndex);
    }

    internal bool CheckDifferentUserForBothIrisSamples(string code, Duress duress, int userIndex)
    {
        return IsCodeAvailable(code, duress, userIndex);
    }

    internal bool CheckDifferentUserForBothFingerprintTemplates(string code, Duress duress, int userIndex)
    {
        return IsSecondCodeAvailable(code, duress, userIndex);
    }

    /// <summary>
    /// True when a record of the panels other than user <paramref name="userIndex"/>'s (0: any) holds the encrypted
    /// code in <paramref name="column"/>; the panels go in batches of at most 998 parameters.
    /// </summary>
    private bool IsHeld(string column, byte[] encrypted, int userIndex)
    {
        var names = new List<string>();
        foreach (int panelId in panelIds)
        {
            string name = "@PANEL" + names.Count;
            names.Add(name);
            command.AddParameter(name, DbType.Int32).Value = panelId;
            if (names.Count >= 998 && RunBatch(column, encrypted, userIndex, names))
                return true;
        }
        return names.Count > 0 && RunBatch(column, encrypted, userIndex, names);
    }

    private bool RunBatch(string column, byte[] encrypted, int userIndex, List<string> names)
    {
        command.AddParameter("@CODE", DbType.Binary, 16).Value = encrypted;
        command.AddParameter("@DEVICE_NO", DbType.Int32).Value = userIndex;
        command.CommandText = string.Format("SELECT COUNT(*) FROM [DEF_CON] WHERE [PANEL_ID] IN ({0}) AND [{1}] = @CODE AND [DEVICE_NO] <> @DEVICE_NO", string.Join(",", names), column);
        bool held = Convert.ToInt32(command.ExecuteScalar()) > 0;
        command.Parameters.Clear();
        names.Clear();
        return held;
    }

    public void Dispose()
    {
        command.Dispose();
    }
}
