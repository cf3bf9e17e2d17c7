/*
 * Shows two drop-down lists of AccessRecord entries from one shared dictionary, each headed by the
 * AccessRecord.agc placeholder that reads as no selection. A record chosen in one list is removed
 * from the other, whether the user commits a choice or a value is set from code. Each list's
 * selection fills two read-only boxes with that record's start and end dates. Callers set choices
 * by dictionary key, read them back as the records' Index, and can disable the second list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

internal sealed class PeriodPickerForm : Form
{
    private readonly IDictionary<int, AccessRecord> records;

    private IContainer components;
    private Label firstLabel;
    private ComboBox firstComboBox;
    private Label secondLabel;
    private ComboBox secondComboBox;
    private Label durationLabel;
    private Label fromLabel;
    private Button okButton;
    private TextBox firstFromTextBox;
    private TextBox firstToTextBox;
    private TextBox secondFromTextBox;
    private TextBox secondToTextBox;

    internal PeriodPickerForm(IDictionary<int, AccessRecord> records)
    {
        this.records = records;
        
        InitializeComponent();

        // This runs after InitializeComponent, which creates the combo boxes. Nothing is excluded
        // yet, so both lists hold every record.
        FillItems(firstComboBox, null);
        FillItems(secondComboBox, null);
    }

    internal bool IsSecondLocked()
    {
        return !secondComboBox.Enabled;
    }

    internal void SetSecondLocked(bool locked)
    {
        secondComboBox.Enabled = !locked;
    }

    internal int? GetFirstValue()
    {
        return GetSelectedId(firstComboBox);
    }

    internal void SetFirstValue(int? value)
    {
        SelectValue(firstComboBox, value, secondComboBox);
    }

    internal int? GetSecondValue()
    {
        return GetSelectedId(secondComboBox);
    }

    internal void SetSecondValue(int? value)
    {
        SelectValue(secondComboBox, value, firstComboBox);
    }

    private int? GetSelectedId(ComboBox comboBox)
    {
        AccessRecord selected = comboBox.SelectedItem as AccessRecord;

        // No selection and the placeholder both read as null.
        if (selected == null || selected == AccessRecord.agc)
        {
            return null;
        }

        return new int?(selected.Index);
    }

    private void SelectValue(ComboBox comboBox, int? value, ComboBox otherComboBox)
    {
        AccessRecord selected;

        // A null value, or a key missing from the dictionary, selects the placeholder.
        if (!value.HasValue || !(records.TryGetValue(value.Value, out selected)))
        {
            selected = AccessRecord.agc;
        }

        comboBox.SelectedItem = selected;

        // SelectionChangeCommitted fires only for user actions, so a value set from code refreshes
        // the other list here.
        FillItems(otherComboBox, selected);
    }

    private void FillItems(ComboBox comboBox, AccessRecord excluded)
    {
        // The selection is saved before Clear and restored after the refill, so a record still in
        // the list stays selected.
        object selected = comboBox.SelectedItem;

        comboBox.Items.Clear();
        comboBox.Items.Add(AccessRecord.agc);

        AccessRecord[] items = records.Values.Where(record => record != excluded).ToArray();
        comboBox.Items.AddRange(items);
        comboBox.SelectedItem = selected;
    }

    private void FirstComboBox_SelectionChangeCommitted(object sender, EventArgs args)
    {
        FillItems(secondComboBox, firstComboBox.SelectedItem as AccessRecord);
    }

    private void SecondComboBox_SelectionChangeCommitted(object sender, EventArgs args)
    {
        FillItems(firstComboBox, secondComboBox.SelectedItem as AccessRecord);
    }

    private void FirstComboBox_SelectedIndexChanged(object sender, EventArgs args)
    {
        AccessRecord record = firstComboBox.SelectedItem as AccessRecord;

        // A record whose Index is 0 or below leaves both date boxes empty, just like no selection.
        if (record == null || record.Index <= 0)
        {
            firstFromTextBox.Text = null;
            firstToTextBox.Text = null;
        }
        else
        {
            // Times are converted to local time and shown as long dates, without the time of day.
            firstFromTextBox.Text = record.GetStartTime().ToLocalTime().ToLongDateString();
            firstToTextBox.Text = record.GetEndTime().ToLocalTime().ToLongDateString();
        }
    }

    private void SecondComboBox_SelectedIndexChanged(object sender, EventArgs args)
    {
        AccessRecord record = secondComboBox.SelectedItem as AccessRecord;

        if (record == null || record.Index <= 0)
        {
            secondFromTextBox.Text = null;
            secondToTextBox.Text = null;
        }
        else
        {
            secondFromTextBox.Text = record.GetStartTime().ToLocalTime().ToLongDateString();
            secondToTextBox.Text = record.GetEndTime().ToLocalTime().ToLongDateString();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(PeriodPickerForm));

        firstLabel = new Label();
        firstComboBox = new ComboBox();
        secondLabel = new Label();
        secondComboBox = new ComboBox();
        durationLabel = new Label();
        fromLabel = new Label();
        okButton = new Button();
        firstFromTextBox = new TextBox();
        firstToTextBox = new TextBox();
        secondFromTextBox = new TextBox();
        secondToTextBox = new TextBox();
        base.SuspendLayout();

        resources.ApplyResources(firstLabel, "cmbLabel");
        firstLabel.Name = "cmbLabel";

        firstComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        firstComboBox.FormattingEnabled = true;

        resources.ApplyResources(firstComboBox, "cmb");
        firstComboBox.Name = "cmb";
        firstComboBox.SelectedIndexChanged += new EventHandler(FirstComboBox_SelectedIndexChanged);
        firstComboBox.SelectionChangeCommitted += new EventHandler(FirstComboBox_SelectionChangeCommitted);

        resources.ApplyResources(secondLabel, "accLabel");
        secondLabel.Name = "accLabel";

        secondComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        secondComboBox.FormattingEnabled = true;

        resources.ApplyResources(secondComboBox, "acc");
        secondComboBox.Name = "acc";
        secondComboBox.SelectedIndexChanged += new EventHandler(SecondComboBox_SelectedIndexChanged);
        secondComboBox.SelectionChangeCommitted += new EventHandler(SecondComboBox_SelectionChangeCommitted);

        resources.ApplyResources(durationLabel, "durLabel");
        durationLabel.Name = "durLabel";

        resources.ApplyResources(fromLabel, "fromLabel");
        fromLabel.Name = "fromLabel";

        okButton.DialogResult = DialogResult.OK;

        resources.ApplyResources(okButton, "parOk");
        okButton.Name = "parOk";
        okButton.UseVisualStyleBackColor = true;

        resources.ApplyResources(firstFromTextBox, "fromT");
        firstFromTextBox.Name = "fromT";
        firstFromTextBox.ReadOnly = true;

        resources.ApplyResources(firstToTextBox, "toT");
        firstToTextBox.Name = "toT";
        firstToTextBox.ReadOnly = true;

        resources.ApplyResources(secondFromTextBox, "fromP");
        secondFromTextBox.Name = "fromP";
        secondFromTextBox.ReadOnly = true;

        resources.ApplyResources(secondToTextBox, "toP");
        secondToTextBox.Name = "toP";
        secondToTextBox.ReadOnly = true;

        resources.ApplyResources(this, "$this");
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(secondToTextBox);
        base.Controls.Add(secondFromTextBox);
        base.Controls.Add(firstToTextBox);
        base.Controls.Add(firstFromTextBox);
        base.Controls.Add(okButton);
        base.Controls.Add(fromLabel);
        base.Controls.Add(durationLabel);
        base.Controls.Add(secondComboBox);
        base.Controls.Add(secondLabel);
        base.Controls.Add(firstComboBox);
        base.Controls.Add(firstLabel);
        base.Name = StringTable.GetString2(908884657);

        base.ResumeLayout(false);
        base.PerformLayout();
    }
}
