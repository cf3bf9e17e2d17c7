// Joined from EvteTix 012 (ProfileFieldsBuilder.cs): a field layout of DGPSensor_PID's device types.
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using IMINETECRes = BraleNix.Config.CultureResources;

/// <summary>
/// Builds the IO action table in a 2x4 layout with two enum fields and two "Ground" lookup fields.
/// </summary>
internal sealed class ProfileFieldsBuilder :
    FieldLayoutBase, IDbTablePopulator
{
    public ProfileFieldsBuilder()
    {
    }

    /// <summary>
    /// fills the table layout with the action fields.
    /// </summary>
    /// <param name="tableLayout">the tableLayout control</param>
    /// <param name="dbCmd"></param>
    /// <param name="typeMaker"></param>
    /// <param name="_textData">the text data binding class</param>
    /// <param name="zoneId"></param>
    public void PopulateTable(IDbCommand dbCmd, TableLayoutPanel tableLayout,
        TypeMaker typeMaker, TextBox[] _textData, int zoneId)
    {
        Initialize(zoneId, dbCmd, tableLayout, 2, 4);
        // Row indexes and _textData indexes go in step, so _textData needs at least 7 entries.
        AddEnumField(tableLayout, IMINETECRes.GetString("TActionType"), 2, typeMaker.GetDefType(IMINETECRes.GetString("TActionClass")), _textData[2]);
        AddEnumField(tableLayout, IMINETECRes.GetString("TActionNumber"), 3, typeMaker.GetDefType(IMINETECRes.GetString("TActionType")), _textData[3]);

        AddLookupField(tableLayout, IMINETECRes.GetString("TExtendGround1"), 5, LookupKind.Default, _textData[5]);
        AddLookupField(tableLayout, IMINETECRes.GetString("TExtendGround2"), 6, LookupKind.Default, _textData[6]);
    }
}
