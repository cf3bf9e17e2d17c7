using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ZalvaRel.Configuration;

/// <summary>
/// The grid of EventMappingForm, written from its calls: one row per EventRow
/// (source type, source item, panel id, sub-device id, active flag; at most four, as the form saves four), the
/// item checked against the source's group of ItemGroups. RowStateCallback says whether every row has a type.
/// </summary>
internal sealed class EventRowGrid : DataGridView
{
    internal delegate void RowSourceCallback(bool enabled);

    private const int MaxRows = 4;

    private readonly TypeSignature signature;

    private int currentRow = -1;

    public RowSourceCallback RowStateCallback;

    public EventRowGrid(IDbCommand command, TypeSignature signature, List<EventRow> rows)
    {
        this.signature = signature;
        AllowUserToAddRows = true;
        AllowUserToDeleteRows = true;
        AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

        var type = new DataGridViewComboBoxColumn { Name = "EQPTYPE", HeaderText = "EQPTYPE", ValueType = typeof(int), DisplayMember = "Key", ValueMember = "Value" };
        type.DataSource = Enum.GetValues(signature.PrimaryType).Cast<object>()
            .Select(value => new KeyValuePair<string, int>(Enum.GetName(signature.PrimaryType, value), Convert.ToInt32(value))).ToList();
        Columns.Add(type);
        Columns.Add(new DataGridViewTextBoxColumn { Name = "MFCDEVID", HeaderText = "MFCDEVID" });
        Columns.Add(new DataGridViewTextBoxColumn { Name = "MFCPNLID", HeaderText = "MFCPNLID" });
        Columns.Add(new DataGridViewTextBoxColumn { Name = "SBDEVID", HeaderText = "SBDEVID" });
        Columns.Add(new DataGridViewCheckBoxColumn { Name = "NOTLINKLOGPROC", HeaderText = "NOTLINKLOGPROC" });

        foreach (EventRow row in rows.Take(MaxRows))
        {
            Rows.Add(row.PrimaryId, IdText(row.SecondaryId), IdText(row.TertiaryId), IdText(row.QuaternaryId), row.IsActive);
        }

        CellValueChanged += (sender, e) => OnRowStateChanged();
        RowsRemoved += (sender, e) => OnRowStateChanged();
        UserAddedRow += (sender, e) => { AllowUserToAddRows = Rows.Count <= MaxRows; OnRowStateChanged(); };
    }

    /// <summary>
    /// The rows as entered; an empty id cell is -1. A cell that isn't a number, or an item that isn't in its
    /// source's group, throws, and GetCurrentRowIndex gives the row at fault.
    /// </summary>
    public List<EventRow> GetRows()
    {
        var list = new List<EventRow>();
        foreach (DataGridViewRow gridRow in Rows)
        {
            if (gridRow.IsNewRow)
            {
                continue;
            }

            currentRow = gridRow.Index;
            var row = new EventRow
            {
                PrimaryId = gridRow.Cells[0].Value == null ? -1 : Convert.ToInt32(gridRow.Cells[0].Value),
                SecondaryId = ParseId(gridRow.Cells[1].Value),
                TertiaryId = ParseId(gridRow.Cells[2].Value),
                QuaternaryId = ParseId(gridRow.Cells[3].Value),
                IsActive = gridRow.Cells[4].Value is bool && (bool)gridRow.Cells[4].Value
            };

            IList<ItemData> group = GroupOf(row.PrimaryId);
            if (group != null && row.SecondaryId != -1 && !group.Any(item => item.Id == row.SecondaryId))
            {
                throw new ArgumentOutOfRangeException("MFCDEVID");
            }

            list.Add(row);
        }
        return list;
    }

    public int GetCurrentRowIndex()
    {
        return currentRow;
    }

    private IList<ItemData> GroupOf(int sourceType)
    {
        if (signature.ItemGroups == null)
        {
            return null;
        }

        int index = Array.IndexOf(Enum.GetValues(signature.PrimaryType).Cast<object>().Select(Convert.ToInt32).ToArray(), sourceType);
        return index < 0 || index >= signature.ItemGroups.Count ? null : signature.ItemGroups[index];
    }

    private void OnRowStateChanged()
    {
        if (RowStateCallback != null)
        {
            RowStateCallback(Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow).All(row => row.Cells[0].Value != null));
        }
    }

    private static string IdText(int id)
    {
        return id == -1 ? string.Empty : id.ToString();
    }

    private static int ParseId(object value)
    {
        string text = Convert.ToString(value);
        return string.IsNullOrEmpty(text) ? -1 : int.Parse(text);
    }
}
