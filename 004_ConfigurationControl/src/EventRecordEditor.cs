/*
 * Edits and displays one event record in a property grid. EditValue queries with the bag's key
 * field name and first key value, then opens ItemEditDialog with the first column of the first
 * result row, the first property's value and the type maker. After OK it deletes device records
 * for that row and returns 1. ToDisplayValue renders only the first row through ValueToString,
 * which reads the columns in groups of five and stops at the first DBNull.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvaRel;
using ZalvaRel.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using BraleNix.Config;
using BraleNix.Utilities;

sealed internal class EventRecordEditor : UITypeEditorDisplay
{
    public EventRecordEditor()
    {
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        // Returning false keeps the grid from drawing a value preview beside the text.
        return false;
    }

    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // Modal editing is offered only with a context, matching EditValue, which hands the value
        // to the base editor without one.
        if (context != null)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
        return System.Drawing.Design.UITypeEditorEditStyle.None;
    }

    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            // Without a context, provider or instance there is no PropBag to query, so the base
            // editor handles the value.
            return base.EditValue(provider, value);
        }

        var instance = (PropBag)context.Instance;
        // Only the first entry of keyValuesList goes into the query, and the result needs at least
        // one row, since rangeArray[0] is read below and an empty list throws.
        string commandText = string.Format(StringTable.DuressPanelTypeDBCommandText, instance.AdditionlData.keyFieldName, instance.AdditionlData.keyValuesList[0]);
        List<object[]> rangeArray = DBMgr.GetArray(instance.DBCommand, commandText);

        // The first column of the first row and the first property's value are unboxed as int, so
        // both must be boxed Int32 values.
        var form = new ItemEditDialog(instance.DBCommand, (int)rangeArray[0][0], (int)instance.PropertySpecList.First().Value, instance.TypeMaker)
        {
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent
        };

        if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // Records are deleted only after OK, using the first two columns of the same row and
            // the System device type.
            DeviceDataCleaner.DeleteDeviceRecords((int)rangeArray[0][0], ATSDevices.System, (int)rangeArray[0][1], instance.DBCommand);
            // After OK the returned value becomes 1; on cancel the incoming value is returned as
            // it was.
            value = (int)1;
        }

        return value;
    }

    private string ValueToString(object[] drpvalue, TypeMaker tm)
    {
        StringBuilder sb = new StringBuilder();
        // Holds the event enum picked by the latest source column; it stays null until a source
        // code matches one of the cases below.
        Type type = null;

        // Example: for {source, event, count, true, DBNull} the loop appends the source name, the
        // event name, the count unless the source is 10, 5 or 27, the SUP text, and then stops.
        for (int i = 0; i < drpvalue.Length; i++)
        {
            //normally stops at first NULL value - except
            //there are cases where any value might be null
            //but has meaning
            if (drpvalue[i] is DBNull)
            {
                // This break sits before the switch, so it ends the whole loop and any column
                // after the first DBNull is ignored.
                break;
            }

            // Positions 0, 5, 10 and 15 hold source codes, the next ones event codes, then counts
            // and flags; 4, 9 and 14 hold end codes, and 19 falls to the default branch.
            switch (i)
            {
                case 0:
                case 5:
                case 10:
                case 15:
                    {
                        // The source code is named through the Duress enum, then chooses which
                        // event enum names the next column.
                        sb.Append(Enum.GetName(tm.GetDefType("Duress"), drpvalue[i]));
                        sb.Append(' ');

                        // A code with no case leaves type as it was.
                        switch ((EventSrcType)drpvalue[i])
                        {
                            case EventSrcType.Loop01:
                                type = tm.GetDefType("LOOP1Event");
                                break;
                            case EventSrcType.Loop02:
                                type = tm.GetDefType("LOOP2Event");
                                break;
                            case EventSrcType.Loop03:
                                type = tm.GetDefType("LOOP3Event");
                                break;
                            case EventSrcType.Loop04:
                                type = tm.GetDefType("LOOP4Event");
                                break;
                            case EventSrcType.Loop05:
                                type = tm.GetDefType("LOOP5Event");
                                break;
                            case EventSrcType.Loop06:
                                type = tm.GetDefType("LOOP6Event");
                                break;
                            case EventSrcType.Loop07:
                                type = tm.GetDefType("LOOP7Event");
                                break;
                            case EventSrcType.Loop08:
                                type = tm.GetDefType("LOOP8Event");
                                break;
                            case EventSrcType.Loop09:
                                type = tm.GetDefType("LOOP9Event");
                                break;
                            case EventSrcType.Loop10:
                                type = tm.GetDefType("LOOP10Event");
                                break;
                            case EventSrcType.Aux01:
                                type = tm.GetDefType("AUXRLYEvent");
                                break;
                            case EventSrcType.UXM:
                                type = tm.GetDefType("UXMEvent"); ;
                                break;
                            case EventSrcType.UIO:   //UIO-008
                                type = tm.GetDefType("UIOEvent");
                                break;
                            case EventSrcType.UIM:   //UIM-008
                                type = tm.GetDefType("UIMEvent");
                                break;
                            case EventSrcType.UXP:
                                type = tm.GetDefType("UXPEvent");
                                break;
                            case EventSrcType.PowerSupply:
                                type = tm.GetDefType("PSEvent");
                                break;
                            case EventSrcType.Aux2Source:
                                type = tm.GetDefType("AUXRLY2Event");
                                break;
                            case EventSrcType.Aux3Source:
                                type = tm.GetDefType("AUXRLY3Event");
                                break;
                            case EventSrcType.AuxilliaryRelays:
                                type = tm.GetDefType("AuxRelayEvent");
                                break;
                            case EventSrcType.Aux4Source:
                                type = tm.GetDefType("AUXRLY4Event");
                                break;
                            case EventSrcType.Aux5Source:
                                type = tm.GetDefType("AUXRLY5Event");
                                break;
                            case EventSrcType.Aux6Source:
                                type = tm.GetDefType("AUXRLY6Event");
                                break;
                            case EventSrcType.UDACT:
                                type = tm.GetDefType("DialerEvent");
                                break;
                            default:
                                break;
                        }
                        break;
                    }

                case 1:
                case 6:
                case 11:
                case 16:
                    {
                        // Without a matched event enum the raw number is appended instead of a
                        // name.
                        if (type != null)
                        {
                            sb.Append(Enum.GetName(type, drpvalue[i]));
                            sb.Append(' ');
                        }
                        else
                        {
                            sb.Append(drpvalue[i]);
                        }

                        break;
                    }

                case 4:
                case 9:
                case 14:
                    {
                        // When the column after an end code is DBNull, the text built so far is
                        // returned and that end code is not shown.
                        if (drpvalue[i + 1] == DBNull.Value)
                        {
                            return sb.ToString();
                        }
                        sb.Append(Enum.GetName(tm.GetDefType("DurEnd"), drpvalue[i]));
                        sb.Append(' ');
                        break;
                    }

                case 3:
                case 8:
                case 13:
                case 18:
                    {

                        string str = string.Empty;
                        // The flag column is unboxed as bool; when true the localized SUP text is
                        // appended, and a space follows either way.
                        if ((bool)drpvalue[i])
                        {
                            str = CultureResources.GetString("SUP");
                            sb.Append(str);
                        }
                        sb.Append(' ');
                        break;
                    }

                // Covers positions 2, 7, 12, 17 and 19; for the first four the value two columns
                // back is the group's source code.
                default:
                    {
                        //do not show count for mon/temp/low
                        if (((int)drpvalue[i - 2] != 10)
                            && ((int)drpvalue[i - 2] != 5)
                            && ((int)drpvalue[i - 2] != 27))  //27 0x1B RangeMon
                        {
                            sb.Append(drpvalue[i]);
                            sb.Append(' ');
                        }
                        break;
                    }
            }
        }
        return sb.ToString();
    }

    public override object ToDisplayValue(List<object[]> value, TypeMaker tm)
    {
        // Only the first row is rendered, so value must hold at least one row.
        return ValueToString(value[0], tm);
    }
}
