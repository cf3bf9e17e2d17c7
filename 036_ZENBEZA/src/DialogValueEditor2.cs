/*
 * Property grid editor that opens a modal time frame dialog for the row and property being edited,
 * then returns the name looked up afterwards instead of the value passed in. The row key comes
 * from the first key value of the property bag's additional data, and the property ID comes from
 * the descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Modal editor that opens the time frame editor dialog.
/// </summary>
internal sealed class DialogValueEditor2 : UITypeEditorDisplay
{
   private readonly IUdFailureLog Log;

   internal DialogValueEditor2(IUdFailureLog Log) => this.Log = Log;

   /// <inheritdoc />
   public override bool GetPaintValueSupported(ITypeDescriptorContext context)
   {
      return false;
   }

   /// <inheritdoc />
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
      // Without a context, service provider or instance there is no property bag to read, so the
      // base editor handles the value.
      if (context == null || svcProvider == null || context.Instance == null)
         return base.EditValue(svcProvider, uriVal);

      PropBag propBag = (PropBag)context.Instance;

      TTableData td = propBag.AdditionlData;
      PropertySpecDescriptor ps = (PropertySpecDescriptor)context.PropertyDescriptor;

      int keyTableIndex = (int)td.keyValuesList[0];
      int propId = Convert.ToInt32(ps.GetPropId);

      using var dlg = new TimeFrameEditorDialog(Log, propBag.PanelID, keyTableIndex, propId, propBag.DBCommand, propBag.TypeEditor);
      dlg.SelectProperty("Edit", "Batch Setting");
      // The dialog result is not checked, so the value is looked up again however the dialog
      // closes, including on cancel.
      dlg.ShowDialog();

      uriVal = TimeFrameEditorDialog.LookupCachedName(
          propBag.DBCommand,
          keyTableIndex,
          propId,
          dlg.GetTypeMaker(),
          new Dictionary<int, string>());

      return uriVal;
   }
}
