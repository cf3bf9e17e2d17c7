using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Modal editor that opens the sensor and fob picker dialog.
/// </summary>
internal sealed class FormValueEditor : UITypeEditorDisplay
{
   readonly IUdFailureLog Log;

   /// <summary>
   /// Initializes an instance of the <see cref="FormValueEditor"/> class.
   /// </summary>
   /// <param name="Log">The log file.</param>
   internal FormValueEditor(IUdFailureLog Log)
   {
      this.Log = Log;
   }

   // The Properties panel decides if it needs to call GetPaintValue based on this value.
   public override bool GetPaintValueSupported(ITypeDescriptorContext context)
   {
      return false;
   }

   // The Properties panel decides if it needs to provide a "..." control to click on.
   public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
   {
      if (context == null)
         return UITypeEditorEditStyle.None;
      return UITypeEditorEditStyle.Modal;
   }

   /// <inheritdoc />
   [RefreshProperties(RefreshProperties.All)]
   public override object EditValue(ITypeDescriptorContext context, IServiceProvider svcProvider, object uriVal)
   {
      // Without a context, provider or instance the base editor is used.
      if (context == null || svcProvider == null || context.Instance == null)
         return base.EditValue(svcProvider, uriVal);

      PropBag propBag = (PropBag)context.Instance;
      PropertySpecDescriptor ps = (PropertySpecDescriptor)context.PropertyDescriptor;
      Dictionary<string, int> ktList = new();
      TTableData td = propBag.AdditionlData;

      // Dictionary.Add throws ArgumentException if the key field name and the selected field name
      // are the same.
      ktList.Add(td.keyFieldName, (int)td.keyValuesList[0]);
      ktList.Add(td.selectedFieldName, Convert.ToInt32(ps.GetPropId));

      // The picker is not disposed here.
      DgpSensorFobPicker dlg = new(Log, ktList, "BatchNotification", propBag.DBCommand, propBag.TypeMaker, propBag.mOnServiceFun);

      dlg.StartPosition = FormStartPosition.CenterParent;
      dlg.ShowDialog();

      // The incoming value is always returned unchanged; any changes are expected to reach the
      // grid through the service callback handed to the picker.
      return uriVal;
   }
}
