using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

using SYTELOR.Utilities;
using SYTELOR.Utilities.Configuration;

using ZalvaRel.Configuration;

namespace SYTELOR.ConfigurationControl.UIEditors
{
    /// <summary>
    /// RAS editor, used for setting the DC/NAC (node address and device model name)
    /// </summary>
    public class UIDCNacLocationEditorRas : UITypeEditorDisplay
    {
        /// <summary>
        /// Translator used both to build the selector form and to format the display value.
        /// </summary>
        private readonly IValueTranslator mTranslator;
        internal UIDCNacLocationEditorRas(IValueTranslator translator)
        {
            // The translator is stored as given; the constructor is internal, so instances come
            // from the container registration.
            mTranslator = translator;
        }
        /// <summary>
        /// Get paint value,not supported.
        /// </summary>
        /// <param name="context"><see cref="ITypeDescriptorContext"/></param>
        /// <returns>false</returns>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // No thumbnail is painted in the grid cell.
            return false;
        }

        /// <summary>
        /// Get the edit style for this editor.
        /// </summary>
        /// <param name="context"><see cref="ITypeDescriptorContext"/></param>
        /// <returns><see cref="UITypeEditorEditStyle.Modal"/>, or <see cref="UITypeEditorEditStyle.None"/> if the context is null</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Without a context the grid has nothing to open, so the editor offers no edit button.
            if (context == null)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Edit the value.
        /// </summary>
        /// <param name="context"><see cref="ITypeDescriptorContext"/></param>
        /// <param name="provider"><see cref="IServiceProvider"/></param>
        /// <param name="value">May be null</param>
        /// <returns>new value, or the value parameter if another parameter was null.</returns>
        [RefreshProperties(RefreshProperties.All)]
        public override object EditValue(
            ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            // Any missing context, provider or instance falls back to the base editor, which
            // returns the value unchanged.
            if ((context == null) || (provider == null) || (context.Instance == null))
            {
                return base.EditValue(provider, value);
            }
            // Access the Property Browser's UserControl
            var provider1 = (IWindowsFormsEditorService)
                 provider.GetService(typeof(IWindowsFormsEditorService));

            // Without the editor service nothing is shown and the original value is returned.
            if (provider1 != null)
            {
                // The cast assumes the grid's selected object is always a PropBag; any other
                // instance type throws here.
                var propBag = (PropBag)context.Instance;
                //list of node address and edvice model combos
                var table = propBag.AdditionlData;

                // Display a UserControl to allow the user to edit
                // the Property's value.
                var model = new EntryIndex(
                      PanelModelData.GetLocationMapping(),
                      EntryIndex.EntryFilter.All);
                // The form is hosted inside the grid drop-down, so it must be non top-level and
                // borderless; disposing it after DropDownControl returns is safe because the
                // selection is read before disposal.
                using var uc = new LocationSelectorForm(
                    mTranslator,
                    propBag.DBCommand,
                    table,
                    ((PropertySpecDescriptor)context.PropertyDescriptor).GetPropId,
                    propBag.TypeMaker,
                    provider1.CloseDropDown,
                    Resources.CancelButtonText,
                    model)
                {
                    //turn off all borders and control.  
                    //re-invoke layout
                    TopLevel = false,
                    MaximizeBox = false,
                    MinimizeBox = false,
                    ControlBox = false,
                    ShowInTaskbar = false,
                    FormBorderStyle = System.Windows.Forms.FormBorderStyle.None
                };

                //dock with the property grid's drop down list control
                provider1.DropDownControl(uc);

                //set the return value to the new selection
                value = uc.GetSelectedValue();
            }
            // Either the selection from the form or the untouched input value.
            return value;
        }
        /// <summary>
        /// Convert the data to an Editor type string
        /// For example, conver node address to logical address.
        /// Must be the of the form [nodeaddress.modelname] 
        /// </summary>
        /// <param name="data">List of address devices</param>
        /// <param name="typeMaker"><see cref="TypeMaker"/></param>
        /// <returns>Short address formatted for display and edit</returns>
        public override object ToDisplayValue(System.Collections.Generic.List<object[]> data, TypeMaker typeMaker)
        {
            // Only the first row is read: column 0 is converted to an int address, columns 1 and 2
            // are passed through. An empty list throws here.
            return mTranslator.FormatBusAddressDevice(Convert.ToInt32(data[0][0]), data[0][1], data[0][2]);
        }
    }
}
