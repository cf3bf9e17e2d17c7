/*
 * Property-grid editor for a floor group field. EditValue takes the row context from the PropBag,
 * resolves which panel to use, and hosts a FloorGroupNAC form as a drop-down. The form's SaveData
 * result then becomes the new value. GetPanelId runs a query on the shared database command to
 * find the panel whose device object is the parent device of the given panel in the table's device
 * table. ToDisplayValue turns the stored rows into the text shown in the grid.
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
    public class UIDCFloorGroup : UITypeEditorDisplay
    {
        IWindowsFormsEditorService editorService;

        public UIDCFloorGroup() { }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // An editor is offered only when there is a context, because EditValue needs
            // context.Instance and its PropBag.
            if (context != null)
            {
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

            // This lookup runs before the service check, and it overwrites CommandText and the
            // parameters of the shared pb.DBCommand that LoadData and SaveData use afterwards.
            int panelId = GetPanelId(tData.tableName, pb.PanelID, pb.DBCommand);

            if (editorService != null)
            {
                FloorGroupNAC floorGroupNAC = new FloorGroupNAC();
                // The first entry of keyValuesList is cast to int and used as the key of the
                // edited row for both loading and saving.
                floorGroupNAC.LoadData(pb.DBCommand, psd.GetPropId, tData.tableName, panelId, (int)tData.keyValuesList[0]);
                // A Form can be hosted as a control only when TopLevel is false; the other
                // settings strip its frame so it fits inside the drop-down.
                floorGroupNAC.TopLevel = false;
                floorGroupNAC.MaximizeBox = false;
                floorGroupNAC.MinimizeBox = false;
                floorGroupNAC.ControlBox = false;
                floorGroupNAC.ShowInTaskbar = false;
                floorGroupNAC.FormBorderStyle = FormBorderStyle.None;
                editorService.DropDownControl(floorGroupNAC);

                // DropDownControl blocks until the drop-down closes, so SaveData sees the user's
                // final choice.
                value = floorGroupNAC.SaveData(pb.DBCommand, (int)tData.keyValuesList[0]);
            }

            return value;
        }

        public override object ToDisplayValue(List<object[]> data, TypeMaker typeMaker)
        {
            // A 0 in the first column of the first row shows the localized auto text. Otherwise
            // the second and third columns of the second row are shown as "Name [x]", which needs
            // at least two rows.
            if (Convert.ToInt32(data[0][0]) == 0)
            {
                return Config.CultureResources.GetString("global_floor_group_auto");
            }

            return String.Format("{0} [{1}]", data[1][1], data[1][2]);
        }
        
        private int GetPanelId(string tableName, int panelId, IDbCommand cmd)
        {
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
