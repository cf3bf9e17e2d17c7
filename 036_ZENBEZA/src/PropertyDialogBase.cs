using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZENBEZA.Config;
using ZENBEZA.Utilities.common;
using UdPluginApi.Utilities;

/// <summary>
/// Dialog for a subsystem setting whose single value is driven by the panel's stored rate or mode
/// and shown read-only.
/// </summary>
internal sealed class PropertyDialogBase : DevicePropertyDialog
{
    protected int selectedRate;
    protected int selectedMode;
    private IContainer components;
    #region "Constractor"
    internal PropertyDialogBase(IUdFailureLog log, int panelID, int nodeNum, int dlgTypeEdit, IDbCommand dbCmd, TypeEditorClass typeEditor)
        : base(log, panelID, nodeNum, dlgTypeEdit, dbCmd, CDC4Devices.AssignedRAS, typeEditor)
    {
        Text = CultureResources.GetString(StringTable.GetString2(908897661));
        // -1 marks "not read yet"; a failed query leaves the stored value as it is.
        selectedRate = -1;
        selectedMode = -1;
    }

    #endregion "Constractor"

    #region "Overridables"
    /// <summary>
    /// Persists the current selection before closing with OK, so the caller sees OK only after the
    /// write has run.
    /// </summary>
    protected override void SaveChanges()
    {
        PersistSelection(SelectedValue);
        DialogResult = DialogResult.OK;
    }// end SaveChanges



    /// <summary>
    /// Inits the UI controls on Edit
    /// </summary>
    protected override void InitializePropertyBuilder(PropertyBuilder props, string tableName, int nId)
    {
        string sqlCmd = StringTable.GetString2(908897546);
        Command.CommandText = sqlCmd;
        Command.Parameters.Clear();
        Command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = PanelId;
        List<object[]> list;
        try
        {
            list = Command.GetArray(sqlCmd);
            // Only the first row is used: column 0 feeds the rate and column 1 the mode. An empty
            // result throws here, and then nothing is written.
            selectedRate = Convert.ToInt32(list[0][0]);
            selectedMode = Convert.ToInt32(list[0][1]);
        }
        catch (Exception)
        {
            return;
        }

        int initVal = 0;
        // ConfigId 1 to 16 takes its value from the rate, anything above 16 from the mode; 0 or a
        // negative id skips both blocks and writes 0.
        if (ConfigId >= 1 && ConfigId <= 16)
        {
            // Only 0 to 3 are carried over; any other rate, including -1, leaves initVal at 0.
            switch (selectedRate)
            {
                case 0:
                    initVal = 0;
                    break;
                case 1:
                    initVal = 1;
                    break;
                case 2:
                    initVal = 2;
                    break;
                case 3:
                    initVal = 3;
                    break;
            }

            props.SetPropValue(StringTable.GetString2(908898030), initVal);
            // Read-only because the value mirrors panel state instead of being chosen in this
            // dialog.
            props.GetPropertyBag().SetReadOnly(StringTable.GetString2(908898030), true);
        }

        if (ConfigId > 16)
        {
            switch (selectedMode)
            {
                case 0:
                    initVal = 0;
                    break;
                case 1:
                    initVal = 1;
                    break;
                case 2:
                    initVal = 2;
                    break;
                case 3:
                    initVal = 3;
                    break;
            }

            props.SetPropValue(StringTable.GetString2(908898030), initVal);
            props.GetPropertyBag().SetReadOnly(StringTable.GetString2(908898030), true);

        }

        var rowIdList = new List<long>();
        rowIdList.Add(nId);
        // Writes initVal back to row nId, even when neither block ran, so opening the dialog with a
        // ConfigId of 0 or less overwrites a stored value with 0.
        Command.UpdateField(props.GerPropertyMainTable(), tableName, rowIdList, StringTable.GetString2(908898030), initVal);

    }//InitializePropertyBuilder

    /// <summary>
    /// Gets the display string.
    /// </summary>
    /// <param name="dbCmd">The database CMD.</param>
    /// <param name="tableID">The table ID.</param>
    /// <param name="fID">The f ID.</param>
    /// <param name="typeMaker">The type maker.</param>
    /// <param name="map">The map.</param>
    /// <returns></returns>
    internal static string GetCachedLabel(IDbCommand dbCmd, int tableID, int fID, TypeMaker typeMaker, Dictionary<int, string> map)
    {
        // Key -1 is a sentinel meaning the map is already filled, so one shared map runs the query
        // at most once.
        if (!map.ContainsKey(-1))
        {
            string sqlCmd = StringTable.GetString2(908898032);
            dbCmd.CommandText = sqlCmd;
            dbCmd.Parameters.Clear();
            dbCmd.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = tableID;
            StringBuilder sf = new StringBuilder();
            int pFID;
            Type autoEnumType = typeMaker.GetDefType(StringTable.GetString2(908897895));
            Type subSysOpTypeEnum = typeMaker.GetDefType(StringTable.GetString2(908897910));

            try
            {
                var list = dbCmd.GetArray(sqlCmd);
                foreach (var item in list)
                {
                    // Column 3 is the key; columns 1 and 2 are shown by name through the two
                    // generated enum types.
                    pFID = Convert.ToInt32(item[3]);
                    sf.Append(item[0]);
                    sf.Append(string.Format(StringTable.GetString2(908897807), CultureResources.GetString(StringTable.GetString2(908897829)), Enum.GetName(autoEnumType, item[1]), CultureResources.GetString(StringTable.GetString2(908897630)), Enum.GetName(subSysOpTypeEnum, item[2])));

                    // When keys repeat, the first row wins; later rows are dropped without an
                    // error.
                    if (!map.ContainsKey(pFID))
                        map.Add(pFID, sf.ToString());
                    sf.Clear();
                }
                // The sentinel is added only on success; after a failure the next call queries
                // again.
                map.Add(-1, string.Empty); //To prevent this function to perform the SELECT statment again
            }
            catch (Exception)
            {
            }
        }
        // An unknown id, or a failed query, gives an empty string, not null.
        if (map.ContainsKey(fID))
            return map[fID];
        else
            return string.Empty;
    }// GetCachedLabel

    #endregion "Overridables"


    #region // Designer

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }


    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        MainTabs.SuspendLayout();
        PropertiesTab.SuspendLayout();
        this.SuspendLayout();
        // 
        // OkButton
        // 
        this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        // 
        // PropertyDialogBase
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 461);
        this.Name = StringTable.GetString2(908897834);
        this.Text = StringTable.GetString2(908897834);
        MainTabs.ResumeLayout(false);
        PropertiesTab.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    #endregion
}//end PropertyDialogBase
