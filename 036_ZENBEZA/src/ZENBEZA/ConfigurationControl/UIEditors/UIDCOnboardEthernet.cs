/*
 * Property-grid editor that opens an ExistenceCheckForm for the edited row and leaves the value
 * unchanged. ToDisplayValue joins the third column of every data row with commas. The failure log
 * given to the constructor is passed on to that form.
 */
using System;
using System.ComponentModel;
using ZalvaRel.Configuration;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Linq;
using UdPluginApi.Utilities;

namespace ZENBEZA.ConfigurationControl.UIEditors
{
    public class UIDCOnboardEthernet : UITypeEditorDisplay
    {
        private readonly IUdFailureLog LocalFailureLog;

        internal UIDCOnboardEthernet(IUdFailureLog localFailureLog)
        {
            LocalFailureLog = localFailureLog;
        }

        public override void PaintValue(PaintValueEventArgs e) { } // do not show in the property grid

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.Modal;
        }

        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a grid context there is no PropBag to supply the panel, the key and the
            // database command, so the base editor handles the value.
            if (context == null || provider == null || context.Instance == null)
                return base.EditValue(provider, value);

            var myPropBag = (PropBag)context.Instance;
            var panelId = myPropBag.PanelID;
            var key = (int)myPropBag.AdditionlData.keyValuesList[0];
            // ShowHint is called before the modal dialog opens, and the using block disposes the
            // form once ShowDialog returns.
            using (var form = new ExistenceCheckForm(LocalFailureLog, panelId, key, myPropBag.DBCommand, myPropBag.TypeEditor))
            {
                form.ShowHint();
                form.ShowDialog();
            }

            //There are no data changes as of yet.
            return value;
        }

        public override object ToDisplayValue(List<object[]> data, TypeMaker typeMaker)
        {
            var result = string.Empty;
            if (data.Count > 0)
            {
                // Each x[2] is cast to string, so a non-string value there throws. Rows holding
                // "A" and "B" give "A,B", and an empty list gives an empty string.
                result = string.Join(",", data.Select(x => ((string)x[2])));
            }
            return result;
        }
    }
}
