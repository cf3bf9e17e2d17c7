/*
 * Fills a TableLayoutPanel with seven drop-down rows tied to the record identified by propbagId.
 * Rows 0 to 4 are enum combos whose choices come from TypeMaker definitions, and rows 5 and 6 are
 * bit combos with no value scaling. Initialize must run before any row is added.
 */
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class SensorTableBuilder : TableLayoutBuilder, ILayoutBinder
{
    public SensorTableBuilder()
    {
    }

    public void BindControls(
        IDbCommand cmd,
        TableLayoutPanel scheduleMainLayout,
        TypeMaker typeMaker,
        TextBox[] textBoxes,
        int propbagId)
    {
        Initialize(
            propbagId,
            cmd,
            scheduleMainLayout,
            2,
            7);
        // The textBoxes array needs at least seven entries, and entry n is paired with row n. The
        // on_off and start_mode rows share the StartStopState choices.
        AddEnumComboBox(
            scheduleMainLayout,
            "start_at",
            0,
            typeMaker.GetDefType("TimePicker.TimeMode"),
            textBoxes[0]);
        AddEnumComboBox(
            scheduleMainLayout,
            "on_off",
            1,
            typeMaker.GetDefType("StartStopState"),
            textBoxes[1]);
        AddEnumComboBox(
            scheduleMainLayout,
            "start_mode",
            2,
            typeMaker.GetDefType("StartStopState"),
            textBoxes[2]);
        AddEnumComboBox(
            scheduleMainLayout,
            "FORWARD_DSC",
            3,
            typeMaker.GetDefType("StartMode"),
            textBoxes[3]);
        AddEnumComboBox(
            scheduleMainLayout,
            "period",
            4,
            typeMaker.GetDefType("StartPeriod"),
            textBoxes[4]);
        AddBitComboBox(
            scheduleMainLayout,
            "backup_reboot",
            5,
            TableLayoutBuilder.ValueScaleKind.None,
            textBoxes[5]);
        AddBitComboBox(
            scheduleMainLayout,
            "restart_node",
            6,
            TableLayoutBuilder.ValueScaleKind.None,
            textBoxes[6]);
    }
}
