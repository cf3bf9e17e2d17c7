/*
 * Provides a modal property-grid editor for event settings, and a formatter that turns one
 * database row of event columns into a single display string. EditValue reads the edited PropBag
 * and queries the database with the bag's key field name and first key value. It opens a
 * DeviceOptionsForm with column 0 of the first result row and the bag's first property value. On
 * OK it deletes a device entry and returns 1. BuildDisplayText reads the row in groups of five
 * columns, stopping at the first DBNull, and ToDisplayValue applies it to the first row only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using IXRIREL.Config;
using IXRIREL.PanelManager;
using IXRIREL.Utilities;

internal sealed class EventValueEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Handed to each DeviceOptionsForm that EditValue opens; nothing else here uses it.
    /// </summary>
    private readonly IUdFailureLog failureLog;

    internal EventValueEditor(IUdFailureLog log)
    {
        this.failureLog = log;
    }

    /// <summary>
    /// False means the grid draws no small preview picture beside the value text.
    /// </summary>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // Modal matches EditValue, which only opens its dialog when a context exists; None means
        // the grid offers no editor button at all.
        return context != null ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // All three must be non-null, otherwise the call falls through to the base editor.
        // context.Instance must be a PropBag, or the cast throws InvalidCastException.
        if (context != null && provider != null && context.Instance != null)
        {
            PropBag bag = (PropBag)context.Instance;
            // Only the first entry of keyValuesList fills the query, so the list must hold at
            // least one entry.
            string query = string.Format(StringTable.qj(-877443870), new object[]
            {
                bag.AdditionlData.keyFieldName,
                bag.AdditionlData.keyValuesList[0]
            });
            // Only the first result row is used, so an empty result throws on rows[0].
            List<object[]> rows = DBMgr.GetArray(bag.DBCommand, query);
            // Column 0 and the first PropertySpec's Value are unboxed as int, so both must hold
            // boxed ints and PropertySpecList must not be empty.
            DeviceOptionsForm form = new DeviceOptionsForm(this.failureLog, bag.DBCommand, (int)rows[0][0], (int)((PropertySpec)bag.PropertySpecList.First<PropertySpec>()).Value, bag.TypeMaker);
            form.StartPosition = FormStartPosition.CenterParent;
            // ShowDialog blocks until the form closes. Any result but OK deletes nothing and hands
            // back the incoming value unchanged.
            if (form.ShowDialog() == DialogResult.OK)
            {
                // The delete uses columns 0 and 1 of the same first row, so the query must return
                // at least two int columns.
                PanelDeviceSql.DeleteDeviceEntry((int)rows[0][0], StringTable.qj(-877434744), (int)rows[0][1], bag.DBCommand);
                // The property now receives boxed 1 in place of whatever value came in.
                value = 1;
            }
            return value;
        }
        return base.EditValue(provider, value);
    }

    /// <summary>
    /// Builds the text in one pass, with valueType carrying each group's chosen type from its
    /// source column to its value column. For a row [EdsTime, 3, 50, false, c, DBNull]: index 0
    /// appends the source name and sets valueType; index 1 appends the name of 3 in that type;
    /// index 2 sees row[0] is EdsTime and appends 50; index 3 adds a space; index 4 finds DBNull at
    /// index 5 and returns.
    /// </summary>
    private string BuildDisplayText(object[] row, TypeMaker typeMaker)
    {
        StringBuilder text = new StringBuilder();
        Type valueType = null;
        for (int index = 0; index < row.Length; index++)
        {
            // The first DBNull ends the text, so any columns after it are dropped even if they
            // hold data.
            if (row[index] is DBNull)
            {
                break;
            }
            switch (index)
            {
                case 0:
                case 5:
                case 10:
                case 15:
                    {
                        // Indices 0, 5, 10 and 15 are source columns. The source number is turned
                        // into its enum name through a type from typeMaker, then the separator
                        // string follows.
                        text.Append(Enum.GetName(typeMaker.GetDefType(StringTable.qj(-877435176)), row[index]));
                        text.Append(StringTable.qj(-877431253));
                        // Each continue moves on to the next column of the for loop, not just out
                        // of this switch. The default case leaves valueType as it was.
                        switch (((int)row[index]))
                        {
                            case (int)EventSrcType.EdsTime:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877443907));
                                    continue;
                                }

                            case (int)EventSrcType.VUBrightness:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877444023));
                                    continue;
                                }

                            case (int)EventSrcType.VUContrast:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877444011));
                                    continue;
                                }

                            case (int)EventSrcType.VURGBStrength:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877444000));
                                    continue;
                                }

                            case (int)EventSrcType.DateTimeChanged:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877444081));
                                    continue;
                                }

                            case (int)EventSrcType.EdsHeight:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877444072));
                                    continue;
                                }

                            case (int)EventSrcType.EdsFrameRate:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877444060));
                                    continue;
                                }

                            case (int)EventSrcType.GpsLat:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877443122));
                                    continue;
                                }

                            case (int)EventSrcType.GpsLong:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877443112));
                                    continue;
                                }

                            case (int)EventSrcType.FileOp:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877443098));
                                    continue;
                                }

                            case (int)EventSrcType.GpsAcc:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877443088));
                                    continue;
                                }

                            case (int)(EventSrcType.GpsAcc + 5):
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877443170));
                                    continue;
                                }

                            case (int)(EventSrcType.GpsAcc + 10):
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877443164));
                                    continue;
                                }

                            case (int)EventSrcType.ExternalProcess:
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877443251));
                                    continue;
                                }

                            case (int)(EventSrcType.GpsAcc + 13):
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877443243));
                                    continue;
                                }

                            case (int)(EventSrcType.GpsAcc + 14):
                                {
                                    valueType = typeMaker.GetDefType(StringTable.qj(-877443232));
                                    continue;
                                }

                            default:
                                {
                                    continue;
                                }
                        }
                    }

                case 1:
                case 6:
                case 11:
                case 16:
                    {
                        // When no type is set, the raw value is appended with no separator after
                        // it.
                        if (valueType != null)
                        {
                            text.Append(Enum.GetName(valueType, row[index]));
                            text.Append(StringTable.qj(-877431253));
                        }
                        else
                        {
                            text.Append(row[index]);
                        }

                        continue;
                    }

                case 4:
                case 9:
                case 14:
                    {
                        // A connector is written only when another group follows. If the next
                        // column is DBNull the text ends here, so no trailing connector appears.
                        if (row[index + 1] == DBNull.Value)
                        {
                            return text.ToString();
                        }

                        text.Append(Enum.GetName(typeMaker.GetDefType(StringTable.qj(-877435167)), row[index]));
                        text.Append(' ');
                        continue;
                    }

                case 3:
                case 8:
                case 13:
                case 18:
                    {
                        string label = string.Empty;
                        // The cast throws unless the column holds a bool. The space is added
                        // whether or not the flag is set.
                        if (((bool)row[index]) == true)
                        {
                            label = CultureResources.GetString(StringTable.qj(-877443318));
                            text.Append(label);
                        }

                        text.Append(' ');
                        continue;
                    }

                default:
                    {
                        // Indices 2, 7, 12 and 17 land here, and row[index - 2] is that group's
                        // source column. The value is left out for FileOp, DateTimeChanged and
                        // ExternalProcess sources.
                        if ((int)row[index - 2] != (int)EventSrcType.FileOp
                        && (int)row[index - 2] != (int)EventSrcType.DateTimeChanged
                        && (int)row[index - 2] != (int)EventSrcType.ExternalProcess)
                        {
                            text.Append(row[index]);
                            text.Append(StringTable.qj(-877431253));
                        }

                        continue;
                    }
            }
        }

        return text.ToString();
    }

    public override object ToDisplayValue(List<object[]> rows, TypeMaker typeMaker)
    {
        // Only the first row is formatted, and an empty list throws.
        return this.BuildDisplayText(rows[0], typeMaker);
    }
}
