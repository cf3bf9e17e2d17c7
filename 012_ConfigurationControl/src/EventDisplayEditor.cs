/*
 * Property-grid editor for an event row: it loads the row by its key, lets the user edit it in a
 * modal dialog, and on confirmation deletes a related device entry. It also renders stored event
 * data as text. The rendering reads up to four groups of five columns, where each group's
 * source-type column picks the enum type used to name that group's event column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EvteTix.Config;
using EvteTix.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class EventDisplayEditor : UITypeEditorDisplay
{
    public override bool GetPaintValueSupported(ITypeDescriptorContext context) { return false; }
    /// <summary>
    /// Modal editing is offered only when the grid supplies a context; without one the value is not
    /// editable.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return (context != null) ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None; }
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Without a context, a provider or a selected object there is no bag to read, so the base
        // editor handles the value.
        if (context == null || provider == null || context.Instance == null)
            return base.EditValue(provider, value);

        PropBag bag = (PropBag)context.Instance;

        // Builds a key=value filter from the bag's key field and its first key value; for example,
        // key field "Id" with first key 7 gives "Id=7".
        string query = string.Format("{0}={1}",
            bag.AdditionlData.keyFieldName,
            bag.AdditionlData.keyValuesList[0]);

        // Only the first returned row is used; its columns 0 and 1 must hold ints, and zero rows
        // make the indexing below throw.
        var data = DBMgr.GetArray(bag.DBCommand, query);

        var cb = new DataEditDialog(bag.DBCommand,
            (int)data[0][0],
                (int)bag.PropertySpecList.First().Value,
                bag.TypeMaker) { StartPosition = FormStartPosition.CenterParent };

        if (cb.ShowDialog() == DialogResult.OK)
        {
            // On OK the device entry of the fixed secondary kind is deleted, using the row's first
            // two columns. The returned value becomes (int)DialogResult.OK; on cancel the incoming
            // value is returned unchanged.
            DeviceDataAccess.DeleteDevice((int)data[0][0], ATSDevices.GeneralePDSecondary, (int)data[0][1], bag.DBCommand);
            value = (int)DialogResult.OK;
        }

        return value;
    }

    /// <summary>
    /// Walks the columns until the first DBNull. Column i belongs to group i/5, and its role is
    /// i%5: 0 source type, 1 event, 2 plain value, 3 local-schedule flag, 4 trailing name. tdef
    /// carries the event enum type from a group's source column to its event column.
    /// </summary>
    private string GetStringFromArray(object[] rowData, ZalvaRel.Configuration.TypeMaker TypeMaker)
    {
        int i;
        var sb = new StringBuilder();
        Type tdef = null;
        for (i = 0; i < rowData.Length; i++)
        {
            if (rowData[i] is System.DBNull)
                break;

            // Each continue inside this switch moves on to the next column and skips the checks
            // below.
            switch (i)
            {
                case 0:
                case 5:
                case 10:
                case 15:
                    sb.Append(Enum.GetName(TypeMaker.GetDefType(StringLookup.Lookup(653561246)), rowData[i]));
                    sb.Append(StringLookup.Lookup(653567595));

                    // Picks the enum type that names this group's event column. A source type with
                    // no case leaves tdef as an earlier group set it, or null in the first group.
                    switch ((EventSrcType)rowData[i])
                    {
                        case EventSrcType.FIRE: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653571234)); continue;
                        case EventSrcType.BURGLARY: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653571288)); continue;
                        case EventSrcType.PANIC: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653560676)); continue;
                        case EventSrcType.OBSTACLEDETECTION: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653560752)); continue;
                        case EventSrcType.TDSTAMPER: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653560771)); continue;
                        case EventSrcType.AUTOMATION: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653560360)); continue;
                        case EventSrcType.ACCESS: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653560412)); continue;
                        case EventSrcType.SECANOMALY: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653560549)); continue;
                        case EventSrcType.TELEDOOR: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653560064)); continue;
                        case EventSrcType.WACC: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653560232)); continue;
                        case EventSrcType.ZIO: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653560259)); continue;
                        case EventSrcType.REGULATION: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653559904)); continue;
                        case EventSrcType.POWER: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653559937)); continue;
                        case EventSrcType.SYSTEM: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653561661)); continue;
                        case EventSrcType.LOGICEVENTDECODED: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653561605)); continue;
                        case EventSrcType.SECFUNCTIONS: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653561687)); continue;
                        case EventSrcType.GENERALCOUNT: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653561850)); continue;
                        case EventSrcType.GRADING: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653560246)); continue;
                        case EventSrcType.MINIKEYBOARD: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653561375)); continue;
                        case EventSrcType.BURGLARYIMAGE: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653561528)); continue;
                        case EventSrcType.ANTIINTRSION: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653561132)); continue;
                        case EventSrcType.AUTOMATIONCOUNT: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653561207)); continue;
                        case EventSrcType.STRONGBOX: tdef = TypeMaker.GetDefType(StringLookup.Lookup(653554696)); continue;
                    }
                    continue;
                case 1:
                case 6:
                case 11:
                case 16:
                    // With no enum type known, the raw value is appended and no separator follows
                    // it.
                    if (tdef != null)
                    {
                        sb.Append(Enum.GetName(tdef, rowData[i]));
                        sb.Append(StringLookup.Lookup(653567595));
                    }
                    else
                    {
                        sb.Append(rowData[i]);
                    }

                    continue;
            }

            // A group's last column is written only when a following column exists and is not
            // DBNull. So in a row of exactly 20 columns, column 19 is never appended.
            if (i == 4 || i == 9 || i == 14 || i == 19)
            {
                if (i + 1 >= rowData.Length || rowData[i + 1] == (object)System.DBNull.Value)
                    break;

                sb.Append(Enum.GetName(TypeMaker.GetDefType(StringLookup.Lookup(653561319)), rowData[i]));
                sb.Append(' ');
            }
            else if (i == 3 || i == 8 || i == 13 || i == 18)
            {
                string AddToLocal = string.Empty;
                // The flag column must hold a bool; true adds the localized local-schedule label,
                // and a space follows either way.
                if ((bool)rowData[i])
                {
                    AddToLocal = CultureResources.GetString("RuleSched_AddToLocalSchedule");
                    sb.Append(AddToLocal);
                }

                sb.Append(' ');
            }
            else
            {
                // Only columns 2, 7, 12 and 17 reach here, so the group's source type sits two
                // columns back; the value is left out for WACC, TDSTAMPER and SYSTEM sources.
                if (((int)rowData[i - 2] != (int)EventSrcType.WACC && (int)rowData[i - 2] != (int)EventSrcType.TDSTAMPER && (int)rowData[i - 2] != (int)EventSrcType.SYSTEM))
                {
                    sb.Append(rowData[i]);
                    sb.Append(StringLookup.Lookup(653567595));
                }
            }
        }
        return sb.ToString();
    }

    public override object ToDisplayValue(List<object[]> rowData, TypeMaker TypeMaker)
    {
        // Only the first row is rendered, and an empty list throws.
        return GetStringFromArray(rowData[0], TypeMaker);
    }
}
