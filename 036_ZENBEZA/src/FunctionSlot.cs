/*
 * Pairs a FunctionData with its AccessRecord and an encoded slot number. It also provides static
 * helpers that write security-level and link settings for a panel. Slot numbers are stored offset
 * by 19: EncodeSlot adds the offset, DecodeSlot removes it, and ActionId gives back the decoded
 * slot. WriteSettings and WriteLinks each clear the command's parameters and bind the panel index
 * once. They then reuse the per-pair parameters across one ExecuteNonQuery for each dictionary
 * entry.
 */
using System.Collections.Generic;
using System.Data;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl.Functions;
using ZalvaRel.Extensions;

internal sealed class FunctionSlot
{
    private readonly FunctionData function;
    private readonly AccessRecord slFunctionData;
    /// <summary>
    /// Despite its name, this holds the encoded slot that GetIndex returns and ActionId decodes.
    /// </summary>
    private readonly int securityLevel;

    internal FunctionSlot(FunctionData functionData, AccessRecord sfFunctionData, int securityLevel)
    {
        this.function = functionData;
        this.slFunctionData = sfFunctionData;
        this.securityLevel = securityLevel;
    }

    internal FunctionData GetFunction()
    {
        return this.function;
    }

    internal AccessRecord GetPanel()
    {
        return this.slFunctionData;
    }

    internal int GetIndex()
    {
        return this.securityLevel;
    }

    internal int GetPanelValue()
    {
        return (this.GetPanel().GetSecurityLevelAdjustedBegin());
    }

    /// <summary>
    /// The index of the schedule the function belongs to (its record's index).
    /// </summary>
    internal int ScheduleId => this.GetPanelValue();

    /// <summary>
    /// The action slot of the function: its window decoded (ScheduleRepository2 saves it encoded).
    /// </summary>
    internal int ActionId => DecodeSlot(this.GetIndex());

    /// <summary>
    /// For example, EncodeSlot(5) is 24 and DecodeSlot(24) is 5, so the two are exact inverses.
    /// </summary>
    internal static int EncodeSlot(int v)
    {
        return (19 + v);
    }

    internal static int DecodeSlot(int adjusted)
    {
        return (adjusted - 19);
    }

    internal static void WriteSettings(IDbCommand dbCommand, int identifiedPanelID, Dictionary<int, int> securityLevelDictionary, bool isEnabled)
    {
        dbCommand.Parameters.Clear();
        string SECURITY_LEVEL_EXPRESSION = "uwSecurityLevel=@SecurityLevel,bIsAdvSettingAllowed=@bEnable,strUserID=@strID";

        dbCommand.AddParameter("@Index", DbType.Int32).Value = identifiedPanelID;
        dbCommand.AddParameter("@bEnable", DbType.Boolean).Value = isEnabled;

        // The parameters are created once, and their values are overwritten on each pass, so every
        // execution sees the current pair.
        IDbDataParameter slParam = dbCommand.AddParameter("@SecurityLevel", DbType.Int32);
        IDbDataParameter userIdParam = dbCommand.AddParameter("@strID", DbType.String);

        foreach (var pair in securityLevelDictionary)
        {
            dbCommand.CommandText = string.Format(SECURITY_LEVEL_EXPRESSION, FunctionSlot.DecodeSlot(pair.Value));
            // The key is bound as the security level. The value is decoded to pick the user ID
            // resource; for example, value 21 gives "USER_ID2".
            slParam.Value = pair.Key;
            if (isEnabled)
            {
                userIdParam.Value = CultureResources.GetString(string.Format("USER_ID{0}", FunctionSlot.DecodeSlot(pair.Value)));
            }
            else
            {
                // When settings are disabled, the user ID is cleared to an empty string.
                userIdParam.Value = string.Empty;
            }
            dbCommand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Sets bIsAdvSettingAllowed to true for each pair, where the key is funcNo and the value is
    /// uwSwitchingItemNo, on the given panel. A pair with no matching row updates nothing.
    /// </summary>
    internal static void WriteLinks(IDbCommand database, int identifiedPanelID, Dictionary<int, int> securityLevelDictionary)
    {
        database.Parameters.Clear();
        database.CommandText = @"Update tbl_IdSetFunctionConf
                        Set bIsAdvSettingAllowed=@bEnable
                        where panelIndex=@Index and 
                        funcNo=@funcNo AND uwSwitchingItemNo=@uwSwitchingItemNo  ";

        database.AddParameter("@Index", DbType.Int32).Value = identifiedPanelID;
        database.AddParameter("@bEnable", DbType.Boolean).Value = true;
        IDbDataParameter funcNoParam = database.AddParameter("@funcNo", DbType.Int32);
        IDbDataParameter swNoParam = database.AddParameter("@uwSwitchingItemNo", DbType.Int32);

        foreach (KeyValuePair<int, int> pair in securityLevelDictionary)
        {
            funcNoParam.Value = pair.Key;
            swNoParam.Value = pair.Value;
            database.ExecuteNonQuery();
        }
    }
}
