/*
 * Property-grid editor for a panel function. EditValue opens a modal FunctionSettingsForm and
 * saves the chosen function, and ToDisplayValue turns a stored function row into short
 * slash-separated text. EditValue reads the PropBag behind the grid row, prepares its device lists
 * and loads the current FunctionData, which also fills deviceTotalCount and ListIndex for the
 * later save. Only rows from tbl_USERIDandSecuritylevelList get the access record, function list
 * and function slots loaded and the dialog enabled. On OK it saves the selection, commits the grid
 * values and returns 5 in place of the old value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;
using ZENBEZA.ConfigurationControl.Functions;
using System.Linq;
using ZENBEZA.Config;

internal sealed class FunctionTypeEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog log;
    /// <summary>
    /// This is set through TryLoadFunctionData's out argument and reused by LoadFunctionDataList
    /// and SaveFunctionData. It is instance state, so one edit must finish before another starts on
    /// the same editor.
    /// </summary>
    protected int ListIndex = 1;

    internal FunctionTypeEditor(IUdFailureLog log)
    {
        this.log = log;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
        {
            // With no context, the grid shows no edit button.
            return UITypeEditorEditStyle.None;
        }
        return UITypeEditorEditStyle.Modal;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Without a context, provider or instance, the base editor handles the value.
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }
        // The cast assumes the grid row's instance is a PropBag; any other type throws here.
        PropBag pb = (PropBag)context.Instance;
        Dictionary<string, List<ItemData>> deviceListDictionary = ZENBEZA.Utilities.FunctionDataUtility.PrepareDeviceList(pb.PanelID, pb.DBCommand, pb.TypeMaker);
        PropertySpecDescriptor psd = ((PropertySpecDescriptor)context.PropertyDescriptor);
        int deviceTotalCount = 0;
        FunctionData functionData = FunctionDataQueries.TryLoadFunctionData(this.log, psd.pSpec.ReadSQL, pb.PanelID, pb.AdditionlData, pb.DBCommand, out deviceTotalCount, out this.ListIndex);
        string tableName = pb.AdditionlData.tableName;
        Func<string, string> readAttribute = psd.pSpec.GetAttribute;
        Func<string, string> readMethod = pb.TypeMaker.GetMethod;

        EditorContext fvs = new EditorContext();
        fvs.SetPanel(pb);
        fvs.SetItemGroups(deviceListDictionary);
        fvs.SetFunctionData(functionData);

        fvs.SetTranslator(readMethod);

        // The dialog starts disabled and is enabled only in the branch below.
        fvs.SetEnabled(false);

        if (tableName == "tbl_USERIDandSecuritylevelList")
        {
            // The first key value of the row is used as the access-record index.
            int deviceListIndex = (int)pb.AdditionlData.keyValuesList[0];
            AccessRecord sfData = AccessRecord.GetInstance(this.log, pb.DBCommand, deviceListIndex);
            List<FunctionData> functionDataList = FunctionDataQueries.LoadFunctionDataList(pb.DBCommand, pb.PanelID, deviceTotalCount, ListIndex);
            List<FunctionSlot> securityUserIdAndSecurityLevelGroupList = FunctionDataQueries.LoadFunctionEntries(pb.DBCommand, pb.PanelID);
            
            fvs.SetEnabled(true);
            fvs.SetConfigContext(sfData);
            fvs.SetFunctionList(functionDataList);
            fvs.SetItemList(securityUserIdAndSecurityLevelGroupList);
        }

        FunctionSettingsForm fvseDialog = new FunctionSettingsForm(this.log, fvs);

        fvseDialog.StartPosition = FormStartPosition.CenterParent;
        if (fvseDialog.ShowDialog() == DialogResult.OK)
        {
            // The selected function is saved before the dialog commits its grid values. A cancel
            // skips both and returns the value unchanged.
            FunctionDataQueries.SaveFunctionData(fvseDialog.GetSelectedFunction(), pb.PanelID, deviceTotalCount, this.ListIndex, pb.DBCommand);
            fvseDialog.CommitGridValues();
            value = 5;
        }
        return value;
    }

    public override object ToDisplayValue(List<object[]> objArrs, TypeMaker tm)
    {
        // Only the first row is shown. With no rows the text is empty.
        if (objArrs.Count > 0)
        {
            return ToDisplayValue(objArrs[0], tm);
        }
        return string.Empty;
    }

    /// <summary>
    /// Row layout as read here: [0] function number, [1] sub-type value, [2] destination function
    /// number, [3] a bit mask, and [5], [6], [7] for group, index and displayAtustsIndex. DBNull in
    /// [5] to [7] counts as 0.
    /// </summary>
    private static string ToDisplayValue(object[] objArr, TypeMaker tm)
    {
        Type typeNo = null;
        // The text starts with the enum name of [0]. Enum.GetName returns null for an undefined
        // value, which leaves the builder empty.
        StringBuilder sb = new StringBuilder(Enum.GetName(tm.GetDefType(ZENBEZA.Utilities.ConfigurationConfig.FUNC_NO), objArr[0]));
        int dstFuncNo = (int)objArr[2];
        int displayIndex;
        int displayGroup;
        int displayAtustsIndex;
        displayGroup = 0;
        if (objArr[5] != DBNull.Value)
        {
            displayGroup = (int)objArr[5];
        }
        displayIndex = 0;
        if (objArr[6] != DBNull.Value)
        {
            displayIndex = (int)objArr[6];
        }
        displayAtustsIndex = 0;
        if (objArr[7] != DBNull.Value)
        {
            displayAtustsIndex = (int)objArr[7];
        }
        bool displayPair = false;
        bool displayRange = false;
        bool IsRange = false;
        // The function type decides four things: an enum type for [1], and whether pair, range or
        // IsRange bit lists are shown. The switching-cause types return the bare name at once.
        // Types not listed fall through with none of these set.
        switch ((ZENBEZA.Utilities.FunctionType)objArr[0]) // ZENBEZA.Utilities.FunctionType
        {
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_SWITCHING_CAUSE_ALARM:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_SWITCHING_CAUSE_PREALARM_B:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_SWITCHING_CAUSE_FAULT:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_SWITCHING_CAUSE_ROU_FAULT:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_LOUDSPEAKER_SWITCHING_CAUSE_ALARM:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_CONTACT_SWITCHING_CAUSE_ALARM:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_CONTACT_SWITCHING_CAUSE_SECURITY:
                return sb.ToString();
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_LOUDSPEAKER_NON_ALARM_AREA_CUSTOMIZE_FOR_EVACUATION:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_MULTI_LANGUAGE_EVACUATION_GUIDANCE:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_MULTILANGUAGE_COMPUTER_EVACUATION_GUIDANCE:
                typeNo = tm.GetDefType(ZENBEZA.Utilities.ConfigurationConfig.LOUDSPEAKER_NO);
                break;
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_CONTACT_RELAY_BLOCK_NO:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_DEVICE_START_LOOP:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_DEVICE_START_BLOCK:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_DEVICE_START_ADDRESS:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_DEVICE_END_ADDRESS:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_DEVICE_END_LOOP:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_DEVICE_END_BLOCK:
                typeNo = tm.GetDefType(ZENBEZA.Utilities.ConfigurationConfig.LOOP_NO);
                break;
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_ADDITIONAL_SETTING_REGISTER_FOR_FIRE_CONTROL:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_DELAY_TIME_BASE_SETTING_REGISTER:
                displayPair = true;
                displayRange = true;
                break;
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_LOUDSPEAKER_ALARM_CONTROLLED_OUTPUT_SWITCHING_CAUSE:
                IsRange = true;
                break;
            case ZENBEZA.Utilities.FunctionType.WalkTest:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_ENH_DELOUSE_WITH_LAMP_ALL_4_LEVEL:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_Logic_Group:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_RELAY_OPERATION_CAUSE_SETTING:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_OPERATION_ATTRIBUTE:
            case ZENBEZA.Utilities.FunctionType.DoorUnlocked:
                displayRange = true;
                break;
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_R_OUTPUT_FUNCTION_SETTING:
                typeNo = tm.GetDefType("eRoutFunc");
                displayRange = true;
                break;
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_GROUPING_SPECIFICATION_OF_OPERATION_CAUSE:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_S7_ALARM_ELEMENT_SETTING_REGISTER:
                displayPair = true;
                typeNo = tm.GetDefType(ZENBEZA.Utilities.ConfigurationConfig.LOOP_NO);
                displayRange = true;
                break;
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_FIRE_CONTROL_REGISTER_OF_FLOOR_INDICATION_PANEL_TO_CONTROL_AREA:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_S2AREA_SETTING:
                typeNo = tm.GetDefType(ZENBEZA.Utilities.ConfigurationConfig.LOOP_NO);
                displayRange = true;
                break;
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_RELAY_MASK_CONDITION_FOR_FIRE_1:
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_RELAY_MASK_CONDITION_FOR_FIRE_2:
                typeNo = tm.GetDefType("eRelMaskCondFire");
                displayRange = true;
                break;
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_INTERFACE_DELOUSE_SETTING_REGISTER:
                typeNo = tm.GetDefType("eDelouseKind");
                break;
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_RELAY_MASK_CONDITION_FOR_NON_FIRE:
                typeNo = tm.GetDefType("eRelMaskCondNonFire");
                displayRange = true;
                break;
            case ZENBEZA.Utilities.FunctionType.ZENBEZA_PRM_EMERGENCY_BROADCAST_TONE_MELODY_SPECIFICATION:
                typeNo = tm.GetDefType("eLoudspeakerMelody");
                break;
        }
        if (typeNo != null)
        {
            // When a type was chosen, the name of [1] in that enum is appended after a slash.
            sb.AppendFormat("/{0}", Enum.GetName(typeNo, objArr[1]));
        }
        if (dstFuncNo > 0)
        {
            // A destination function number of 0 or less is left out.
            sb.AppendFormat("/{0}", dstFuncNo);
        }
        // Group and index appear as plain numbers only outside pair and IsRange modes, because
        // those modes show them as bit lists instead.
        if (displayGroup > 0 && !displayPair && !IsRange)
        {
            sb.AppendFormat("/{0}", displayGroup);
        }
        if (displayIndex > 0 && !displayPair && !IsRange)
        {
            sb.AppendFormat("/{0}", displayIndex);
        }
        // displayAtustsIndex appears as a plain number only when neither range mode uses it as
        // bits.
        if (displayAtustsIndex > 0 && !displayRange && !IsRange)
        {
            sb.AppendFormat("/{0}", displayAtustsIndex);
        }
        if (displayRange)
        {
            BitArray bArray;
            // Two ints give 64 bits: [3] fills bits 0 to 31 and displayAtustsIndex fills bits 32
            // to 63, listed 1-based. For example, [3] = 5 and displayAtustsIndex = 1 set bits 0, 2
            // and 32, giving "-(1, 3, 33)". All-zero input appends "-()".
            bArray = new BitArray(new int[] { (int)objArr[3], displayAtustsIndex });
            sb.AppendFormat("-({0})", BitArrayToDisplayString(bArray, 1));
        }
        // Pair Case 
        if (displayPair)
        {
            if (displayGroup != 0 || displayIndex != 0)
            {
                BitArray bArray;
                // Group fills bits 0 to 31 and index fills bits 32 to 63. For example, group 1 and
                // index 2 give "-(1, 34)".
                bArray = new BitArray(new int[] { displayGroup, displayIndex });
                sb.AppendFormat("-({0})", BitArrayToDisplayString(bArray, 1));
            }
        }
        // Range Case 
        if (IsRange)
        {
            if (displayGroup != 0 || displayIndex != 0 || displayAtustsIndex != 0)
            {
                BitArray bArray;
                // Three ints give 96 bits. A value in displayAtustsIndex lists from 65 upward.
                bArray = new BitArray(new int[] { displayGroup, displayIndex, displayAtustsIndex });
                sb.AppendFormat("-({0})", BitArrayToDisplayString(bArray, 1));
            }
        }
        return sb.ToString();

    }
    /// <summary>
    /// Lists the position of each set bit plus plusInt, separated by ", ". No set bits give an
    /// empty string.
    /// </summary>
    private static string BitArrayToDisplayString(BitArray bArray, int plusInt)
    {
        StringBuilder sb = new StringBuilder();
        bool hasData = false;
        for (int i = 0; i < bArray.Count; i++)
        {
            if (bArray[i])
            {
                if (hasData)
                {
                    sb.Append(", ");
                }
                sb.Append((i + plusInt).ToString());
                hasData = true;
            }
        }
        return sb.ToString();
    }


}
