/*
 * Reads one unit row by id on construction and keeps its duress action type, its duress passcode
 * length and a loader context chosen from the unit's model and variant. Both internal constructors
 * only supply a command factory, from a connection or from a transaction scope. They then share
 * the private constructor that runs the query. The getters answer from these stored values, and
 * the loader context serves the variant and an integer setting parsed from text.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel;
using UdPluginApi.Utilities;
using EvteTix.Config;
using EvteTix.ConfigurationControl.Helpers;
using EvteTix.Utilities;

internal sealed class PanelConfiguration
{
    private readonly Duress duressMode;
    private readonly int keyPadLength;
    private readonly ILoaderContext loaderContext;

    internal PanelConfiguration(IDbConnection dbConnection, int panelUnitId)
        : this(dbConnection.CreateCommand, panelUnitId)
    { }

    internal PanelConfiguration(DbTransactionScope transactionScope, int panelUnitId)
        : this(transactionScope.CreateCommand, panelUnitId)
    { }

    private PanelConfiguration(Func<IDbCommand> createDbConnection, int panelUnitId)
    {
        const String mainQuery =
            //0              1                2                     3
            "SELECT DURESSFUNCACTIONSTYPE, DURESSFUNCPASSCODELENGTH, BRALENIXUNITMODEL, UNITMODELVARIANT" +
            " FROM BRALENIXUNIT WHERE ID = @UnitId" +
            " ORDER BY ID ASC";

        using (var command = createDbConnection())
        {
            command.CommandText = mainQuery;
            // The id goes in as a typed parameter rather than into the SQL text.
            command.AddParameter("@UnitId", DbType.Int32).Value = panelUnitId;
            command.Prepare();

            using (var reader = command.ExecuteReader())
            {
                var durModeIndex = reader.GetOrdinal("DURESSFUNCACTIONSTYPE");
                var durPassIndex = reader.GetOrdinal("DURESSFUNCPASSCODELENGTH");
                var modelIndex = reader.GetOrdinal("BRALENIXUNITMODEL");
                var variantIndex = reader.GetOrdinal("UNITMODELVARIANT");

                // The result of Read is not checked, so the values below need the row for this id
                // to exist.
                reader.Read();

                // A NULL action type is stored as -1 cast to Duress, and a NULL passcode length as
                // 0.
                this.duressMode = (Duress)(!reader.IsDBNull(durModeIndex) ? reader.GetInt32(durModeIndex) : -1);
                this.keyPadLength = !reader.IsDBNull(durPassIndex) ? reader.GetInt32(durPassIndex) : 0;

                // The model text selects the model data, whose loader context is then chosen by
                // the variant text.
                var modelData = PanelModelData.ValueOf(reader.GetString(modelIndex));
                this.loaderContext = modelData.GetLoaderContext(reader.GetString(variantIndex));
            }
        }
    }

    internal Duress GetDuress() { return this.duressMode; }

    internal int GetPinLength() { return this.keyPadLength; }

    internal int LoadIntegerValue()
    {
        // Int32.Parse throws when the loaded text is not a whole number.
        return Int32.Parse(this.loaderContext.TryLoadIntegerValue(StringLookup.Lookup(653539627)));
    }

    internal int GetVariant() { return this.loaderContext.GetVariant(); }

    internal bool IsValidLength(string duressCode)
    {
        // An empty or null code is accepted at any length; otherwise the length must equal the
        // stored one, so a length of 4 accepts "1234" but not "123". When the column was NULL
        // (stored as 0), only an empty code passes.
        return String.IsNullOrEmpty(duressCode) || duressCode.Length == this.keyPadLength;
    }

    internal static void ThrowIfFlagged(int doorLockRequired)
    {
        // Only the value 1 throws; 0 or any other value returns normally.
        if (doorLockRequired == 1)
            throw new InvalidOperationException(StringLookup.Lookup(653539599));
    }
}
