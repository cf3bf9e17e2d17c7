/*
 * Reads one panel's settings row once at construction (duress mode, code length, model and
 * version) and answers later calls from those values. The two internal constructors differ only in
 * where commands come from: a plain connection or a transaction scope.
 */
using System;
using System.Data;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.ConfigurationControl.Helpers;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class PanelLoader
{
    private readonly Duress mDuress;
    private readonly int mCodeLength;
    private readonly ILoaderContext mLoaderContext;

    internal PanelLoader(IDbConnection dconn, int panelId)
        : this(new Func<IDbCommand>(dconn.CreateCommand), panelId)
    {
    }

    internal PanelLoader(DbTransactionScope scope, int panelId)
        : this(new Func<IDbCommand>(scope.CreateCommand), panelId)
    {
    }

    private PanelLoader(Func<IDbCommand> createCommand, int panelId)
    {
        using (var dcmd = createCommand())
        {
            dcmd.CommandText = StringTable.GetString2(908861342);
            dcmd.AddParameter(Constants.Fields.ID_PANEL, DbType.Int32).Value = panelId;
            dcmd.Prepare();
            using (var reader = dcmd.ExecuteReader())
            {
                int duressOrdinal = reader.GetOrdinal(StringTable.GetString2(908916482));
                int lengthOrdinal = reader.GetOrdinal(StringTable.GetString2(908916497));
                int modelOrdinal = reader.GetOrdinal(StringTable.GetString2(908861307));
                int versionOrdinal = reader.GetOrdinal(StringTable.GetString2(908861196));
                reader.Read();
                // A null duress becomes -1 cast to Duress, and a null code length becomes 0.
                this.mDuress = (Duress)(!reader.IsDBNull(duressOrdinal) ? reader.GetInt32(duressOrdinal) : -1);
                this.mCodeLength = !reader.IsDBNull(lengthOrdinal) ? reader.GetInt32(lengthOrdinal) : 0;
                PanelModelData model = PanelModelData.ValueOf(reader.GetString(modelOrdinal));
                // The model and version columns must be non-null; they choose the loader context
                // that GetIntegerValue and GetVariant use.
                this.mLoaderContext = model.GetLoaderContext(reader.GetString(versionOrdinal), null);
            }
        }
    }

    internal Duress GetDuress()
    {
        return this.mDuress;
    }

    internal int GetCodeLength()
    {
        return this.mCodeLength;
    }

    internal int GetIntegerValue()
    {
        // The loaded text must be a valid integer, or int.Parse throws.
        return int.Parse(this.mLoaderContext.TryLoadIntegerValue(StringTable.GetString2(908861210)));
    }

    internal int GetVariant()
    {
        return this.mLoaderContext.GetVariant();
    }

    /// <summary>
    /// Null or empty codes are accepted; otherwise the length must match exactly. With length 4,
    /// "1234" passes and "123" fails. With a code length of 0, every non-empty code fails.
    /// </summary>
    internal bool IsValidCode(string code)
    {
        return string.IsNullOrEmpty(code) || code.Length == this.mCodeLength;
    }

    /// <summary>
    /// Throws only for 1; every other value passes.
    /// </summary>
    internal static void ThrowIfInvalid(int value)
    {
        if (value == 1)
        {
            throw new InvalidOperationException(StringTable.GetString2(908861246));
        }
    }
}
