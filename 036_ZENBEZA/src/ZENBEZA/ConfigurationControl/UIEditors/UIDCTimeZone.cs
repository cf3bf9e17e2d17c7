/*
 * Property-grid editor for a time zone field. EditValue takes the row context from the PropBag,
 * resolves which panel to use, and hosts a TimeZoneNAC form as a drop-down. The form's SaveData
 * result becomes the new value. GetPanelId uses the given panel directly for two table names;
 * otherwise it queries for the panel owning the parent device. ToDisplayValue reads only the first
 * row and chooses between four texts: unlocked, the zero case, a named or deleted schedule, and
 * unknown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Collections.Generic;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl.DGP.EUDC;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl.UIEditors
{
    public class UIDCTimeZone : UITypeEditorDisplay
    {
        IWindowsFormsEditorService editorService;

        public UIDCTimeZone() { }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null)
            {
                // An editor is offered only when there is a context, because EditValue needs
                // context.Instance and its PropBag.
                return UITypeEditorEditStyle.Modal;
            }
            return UITypeEditorEditStyle.None;
        }

        [RefreshProperties(RefreshProperties.All)]
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a grid context there is no PropBag, so there is no database command or row
            // key, and the base editor handles the value.
            if (context == null || provider == null || context.Instance == null)
                return base.EditValue(provider, value);

            editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            PropBag pb = (PropBag)context.Instance;
            TTableData tData = pb.AdditionlData;
            PropertySpecDescriptor psd = ((PropertySpecDescriptor)context.PropertyDescriptor);
            TypeMaker typeMaker = pb.TypeMaker;

            // This runs before the service check, and for most tables it overwrites CommandText
            // and the parameters of the shared pb.DBCommand that LoadData and SaveData use next.
            int panelId = GetPanelId(tData.tableName, pb.PanelID, pb.DBCommand);

            if (editorService != null)
            {
                TimeZoneNAC timeZoneNAC = new TimeZoneNAC();
                timeZoneNAC.LoadData(pb.DBCommand, psd.GetPropId, tData.tableName, panelId, (int)tData.keyValuesList[0]);
                // A Form can be hosted as a control only when TopLevel is false; the other
                // settings strip its frame so it fits inside the drop-down.
                timeZoneNAC.TopLevel = false;
                timeZoneNAC.MaximizeBox = false;
                timeZoneNAC.MinimizeBox = false;
                timeZoneNAC.ControlBox = false;
                timeZoneNAC.ShowInTaskbar = false;
                timeZoneNAC.FormBorderStyle = FormBorderStyle.None;
                editorService.DropDownControl(timeZoneNAC);

                // DropDownControl blocks until the drop-down closes, so SaveData sees the user's
                // final choice for the row whose key is the first entry of keyValuesList.
                value = timeZoneNAC.SaveData(pb.DBCommand, (int)tData.keyValuesList[0]);
            }

            return value;
        }

        public override object ToDisplayValue(List<object[]> data, TypeMaker typeMaker)
        {
            // Each branch below reads row 0 only. The checks run in order, so 65535 and 0 are
            // handled before any schedule conversion is tried.
            int tz = Convert.ToInt32(data[0][0]);

            if (tz == 65535)
            {
                return Config.CultureResources.GetString("lang_DCTimeZone_Unlocked");
            }
            else if (tz == 0)
            {
                // For 0 the text comes from this resource call instead of the localized table.
                return Resources2.GetCBit_SwTh4_ImgLocation();
            }
            else if (TimeZoneNAC.TryConvertTimezoneToSchedule(tz, out int schedule))
            {

                // When TryConvertTimezoneToSchedule succeeds, a non-null name in column 1 shows
                // "Name [x]" from columns 1 and 2. A null or DBNull name shows the
                // deleted-schedule text filled with the converted schedule number.
                object d_name = data[0][1];
                if (d_name != null && d_name != DBNull.Value)
                {
                    return String.Format("{0} [{1}]", data[0][1], data[0][2]);
                }
                else
                {
                    return String.Format(Config.CultureResources.GetString("lang_DCTimeZone_ScheduleDeleted"), schedule);
                }
            }
            else
            {
                // Any value the converter rejects is shown through the unknown-zone text with the
                // raw number filled in.
                return String.Format(Config.CultureResources.GetString("lang_DCTimeZone_UnknownTZ"), tz);
            }
        }

        private int GetPanelId(string tableName, int panelId, IDbCommand cmd)
        {
            // These two tables skip the query and keep the panel id given by the PropBag.
            if (tableName == "windingwandering" || tableName == "networkwandering")
            {
                return panelId;
            }

            // The table name is pasted into the SQL text, so only word characters are accepted. A
            // null or empty name passes and makes the query read from plain "device".
            if (!Regex.IsMatch(tableName ?? String.Empty, @"^\w*$"))
            {
                throw new ArgumentException("Invalid table name", "tableName");
            }

            cmd.CommandText = String.Format(@"SELECT p.panelid FROM panel p WHERE p.deviceobjectid = (SELECT td.parentdeviceobjectid FROM {0}device td WHERE td.panelid = @PanelID LIMIT 1)", tableName);

            cmd.Parameters.Clear();
            IDbDataParameter dbParam = cmd.CreateParameter();
            dbParam.ParameterName = "@PanelID";
            dbParam.DbType = DbType.Int32;
            dbParam.Value = panelId;
            cmd.Parameters.Add(dbParam);

            // If no panel matches, ExecuteScalar returns null and Convert.ToInt32 turns that into
            // 0.
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
    }
}
