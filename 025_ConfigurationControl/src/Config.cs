/*
 * Supplies table-definition defaults and two property-grid editors. StandardTableDefinition and
 * GroupTableDefinition override ApplyDefaults to fill fields inherited from AlarmKeyEditor. Both
 * editors take the grid's target object as a PropBag and read its AdditionlData as TTableData for
 * the table name, key field and first key value. They read the property's spec for the column
 * prefix (Id) and the column count (MaxValue). CheckedListUiEditor round-trips a row of on/off
 * columns through CheckedListHelper, while DoorFloorGroupUiEditor opens a DoorFloorGroupEditor
 * dialog and formats rows for display.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using ZalvaRel.Configuration;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using CultureResources = Classic.Config.CultureResources;

sealed internal class StandardTableDefinition : AlarmKeyEditor
{
	public StandardTableDefinition():base()
	{
	}

	/// <summary>
	/// Neither parameter is read; every value set here is fixed or comes from the localized
	/// resources.
	/// </summary>
	protected override void ApplyDefaults(TTableData param, IDbCommand SqlCmd)
	{
		m_FieldMonBoundary = 255;
		m_MonBoundary = 1;
		m_FieldNumber = 16;
		m_BCategory = CultureResources.GetString("Label_Bank") + "Label_Info";
		m_BName = CultureResources.GetString("Label_Bank_Specification");
		m_IsBankInfo = false;
	}
}

sealed internal class GroupTableDefinition : AlarmKeyEditor
{
	public GroupTableDefinition():base()
	{
	}

	/// <summary>
	/// Only the field count, the labels and the bank-info flag are set here, so m_FieldMonBoundary
	/// and m_MonBoundary keep whatever the base class holds.
	/// </summary>
	protected override void ApplyDefaults(TTableData param, IDbCommand SqlCmd)
	{
        m_FieldNumber = 255;

		m_BCategory = CultureResources.GetString("Label_Bank") + "Label_Info";
		m_BName = CultureResources.GetString("Label_Bank_Specification");
		m_IsBankInfo = true;
	}
}

sealed internal class CheckedListUiEditor : UITypeEditor
{
	public CheckedListUiEditor()
	{
	}

	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	/// <summary>
	/// Without a context there is no PropBag to edit, so the grid offers no edit button.
	/// </summary>
	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		if (context == null)
			return UITypeEditorEditStyle.None;

		return UITypeEditorEditStyle.Modal;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		// If any piece is missing, the call falls back to the base editor, which hands the value
		// back unchanged.
		if (context == null || provider == null || context.Instance == null)
		{
			return base.EditValue(provider, value);
		}

		IWindowsFormsEditorService svc = (IWindowsFormsEditorService)
			provider.GetService(typeof(IWindowsFormsEditorService));

		PropBag propBag = (PropBag)context.Instance;
		TTableData data = (TTableData)propBag.AdditionlData;
		PropertySpecDescriptor descriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
		// If the editor service is unavailable, nothing is loaded or saved and the incoming value
		// is returned.
		if (svc != null)
		{
			CheckedListBox listBox = new CheckedListBox();
			CheckedListHelper.LoadCheckedItems(listBox, propBag.DBCommand, descriptor.pSpec.Id, data.tableName, data.keyFieldName,
				int.Parse(descriptor.pSpec.MaxValue), (int)data.keyValuesList[0]);
			// DropDownControl blocks until the list closes, so SaveCheckedItems runs on the user's
			// final choices. The value returned is then re-read from the database, for example "[1
			// 3 ]".
			svc.DropDownControl(listBox);
			CheckedListHelper.SaveCheckedItems(listBox, propBag.DBCommand, descriptor.pSpec.Id, data.tableName, data.keyFieldName,
				int.Parse(descriptor.pSpec.MaxValue), (int)data.keyValuesList[0]);

			value = CheckedListHelper.ReadCheckedSummary(propBag.DBCommand, descriptor.pSpec.Id, 
				data.tableName, data.keyFieldName, int.Parse(descriptor.pSpec.MaxValue), (int)data.keyValuesList[0]);
		}

		return value;
	}

	/// <summary>
	/// Each row becomes one bracketed group of one-based positions that hold 1, and cells that do
	/// not parse count as 0. Example: rows ("1","","1") and ("0","1") give "[1 3 ][2 ]".
	/// </summary>
	public object FormatCheckedItems(List<object[]> data, TypeMaker converter)
	{
		System.Text.StringBuilder  sb = new System.Text.StringBuilder();
		foreach (object[] vs in data)
		{
			sb.Append("[");
			for (int index = 0; index < vs.Length; index++)
			{
				int portIndex = 0;
				try
				{
					portIndex = int.Parse(vs[index].ToString());
				}
				catch{}
				if (portIndex == 1)
				{
					sb.Append((index + 1).ToString());
					sb.Append(' ');
				}
			}
			sb.Append("]");
		}

		return sb.ToString();
	}
}

sealed internal class DoorFloorGroupUiEditor : ZalvaRel.Configuration.UITypeEditorDisplay
{
    public DoorFloorGroupUiEditor()
    {
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
            return UITypeEditorEditStyle.None;

        return UITypeEditorEditStyle.Modal;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Uses the same fallback as the checked-list editor when the context, provider or instance
        // is missing.
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        IWindowsFormsEditorService svc = (IWindowsFormsEditorService)
            provider.GetService(typeof(IWindowsFormsEditorService));

        PropBag propBag = (PropBag)context.Instance;
        TTableData data = (TTableData)propBag.AdditionlData;
        PropertySpecDescriptor descriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
        Classic.ConfigurationControl.Classic.Editor.DoorFloorGroupEditor doorFloorGroupEditor = 
            new Classic.ConfigurationControl.Classic.Editor.DoorFloorGroupEditor(
                propBag.DBCommand, propBag.TypeMaker, (int)(data.keyValuesList[0]), propBag.PanelID, true);
        // Only an OK result changes the value, to the literal text "TBD"; any other result returns
        // the incoming value.
        if (doorFloorGroupEditor.ShowDialog() == DialogResult.OK)
        {
            value = "TBD";
        }
        return value;
    }

    /// <summary>
    /// Each row needs at least four cells, and each cell is trimmed. Example: row (5, " A ", "3",
    /// "x") renders as [5:A:3:name] when predefines holds a name for 3, and as [5:A:3:x] when it
    /// does not.
    /// </summary>
    public override object ToDisplayValue(List<object[]> data, TypeMaker converter)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        Dictionary<int, string> predefines = Classic.ConfigurationControl.Classic.Editor.DoorFloorGroupEditor.InitPredefined();
        foreach (object[] vs in data)
        {
            sb.Append('[');
            sb.Append(vs[0].ToString().Trim());
            sb.Append(':');
            sb.Append(vs[1].ToString().Trim());
            sb.Append(':');
            sb.Append(vs[2].ToString().Trim());
            sb.Append(':');
            sb.Append(ShowPredefined(vs[2].ToString().Trim(), vs[3].ToString().Trim(), predefines));
            sb.Append(']');
        }

        return sb.ToString();
    }

    /// <summary>
    /// The third cell selects a predefined name only when it parses as an int present in the table;
    /// otherwise the row's own fourth cell is shown.
    /// </summary>
    private string ShowPredefined(string number, string plan, Dictionary<int, string> predefines)
    {
        int index = -1;
        if (int.TryParse(number, out index))
        {
            if (predefines.ContainsKey(index))
            {
                return predefines[index];
            }
            else
            {
                return plan;
            }
        }

        return plan;
    }

 }
