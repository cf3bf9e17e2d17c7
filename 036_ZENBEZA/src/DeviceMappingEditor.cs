/*
 * Property-grid editor that opens a modal device-selection dialog for one key of the property bag
 * and writes the chosen mapping back through four abstract hooks. EditValue runs a fixed sequence:
 * read the panel's default zone id, load devices and access records and key them by Id, then stop
 * with a message if either set is empty. Otherwise it seeds the dialog with the current slot
 * values and saves the built map when the user confirms. Subclasses supply only the data access;
 * ToDisplayValue renders stored rows as bracketed text for the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZalvaRel.Configuration;

// ReSharper disable once CheckNamespace
internal abstract partial class DeviceMappingEditor : UITypeEditorDisplay
{
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Without a context the grid shows no editor button, so EditValue is reached only with one.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
            return UITypeEditorEditStyle.None;

        return UITypeEditorEditStyle.Modal;
    }

    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null ||
            provider == null ||
            context.Instance == null)
            return base.EditValue(provider, value);

        PropBag propBag = (PropBag) context.Instance;
        IList<long> keyValues = propBag.AdditionlData.keyValuesList;

        if (keyValues == null || keyValues.Count <= 0)
            return value;

        PropertySpecDescriptor descriptor = (PropertySpecDescriptor) context.PropertyDescriptor;

        int key = (int) keyValues[0];

        Dictionary<int, UIDeviceData> devices;
        Dictionary<int, AccessRecord> records = null;

        // The zone id filters which devices GetDevices returns for the panel.
        int zoneId = Db_ReadDefaultCAzoneId(propBag.DBCommand, propBag.PanelID);

        // ToDictionary throws ArgumentException on a repeated Id, so each hook must yield unique
        // Ids.
        devices = GetDevices(propBag.DBCommand, propBag.PanelID, zoneId)
            .ToDictionary(device => device.Id);

        records = GetAccessRecords(propBag.DBCommand, propBag.PanelID)
            .ToDictionary(record => record.Id);

        // Both sets are needed because the dialog maps devices onto records; one empty set is
        // enough to abort.
        if (!devices.Any() || !records.Any())
        {
            MessageBox.Show(GetMissingDataMessage(), Resources2.GetDravofen_logo_black_noBg(),
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return value;
        }

        DeviceSelectionForm2 form = new DeviceSelectionForm2(devices, records, propBag);
        using (form)
        {
            form.SetUpdatesSuspended(AreUpdatesSuspended());
            form.LoadDevices(GetSlotValues(propBag.DBCommand, key));

            if (form.ShowDialog() == DialogResult.OK)
            {
                // The save receives the record dictionary so the hook can resolve record Ids in
                // the built map.
                SaveSlotValues(propBag.DBCommand, propBag.PanelID, key, form.BuildDeviceMap(), records);
                // Returning 1 instead of the old value hands the grid a new value;
                // RefreshProperties.All then makes it re-read every property.
                return 1;
            }
        }

        return value;
    }

    /// <summary>
    /// Each row needs at least four columns. The pair in columns 2 and 3 is added when column 2 is
    /// not DBNull, and the pair in 4 and 5 only when the row has more than five items. Example:
    /// {1,"A",7,"x",8,"y"} gives "[1, A, 7:x , 8:y]". Rows are joined with no separator.
    /// </summary>
    public override object ToDisplayValue(List<object[]> rows, TypeMaker typeMaker)
    {
        StringBuilder text = new StringBuilder();

        for (int i = 0; i < rows.Count; i++)
        {
            text.AppendFormat("[{0}, {1}", rows[i][0], rows[i][1]);

            bool hasFirst = false;
            if (!(rows[i][2] is DBNull))
            {
                text.AppendFormat(", {0}:{1}", rows[i][2], rows[i][3]);
                hasFirst = true;
            }

            if (rows[i].Length > 5 && !(rows[i][4] is DBNull))
            {
                if (hasFirst)
                    text.Append(" ");

                text.AppendFormat(", {0}:{1}", rows[i][4], rows[i][5]);
            }

            text.Append("]");
        }

        return text.ToString();
    }

    protected abstract IEnumerable<UIDeviceData> GetDevices(IDbCommand command, int panelId,
        int zoneId);

    protected abstract IEnumerable<AccessRecord>
        GetAccessRecords(IDbCommand command, int panelId);

    protected abstract IDictionary<int, SlotValues> GetSlotValues(
        IDbCommand command, int key);

    protected abstract void
        SaveSlotValues(IDbCommand command, int panelId, int key,
            IDictionary<int, SlotValues> slotValues,
            IDictionary<int, AccessRecord> records);

    /// <summary>
    /// A separate command on the same connection leaves the bag's shared command text and
    /// parameters as they were. The cast throws if no tbldevices row has this id.
    /// </summary>
    private int Db_ReadDefaultCAzoneId(IDbCommand command, int id)
    {
        using (IDbCommand query = command.Connection.CreateCommand())
        {
            query.CommandText = "SELECT defaultCAzoneId FROM tbldevices WHERE id = @id";

            IDbDataParameter parameter = query.CreateParameter();
            parameter.ParameterName = "@id";
            parameter.DbType = DbType.Int32;
            parameter.Value = id;
            query.Parameters.Add(parameter);
            return (int) query.ExecuteScalar();
        } // using
    }
}
