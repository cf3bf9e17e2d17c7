using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Classic.ConfigurationControl.Classic.Editor;
using Classic.ConfigurationControl.DGP;
using Classic.Config;
using ZalvaRel.Configuration;
using System.Data;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Summary description for MacroLogicFormEditor.
/// </summary>
internal class MacroLogicFormEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="MacroLogicFormEditor" /> class.
    /// MacroLogicFormEditor constructor.
    /// </summary>
    public MacroLogicFormEditor()
    {
    }

    /// <summary>
    /// Returns a value that indicates whether the editor pretty-prints the
    /// specified value into its current representation.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>
    /// Returns false if not supported.
    /// </returns>
    /// <exclude />
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Returns the editor style type that the editor created with.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>
    /// UITypeEditorEditStyle.
    /// </returns>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return context != null ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
    }

    /// <summary>
    /// Edits the value.
    /// Set Input Protection Logic.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="provider">The provider.</param>
    /// <param name="value">The value.</param>
    /// <returns>
    /// The value.
    /// </returns>
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        System.Windows.Forms.Design.IWindowsFormsEditorService es = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));

        var bag = (PropBag)context.Instance;
        TTableData extraData = bag.AdditionlData;
        var spec = (PropertySpecDescriptor)context.PropertyDescriptor;
        // Without the editor service nothing is loaded or saved.
        if (es != null)
        {
            var editor = new BaseMacroLogicEditor(bag.DBCommand, bag.TypeMaker, (int)extraData.keyValuesList[0], bag.PanelID);
            {
                editor.TopLevel = false;
                editor.MaximizeBox = false;
                editor.MinimizeBox = false;
                editor.ControlBox = false;
                editor.ShowInTaskbar = false;
                editor.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            }

            // Data must be loaded before the drop-down opens and saved after it closes; the editor
            // writes to the database itself.
            editor.LoadData();

            es.DropDownControl(editor);

            editor.SaveData();
        }

        // The grid value is returned unchanged because the changes are already stored by SaveData.
        return value;
    }

    /// <summary>
    /// Gets modifies the input point.
    /// To Get Input Point String.
    /// </summary>
    /// <param name="value">
    /// The Row data of Each Panel.
    /// </param>
    /// <param name="typeMaker">
    /// Type Maker.
    /// </param>
    /// <returns>
    /// Modified Input Point String.
    /// </returns>
    public override object ToDisplayValue(List<object[]> value, TypeMaker typeMaker)
    {
        // The row holds eighteen fields: four macro groups of four (the last group uses only
        // three), then three for the time delay.
        Type pccNeighborhoodMacroList = typeMaker.GetDefType("PccNeighborhoodMacroList");
        var format = StringTable.ni(-593030559);
        var parameter = value[0];
        var names = Enum.GetValues(pccNeighborhoodMacroList);

        // Each group is macro name, its parameter, normal or disabled, and a neighbourhood flag
        // where 0 picks the other label.
        var stMacro0 = string.Format(
            format,
            names.GetValue((int)parameter[0]),
            parameter[1],
            (bool)parameter[2] ? CultureResources.GetString("TXT_NORMAL") : CultureResources.GetString("TXT_DISABLE"),
            ((int)parameter[3] == 0) ? CultureResources.GetString(StringTable.ni(-593030263)) : CultureResources.GetString("TXT_NEIGHBORHOOD"));

        var stMacro1 = string.Format(
            format,
            names.GetValue((int)parameter[4]),
            parameter[5],
            (bool)parameter[6] ? CultureResources.GetString("TXT_NORMAL") : CultureResources.GetString("TXT_DISABLE"),
            ((int)parameter[7] == 0) ? CultureResources.GetString(StringTable.ni(-593030263)) : CultureResources.GetString("TXT_NEIGHBORHOOD"));

        var stMacro2 = string.Format(
            format,
            names.GetValue((int)parameter[8]),
            parameter[9],
            (bool)parameter[10] ? CultureResources.GetString("TXT_NORMAL") : CultureResources.GetString("TXT_DISABLE"),
            ((int)parameter[11] == 0) ? CultureResources.GetString(StringTable.ni(-593030263)) : CultureResources.GetString("TXT_NEIGHBORHOOD"));

        // The fourth group has no neighbourhood field, so that slot is left empty.
        var stMacro3 = string.Format(
            format,
            names.GetValue((int)parameter[12]),
            parameter[13],
            (bool)parameter[14] ? CultureResources.GetString("TXT_NORMAL") : CultureResources.GetString("TXT_DISABLE"),
            string.Empty);

        // The time delay part reads its fields from indices 15 to 17.
        var stTimeDelay = string.Format(
            StringTable.ni(-593035114) + CultureResources.GetString("TXT_TIME_DELAY") + StringTable.ni(-593030171),
            names.GetValue((int)parameter[15]),
            parameter[16],
            ((bool)parameter[17] ? CultureResources.GetString("TXT_NORMAL") : CultureResources.GetString("TXT_DISABLE")));

        // The parts are simply joined; any separators must come from the format strings.
        return stMacro0 + stMacro1 + stMacro2 + stMacro3 + stTimeDelay;
    }
}
