/*
 * Edits a location property by hosting a NacLocationDialog in the property grid's drop-down.
 * EditValue reads the stored location as a class code and a number. From these it builds a
 * TypeMaker through DeviceDataAccess, using the failure log given at construction. It hands the
 * TypeMaker to the dialog along with the bag's command, and once the drop-down closes the dialog's
 * selection becomes the value. ToDisplayValue formats the first data row as location text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl.UIEditors
{
    public class UIDCNACLocationEditorWithOnboard : UITypeEditorDisplay
    {
        readonly IUdFailureLog mFailureLog;
        IWindowsFormsEditorService mWindowsService;

        /// <summary>
        /// The constructor is internal, so only this assembly can create the editor, and it must
        /// supply the failure log used to build type makers.
        /// </summary>
        internal UIDCNACLocationEditorWithOnboard(IUdFailureLog failurelog)
        {
            mFailureLog = failurelog;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context) => false;
        /// <summary>
        /// Returns Modal only when there is a context, which makes the grid show an edit button.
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
        public override object EditValue(ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            // Without a context, a provider or a target instance there is no property bag to read,
            // so the base editor handles the value.
            if (context == null || provider == null || context.Instance == null)
                return base.EditValue(provider, value);

            mWindowsService = (IWindowsFormsEditorService)
                                       provider.GetService(typeof(IWindowsFormsEditorService));

            NacLocationDialog nacDialog;
            PropBag pb = (PropBag)(context.Instance);
            TTableData tableData = pb.AdditionlData;

            PropertySpecDescriptor psd =
                (PropertySpecDescriptor)context.PropertyDescriptor;
            TypeMaker typeMaker;
            // Both the location read and the TypeMaker lookup run on the bag's connection before
            // the service check, so they run even when no drop-down can be shown.
            KeyValuePair<DgpClassCode, int> config = NacLocationDialog.ReadLocation(pb.DBCommand.Connection, tableData, psd.GetPropId);
            typeMaker = DeviceDataAccess.GetTypeMaker(pb.DBCommand.Connection, mFailureLog, config.Value, config.Key);
            

            if (mWindowsService != null)
            {
                // Passing CloseDropDown lets the dialog end the drop-down from inside, which
                // returns control to the line after DropDownControl.
                nacDialog = new NacLocationDialog(pb.DBCommand, tableData, psd.GetPropId, typeMaker, true, mWindowsService.CloseDropDown);
                nacDialog.TopLevel = false;
                nacDialog.MaximizeBox = false;
                nacDialog.MinimizeBox = false;
                nacDialog.ControlBox = false;
                nacDialog.ShowInTaskbar = false;
                nacDialog.FormBorderStyle = FormBorderStyle.None;
                mWindowsService.DropDownControl(nacDialog);
                // The selection is read only after DropDownControl has returned.
                value = nacDialog.GetSelection();
            }
            return value;
        }

        public override object ToDisplayValue(List<object[]> data, TypeMaker typeMaker)
        {
            // Uses the first three columns of the first row.
            return DeviceDataAccess.FormatLocation(data[0][0], data[0][1], data[0][2]);
        }

    }
}
