// Joined from EvteTix 012 (ProfileFieldsBuilder.cs) into ZENBEZA as PulseRangeEditor, the field layout DGPSensor_PID names for
// type 1, address 4 (012's layout of the same place): two enum fields and two device-point fields on TableLayoutBuilder.
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZENBEZA.Config;

/// <summary>
/// Builds the IO action table in a 2x4 layout with two enum fields and two device-point fields.
/// </summary>
internal sealed class PulseRangeEditor : TableLayoutBuilder, ILayoutBinder
{
    public PulseRangeEditor()
    {
    }

    public void BindControls(IDbCommand dbCmd, TableLayoutPanel tableLayout, TypeMaker typeMaker, TextBox[] textData, int zoneId)
    {
        Initialize(zoneId, dbCmd, tableLayout, 2, 4);
        // Row indexes and textData indexes go in step, so textData needs at least 7 entries.
        AddEnumComboBox(tableLayout, CultureResources.GetString("TActionType"), 2, typeMaker.GetDefType(CultureResources.GetString("TActionClass")), textData[2]);
        AddEnumComboBox(tableLayout, CultureResources.GetString("TActionNumber"), 3, typeMaker.GetDefType(CultureResources.GetString("TActionType")), textData[3]);
        AddBitComboBox(tableLayout, CultureResources.GetString("TExtendGround1"), 5, ValueScaleKind.DUD_DEFAULT, textData[5]);
        AddBitComboBox(tableLayout, CultureResources.GetString("TExtendGround2"), 6, ValueScaleKind.DUD_DEFAULT, textData[6]);
    }
}
