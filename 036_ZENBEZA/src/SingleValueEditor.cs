/*
 * A modal property-grid editor that opens a single-select dialog for the edited row and property.
 * After the dialog closes, it returns the enum name looked up from the database as the new value.
 * ToDisplayValue picks the cell that the grid shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class SingleValueEditor : UITypeEditorDisplay {

    private readonly IUdFailureLog FailureLog;

    internal SingleValueEditor(IUdFailureLog failureLog) {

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
        if (context is null || provider is null || context.Instance is null)
            return base.EditValue(provider, value);
        var bag = (PropBag)context.Instance;
        var extraData = bag.AdditionlData;
        PropertySpecDescriptor pg = (PropertySpecDescriptor)context.PropertyDescriptor;

        //Fetch the data to be presented to the user
        int rowID = (int)extraData.keyValuesList[0];
        // Element 0 of the bag's key list is the row key; the property ID comes from the grid's
        // descriptor.
        int propID = Convert.ToInt32(pg.GetPropId);

        //Present them to the user
        using (var dialog = new SingleSelectDialog(FailureLog, bag.PanelID, rowID, propID, bag.DBCommand, bag.TypeEditor)) {
            dialog.SelectProperty(StringTable.GetString2(908897393), StringTable.GetString2(908910756));
            //Run the configuration dialog box
            dialog.ShowDialog();
            // Looked up again after the dialog closes, whatever its result, so the grid shows what
            // is now stored.
            var values = SingleSelectDialog.LookupEnumName(bag.DBCommand, rowID, propID, new Dictionary<int, string>());
            value = values;
        }
        //dynamically update the display value
        return value;
    }


    /// <summary>
    /// Returns column 1 of the first row; an empty list or a row with fewer than two cells throws.
    /// </summary>
    public override object ToDisplayValue(List<object[]> values, TypeMaker typeMaker) {
        return values[0][1];
    }
}
