/*
 * Property-grid editor for a region field. EditValue takes the row context from the PropBag,
 * resolves which panel to use, and hosts a RegionNAC form as a drop-down. The form's SaveData
 * result then becomes the new value. GetPanelId uses the given panel directly for two table names;
 * for any other table it queries, through the shared database command, for the panel owning the
 * parent device. ToDisplayValue turns the stored rows into grid text, with 256 shown as the auto
 * choice.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Collections.Generic;
using ZENBEZA.ConfigurationControl.DGP.EUDC;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl.UIEditors
{
    public class UIDCRegion : UITypeEditorDisplay
    {
        IWindowsFormsEditorService editorService;

        public UIDCRegion() { }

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
                RegionNAC regionNAC = new RegionNAC();
                // The first entry of keyValuesList is cast to int and used as the key of the
                // edited row for both loading and saving.
                regionNAC.LoadData(pb.DBCommand, psd.GetPropId, tData.tableName, panelId, (int)tData.keyValuesList[0]);
                // A Form can be hosted as a control only when TopLevel is false; the other
                // settings strip its frame so it fits inside the drop-down.
                regionNAC.TopLevel = false;
                regionNAC.MaximizeBox = false;
                regionNAC.MinimizeBox = false;
                regionNAC.ControlBox = false;
                regionNAC.ShowInTaskbar = false;
                regionNAC.FormBorderStyle = FormBorderStyle.None;
                editorService.DropDownControl(regionNAC);

                // DropDownControl blocks until the drop-down closes, so SaveData sees the user's
                // final choice.
                value = regionNAC.SaveData(pb.DBCommand, (int)tData.keyValuesList[0]);
            }

            return value;
        }

        public override object ToDisplayValue(List<object[]> data, TypeMaker typeMaker)
        {
            // 256 in the first column of the first row shows the localized auto text. Any other
            // value shows the second and third columns of the second row as "Name [x]", which
            // needs at least two rows.
            if (Convert.ToInt32(data[0][0]) == 256)
            {
                return Config.CultureResources.GetString("region_dc_auto");
            }

            return String.Format("{0} [{1}]", data[1][1], data[1][2]);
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
