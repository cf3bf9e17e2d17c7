// Joined from EvteTix 012 (FieldPanelBuilder.cs): a field layout of DGPSensor_PID's device types.
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class FieldPanelBuilder : FieldLayoutBase, IDbTablePopulator
{
    public void PopulateTable(IDbCommand cmd, TableLayoutPanel panel, TypeMaker typeMaker, TextBox[] boxes, int id)
    {
        // Lays out 7 fields in 2 columns; the entries of boxes must follow the row order below.
        Initialize(id, cmd, panel, 2, 7);
        AddEnumField(panel, "PopOutOnFatal", 0, typeMaker.GetDefType("CameraAutoPopup"), boxes[0]);
        AddEnumField(panel, "PopOutDelayTime", 1, typeMaker.GetDefType("System.Int32"), boxes[1]);
        AddEnumField(panel, "PopOutDurationTime", 2, typeMaker.GetDefType("System.Int32"), boxes[2]);
        AddEnumField(panel, "PopupMonitors", 3, typeMaker.GetDefType("CameraMonitorList"), boxes[3]);
        AddEnumField(panel, "CameraAutoPopup", 4, typeMaker.GetDefType("CameraAutoPopup"), boxes[4]);
        AddLookupField(panel, "Device_Orientation", 5, LookupKind.Combo, boxes[5]);
        AddLookupField(panel, "VideoFormat", 6, LookupKind.Combo, boxes[6]);
    }
}
