/*
 * A pass-flow device dialog built on DevicePropertyDialog, with a static lookup that turns a
 * numeric key into a label read from the database. GetCachedLabel fills a dictionary owned by the
 * caller with every row for a model the first time it is called. Later calls are answered from
 * that dictionary. SaveChanges persists the selected value and sets the dialog result to OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.Utilities.common;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class EnumLabelDialog : DevicePropertyDialog
{
    // Required designer variable.
    private System.ComponentModel.IContainer components;

    internal EnumLabelDialog(IUdFailureLog appServices, int model_number, int variant_number, int mc_number, IDbCommand command, TypeEditorClass te)
        : base(appServices, 
                model_number, 
                variant_number, 
                mc_number, 
                command, 
                CDC4Devices.PassFlow,
                te)
    {
        this.Text = CultureResources.GetString(SelectProcessStepExDef.Cols.DialogSelectPass);
    }

    /// <summary>
    /// Returns the label cached for the given key, filling the cache from the database on first use.
    /// </summary>
    internal static string GetCachedLabel(IDbCommand command, int model_number, int key,
        TypeMaker typeMaker, Dictionary<int, string> cache)
    {
        // Key -1 marks the cache as filled. It is added only after all rows are read without an
        // exception, so a load that throws runs again on the next call.
        if (!cache.ContainsKey(-1))
        {
            StringBuilder sb;
            string query = StringTable.GetString2(908875958);
            command.CommandText = query;
            // Clearing removes parameters left on the shared command by earlier queries.
            command.Parameters.Clear();

            command.AddParameter("M_ModelNumber", DbType.Int32).Value = model_number;
            try
            {
                sb = new StringBuilder();
                Type labelType = typeMaker.GetDefType(StringTable.GetString2(908875824));
                foreach (object[] row in (List<object[]>)DBMgr.GetArray(command, query))
                {
                    if (row.Length != 0)
                    {
                        // Column 4 is the cache key. The label is the enum name of column 0, then
                        // a separator string, then the message formatted from columns 1 to 3.
                        int rowKey = Convert.ToInt32(row[4]);
                        sb.Append(Enum.GetName(labelType, row[0]));
                        sb.Append(StringTable.GetString2(908902844) + DeviceDataAccess.FormatMessage(row[1], row[2], row[3]));
                        cache.Add(rowKey, sb.ToString());
                        sb.Clear();
                    }
                }
                cache.Add(-1, string.Empty);
            }
            catch (Exception)
            {
            }
        }

        // Unknown keys give an empty string, and so does -1, whose cached value is empty.
        if (cache.ContainsKey(key))
        {
            return cache[key];
        }
        return string.Empty;
    }

    protected override void SaveChanges()
    {
        PersistSelection(SelectedValue);
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }
}
