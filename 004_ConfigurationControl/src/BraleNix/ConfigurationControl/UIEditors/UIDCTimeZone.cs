/*
 * Edits a time-zone property by hosting a TimeZoneNAC form in the property grid's drop-down.
 * EditValue resolves a panel instance for the row's table: the panel ID itself for the region and
 * device tables, and a query result for any other table. It loads the form with that instance and
 * the row's first key, and once the drop-down closes the form's SaveData result becomes the value.
 * ToDisplayValue maps two special first values to fixed text and formats all others from the
 * second row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using ZalvaRel.Configuration;

using BraleNix.Config;
using BraleNix.ConfigurationControl.DGP.EUDC;

namespace BraleNix.ConfigurationControl.UIEditors
{
    public class UIDCTimeZone : UITypeEditorDisplay
    {
        IWindowsFormsEditorService edSvc;

        public UIDCTimeZone()
        {
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context) => false;
        /// <summary>
        /// Returns Modal only when there is a context, which makes the grid show an edit button;
        /// without a context there is no editing.
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null)
            {
                return UITypeEditorEditStyle.Modal;
            }
            return UITypeEditorEditStyle.None;
        }


        [RefreshProperties(RefreshProperties.All)]
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context, a provider or a target instance there is no property bag to read,
            // so the base editor handles the value.
            if (context == null || provider == null || context.Instance == null)
                return base.EditValue(provider, value);

            edSvc = (IWindowsFormsEditorService)
                provider.GetService(typeof(IWindowsFormsEditorService));

            TimeZoneNAC eudc;
            PropBag propBag = (PropBag)context.Instance;
            TTableData additionlData = propBag.AdditionlData;
            PropertySpecDescriptor propDesc = (PropertySpecDescriptor)context.PropertyDescriptor;


            TypeMaker innerTypeMaker = propBag.TypeMaker;

            // This runs before the service check, so for other tables the query executes even when
            // no drop-down can be shown.
            long panselInstance = getExistValueFromTableName(additionlData.tableName, propBag.PanelID, propBag.DBCommand);


            if (edSvc != null)
            {
                eudc = new TimeZoneNAC();
                eudc.LoadData(propBag.DBCommand, propDesc.GetPropId, additionlData.tableName, (int)panselInstance, (int)additionlData.keyValuesList[0]);
                // A Form has to stop being top-level before it can be hosted as a child control;
                // the remaining settings strip the window chrome.
                eudc.TopLevel = false;
                eudc.MaximizeBox = false;
                eudc.MinimizeBox = false;
                eudc.ControlBox = false;
                eudc.ShowInTaskbar = false;
                eudc.FormBorderStyle = FormBorderStyle.None;

                // Blocks until the drop-down closes; SaveData then writes through the same
                // command, and its return value replaces the property value.
                edSvc.DropDownControl(eudc);

                value = eudc.SaveData(propBag.DBCommand, (int)additionlData.keyValuesList[0]);
            }
            return value;
        }

        public override object ToDisplayValue(List<object[]> data, TypeMaker typeMaker)
        {
            // The first value of the first row picks the text: 65535 gives the localized "Custom",
            // 0 gives the default time-zone text, and any other value uses the second row, so { x,
            // "A", "B" } gives "A (B)".
            int offset = Convert.ToInt32(data[0][0]);
            switch (offset)
            {
                case 65535:
                    return CultureResources.GetString("Custom");
                case 0:
                    return Defaults.DefaultTimeZoneText();
                default:
                    return $"{data[1][1]} ({data[1][2]})";
            }
        }

        int getExistValueFromTableName(string tableName, int panelID, IDbCommand dbCommand)
        {

            // For the region and device list tables no query is needed, and the panel ID passes
            // through unchanged.
            if (tableName == DCommon.TableNames.RegionList || tableName == DCommon.TableNames.DeviceList )
            {
                return panelID;
            }
            //* NAC List * - Look up group information from the NAC list
            dbCommand.CommandText = string.Format(DCommon.SQL.dbSelectForNACList, tableName);
            // The command is shared through the property bag, so old parameters are cleared before
            // the panel ID is bound; when no row comes back, ExecuteScalar gives null and
            // Convert.ToInt32 turns it into 0.
            dbCommand.Parameters.Clear();
            IDbDataParameter parm = dbCommand.CreateParameter();
            parm.ParameterName = DCommon.SQL.ParmNamePanelInstance;
            parm.DbType = DbType.Int32;
            parm.Value = panelID;
            dbCommand.Parameters.Add(parm);
            return Convert.ToInt32(dbCommand.ExecuteScalar());

        }

    }
}
