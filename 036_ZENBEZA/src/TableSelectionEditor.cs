/*
 * Property-grid editor that, for a PropBag-backed property, opens a modal HexValueForm filtered by
 * the bag's key field and the property's id. GetEditStyle offers the dialog only when a context
 * exists, and EditValue falls back to the base editor without one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class TableSelectionEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog FailureLog;

    internal TableSelectionEditor(IUdFailureLog failureLog)
    {
        FailureLog = failureLog;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Pokazuje jaki styl ma ten edytor pokazywać się. 
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // Without a context there is no PropBag to read, so no edit button is offered.
        return context != null ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        // These casts assume the grid is showing a PropBag with PropertySpecDescriptor
        // descriptors; other types throw InvalidCastException.
        PropBag _PropBag = (PropBag)context.Instance;
        PropertySpecDescriptor _PropertySpecDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
        Dictionary<string, int> _where_condition = new Dictionary<string, int>();
        TTableData _DataFrom2000 = _PropBag.AdditionlData;
        // Only the first key value is used as the filter.
        _where_condition.Add(_DataFrom2000.keyFieldName, (int)_DataFrom2000.keyValuesList[0]);
        _where_condition.Add(_DataFrom2000.selectedFieldName, Convert.ToInt32(_PropertySpecDescriptor.GetPropId));

        HexValueForm _editor = new HexValueForm(FailureLog, _where_condition, "[SP_GetProhibitionsOptions]", _PropBag.DBCommand, _PropBag.TypeMaker, _PropBag.mOnServiceFun);
        _editor.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        _editor.ShowDialog();
        // The incoming value is returned unchanged; RefreshProperties.All makes the grid reread
        // every property after the dialog closes.
        return value;
    }
}
