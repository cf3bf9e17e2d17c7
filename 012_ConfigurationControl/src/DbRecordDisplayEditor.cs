/*
 * Lets a property grid pick up to two device records for a property held in a PropBag. EditValue
 * loads the panel's function bindings through the bag's command and shows them in a pair selection
 * dialog seeded from the current value. It returns a new collection of the chosen records.
 * ToDisplayValue turns raw database rows into the same collection type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class DbRecordDisplayEditor : UITypeEditorDisplay {
    #region Methods.

    public override bool GetPaintValueSupported(ITypeDescriptorContext context) {
        return false;
    }

    /// <summary>
    /// A modal style makes the grid offer a button that opens EditValue; without a context no
    /// editor is offered.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
        if (context == null)
            return UITypeEditorEditStyle.None;
        return UITypeEditorEditStyle.Modal;
    }
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
        if (context == null || provider == null || context.Instance == null) {
            return base.EditValue(provider, value);
        }

        var props = (PropBag)context.Instance;
        var additionalData = props.AdditionlData;
        var propertyDescription = (PropertySpecDescriptor)context.PropertyDescriptor;

        //Read all the records available
        var tagsAvailable = GetDeviceEntries(props.DBCommand, props.PanelID).ToDictionary(obj => obj.GetRevision());

        // Entries are keyed by revision, and ToDictionary throws if two share one. With no entries
        // the dialog is skipped and the value is returned unchanged.
        if (tagsAvailable.Count <= 0) return value;

        var selectedItems = value as DeviceDataCollection;

        using (var editor = new PairSelectionDialog(tagsAvailable)) {
            // Only the first two items of the current collection preselect the dialog, by their
            // Index.
            if (selectedItems != null) {
                if (selectedItems.Count >= 1) {
                    editor.SetFirstId(selectedItems[0].Index);
                }

                if (selectedItems.Count >= 2) {
                    editor.SetSecondId(selectedItems[1].Index);
                }
            }
            // On OK the value is replaced even if neither id is chosen, which gives an empty
            // collection. On cancel the original value is returned.
            if (editor.ShowDialog() == DialogResult.OK) {
                var retDevices = new DeviceDataCollection();

                if (editor.GetFirstId().HasValue) {
                    var sfunction = tagsAvailable[editor.GetFirstId().Value];
                    retDevices.Add(new UIDeviceData(sfunction.GetRevision(), sfunction.GetId(), sfunction.GetName()));
                }
                if (editor.GetSecondId().HasValue) {
                    var sfunction = tagsAvailable[editor.GetSecondId().Value];
                    retDevices.Add(new UIDeviceData(sfunction.GetRevision(), sfunction.GetId(), sfunction.GetName()));
                }

                value = retDevices;

            }
        }

        return value;
    }
    private IEnumerable<ValidityPeriod> GetDeviceEntries(IDbCommand command, int panelId) {
        return FunctionRepository.LoadFunctionEntries(command, panelId).Select(f => f.GetBinding()).ToList();
    }
    public override object ToDisplayValue(List<object[]> value, TypeMaker displayValueShowType) {

        var ret = new DeviceDataCollection();

        for (int i = 0; i < value.Count; i++) {
            // Reading stops at the first row whose column 0 is DBNull. Column 1 fills the first
            // constructor slot and column 0 the second, so a row [5, 2, "A"] becomes
            // UIDeviceData(2, 5, "A").
            if (value[i][0] is DBNull)
                break;

            ret.Add(new UIDeviceData(Convert.ToInt32(value[i][1]), Convert.ToInt32(value[i][0]), value[i][2].ToString()));
        }

        return ret;
    }

    #endregion
}
