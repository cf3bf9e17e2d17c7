/*
 * Shows slot details for a panel in a modal dialog and lists the data rows as comma-joined text.
 * When a context is present, EditValue returns the value it was given, so the dialog only displays
 * information.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl.UIEditors
{
    public class UIDCOnboardEthernet : UITypeEditorDisplay
    {
        readonly IUdFailureLog mFailureLog;

        internal UIDCOnboardEthernet(IUdFailureLog failureLog)
        {
            mFailureLog = failureLog;
        }

        /// <summary>
        /// Left empty; because GetPaintValueSupported is false, the grid draws no preview box.
        /// </summary>
        public override void PaintValue(PaintValueEventArgs e)
        {
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context) => false;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.Modal;
        }

        [RefreshProperties(RefreshProperties.All)]
        public override object EditValue(ITypeDescriptorContext context,
                        IServiceProvider provider, object value)
        {
            if (context == null || provider == null || context.Instance == null)
                return base.EditValue(provider, value);
            var pbag = (PropBag)context.Instance;
            // The panel instance comes from the first key of the bag's row, and the dialog also
            // gets the bag's panel ID, command and type editor.
            var panelInstance = (int)pbag.AdditionlData.keyValuesList[0];
            using (var dialog = new ReadOnlySlotDialog(mFailureLog, pbag.PanelID, panelInstance, pbag.DBCommand, pbag.TypeEditor))
            {
                // ShowError runs before the dialog opens, and the using block disposes the dialog
                // after ShowDialog returns.
                dialog.ShowError();
                dialog.ShowDialog();
            }

            return value;
        }

        public override object ToDisplayValue(List<object[]> data, TypeMaker typeMaker)
        {
            // An empty list gives an empty string; rows { "A" } and { "B" } give "A,B". Each row's
            // first column is cast to string.
            var displayValue = string.Empty;
            if (data.Count > 0)
                displayValue = string.Join(",", data.Select(x => (string)x[0]));
            return displayValue;
        }
    }
}
