using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SYTELOR.Config;
using SYTELOR.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Drop-down that picks a location (bus or node number) and shows, for an address range, what the
/// mapping entries of the panel's configuration place there. The chosen number is the value.
/// </summary>
internal sealed partial class LocationSelectorForm
{
    private readonly IValueTranslator translator;
    private readonly IDbCommand command;
    private readonly EntryIndex mappingSet;
    private readonly int deviceId;
    private readonly Action closeDropDown;
    private readonly NumericUpDown keyBox = new NumericUpDown { Minimum = 0, Maximum = 255 };
    private readonly NumericUpDown startBox = new NumericUpDown { Minimum = 0, Maximum = 255 };
    private readonly NumericUpDown endBox = new NumericUpDown { Minimum = 0, Maximum = 255, Value = 255 };
    private readonly ListBox descriptionList = new ListBox { Dock = DockStyle.Fill };
    private object selection;

    internal LocationSelectorForm(IValueTranslator translator, IDbCommand command, TTableData tableData, string propertyId,
        TypeMaker typeMaker, Action closeDropDown, string caption, EntryIndex mappingSet)
    {
        this.translator = translator;
        this.command = command;
        this.mappingSet = mappingSet;
        this.closeDropDown = closeDropDown;
        deviceId = tableData.keyValuesList != null && tableData.keyValuesList.Count > 0 ? Convert.ToInt32(tableData.keyValuesList[0]) : 0;
        Name = propertyId;

        var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
        ok.Click += (sender, e) =>
        {
            selection = GetSelectionKey();
            this.closeDropDown();
        };
        var inputs = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        inputs.Controls.AddRange(new Control[] { new Label { Text = CultureResources.GetString(caption), AutoSize = true }, keyBox, startBox, endBox });
        Controls.Add(descriptionList);
        Controls.Add(inputs);
        Controls.Add(ok);
        ClientSize = new System.Drawing.Size(320, 200);

        keyBox.ValueChanged += (sender, e) => RefreshDescriptions();
        startBox.ValueChanged += (sender, e) => RefreshDescriptions();
        endBox.ValueChanged += (sender, e) => RefreshDescriptions();
    }

    internal object GetSelection() => selection;

    internal object GetValue() => selection;

    internal object GetSelectedValue() => selection;

    private int GetSelectionKey() => (int)keyBox.Value;

    private int GetSelectionStart() => (int)startBox.Value;

    private int GetSelectionEnd() => (int)endBox.Value;

    private void RefreshDescriptions()
    {
        descriptionList.Items.Clear();
        if (mappingSet != null)
        {
            descriptionList.Items.AddRange(GetDescriptions().Cast<object>().ToArray());
        }
    }

    /// <summary>One query per mapping entry: its value and type columns from its table.</summary>
    private string BuildEntryQuery(EntryIndex.EntryRecord entry)
    {
        return string.Format("SELECT '{0}', {1}, '{2}', {3} FROM {4}",
            entry.GetTargetLabel(), entry.GetTargetSource(), entry.GetTargetKind(), entry.GetTargetId(), entry.GetTargetPath());
    }

    /// <summary>Only values inside the chosen address range are listed.</summary>
    private bool IsDisplayed(Tuple<string, int, string, int> row)
    {
        return row.Item2 >= GetSelectionStart() && row.Item2 <= GetSelectionEnd();
    }

    private string FormatPrimaryValue(int value) => translator.FormatRegionName(value);

    private string FormatSecondaryValue(int value) => translator.FormatTimezoneName(value);
}
