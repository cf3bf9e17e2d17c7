using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl.Functions;
using ZENBEZA.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class ItemSelectionForm : DevicePropertyDialog
{
    private IContainer components;

    internal ItemSelectionForm(IUdFailureLog Log, int idParent, int currentIDevice, int vtCurrentIDevice, IDbCommand Command, TypeEditorClass typeEditorClass)
        : base(Log, idParent, currentIDevice, vtCurrentIDevice, Command, ZENBEZA.Utilities.common.CDC4Devices.iVarEvTable, typeEditorClass)
    {
        Text = CultureResources.GetString(StringTable.GetString2(908897331));
    }

    internal static string GetCachedCaption(IDbCommand Command, int prId, int id, TypeMaker tm, Dictionary<int, string> vtNames)
    {
        if (!vtNames.ContainsKey(-1))
        {
            string text = StringTable.GetString2(908897728);
            Command.CommandText = text;
            Command.Parameters.Clear();

            IDbDataParameter dbDataParameter = Command.AddParameter(StringTable.GetString2(908915711), DbType.Int32);

            dbDataParameter.Value = prId;

            Type defType = tm.GetDefType(StringTable.GetString2(908897712));
            try
            {
                foreach (object[] item in DBMgr.GetArray(Command, text))
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append(item[0]);

                    stringBuilder.Append(string.Format(StringTable.GetString2(908897615), CultureResources.GetString(StringTable.GetString2(908897630)), Enum.GetName(defType, item[1])));

                    int key = (item[2] != null) ? int.Parse(item[2].ToString()) : 0;
                    vtNames.Add(key, stringBuilder.ToString());
                }
            }
            catch (Exception)
            {
            }

            vtNames.Add(-1, string.Empty);
        }

        if (vtNames.ContainsKey(id))
        {
            return vtNames[id];
        }

        return string.Empty;
    }

    protected override void SaveChanges()
    {
        PersistSelection(SelectedValue);
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        MainTabs.SuspendLayout();
        PropertiesTab.SuspendLayout();
        SuspendLayout();

        OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;

        AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(584, 461);
        Name = StringTable.GetString2(908897634);
        Text = StringTable.GetString2(908897634);

        MainTabs.ResumeLayout(false);
        PropertiesTab.ResumeLayout(false);
        ResumeLayout(false);
    }
}

internal sealed class ExistenceCheckForm : DevicePropertyDialog
{
    private IContainer components;

    internal ExistenceCheckForm(IUdFailureLog Log, int idParent, int currentIDevice, IDbCommand Command, TypeEditorClass typeEditorClass)
        : base(Log, idParent, currentIDevice, 0, Command, ZENBEZA.Utilities.common.CDC4Devices.iVarRecTable, typeEditorClass)
    {
        SetIdColumn(StringTable.GetString2(908915972));
        ApplyButton.Enabled = false;
        Text = CultureResources.GetString(StringTable.GetString2(908876248));
    }

    internal static string QueryDeviceName(IDbCommand Command, int varEvId, TypeMaker tm)
    {
        Command.CommandText = StringTable.GetString2(908876284);
        Command.Parameters.Clear();

        IDbDataParameter dbDataParameter = Command.AddParameter(StringTable.GetString2(908915711), DbType.Int32);

        dbDataParameter.Value = varEvId;
        try
        {
            return Command.ExecuteScalar()?.ToString();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    protected override bool TryGetRecordId(string txt, out int id)
    {
        id = -1;
        string cmdText = string.Format(StringTable.GetString2(908876104), txt?.Replace("'", "''"), GetIdColumn());
        Command.Parameters.Clear();
        Command.CommandText = cmdText;

        IDbDataParameter dbDataParameter = Command.AddParameter(StringTable.GetString2(908915826) + GetIdColumn(), DbType.Int32);

        dbDataParameter.Value = PanelId;
        object value = Command.ExecuteScalar();
        Command.Parameters.Clear();
        if (value == null)
        {
            return false;
        }

        id = (int)value;
        return id != 0;
    }

    protected override void SaveChanges()
    {
    }

    internal void ShowHint()
    {
        SelectProperty(StringTable.GetString2(908876158), StringTable.GetString2(908911060));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Text = StringTable.GetString2(908897304);
    }
}

internal sealed class NamedValue
{
    private string text;

    private int number;

    public NamedValue()
    {
    }

    public string GetText()
    {
        return text;
    }

    public void SetText(string Value)
    {
        text = Value;
    }

    public int GetNumber()
    {
        return number;
    }

    public void SetNumber(int Value)
    {
        number = Value;
    }

    public override string ToString()
    {
        return GetText();
    }
}
