/*
 * A modal property-grid editor that opens a page-settings dialog for the edited row and property.
 * Once the dialog closes, it returns a description reloaded from the database as the new display
 * value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class ResetValueEditor : UITypeEditorDisplay {

    private readonly IUdFailureLog FailureLog;

    internal ResetValueEditor(IUdFailureLog failureLog) {
        FailureLog = failureLog;
    }


    public override bool GetPaintValueSupported(ITypeDescriptorContext context) { return false; }


    public override System.Drawing.Design.UITypeEditorEditStyle
    GetEditStyle(ITypeDescriptorContext context) {
        if (context is null)
            return System.Drawing.Design.UITypeEditorEditStyle.None;
        return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }


    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
        // Without a grid context, provider or edited instance, editing falls back to the base
        // editor.
        if (context is null || provider is null || context.Instance is null)
            return base.EditValue(provider, value);
        var bag = (PropBag)context.Instance;
        var extraData = bag.AdditionlData;
        PropertySpecDescriptor pg = (PropertySpecDescriptor)context.PropertyDescriptor;
        // Element 0 of the bag's key list is the row key and must be a boxed int.
        int rowID = (int)extraData.keyValuesList[0];
        int propID = Convert.ToInt32(pg.GetPropId);
        //Present them to the user
        using (var dialog = new PageSettingsDialog(FailureLog, bag.PanelID, rowID, propID, bag.DBCommand, bag.TypeEditor)) {

            // The grids are bound before ShowDialog so the dialog opens already filled.
            dialog.BindGrids();
            //Run the configuration dialog box
            dialog.ShowDialog();
            // Reloaded however the dialog was closed, since its result is not inspected.
            value = PageSettingsDialog.LoadDescription(bag.DBCommand, rowID, propID);
        }
        //dynamically update the display value
        return value;
    }
}
