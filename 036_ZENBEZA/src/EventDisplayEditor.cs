/*
 * Opens an event mapping dialog for the selected row and renders a row of event data as one line
 * of text. EditValue looks up two integers for the first key and passes the first one, with the
 * first property value, to EventMappingForm. After OK it deletes a device row of kind CDC8 and
 * returns 1. GetDisplayString walks a flat array of repeated five-slot groups, where the source
 * type at the start of a group chooses the enum that names the value in the next slot. Any DBNull
 * ends the text.
 */
using System.Linq;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;

internal sealed class EventDisplayEditor : UITypeEditorDisplay
{
    public EventDisplayEditor()
    {
    }

    public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
    {
        return false;
    }

    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
    {
        // Modal only when there is a context to take the row from; without one the grid offers no
        // editor.
        if (context != null)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
        return System.Drawing.Design.UITypeEditorEditStyle.None;
    }

    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            // Without a context, provider or instance there is no row to edit, so the base editor
            // handles the value.
            return base.EditValue(provider, value);
        }

        PropBag propBag = (PropBag)context.Instance;

        string strQuery = string.Format(StringTable.GetString2(908976472), propBag.AdditionlData.keyFieldName, propBag.AdditionlData.keyValuesList[0]);

        var resultSet = DBMgr.GetArray(propBag.DBCommand, strQuery);

        // Columns 0 and 1 of the first result row are used. Column 0 goes to the dialog and the
        // delete, column 1 only to the delete, and an empty result throws.
        EventMappingForm eventMapping = new EventMappingForm(propBag.DBCommand, (int)resultSet[0][0], (int)propBag.PropertySpecList.First().Value, propBag.TypeMaker) { StartPosition = System.Windows.Forms.FormStartPosition.CenterParent };

        if (eventMapping.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            DeviceSqlHelper.DeleteDeviceRow((int)resultSet[0][0], ZENBEZADevices.CDC8, (int)resultSet[0][1], propBag.DBCommand);
            // On OK the property value becomes 1; on cancel the incoming value is returned
            // unchanged.
            value = 0 + 1;
        }
        return value;
    }

    private string GetDisplayString(object[] data, TypeMaker typeMaker)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        System.Type enumName = null;

        // Slots 0, 5, 10 and 15 hold a source type, 1, 6, 11 and 16 its value, 3, 8, 13 and 18 a
        // pass flag, and 4, 9 and 14 a value named by another enum type. For example, a CDD3 in
        // data[0] makes data[1] print as a UserGender name.
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i] is System.DBNull)
            {
                break;
            }

            // The source name is printed, then the matching case picks the enum for the next value
            // slot. Every case continues, so nothing else is printed for this slot.
            if (i == 0 || i == 5 || i == 10 || i == 15)
            {
                string strAppName = System.Enum.GetName(typeMaker.GetDefType("ZENBEZA.Utilities.ZENBEZADevices"), data[i]);
                stringBuilder.Append(strAppName);
                stringBuilder.Append(" : ");

                switch ((EventSrcType)data[i])
                {
                    case EventSrcType.CDD1:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.ActiveStatus");
                        continue;
                    case EventSrcType.CDD2:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.UserDuress");
                        continue;
                    case EventSrcType.CDD3:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.UserGender");
                        continue;
                    case EventSrcType.CDD4:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.UserLanguage");
                        continue;
                    case EventSrcType.CDD5:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.RestrictiveMode");
                        continue;
                    case EventSrcType.CDD6:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.APBOverrideStatus");
                        continue;
                    case EventSrcType.CDD7:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.CardAccessType");
                        continue;
                    case EventSrcType.CDD8:
                        enumName = typeMaker.GetDefType(StringTable.GetString2(908910504));
                        continue;
                    case EventSrcType.CDD9:
                        enumName = typeMaker.GetDefType(StringTable.GetString2(908910357));
                        continue;
                    case EventSrcType.CDD10:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.SysErrorMode");
                        continue;
                    case EventSrcType.CDD15:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.UDFields");
                        continue;
                    case EventSrcType.CDD20:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.ParityDisableDef");
                        continue;
                    case EventSrcType.CDD25:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.CommValErrDef");
                        continue;
                    case EventSrcType.CDD27:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.WiegandFormats");
                        continue;
                    case EventSrcType.CDD28:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.FacilityValidation");
                        continue;
                    case EventSrcType.CDD29:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.UserSerDataOut");
                        continue;
                    case EventSrcType.CDD32:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.IDSerOpDefinded");
                        continue;
                    case EventSrcType.CDD11:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.SupervisoryMode");
                        continue;
                    case EventSrcType.CDD33:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.ADDRDeviceTypes");
                        continue;
                    case EventSrcType.CDD36:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.BCRDataFormat");
                        continue;
                    case EventSrcType.CDD39:
                        enumName = typeMaker.GetDefType("ZENBEZA.Utilities.SpecialChars");
                        continue;
                    case EventSrcType.CDD19:
                        enumName = typeMaker.GetDefType(@"ZENBEZA.Config.ConfigProperties+SpecialUser");
                        continue;
                    case EventSrcType.CDU_EX_BASE:
                        enumName = typeMaker.GetDefType(@"ZENBEZA.Utilities.PCK_PRINT_SYS_ERR_ID");
                        continue;
                    default:
                        continue;
                }
            }

            if (i == 1 || i == 6 || i == 11 || i == 16)
            {
                // With no enum type chosen, the raw value is appended without a separator.
                if (enumName != null)
                {
                    stringBuilder.Append(System.Enum.GetName(enumName, data[i]));
                    stringBuilder.Append(" : ");
                }
                else
                {
                    stringBuilder.Append(data[i]);
                }
                continue;
            }

            if (i == 4 || i == 9 || i == 14)
            {
                // A DBNull at the start of the next group stops the text here, before this slot's
                // enum name is added.
                if (data[i + 1] == System.DBNull.Value)
                    break;

                stringBuilder.Append(System.Enum.GetName(typeMaker.GetDefType(StringTable.GetString2(908903518)), data[i]));
                stringBuilder.Append(' ');
                continue;
            }

            if (i == 3 || i == 8 || i == 13 || i == 18)
            {
                string strPassFail = string.Empty;
                // A true flag appends the localized pass/fail text; either way a space follows.
                if ((bool)data[i])
                {
                    strPassFail = CultureResources.GetString("PassFailFormat");
                    stringBuilder.Append(strPassFail);
                }
                stringBuilder.Append(' ');
                continue;
            }

            // The remaining slots compare the integer two positions back, which for slots 2, 7, 12
            // and 17 is the group's source type. A value of 10, 5 or 27 there suppresses the raw
            // value.
            if ((int)data[i - 2] != 10 && (int)data[i - 2] != 5 && (int)data[i - 2] != 27)
            {
                stringBuilder.Append(data[i]);
                stringBuilder.Append(" : ");
            }
        }
        return stringBuilder.ToString();
    }

    public override object ToDisplayValue(System.Collections.Generic.List<object[]> data, TypeMaker typeMaker)
    {
        // Only the first row is rendered; any further rows are ignored.
        return GetDisplayString(data[0], typeMaker);
    }

}
