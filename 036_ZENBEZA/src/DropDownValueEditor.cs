using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;

/// <summary>
/// Drop-down editor that shows the report form in place of the property value.
/// </summary>
internal sealed class DropDownValueEditor : UITypeEditorDisplay
{
   private IWindowsFormsEditorService editorService;

   /// <summary>
   /// Initializes an instance of the <see cref="DropDownValueEditor"/> class.
   /// </summary>
   public DropDownValueEditor()
   {
   }

   // The Properties panel decides if it needs to call GetPaintValue based on this value.
   public override bool GetPaintValueSupported(ITypeDescriptorContext context)
   {
      return false;
   }

   // The Properties panel decides if it needs to provide a "..." control to click on.
   public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
   {
      if (context != null)
         return UITypeEditorEditStyle.Modal;

      return UITypeEditorEditStyle.None;
   }

   /// <inheritdoc />
   [RefreshProperties(RefreshProperties.All)]
   public override object EditValue(ITypeDescriptorContext context, IServiceProvider svcProvider, object uriVal)
   {
      // Without a context, a service provider or an instance to edit, the base editor handles the
      // value, so nothing below runs.
      if (context == null || svcProvider == null || context.Instance == null)
         return base.EditValue(svcProvider, uriVal);

      // The service can be null; in that case no drop-down is shown and the incoming value is
      // returned unchanged.
      editorService = (IWindowsFormsEditorService)svcProvider.GetService(typeof(IWindowsFormsEditorService));

      // The casts assume the grid was bound to a PropBag and a PropertySpecDescriptor; any other
      // type throws InvalidCastException here.
      PropBag propBag = (PropBag)context.Instance;
      TTableData td = propBag.AdditionlData;
      PropertySpecDescriptor ps = (PropertySpecDescriptor)context.PropertyDescriptor;
      TypeMaker typeMkr = propBag.TypeMaker;
      int panelId = propBag.PanelID;
      // The prop id string carries a fixed text part that is removed before the rest is parsed as
      // an integer.
      int propId = ParsePropId(ps.GetPropId);

      if (editorService != null)
      {
         // The first key value must be a boxed int, since the unboxing cast throws for any other
         // type. CloseDropDown is passed so the form can close the drop-down itself.
         ReportForm dlg = new(propBag.DBCommand, td, propId, (int)td.keyValuesList[0], panelId, typeMkr, editorService.CloseDropDown);
         // Once the in-place control is depicted that a ctrl can be used. Fixes the 'black line' around the in-place edit control.
         dlg.TopLevel = false;
         dlg.MaximizeBox = false;
         dlg.MinimizeBox = false;
         dlg.ControlBox = false;
         dlg.ShowInTaskbar = false;
         dlg.FormBorderStyle = FormBorderStyle.None;
         editorService.DropDownControl(dlg);
         // The value returned is whatever the form saved, read after DropDownControl returns, so
         // the grid shows the new value.
         uriVal = dlg.LoadSavedValue();
      }

      return uriVal;
   }

   // get the desplay value from PropValue
   public override object ToDisplayValue(List<object[]> objList, TypeMaker typeMaker)
   {
      return ReportForm.FirstColumnOrEmpty(objList, typeMaker);
   }

   private int ParsePropId(string propIdStr)
   {
      // Convert.ToInt32 throws FormatException if anything besides digits remains after the
      // replacement.
      return Convert.ToInt32(propIdStr.Replace(StringTable.GetString2(908897299), string.Empty));
   }
}
