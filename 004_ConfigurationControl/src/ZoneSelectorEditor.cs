using System;
using System.Collections.Generic;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using System.ComponentModel;
using System.Drawing.Design;
using BraleNix.Utilities;
using BraleNix.Config;
using System.Data;
using System.Linq;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;

/// <summary>
/// Connects the duress editor with the zone selector.
/// </summary>
sealed class ZoneSelectorEditor : UITypeEditorDisplay
{
    /// <summary>
    /// The mask table has one column per zone, from 1 to 16.
    /// </summary>
    private const int MaxZoneCount = 16;

    /// <summary>
    /// Painting a value is not supported.
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Sets the zone setter to drop-down mode.
    /// </summary>
    /// <param name="context">Provides useful context and binding data.</param>
    /// <returns><see cref="UITypeEditorEditStyle.DropDown"/>; <see cref="UITypeEditorEditStyle.None"/> if the supplied context is null.</returns>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
        {
            return UITypeEditorEditStyle.None;
        }
        return UITypeEditorEditStyle.DropDown;
    }

    /// <summary>
    /// The drop down can be resized.
    /// </summary>
    public override bool IsDropDownResizable => true;

    /// <summary>
    /// Invokes the assigned duress editor control.
    /// Supplies it with current values and accepts the returned new set of values if it is to be applied.
    /// </summary>
    /// <param name="context">Provides useful context and binding data.</param>
    /// <param name="provider">Gets the editor access service.</param>
    /// <param name="value">Currently edited value.</param>
    /// <returns>The new data set to be applied; supplied data if no applicable set of values was returned.</returns>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
        // Without the editor service the value is returned untouched.
        if (provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService editorService) {
            // get data context
            var instance = (PropBag)context.Instance;

            bool changed = false;

            // create form editor
            var panelZones = new CheckedListBox {
                CheckOnClick = true,
            };

            // Any selection change counts as an edit, even if the final checked set is the same.
            panelZones.SelectedValueChanged += (sender, args) => changed = true;

            // get the mask value and populate the zones to select
            var panelIDS = instance.AdditionlData.keyValuesList;

            var allZones = GetAvailabletZones(instance.DBCommand.Connection, instance.PanelID).ToList();
            // The shared mask of the selected panels; it is empty when the panels differ.
            var maskedZones = new HashSet<int>(GetMaskedZones(instance.DBCommand.Connection, panelIDS));

            foreach (var zone in allZones)
            {
                int index = panelZones.Items.Add(zone);
                if (maskedZones.Contains(zone.Index))
                {
                    panelZones.SetItemCheckState(index, CheckState.Checked);
                }
            }

            // show form editor
            editorService.DropDownControl(panelZones);

            // process result 
            if (changed)
            {
                var checkedIndeces = new HashSet<int>();

                foreach (UIDeviceData item in panelZones.CheckedItems)
                {
                    checkedIndeces.Add(item.Index);
                }
                  // The same mask is written to every selected panel, with all 16 zone flags set
                  // explicitly.
                  SetMaskedZones(instance.DBCommand.Connection, panelIDS, checkedIndeces);

                value = true;
            }
        }

        return value;
    }

    private static string GetDefaultDeviceName(int deviceIndex) {
        return CultureResources.Format(StringTable.XDefaultDeviceNameFormat, deviceIndex);
     }

    /// <summary>
    /// Columns come in pairs per zone: an even index holds the included flag and the next one holds
    /// the name. For example, zone 3 uses columns 4 and 5.
    /// </summary>
    public override object ToDisplayValue(List<object[]> value, TypeMaker unused) {
        // convert from an array of zones values to a string of selected IDs
        var result = new List<string>();

        for (int i = 1; i <= MaxZoneCount; i++)
        {
            int deviceNameIndex = 2 * (i - 1) + 1;

            bool zoneIsIncluded = (bool)value[0][2 * (i - 1)];
            string deviceName = value[0][deviceNameIndex].ToString();
            // A blank name falls back to the formatted default for the zone number.
            if (string.IsNullOrWhiteSpace(deviceName))
            {
                deviceName = GetDefaultDeviceName(i);
            }
            if (zoneIsIncluded)
            {
                result.Add(new UIDeviceData(i, i, deviceName).ToString());
            }
        }
        
        return string.Join(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ", result);
    }

    /// <summary>
    /// Adds one parameter per panel to the command and returns their comma-joined names, so the
    /// command must be the one that runs the SQL. An empty ID list gives an empty IN list.
    /// </summary>
    private static string CreateWhereInList(IDbCommand command, IEnumerable<long> panelIDs)
    {
        // declare query and see how it is to be build using how many panels is required
        var panelIDList = new List<string>();

        // build the actual query
        foreach (var panelID in panelIDs)
        {
            var paramName = string.Format(StringTable.SelectedPanelIDSqlFormat, panelIDList.Count);
            panelIDList.Add(paramName);

            // add panel to query
            command.AddParameter(paramName, DbType.Int32).Value = panelID;
        }

        return string.Join(",", panelIDList);
    }

    private void SetMaskedZones(IDbConnection connection, IEnumerable<long> panelIDs, IEnumerable<int> checkedIndeces)
    {
        // create command and query text
        using (var command = connection.CreateCommand())
        {
            string whereInList = CreateWhereInList(command, panelIDs);

            // build the actual query
            command.CommandText = StringTable.MaskInsUpdSql + whereInList + StringTable.SelectedPanelIDsEndSql;

            for (int zone = 1; zone <= MaxZoneCount; zone++)
            {
                command.AddParameter(string.Format(StringTable.ZoneSqlFormat, zone), DbType.Boolean).Value = checkedIndeces.Contains(zone);
            }

            command.ExecuteNonQuery();
        }
     }

    private IEnumerable<int> GetMaskedZones(IDbConnection connection, IEnumerable<long> panelIDs)
    {
        // create command and query text
        using (var command = connection.CreateCommand())
        {
            string whereInList = CreateWhereInList(command, panelIDs);

            // build the actual query
            command.CommandText = StringTable.MaskListSql + whereInList + StringTable.SelectedPanelIDsEndSql;

            using (var reader = command.ExecuteReader())
            {
                var zoneIndeces = new int[MaxZoneCount + 1];

                for (var zoneIndex = 1; zoneIndex <= MaxZoneCount; zoneIndex++)
                {
                    zoneIndeces[zoneIndex] = reader.GetOrdinal(string.Format(StringTable.ZoneSqlFormat, zoneIndex));
                }

                // No rows means there is no mask to show.
                var hasRead = reader.Read ();
                if (!hasRead)
                {
                    return Enumerable.Empty<int>();
                }

                // create hashset to track where the device indeces are set to 1 in the bitfield
                var masked = new HashSet<int>();

                // add initial values to set for every panel selected
                for (var zone = 1; zone <= MaxZoneCount; zone++)
                {
                    if (reader.GetBoolean(zoneIndeces[zone]))
                    {
                        masked.Add(zone);
                    }
                }

                // if we need to compare, and we must compare if there are any elements set
                if (masked.Any())
                {
                    while (reader.Read())
                    {
                        var maskedCompare = new HashSet<int>();
                        for (var zone = 1; zone <= MaxZoneCount; zone++)
                        {
                            if (reader.GetBoolean(zoneIndeces[zone]))
                            {
                                maskedCompare.Add(zone);
                            }
                        }

                        // if they're not the same, this is an invalid bitfield, return empty set
                        if (!masked.SetEquals(maskedCompare))
                        {
                            return Enumerable.Empty<int>();
                        }
                    }
                }

                return masked;
            }
        }
    }

    private IEnumerable<UIDeviceData> GetAvailabletZones(IDbConnection connection, int panelID)
    {
        return new AvailableZonesCollection(connection, panelID);
    }
}
