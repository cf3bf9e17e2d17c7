using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Classic.ConfigurationControl.Classic.Editor;
using Classic.Utilities.Common;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Summary description for BaseWordEditor.
/// </summary>
internal class BaseWordEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Windows forms editor service.
    /// </summary>
    private System.Windows.Forms.Design.IWindowsFormsEditorService mES = null;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="BaseWordEditor"/> class.
    /// Constructor: Initializes a new instance of the
    /// BaseWordEditor class with default settings.
    /// </summary>
    public BaseWordEditor()
    {
    }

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
    /// Returns the editor style type that the editor created with.
    /// </summary>
    /// <param name="context">Format context.</param>
    /// <returns>UITypeEditorEditStyle.</returns>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // The editor is only offered inside a property grid context.
        return context != null ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
    }

    /// <summary>
    /// To display the BaseWord key selection editor.
    /// </summary>
    /// <param name="context">Format context.</param>
    /// <param name="provider">Service provider.</param>
    /// <param name="value">Value of BaseWord key.</param>
    /// <returns>Selected key.</returns>
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        // Without the editor service the drop-down cannot be shown and the value comes back
        // unchanged.
        this.mES = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));

        BaseWordSingleEditor editor;
        var bag = (PropBag)context.Instance;
        TTableData extraData = bag.AdditionlData;
        var spec = (PropertySpecDescriptor)context.PropertyDescriptor;

        if (this.mES != null)
        {
            // Panel의 OEM 코드를 얻어서
            var query = string.Format("Select OEM from Panel Where (PanelID = {0})", bag.PanelID);
            var sysCodes = DBMgr.GetSingleValuesArray(bag.DBCommand, query);

            // OEM에 맞는 단어집을 얻는다.
            var fBaseWords = new BaseWordSelector().GetBaseWords(sysCodes[0].ToString().Trim());

            // DB에서 파일을 새로 고친다.
            fBaseWords.LoadDataFromDatabase(bag.DBCommand, bag.PanelID);

            editor = new BaseWordSingleEditor(
                fBaseWords,
                this.mES);
            {
                // The form has to be turned into a borderless child control before it can be
                // hosted in the grid drop-down.
                editor.TopLevel = false;
                editor.MaximizeBox = false;
                editor.MinimizeBox = false;
                editor.ControlBox = false;
                editor.ShowInTaskbar = false;
                editor.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            }

            // This blocks until the drop-down closes.
            this.mES.DropDownControl(editor);

            var baseWordKey = editor.SelectedWord;

            // A key of -1 means nothing was chosen, and the database is left unchanged.
            if (baseWordKey != -1)
            {
                // 현재 DataBase내의 데이터를 수정한다.
                var result = string.Format("UPDATE {0} SET {1}={2} WHERE {3} = {4}", extraData.tableName, spec.GetPropId, baseWordKey, extraData.keyFieldName, extraData.keyValuesList[0]);
                // The database row is written at once, before the grid commits the returned value.
                DBMgr.ModifyData(bag.DBCommand, result);

                value = editor.ResultString;
            }
        }

        return value;
    }

    /// <summary>
    /// Gets modifies the base word.
    /// Gets the modified base word.
    /// </summary>
    /// <param name="value">
    /// The Row data of Each Panel.
    /// </param>
    /// <param name="typeMaker">
    /// Type Maker.
    /// </param>
    /// <returns>
    /// Modified base word.
    /// </returns>
    public override object ToDisplayValue(List<object[]> value, TypeMaker typeMaker)
    {
        try
        {
            // The display text is "first (second)" from the first row; a missing row or column
            // gives empty text.
            return string.Format("{0} ({1})", value[0][0].ToString(), value[0][1].ToString());
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
