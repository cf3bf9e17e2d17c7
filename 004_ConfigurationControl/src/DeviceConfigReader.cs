using System;
using System.Data;
using System.Linq;
using System.Text;
using BraleNix.ConfigurationControl.Helpers;
using BraleNix.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using Duress = UdPluginApi.Utilities.CommonUsers.UdCommonUsers.Duress;

/// <summary>Encapsulates SQL access logic to duress data. Spares the content from storage mechanism details.</summary>
sealed class DeviceConfigReader
{
    /// <summary>Most recent duress value.</summary>
    readonly Duress myDuress;

    /// <summary>Maximal duress PIN length.</summary>
    readonly int myPinMaxLength;

    readonly ILoaderContext myLoaderContext = null;

    /// <summary>
    /// Initializes SQL binding data for duress.
    /// </summary>
    /// <param name="panelID">ID of panel permission data to be bound.</param>
    /// <exception cref="ArgumentException"/>
    internal DeviceConfigReader(IDbConnection dataAccessor, int panelID)
        : this(dataAccessor.CreateCommand, panelID)
    {
    }

    /// <summary>
    /// Initializes SQL binding data for duress.
    /// </summary>
    /// <param name="panelID">ID of panel permission data to be bound.</param>
    /// <exception cref="ArgumentException"/>
    internal DeviceConfigReader(DbSession access, int panelID)
        : this(access.CreateCommand, panelID)
    {
    }

    /// <summary>
    /// Initializes SQL binding data for duress.
    /// </summary>
    /// <param name="factory">Method to get storage access object.</param>
    /// <param name="panelID">ID of panel which is source to permission data to be bound.</param>
    /// <exception cref="ArgumentException"/>
    DeviceConfigReader(Func<IDbCommand> factory, int panelID)
    {
        // Reads a single row for the panel; the column ordinals are looked up before Read so that
        // a missing column fails early.
        using (IDbCommand c = factory())
        {
            c.CommandText = StringTable.Key_GetDuressValue_SQL;
            c.AddParameter(StringTable.Key_ParamIndex_SQL, DbType.Int32).Value = panelID;
     
            c.Prepare();
            using (IDataReader r = c.ExecuteReader())
            {
                int duressIndex = r.GetOrdinal(StringTable.Key_PanelType_SQL);
                int pinLenIndex = r.GetOrdinal(StringTable.Key_DuressPinLength_SQL);
                int panelModelIndex = r.GetOrdinal(StringTable.Key_PanelModel_SQL);
                int loaderParamsIndex = r.GetOrdinal(StringTable.Key_LoaderParams_SQL);
                // The result of Read is not checked, so the getters below assume the query
                // returned at least one row.
                r.Read();
                // A NULL duress column becomes -1 cast to Duress, and a NULL PIN length becomes 0.
                myDuress = (Duress)(r.IsDBNull(duressIndex) ? -1 : r.GetInt32(duressIndex));
                myPinMaxLength = r.IsDBNull(pinLenIndex) ? 0 : r.GetInt32(pinLenIndex);
                PanelModelData panelModel = PanelModelData.ValueOf(r.GetString(panelModelIndex));
                // The model and loader-parameter columns are read with GetString and no null
                // check, so both must be non-NULL.
                myLoaderContext = panelModel.GetLoaderContext(r.GetString(loaderParamsIndex), null);
            }
        }
    }

    internal Duress GetDuress()
    {
        return myDuress;
    }

    internal int GetExpectedLength()
    {
        return myPinMaxLength;
    }

    internal int GetIntegerValue()
    {
        // int.Parse throws if the loader returns text that is not an integer.
        return int.Parse(myLoaderContext.TryLoadIntegerValue(StringTable.Key_DuressPin_Loader));
    }

    internal int GetVariant()
    {
        return myLoaderContext.GetVariant();
    }

    internal bool IsValidLength(string pin)
    {
        // An empty or null PIN counts as valid; otherwise the length must equal the maximum
        // exactly, so with a maximum of 4, "123" is rejected.
        return string.IsNullOrEmpty(pin) || (pin.Length == myPinMaxLength);
    }

    internal static void ThrowIfFlagged(int panelTypeCode)
    {
        // Only type code 1 throws; every other code passes.
        if (panelTypeCode == 1)
        {
            throw new InvalidOperationException(StringTable.InvalidTypeDurressException);
        }
    }
}
