using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using ZalvaRel.Configuration;

/// <summary>
/// Modal editor that opens the settings form.
/// </summary>
internal sealed class SelectionValueEditor : UITypeEditorDisplay
{
   /// <summary>
   /// Initializes an instance of the <see cref="SelectionValueEditor"/> class.
   /// </summary>
   public SelectionValueEditor()
   {
   }

   // The Properties panel decides if it needs to call GetPaintValue based on this value.
   /// <inheritdoc />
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
      if (context == null || svcProvider == null || context.Instance == null)
         return base.EditValue(svcProvider, uriVal);

      PropBag propBag = (PropBag)context.Instance;
      TTableData td = propBag.AdditionlData;
      int keyTableIndex, propId;
      PropertySpecDescriptor ps = (PropertySpecDescriptor)context.PropertyDescriptor;

      keyTableIndex = (int)td.keyValuesList[0];
      propId = Convert.ToInt32(ps.GetPropId);

      // The dialog gets the connection from the DB command rather than the command itself.
      using (SettingsForm dlg = new(keyTableIndex, propId, propBag.DBCommand.Connection, propBag.TypeMaker))
      {
         DialogResult ret = dlg.ShowDialog();

         switch (ret)
         {
            // Both OK and Ignore fire the service callback; Cancel and every other result skip it.
            case DialogResult.OK:
            case DialogResult.Ignore:
               propBag.mOnServiceFun();
               break;
         }
      }

      // The description is read again after the dialog closes, whatever result it returned.
      return SettingsForm.GetCachedDescription(propBag.DBCommand, keyTableIndex, propId, propBag.TypeMaker, new Dictionary<int, string>());
   }
}
