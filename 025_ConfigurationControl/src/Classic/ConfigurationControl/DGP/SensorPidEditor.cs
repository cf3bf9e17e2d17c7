using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Summary description for SensorPidEditor.
/// </summary>
internal class SensorPidEditor : UITypeEditor
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SensorPidEditor" /> class.
    /// Constructor: Initializes a new instance of the
    /// SensorPidEditor class with default settings.
    /// </summary>
    public SensorPidEditor()
    { }

    /// <summary>
    /// Returns a value that indicates whether the editor pretty-prints the
    /// specified value into its current representation.
    /// </summary>
    /// <param name="context">Format context.</param>
    /// <returns>Returns false if not supported.</returns>
    /// <exclude />
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        // If not return false the below method PaintValue will not be called.
        return false;
    }

    /// <summary>
    /// gets edit style.
    /// Returns the editor style type that the editor created with.
    /// </summary>
    /// <param name="context">provides a format context.</param>
    /// <returns>UITypeEditorEditStyle.</returns>
    public override UITypeEditorEditStyle GetEditStyle(
        ITypeDescriptorContext context)
    {
        // Without a context there is nowhere to read the bag from, so the editor offers no button
        // at all.
        return context != null
                       ? UITypeEditorEditStyle.Modal
                       : UITypeEditorEditStyle.None;
    }

    /// <summary>
    /// To display the modal sensor dialog.
    /// </summary>
    /// <param name="context">Format context.</param>
    /// <param name="provider">Service provider.</param>
    /// <param name="value">Current value.</param>
    /// <returns>Edited value.</returns>
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public override object EditValue(
        ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // The casts below need a grid context holding a PropBag; anything else falls back to the
        // base editor unchanged.
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        // The instance must be a PropBag and the descriptor a PropertySpecDescriptor, or these
        // casts throw.
        var bag = (PropBag)context.Instance;
        TTableData extraData = bag.AdditionlData;
        var spec = (PropertySpecDescriptor)context.PropertyDescriptor;
        // The dialog is keyed by the first key value of the row and by the property id taken as an
        // integer; an empty key list throws here.
        var fDGPSensor = new DGPSensor_PID(
            new Dictionary<string, int>
                {
                    { extraData.keyFieldName, (int)extraData.keyValuesList[0] },
                    { extraData.selectedFieldName, Convert.ToInt32(spec.GetPropId) }
                },
            "센서 온도 표시",
            bag.DBCommand,
            bag.TypeMaker);

        // Cancel or close keeps the value the grid already had.
        if (fDGPSensor.ShowDialog() == DialogResult.OK)
        {
            value = fDGPSensor.ResultText;
        }

        return value;
    }
}
