/*
 * Property grid editor that opens a modal dialog for a panel property instead of editing the value
 * in place. The panel id comes from the first key value of the bag's table data, and the property
 * id comes from the descriptor.
 */
using System.Drawing.Design;
using System.ComponentModel;
using System;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.ConfigurationControl.Helpers;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;
using System.Windows.Forms;

internal sealed class PropertyDialogEditor : UITypeEditorDisplay
{
    public override Boolean GetPaintValueSupported(ITypeDescriptorContext _context)
    {
        return false;
    }

    /// <summary>
    /// Without a context the grid shows no edit button.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext _context)
    {
        if (_context == null)
        {
            return UITypeEditorEditStyle.None;
        }

        return UITypeEditorEditStyle.Modal;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override Object EditValue(ITypeDescriptorContext _context, IServiceProvider _serviceProvider, Object _value)
    {
        // A missing context, provider or instance falls back to the base editor.
        if (_context == null || _serviceProvider == null || _context.Instance == null)
        {
            return base.EditValue(_serviceProvider, _value);
        }

        // The instance and descriptor must be a PropBag and a PropertySpecDescriptor, or the casts
        // throw.
        PropBag pBag = (PropBag)_context.Instance;
        TTableData _additionlData = pBag.AdditionlData;

        PropertySpecDescriptor pSpec = (PropertySpecDescriptor)_context.PropertyDescriptor;

        int _nPanelId = (Int32)_additionlData.keyValuesList[0];
        int propId = Convert.ToInt32(pSpec.GetPropId);

        using (var _dialog = new PropertyEditDialog(_nPanelId, propId, pBag.DBCommand.Connection, pBag.TypeMaker))
        {
            #region Switch
            // OK and Ignore both run the bag's mOnServiceFun callback; other results do nothing.
            switch (_dialog.ShowDialog())
            {
                case DialogResult.OK:
                case DialogResult.Ignore:
                    pBag.mOnServiceFun();
                    break;
            }
            #endregion
        }

        // The original value is returned whatever the dialog result.
        return _value;
    }

}
