/*
 * Validates a dotted address of seven integers and reports failure by throwing an exception with
 * the localized "BadGroupMask" message rather than by returning false. An empty or null string
 * passes. Part 1 must be 0 or 26 to 48, and parts 2 to 7 must be 0 to 255. For example,
 * "30.0.0.5.6.7.8" passes, while "30.1.0.5.6.7.8" fails.
 */
using System;
using System.ComponentModel;
using System.Data;
using Classic.Config;
using ZalvaRel.Configuration;

internal sealed class SevenPartAddressValidator : StringConverterValidate
{
    public SevenPartAddressValidator()
    {
    }

    #region StringConverter Overrides, Friend
    public override bool Validate(ZalvaRel.Configuration.PropBag sender, string strValue)
    {
        if (String.IsNullOrEmpty(strValue))
        {
            return true;
        }
        string[] strGroup = strValue.Split(new char[] { '.' });
        if (strGroup.Length != 7)
        {
            throw new System.Exception(CultureResources.GetString("BadGroupMask"));
        }

        int modval = 0;
        if (!int.TryParse(strGroup[0], out modval))
        {
            throw new System.Exception(CultureResources.GetString("BadGroupMask"));
        }
        // Both operands are bool, so & is a logical AND: 0 passes, and 25 or 49 fails.
        if ((modval < 26 || modval > 48) & modval != 0)
        {
            throw new System.Exception(CultureResources.GetString("BadGroupMask"));
        }
        // slave[0] to slave[5] hold parts 2 to 7.
        int[] slave = new int[6];
        int tmpData;
        for (int i = 1; i < strGroup.Length; i++)
        {
            tmpData = 0;
            if (!int.TryParse(strGroup[i], out tmpData))
            {
                throw new System.Exception(CultureResources.GetString("BadGroupMask"));
            }
            if (tmpData < 0 || tmpData > 255)
            {
                throw new System.Exception(CultureResources.GetString("BadGroupMask"));
            }
            else
            {
                slave[i - 1] = tmpData;
            }
        }
        // validate part 1 value
        if (modval == 0)
        {
            // A zero first part needs all six other parts to be zero.
            for (int i = 0; i < slave.Length; i++)
            {
                if (slave[i] != 0)
                {
                    throw new System.Exception(CultureResources.GetString("BadGroupMask"));
                }
            }
        }
        else
        {
            // This branch covers 26 to 31, where parts 2 and 3 must be zero; 32 to 48 adds no
            // further rule.
            if (modval < 32)
            {
                if (slave[0] != 0 || slave[1] != 0)
                {
                    throw new System.Exception(CultureResources.GetString("BadGroupMask"));
                }
            }
        }
        return true;
    }
    #endregion
}
