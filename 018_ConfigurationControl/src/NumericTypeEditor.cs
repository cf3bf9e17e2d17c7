/*
 * Drop-down property-grid editor for properties whose id has the form "name:number". For the two
 * known column names, EditValue maps the selected owner rows to device rows of a mounting-location
 * table, creating device rows in the database where none exist. It then hosts a
 * LocationSelectorForm inside the grid's drop-down and returns the value that form yields.
 * PrepareTableData reads the existing mappings in one query and calls FindOwner and a
 * FindOrAddDevice variant for each owner still unmapped. ToDisplayValue turns a single selected
 * row into text through the same formatter.
 */
using SYTELOR.Utilities;
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Linq;
using System.ComponentModel;
using SYTELOR.Utilities.Configuration;
using System.Text.RegularExpressions;
using System.Drawing.Design;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class NumericTypeEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Given to every LocationSelectorForm this editor opens, and used by ToDisplayValue to format
    /// the selected device.
    /// </summary>
    private readonly IValueTranslator valueFormatter;

    internal NumericTypeEditor(IValueTranslator formatter)
    {
        valueFormatter = formatter;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // With no descriptor context there is nothing to bind an edit to, so no edit button is
        // offered.
        return ReferenceEquals(context, null)
            ? UITypeEditorEditStyle.None
            : UITypeEditorEditStyle.Modal;
    }
    
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Without a context, provider or edited instance, no database work is possible, so the
        // base behaviour handles the value.
        if (ReferenceEquals(context, null) || null == provider || null == context.Instance)
        {
            return base.EditValue(provider, value);
        }

        // Can be null if the provider does not offer the service; the value is then returned
        // unchanged at the end.
        IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        // Throws InvalidCastException if the grid's object is not a PropBag.
        var bag = (PropBag)context.Instance;
        TTableData savedata = bag.AdditionlData;
        string devid = ((PropertySpecDescriptor)context.PropertyDescriptor).GetPropId;
        // Example: "Column206:12" gives group 1 "Column206" and keyValue 12. Because the lazy
        // prefix must be followed by ":" and digits, "A:B:5" gives "A:B" and 5. If nothing
        // matches, group 2 is empty and int.Parse throws FormatException.
        Match m = Regex.Match(devid, @"(.+?):(\d+)");
        int keyValue = int.Parse(m.Groups[2].Value);
        EntryIndex devtype;
        switch (m.Groups[1].Value)
        {
        case nameof(PanelModelData.Column206):
            // keyValue becomes both the PRODUCT filter on the mapping table and the location
            // passed to the device finder for unmapped owners.
            savedata = PrepareTableData(bag.DBCommand.Connection, savedata, "CDC206_MOUNTING_LOCATION_MAP", keyValue, FindOrAddDevice206);
            // The form receives a fixed device id, not the parsed property id.
            devid = "Device206";
            devtype = new EntryIndex(PanelModelData.GetLocationMapping(), EntryIndex.EntryFilter.Location206);
            break;
        case nameof(PanelModelData.Column620):
            savedata = PrepareTableData(bag.DBCommand.Connection, savedata, "CDC620_MOUNTING_LOCATION_MAP", keyValue, FindOrAddDevice620);
            devid = "Device620";
            devtype = new EntryIndex(PanelModelData.GetLocationMapping(), EntryIndex.EntryFilter.Location620);
            break;
        // Other names leave savedata and devid as read from the property and pass a null index to
        // the form.
        default:
            devtype = null;
            break;
        }
        TypeMaker maker = bag.TypeMaker;
        if (null != editorService)
        {
            using (var bidDropdown = new LocationSelectorForm(valueFormatter, bag.DBCommand, savedata, devid, maker, editorService.CloseDropDown, "Unused", devtype))
            {
                // A top-level form cannot be added as a child control, so these settings let
                // DropDownControl host it as a borderless panel.
                bidDropdown.TopLevel = false;
                bidDropdown.MaximizeBox = false;
                bidDropdown.MinimizeBox = false;
                bidDropdown.ControlBox = false;
                bidDropdown.ShowInTaskbar = false;
                bidDropdown.FormBorderStyle = FormBorderStyle.None;
                // Blocks until the drop-down closes, so GetValue reads the final selection before
                // the form is disposed.
                editorService.DropDownControl(bidDropdown);
                value = bidDropdown.GetValue();
            }
        }
        return value;
    }

    /// <summary>
    /// Returns text to display for dropdown listbox
    /// </summary>
    /// <param name="value"> Devices for dropdown. </param>
    /// <param name="formatter"> General value format converter. </param>
    /// <returns> Text to display for dropdown listbox. </returns>
    public override object ToDisplayValue(List<object[]> value, TypeMaker formatter)
    {
        // Only exactly one row yields text; zero or several rows show an empty string. Element 0
        // is converted to int, and elements 1 and 2 are passed as they are.
        return (value.Count != 1) ? (object)string.Empty : 
                                    valueFormatter.FormatBusAddressDevice(Convert.ToInt32(value[0][0]), value[0][1], value[0][2]);
    }


    /// <summary>
    /// Returns a new descriptor over the mapping table; the caller's savedata is not changed. Each
    /// owner key is narrowed to int, and Convert.ToInt32 throws OverflowException outside the int
    /// range.
    /// </summary>
    private static TTableData PrepareTableData(IDbConnection connection, TTableData savedata, string mapping_table, int keyValue, Func<IDbConnection, int, int, int, int> deviceFinder)
    {
        string ownertable = savedata.tableName;
        string ownerkey = savedata.keyFieldName;
        List<int> panelmodels = new List<int>();
        foreach (long pmid in savedata.keyValuesList)
        {
            panelmodels.Add(Convert.ToInt32(pmid));
        }
        Dictionary<int, int> knownOwnerDevices = new Dictionary<int, int>();
        // Skips the query when there are no owners, which would otherwise produce an empty IN ()
        // list.
        if (0 < panelmodels.Count)
        {
            string pmlist = string.Join(",", panelmodels.Select((pmid) => pmid.ToString()));
            using (IDbCommand command = connection.CreateCommand())
            {
                // Argument {1} is not used by the format. Example: owner key "OWNER_ID", keyValue
                // 12 and owners 3 and 7 give "SELECT OWNER_ID, LOCATION FROM
                // CDC206_MOUNTING_LOCATION_MAP WHERE (PRODUCT=12) AND (OWNER_ID IN (3,7))".
                command.CommandText = string.Format("SELECT {0}, LOCATION FROM {2} WHERE (PRODUCT={3}) AND ({4} IN ({5}))", new object[] { ownerkey, ownertable, mapping_table, keyValue, ownerkey, pmlist });
                using (IDataReader reader = command.ExecuteReader())
                {
                    int idxKey = reader.GetOrdinal(ownerkey), idxLocation = reader.GetOrdinal("LOCATION");
                    while (reader.Read())
                    {
                        int idx = reader.GetInt32(idxKey), loc = reader.GetInt32(idxLocation);
                        // Add throws ArgumentException if the mapping table holds two rows for one
                        // owner, and GetInt32 fails on a NULL column.
                        knownOwnerDevices.Add(idx, loc);
                    }
                }
            }
        }
        // One id per owner, in the owners' order; duplicate owner keys give duplicate ids.
        List<long> dvlist = new List<long>();
        foreach (int pmid in panelmodels)
        {
            // A mapped owner contributes its stored LOCATION value. An unmapped owner has its
            // device type read and a device row found or created.
            if (!knownOwnerDevices.TryGetValue(pmid, out int id))
            {
                KeyValuePair<int, int> deviceById = FindOwner(connection, ownertable, ownerkey, pmid);
                id = deviceFinder(connection, deviceById.Key, deviceById.Value, keyValue);
            }
            dvlist.Add(id);
        }
        // Example: owners 3 and 7 with locations 40 and 41 give keyValuesList [40, 41] keyed on
        // DEVICE.
        return new TTableData { tableName = mapping_table, keyFieldName = "DEVICE", keyValuesList = dvlist };
    }

    /// <summary>
    /// Selects the 206 devinfo table and forwards only typeId and location.
    /// </summary>
    private static int FindOrAddDevice206(IDbConnection connection, int typeId, int perDevice, int location)
    {
        return FindOrAddDevice(connection, "CDC206_DEVINFO", typeId, location);
    }

    private static int FindOrAddDevice620(IDbConnection connection, int typeId, int perDevice, int location)
    {
        return FindOrAddDevice(connection, "CDC620_DEVINFO", typeId, location);
    }

    /// <summary>
    /// The lookup selects LOCATION, so a match returns the location passed in. A miss inserts a row
    /// and returns the identity generated by that insert.
    /// </summary>
    private static int FindOrAddDevice(IDbConnection connection, string devinfoTable, int typeId, int location)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = string.Format("SELECT LOCATION FROM {0} WHERE (DEVTYPE_ID={1}) AND (LOCATION={2})", devinfoTable, typeId, location);
            object found = command.ExecuteScalar();
            if (found != null && found != DBNull.Value)
            {
                return Convert.ToInt32(found);
            }
            // The same command object is reused; its parameters are added only now, after the
            // lookup query has run.
            command.CommandText = string.Format("INSERT INTO {0} (DEVTYPE_ID, LOCATION) VALUES (@typeId, @location)", devinfoTable);
            command.AddParameter("@typeId", DbType.Int32).Value = typeId;
            command.AddParameter("@location", DbType.Int32).Value = location;
            command.ExecuteNonQuery();
            // @@IDENTITY gives the last identity generated on this connection, so it must run
            // directly after the insert.
            command.CommandText = "SELECT @@IDENTITY";
            return Convert.ToInt32(command.ExecuteScalar());
        }
    }

    /// <summary>
    /// Returns the owner's DEVTYPE_ID as Key and its key column as Value, reading only the first
    /// row. The result of Read is ignored, so a missing owner makes GetInt32 throw
    /// InvalidOperationException.
    /// </summary>
    private static KeyValuePair<int, int> FindOwner(IDbConnection connection, string ownertable, string ownerkey, int pmid)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = string.Format("SELECT DEVTYPE_ID, {1} FROM {0} WHERE ({1}={2})", ownertable, ownerkey, pmid);
            using (IDataReader reader = command.ExecuteReader())
            {
                int iDeviceType = reader.GetOrdinal("DEVTYPE_ID");
                int idxOwner = reader.GetOrdinal(ownerkey);
                reader.Read();
                int pmodel = reader.GetInt32(iDeviceType), perDevice = reader.GetInt32(idxOwner);
                return new KeyValuePair<int, int>(pmodel, perDevice);
            }
        }
    }

    // SQL methods
    private static int ExecCommand(IDbConnection connection, string cmd)
    {
        // Runs the statement, then reads @@IDENTITY on the same connection. The result only refers
        // to that statement when it inserted into a table with an identity column.
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = cmd;
            command.ExecuteNonQuery();
            command.CommandText = "SELECT @@IDENTITY";
            return Convert.ToInt32(command.ExecuteScalar());
        }
    }
}
