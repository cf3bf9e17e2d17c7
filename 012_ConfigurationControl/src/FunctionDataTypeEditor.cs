/*
 * Property-grid editor for a function setting. When a context exists it offers a modal dialog. On
 * edit it loads the function row and device list for the panel in the edited PropBag, bundles them
 * into an EditorState and shows FunctionConfigurationForm, saving the function data and schedule
 * grid when the user clicks OK. For the relay-map table it also loads a validity period and two
 * function lists into that state. ToDisplayValue separately turns the first stored row into a
 * comma-separated summary whose fields depend on the function type, with channel and voting
 * bitmasks shown as 1-based bit numbers.
 */
using EvteTix.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class FunctionDataTypeEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Passed to the repository loads and to the form, so failures during an edit are written to
    /// the panel's log.
    /// </summary>
    private readonly IUdFailureLog _panelFailureLog;
    /// <summary>
    /// Overwritten as an out value by LoadFunction on every edit and then reused by
    /// LoadFunctionList and SaveFunction, so the load, the list and the save all use the same
    /// index.
    /// </summary>
    protected Int32 SelectedIndex = 1;
    internal FunctionDataTypeEditor(IUdFailureLog failureLog)
    {
        _panelFailureLog = failureLog;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // Returning None without a context means the grid shows no edit button, which matches
        // EditValue handing such calls to the base editor.
        if (context != null)
        {
            return (UITypeEditorEditStyle.Modal);
        }
        else
        {
            return (UITypeEditorEditStyle.None);
        }
    }

    [RefreshProperties(RefreshProperties.All)]
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
        // Without a context, provider or instance there is no PropBag to read the panel, command
        // and table data from, so the base editor handles the value.
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        // A direct cast: an instance that is not a PropBag throws InvalidCastException instead of
        // falling back.
        PropBag propertyBag = (PropBag)context.Instance;

        Int32 functionIndex;
        PropertySpecDescriptor prop = (PropertySpecDescriptor)context.PropertyDescriptor;

        var deviceListData = FunctionDataUtility.PrepareDeviceList(propertyBag.PanelID, propertyBag.DBCommand, propertyBag.TypeMaker);

        functionIndex = 0;

        // Fills functionIndex and SelectedIndex, which key the later function-list load and the
        // save.
        var data = FunctionRepository.LoadFunction(_panelFailureLog, prop.pSpec.ReadSQL, propertyBag.PanelID, propertyBag.AdditionlData, propertyBag.DBCommand, out functionIndex, out SelectedIndex);

        var tableName = propertyBag.AdditionlData.tableName;
        Func<string, string> getAttribute = new Func<string, string>(prop.pSpec.GetAttribute);
        // Marks a view "1" when its name equals the edited table's name or is null or empty, and
        // "0" otherwise; with tableName "A", the names "A" and null give "1" and "B" gives "0".
        Func<string, string> shouldVisible = viewName => { return ((viewName == tableName) || string.IsNullOrEmpty(viewName)) ? "1" : "0"; };

        EditorState functionDataCollection = new EditorState();
        functionDataCollection.SetPropBag(propertyBag);
        functionDataCollection.SetItemMap(deviceListData);
        functionDataCollection.SetFunction(data);
        functionDataCollection.SetTranslator(shouldVisible);
        // Stays false unless the relay-map branch below sets it.
        functionDataCollection.SetFlag(false);

        if (tableName == TypeMaker.GetName(EvteTix.Utilities.TableType.TABLE_RELAY_MAP))
        {
            // The first key value is used as the function type id for loading the validity period.
            int funcType = (int)propertyBag.AdditionlData.keyValuesList[0];
            ValidityPeriod validityPeriod = ValidityPeriod.LoadById(_panelFailureLog, propertyBag.DBCommand, funcType);

            List<EvteTix.ConfigurationControl.Functions.FunctionData> funcData = FunctionRepository.LoadFunctionList(propertyBag.DBCommand, propertyBag.PanelID, functionIndex, SelectedIndex);

            List<FunctionAssignment> signalList = FunctionRepository.LoadFunctionEntries(propertyBag.DBCommand, propertyBag.PanelID);

            functionDataCollection.SetFlag(true);
            functionDataCollection.SetEditorRef(validityPeriod);
            functionDataCollection.SetFunctionList(funcData);
            // The two calls pass lists of different element types: function rows and function
            // assignments.
            functionDataCollection.SetFunctionList(signalList);
        }

        FunctionConfigurationForm form = new FunctionConfigurationForm(_panelFailureLog, functionDataCollection);
        form.StartPosition = FormStartPosition.CenterParent;

        // Only OK saves anything. The function data is saved before the schedule grid, and on any
        // other result the incoming value is returned unchanged.
        if (form.ShowDialog() == DialogResult.OK)
        {
            FunctionRepository.SaveFunction(form.GetFunctionData(), propertyBag.PanelID, functionIndex, SelectedIndex, propertyBag.DBCommand);
            form.SaveScheduleGrid();
            value = 5;  //OK
        }
        return (value);
    }

    /// <summary>
    /// Only the first row is summarised, and an empty list gives an empty string.
    /// </summary>
    public override object ToDisplayValue(List<object[]> done, TypeMaker typeMakerData)
    {
        if (done.Count > 0)
            return (ToDisplayValue(done[0], typeMakerData));
        else
            return string.Empty;
    }
    /// <summary>
    /// Reads the row by position: [0] function type, [1] mode value, [2] timer reset delay, [3]
    /// channel mask, and [5], [6], [7] optional integers where DBNull counts as 0. Index 4 is never
    /// read.
    /// </summary>
    private static String ToDisplayValue(object[] satffedFCArray, TypeMaker typeMakerData)
    {
        Type funcMode = null;
        // The summary starts with the enum name of element 0 in the function-table definition
        // type; Enum.GetName returns null for an undefined value, and the builder then starts
        // empty.
        StringBuilder sb = new StringBuilder(Enum.GetName(typeMakerData.GetDefType(TypeMaker.GetName(TableType.TABLE_FUNCTION)), satffedFCArray[0]));

        Int32 pickup_dropout_logic_type, dropout_delayed, pickup_delayed;

        Int32 timer_reset_delayT = (Int32)satffedFCArray[2];
        pickup_dropout_logic_type = 0;

        if (satffedFCArray[5] != DBNull.Value)
        {
            pickup_dropout_logic_type = (Int32)satffedFCArray[5];
        }

        dropout_delayed = 0;
        if (satffedFCArray[6] != DBNull.Value)
        {
            dropout_delayed = (Int32)satffedFCArray[6];
        }

        pickup_delayed = 0;
        if (satffedFCArray[7] != DBNull.Value)
        {
            pickup_delayed = (Int32)satffedFCArray[7];
        }

        bool bHasChannel = false;
        bool bIsIpcoVoting = false;
        // funcMode selects the enum used to name element 1. bHasChannel makes element 7 the upper
        // channel bits instead of a pickup delay, and bIsIpcoVoting makes elements 5 and 6 voting
        // bits. Types not listed set none of these, so only the generic numeric fields follow.
        switch ((FunctionType)satffedFCArray[0])
        {
            case FunctionType.OVERCURRENT_DC:
            case FunctionType.UNDERCURRENT_DC:
            case FunctionType.OVERCURRENT_AC:
            case FunctionType.UNDERCURRENT_AC:
            case FunctionType.OVER_RESISTANCE:
            case FunctionType.UNDER_RESISTANCE:
            case FunctionType.AREA_OVERCURRENT:
                // These types show only the function name and skip every other field.
                return (sb.ToString());
            case FunctionType.SUDDEN_CHANGE_AC:
            case FunctionType.SUDDEN_CHANGE_DC:
            case FunctionType.DEVIATION_ALARM:
                funcMode = typeMakerData.GetDefType(StringLookup.Lookup(653554820));
                break;
            case FunctionType.OVERVOLTAGE_DC:
            case FunctionType.UNDERVOLTAGE_DC:
            case FunctionType.OVER_VOLTAGE_AC:
            case FunctionType.UNDER_VOLTAGE_AC:
            case FunctionType.AREA_OVER_VOLTAGE:
            case FunctionType.POINT_OVER_POWER:
            case FunctionType.POINT_UNDER_POWER:
                funcMode = typeMakerData.GetDefType(StringLookup.Lookup(653554839));
                break;
            case FunctionType.VPD:
            case FunctionType.IMPEDANCE:
                bIsIpcoVoting = true;
                bHasChannel = true;
                break;
            case FunctionType.POWER_FACTOR:
                bIsIpcoVoting = true;
                break;
            case FunctionType.IPCO_VOTING:
            case FunctionType.FIBER:
            case FunctionType.DVVDT_DT:
            case FunctionType.DVIDT_DT:
            case FunctionType.EITHER_CHANNEL_OVERCURRENT_AC:
            case FunctionType.IMPEDANCE_TEST:
                bHasChannel = true;
                break;
            case FunctionType.DUTY_CYCLE_FREQUENCY:
                funcMode = typeMakerData.GetDefType(StringLookup.Lookup(653536746));
                bHasChannel = true;
                break;
            case FunctionType.FREQUENCY:
            case FunctionType.REVERSED_FREQUENCY:
                bIsIpcoVoting = true;
                funcMode = typeMakerData.GetDefType(StringLookup.Lookup(653554839));
                bHasChannel = true;
                break;
            case FunctionType.FLUX_1:
            case FunctionType.FLUX_2:
                funcMode = typeMakerData.GetDefType(StringLookup.Lookup(653554839));
                bHasChannel = true;
                break;
            case FunctionType.POWER:
            case FunctionType.VARS:
                funcMode = typeMakerData.GetDefType(StringLookup.Lookup(653536689));
                bHasChannel = true;
                break;
            case FunctionType.RESISTANCE_VOLTAGE:
                funcMode = typeMakerData.GetDefType(StringLookup.Lookup(653536680));
                break;
            case FunctionType.PERCENT_HARMONICS_DIFFERENTIAL:
                funcMode = typeMakerData.GetDefType(StringLookup.Lookup(653536583));
                bHasChannel = true;
                break;
            case FunctionType.VOLT_PER_HERTZ:
                funcMode = typeMakerData.GetDefType(StringLookup.Lookup(653536664));
                break;
        }

        if (funcMode != null)
        {
            sb.AppendFormat(", {0}", Enum.GetName(funcMode, satffedFCArray[1]));
        }

        if (timer_reset_delayT > 0)
        {
            sb.AppendFormat(", {0}", timer_reset_delayT);
        }
        // For voting types, elements 5 and 6 appear only as the voting channel list further down,
        // not as plain numbers.
        if (pickup_dropout_logic_type > 0 && !bIsIpcoVoting)
        {
            sb.AppendFormat(", {0}", pickup_dropout_logic_type);
        }
        if (dropout_delayed > 0 && !bIsIpcoVoting)
        {
            sb.AppendFormat(", {0}", dropout_delayed);
        }
        // Element 7 is left out as a number when it holds upper channel bits.
        if (pickup_delayed > 0 && !bHasChannel)
        {
            sb.AppendFormat(", {0}", pickup_delayed);
        }
        if (bHasChannel)
        {
            // Two Int32 values give 64 bits, low bit first: bits 0–31 come from element 3 and bits
            // 32–63 from element 7. For example, element 3 = 5 and element 7 = 1 set bits 0, 2 and
            // 32, which prints "channel 1,3,33".
            System.Collections.BitArray ba = new BitArray(new Int32[] { (Int32)satffedFCArray[3], pickup_delayed });
            sb.AppendFormat(", channel {0}", BitArrayToString(ba, 1));
        }
        if (bIsIpcoVoting)
        {
            // Skipped when both words are zero, so an empty "Ch# Voting" entry is never written.
            if (!(pickup_dropout_logic_type == 0 && dropout_delayed == 0))
            {
                System.Collections.BitArray ba2 = new BitArray(new Int32[] { pickup_dropout_logic_type, dropout_delayed });
                sb.AppendFormat(", Ch# Voting {0}", BitArrayToString(ba2, 1));
            }
        }
        return (sb.ToString());
    }
    /// <summary>
    /// Lists the index plus ShiftStart of every set bit, separated by commas without spaces, and
    /// returns an empty string when no bit is set. bFirstElement becomes true once a number has
    /// been written and so controls the separator.
    /// </summary>
    private static String BitArrayToString(System.Collections.BitArray ba, int ShiftStart)
    {
        StringBuilder sb = new StringBuilder();
        bool bFirstElement = false;
        for (Int32 i = 0; i < ba.Count; i++)
        {
            if (ba[i])
            {
                if (bFirstElement)
                    sb.Append(",");

                sb.Append((i + ShiftStart).ToString());
                bFirstElement = true;
            }
        }
        return (sb.ToString());
    }

}
