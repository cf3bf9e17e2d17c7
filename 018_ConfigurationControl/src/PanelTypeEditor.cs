/*
 * Edits a macro condition behind a grid property. The editor looks up the owner the macro is
 * assigned to and shows a modal condition form. It then returns the macro text reread from the
 * database. Display text for a single macro row comes from MacroConditionForm's formatter, using
 * the same item infos and translator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SYTELOR.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
internal sealed class PanelTypeEditor : UITypeEditorDisplay {
    private readonly IValueTranslator valueTranslator;
    private readonly IMacroItemInfos macroItemInfos;
    internal PanelTypeEditor(IValueTranslator translator, IMacroItemInfos itemInfos) {
        valueTranslator = translator;
        macroItemInfos = itemInfos;
    }
    public override bool GetPaintValueSupported(ITypeDescriptorContext context) {
        return false;
    }
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
        if (context == null) {
            return UITypeEditorEditStyle.None;
        }
        return UITypeEditorEditStyle.Modal;
    }
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
        // Without a grid context, a service provider or a selected object, base handling takes
        // over.
        if (context == null || provider == null || context.Instance == null) {
            return base.EditValue(provider, value);
        }
        // With no Windows Forms editor service, the value comes back unchanged and no dialog
        // opens.
        if (((IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService))) == null) {
            return value;
        }
        PropBag bag = (PropBag)context.Instance;
        int macroOwnerId;
        MacroConditionForm form;
        TTableData tableData = bag.AdditionlData;
        _ = (PropertySpecDescriptor)context.PropertyDescriptor;
        // The first key value of the row is the macro ID whose owner is looked up.
        macroOwnerId = GetMacroAssignedTo(bag.DBCommand.Connection, Convert.ToInt32(tableData.keyValuesList[0]));
        form = new MacroConditionForm(bag.PanelID, macroOwnerId, macroItemInfos, bag.DBCommand.Connection, bag.TypeMaker);
        try {
            switch (form.ShowDialog()) {
            case DialogResult.OK:
            case DialogResult.Ignore:
                // OK and Ignore both run the bag's service callback and other results skip it, but
                // the macro text is reread below whatever the result.
                Action onService = bag.mOnServiceFun;
                if (onService != null) {
                    onService.Invoke();
                }
                break;
            }
        } finally {
            form.Dispose();
        }
        return MacroConditionForm.LoadMacroText(bag.DBCommand, bag.PanelID, macroOwnerId, bag.TypeMaker, macroItemInfos, valueTranslator);
    }
    private static int GetMacroAssignedTo(IDbConnection connection, int macroId) {
        using (IDbCommand command = connection.CreateCommand()) {
            command.CommandText = "SELECT [MacroAssignedTo] FROM [Macros] WHERE [MacroID]=@MacroID";
            // ExecuteScalar returns null when no macro matches, and Convert.ToInt32 turns that
            // into 0.
            command.AddParameter("@MacroID", DbType.Int32).Value = macroId;
            return Convert.ToInt32(command.ExecuteScalar());
        }
    }
    public override object ToDisplayValue(List<object[]> rows, TypeMaker maker) {
        // Zero rows, or more than one row, display as empty text.
        if (rows.Count != 1) {
            return string.Empty;
        }
        return MacroConditionForm.FormatMacroRow(maker, macroItemInfos, valueTranslator, rows[0]).Value;
    }
}
