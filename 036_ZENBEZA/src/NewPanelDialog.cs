/*
 * Dialog that edits a panel device record tied to a fixed tab kind, keyed by the panel id, the
 * configuration id and the event value given at construction. `EnsureRecord` looks up an existing
 * record with `TryGetRecordId` and creates one through a property builder when none is found.
 * Saving and applying both run the overridden refresh, which builds its own index from `ConfigId`
 * and the event value. The shared `Command` has its parameters cleared around each query, so these
 * methods can be called in any order. `LookupDescription` is a static helper that fills a
 * caller-owned cache of descriptions from two queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using ZENBEZA.Config;
using ZENBEZA.Utilities.common;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Диалог создания новой панели
/// </summary>
sealed class NewPanelDialog : DevicePropertyDialog
{
    /// <summary>
    /// Event value from the constructor. It is used as a query parameter, stored with new records
    /// and combined into the refresh index.
    /// </summary>
    private int m_soundType;
    private IContainer components;

    /// <summary>
    /// `curIdEvent` is not passed to the base; only this class uses it, through `m_soundType`.
    /// </summary>
    internal NewPanelDialog(IUdFailureLog log, int curDS, int curFAS, int curIdEvent, int curTabId, IDbCommand cmd, TypeEditorClass typeEditorHelper) :
        base(log, curDS, curFAS, curTabId, cmd, CDC4Devices.TACTIC_TAB, typeEditorHelper)
    {
        Text = CultureResources.GetString("CaptionSoundEditDlg");
        this.m_soundType = curIdEvent;
    }

    protected override void SaveChanges()
    {
        PersistSelection(SelectedValue);
        GetCommandCallback()?.Invoke(Command);
        // `DialogResult` is set last, so when the dialog is shown modally it closes only after the
        // save and refresh.
        RefreshDeviceRecord(PanelId, DeviceTarget, m_soundType);
        DialogResult = DialogResult.OK;
    }

    protected override bool TryGetRecordId(string attrVal, out int id)
    {
        // Returns true only for a non-null, non-zero scalar. A null result leaves `id` at -1,
        // while a zero result sets `id` to 0 and returns false. The cast needs a boxed `int`.
        id = -1;
        string queryText = String.Format(StringTable.GetString2(908874145),
             attrVal, GetIdColumn(), GetParentColumn());
        Command.Parameters.Clear();
        Command.CommandText = queryText;
        Command.AddParameter(StringTable.GetString2(908915826) + GetIdColumn(), DbType.Int32).Value = PanelId;
        Command.AddParameter(StringTable.GetString2(908915826) + GetParentColumn(), DbType.Int32).Value = ConfigId;
        IDbDataParameter prm = Command.AddParameter(StringTable.GetString2(908874493), DbType.Int32);
        prm.Value = m_soundType;
        object val = Command.ExecuteScalar();
        // Parameters are cleared again so the shared `Command` is empty for the next query.
        Command.Parameters.Clear();
        if (val != null)
        {
            id = (int)val;
            return (id != 0);
        }
        return false;
    }

    /// <summary>
    /// Добавляем в БД записи про прибор
    /// </summary>
    protected override int EnsureRecord(string FASNum, string fasName)
    {
        int id = 0;
        // On a miss, `id` is replaced by the id returned from `CreateNewRec`.
        if (!TryGetRecordId(fasName, out id))
        {
            TTreeDeviceData data = new TTreeDeviceData(FASNum, fasName, GetIdColumn(), GetRecordTable(), GetParentColumn())
            {
                PanelId = GetPanelId()
            };

            Dictionary<string, object> par = new Dictionary<string, object>();
            par.Add(StringTable.GetString2(908911125), m_soundType);

            id = PropertyBuilders[FASNum].CreateNewRec(data, ConfigId, null, par);
            GetCommandCallback()?.Invoke(Command);
            // сохраняем текущие
            RefreshDeviceRecord(PanelId, DeviceTarget, m_soundType);

        }
        return id;
    }

    protected override void RefreshDeviceRecord(int curId, CDC4Devices type, int index)
    {
        // `curId` and `index` are ignored. The panel id is queried again, and the index packs
        // `ConfigId` and the event value: `ConfigId` 3 with event 7 gives 307.
        base.RefreshDeviceRecord(GetPanelId(), type, ConfigId * 100 + m_soundType);
    }

    /// <summary>Возвращает идентификатор панели.</summary>
    protected int GetPanelId()
    {
        string query = string.Format(StringTable.GetString2(908897025));
        Command.Parameters.Clear();
        Command.CommandText = query;
        Command.AddParameter(StringTable.GetString2(908906159), DbType.Int32).Value = PanelId;
        // A null scalar converts to 0.
        return Convert.ToInt32(Command.ExecuteScalar());
    }

    /// <summary>Возвращает описание по ключу, заполняя кэш при первом обращении.</summary>
    internal static string LookupDescription(IDbCommand cmd, int panelId, int key, TypeMaker typeMaker, Dictionary<int, string> cache)
    {
        // Key -1 marks a filled cache. It is added only after the second query finishes, so if a
        // query fails, the next call queries again.
        if (!cache.ContainsKey(-1))
        {
            string query = StringTable.GetString2(908874379);
            cmd.CommandText = query;
            cmd.Parameters.Clear();
            cmd.AddParameter(StringTable.GetString2(908897376), DbType.Int32).Value = panelId;
            StringBuilder text = new StringBuilder();
            try
            {
                foreach (object[] row in (List<object[]>)DBMgr.GetArray(cmd, query))
                {
                    int id = Convert.ToInt32(row[0]);
                    text.Append(string.Format(StringTable.GetString2(908874587), row[0], row[1]));
                    text.Append(string.Format(StringTable.GetString2(908874603), DeviceDataAccess.FormatMessage(row[2], row[3], row[4])));
                    // If a query returns an id more than once, only its first description is kept.
                    if (!cache.ContainsKey(id))
                    {
                        cache.Add(id, text.ToString());
                    }
                    text.Clear();
                }
            }
            catch (Exception)
            {
            }

            query = StringTable.GetString2(908874622);
            cmd.CommandText = query;
            cmd.Parameters.Clear();
            cmd.AddParameter(StringTable.GetString2(908897376), DbType.Int32).Value = panelId;
            try
            {
                foreach (object[] row in (List<object[]>)DBMgr.GetArray(cmd, query))
                {
                    int id = Convert.ToInt32(row[0]);
                    if (!cache.ContainsKey(id))
                    {
                        // Ids returned only by the second query get an empty description, which
                        // tells them apart from unknown keys (null).
                        cache.Add(id, string.Empty);
                    }
                }
                cache.Add(-1, null);
            }
            catch (Exception)
            {
            }
        }

        // Unknown keys and the -1 marker itself both return null.
        if (cache.ContainsKey(key))
        {
            return cache[key];
        }
        return null;
    }

    protected override void OnApplyClicked(object sender, EventArgs e)
    {
        SaveChanges();
        // This runs a refresh again after the one already done inside `SaveChanges`.
        RefreshDeviceRecord(PanelId, DeviceTarget, m_soundType);
    }


    #region Component Designer generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // `components` is set only in `InitializeComponent`; the null check covers the case where
        // it was never created.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(800, 450);
        this.Text = "SoundFilesDlg";
    }

    #endregion
}
