using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ZalvaRel.Configuration;

/// <summary>
/// Dialog base of the record editors (DeviceSettingsDialog, WirelessSettingsDialog): one row of a table, found by its
/// key values, with a number, a type (an enum of the TypeMaker), an address and a description, plus the subclass's
/// own fields. On load the subclass sets up its fields and reads the row (an existing row makes the number read
/// only); OK lets the subclass save it (it sets DialogResult.None to stay open). The two subclasses name the same
/// members in their own ways; each pair is one step (LoadOptions/SetUpDefaults, ApplyDatabaseValues/LoadValues,
/// ValidateSelection/OnSave, CollectItemProps/CompileToBatchPopupData, GetUpdateValue/BuildWhereClause,
/// GetDisplayText/BuildFilterText).
/// </summary>
internal class EditDialogBase : Form
{
    protected Dictionary<string, int> m_PopKey = new Dictionary<string, int>();
    protected string m_TableName;
    protected List<string> m_Titles = new List<string>();
    protected int m_TableCategory;
    protected int m_TableGroup;
    protected TypeMaker m_TypeMaker;
    protected IDbCommand mDataBaseCommand;
    protected Type m_DeviceType;
    protected bool m_ErrorInPopedData;
    protected int mMinCount;
    protected int mMaxCount;
    protected Action mOnServiceFun;

    protected TextBox m_NameBox = new TextBox { Name = "m_NameBox", Top = 10, Left = 10, Width = 120 };
    protected ComboBox m_TypeBox = new ComboBox { Name = "m_TypeBox", Top = 10, Left = 140, Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
    protected TextBox m_AddressBox = new TextBox { Name = "m_AddressBox", Top = 40, Left = 10, Width = 120 };
    protected TextBox m_DescriptionBox = new TextBox { Name = "m_DescriptionBox", Top = 40, Left = 140, Width = 120 };
    private readonly Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
    private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

    protected Dictionary<string, int> mDataItem { get => m_PopKey; set => m_PopKey = value; }
    protected string mTableName { get => m_TableName; set => m_TableName = value; }
    protected List<string> mFields => m_Titles;
    protected TypeMaker mTypeMaker => m_TypeMaker;
    protected IDbCommand m_SQLCmd => mDataBaseCommand;
    protected Type mWirelessType { get => m_DeviceType; set => m_DeviceType = value; }
    protected bool mAddBtn { get => m_ErrorInPopedData; set => m_ErrorInPopedData = value; }
    protected TextBox _userCtrl => m_NameBox;
    protected ComboBox _wirelessType => m_TypeBox;
    protected TextBox _wirelessGroup => m_AddressBox;
    protected TextBox _number => m_DescriptionBox;

    public EditDialogBase()
    {
        Controls.AddRange(new Control[] { m_NameBox, m_TypeBox, m_AddressBox, m_DescriptionBox, okButton, cancelButton });
        okButton.Click += (sender, e) => ValidateSelection();
        AcceptButton = okButton;
        CancelButton = cancelButton;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MinimizeBox = MaximizeBox = false;
        ShowInTaskbar = false;
    }

    public EditDialogBase(IDbCommand command, TypeMaker typeMaker)
        : this()
    {
        mDataBaseCommand = command;
        m_TypeMaker = typeMaker;
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        okButton.Location = new System.Drawing.Point(ClientSize.Width - 170, ClientSize.Height - 30);
        cancelButton.Location = new System.Drawing.Point(ClientSize.Width - 85, ClientSize.Height - 30);
        if (m_TypeMaker == null || mDataBaseCommand == null)
            return;
        LoadOptions();
        ApplyDatabaseValues();
    }

    // Set-up of the subclass's fields (the column names go in m_Titles).
    public virtual void SetUpDefaults()
    {
    }

    public virtual void LoadOptions()
    {
        SetUpDefaults();
    }

    /// <summary>
    /// Reads the row (the key values, then the titled columns) and shows its number; an existing row keeps its number.
    /// </summary>
    protected virtual List<object[]> LoadValues()
    {
        if (m_TableName == null || m_PopKey.Count == 0)
            return new List<object[]>();
        var columns = string.Join(", ", m_PopKey.Keys.Concat(m_Titles).Distinct().Select(name => "[" + name + "]"));
        var rows = DBMgr.GetArray(mDataBaseCommand, "SELECT " + columns + " FROM [" + m_TableName + "] WHERE " + GetPopRecordKeysArray());
        m_NameBox.Text = string.Join(".", m_PopKey.Values);
        m_NameBox.ReadOnly = rows.Count > 0;
        return rows;
    }

    protected virtual List<object[]> ApplyDatabaseValues()
    {
        return LoadValues();
    }

    // The rows to insert; the subclasses build them.
    protected virtual List<IDictionary<string, object>> CompileToBatchPopupData()
    {
        return new List<IDictionary<string, object>>();
    }

    protected virtual List<IDictionary<string, object>> CollectItemProps()
    {
        return CompileToBatchPopupData();
    }

    // The SET list of the update of an existing row.
    protected virtual string BuildWhereClause()
    {
        return null;
    }

    protected virtual string GetUpdateValue()
    {
        return BuildWhereClause();
    }

    // Called when OK is pressed, after the subclass has saved.
    protected virtual void OnSave()
    {
    }

    protected virtual void ValidateSelection()
    {
        OnSave();
    }

    /// <summary>
    /// The text the property shows for the saved row: its type and address; empty when nothing was saved.
    /// </summary>
    public virtual string BuildFilterText => DialogResult == DialogResult.OK && !m_ErrorInPopedData ? (m_TypeBox.Text + " " + m_AddressBox.Text).Trim() : string.Empty;

    public virtual string GetDisplayText()
    {
        return BuildFilterText;
    }

    /// <summary>
    /// The WHERE condition of the row: its key columns and values.
    /// </summary>
    protected string GetPopRecordKeysArray()
    {
        return string.Join(" AND ", m_PopKey.Select(pair => "[" + pair.Key + "] = " + pair.Value));
    }

    protected string SaveItemProps()
    {
        return GetPopRecordKeysArray();
    }
}
