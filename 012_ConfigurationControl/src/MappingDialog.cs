// The gate-mapping editor's dialog (012 DeviceListDisplay), which no part holds: written from the
// editor's calls. One row per UI device of the panel; a device is bound to up to two of the panel's
// gates (a first and a last), kept as the device code's range of gate ids.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class MappingDialog : Form
{
    private readonly DataGridView grid = new DataGridView();
    private readonly Button okButton = new Button();
    private readonly Button cancelButton = new Button();
    private readonly IList<UIDeviceData> devices;
    private readonly IDictionary<int, ValidityPeriod> gates;

    internal MappingDialog(IDictionary<int, UIDeviceData> devices, IDictionary<int, ValidityPeriod> gates, PropBag propBag)
    {
        this.devices = devices.Values.OrderBy(device => device.Code).ToList();
        this.gates = gates;

        Width = 520;
        Height = 400;
        okButton.Text = "OK";
        okButton.DialogResult = DialogResult.OK;
        okButton.Dock = DockStyle.Bottom;
        cancelButton.Text = "Cancel";
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Dock = DockStyle.Bottom;
        AcceptButton = okButton;
        CancelButton = cancelButton;

        grid.Dock = DockStyle.Fill;
        grid.AllowUserToAddRows = false;
        grid.AllowUserToDeleteRows = false;
        grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Device", ReadOnly = true });
        grid.Columns.Add(GateColumn("First"));
        grid.Columns.Add(GateColumn("Last"));

        foreach (UIDeviceData device in this.devices)
        {
            grid.Rows.Add(device.ToString(), string.Empty, string.Empty);
        }

        Controls.Add(grid);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
    }

    /// <summary>
    /// A column choosing one of the panel's gates, or none (empty).
    /// </summary>
    private DataGridViewComboBoxColumn GateColumn(string name)
    {
        var column = new DataGridViewComboBoxColumn { Name = name };

        column.Items.Add(string.Empty);

        foreach (ValidityPeriod gate in gates.Values)
        {
            column.Items.Add(GateText(gate));
        }

        return column;
    }

    private static string GateText(ValidityPeriod gate)
    {
        return gate.GetId() + " " + gate;
    }

    /// <summary>
    /// Shows the devices' current bindings (by device code); a bound gate the panel no longer has
    /// is left unselected.
    /// </summary>
    internal void LoadChildren(IDictionary<int, IntRange> bindings)
    {
        for (int i = 0; i < devices.Count; i++)
        {
            IntRange range;

            if (bindings.TryGetValue(devices[i].Code, out range))
            {
                grid.Rows[i].Cells[1].Value = Text(range.minValue);
                grid.Rows[i].Cells[2].Value = Text(range.maxValue);
            }
        }
    }

    private string Text(int? gateId)
    {
        ValidityPeriod gate;

        return gateId.HasValue && gates.TryGetValue(gateId.Value, out gate) ? GateText(gate) : string.Empty;
    }

    /// <summary>
    /// The bindings as edited: each device bound to at least one gate, by its code.
    /// </summary>
    internal IDictionary<int, IntRange> GetMainDataModel()
    {
        var bindings = new Dictionary<int, IntRange>();

        for (int i = 0; i < devices.Count; i++)
        {
            int? first = GateId(grid.Rows[i].Cells[1].Value);
            int? last = GateId(grid.Rows[i].Cells[2].Value);

            if (first.HasValue || last.HasValue)
            {
                bindings[devices[i].Code] = new IntRange(devices[i].Code, first ?? last, first.HasValue ? last : null);
            }
        }

        return bindings;
    }

    private int? GateId(object value)
    {
        foreach (ValidityPeriod gate in gates.Values)
        {
            if (string.Equals(value as string, GateText(gate), StringComparison.Ordinal))
            {
                return gate.GetId();
            }
        }

        return null;
    }
}
