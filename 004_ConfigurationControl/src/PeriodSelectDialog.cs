/*
 * Lets the user pick up to two records from a shared dictionary, each in its own combo box, and
 * shows each pick's first and last day. Each box lists None plus the records that
 * ComboFillContext.IsOffered accepts given the other box's selection, so picking in one box
 * refills the other. Callers set and read picks by id through the Get and Set methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

internal sealed partial class PeriodSelectDialog : Form
{
    private readonly IDictionary<int, AdditionalRecord> records;
    private IContainer components;
    private Label firstLabel;
    private ComboBox firstComboBox;
    private Label secondLabel;
    private ComboBox secondComboBox;
    private Label startLabel;
    private Label endLabel;
    private Button okButton;
    private TextBox firstStartTextBox;
    private TextBox firstEndTextBox;
    private TextBox secondStartTextBox;
    private TextBox secondEndTextBox;

    /// <summary>
    /// records is stored before the fill calls, which read it, and the boxes exist only after
    /// InitializeComponent.
    /// </summary>
    internal PeriodSelectDialog(IDictionary<int, AdditionalRecord> records)
    {
        this.records = records;
        InitializeComponent();
        FillComboBox(firstComboBox, null);
        FillComboBox(secondComboBox, null);
    }

    internal bool IsSecondDisabled()
    {
        return !secondComboBox.Enabled;
    }

    internal void SetSecondDisabled(bool disabled)
    {
        secondComboBox.Enabled = !disabled;
    }

    internal int? GetFirstId()
    {
        return GetSelectedId(firstComboBox);
    }

    internal void SetFirstId(int? id)
    {
        SelectRecord(firstComboBox, id, secondComboBox);
    }

    internal int? GetSecondId()
    {
        return GetSelectedId(secondComboBox);
    }

    internal void SetSecondId(int? id)
    {
        SelectRecord(secondComboBox, id, firstComboBox);
    }

    /// <summary>
    /// No selection and None both give null.
    /// </summary>
    private int? GetSelectedId(ComboBox comboBox)
    {
        AdditionalRecord record = comboBox.SelectedItem as AdditionalRecord;
        if (record == null || (object)record == AdditionalRecord.None)
            return null;
        return record.GetId();
    }

    /// <summary>
    /// Unknown or null ids select None. The other box is refilled here because
    /// SelectionChangeCommitted fires only on user picks.
    /// </summary>
    private void SelectRecord(ComboBox comboBox, int? id, ComboBox otherComboBox)
    {
        AdditionalRecord record;
        if (!id.HasValue || !records.TryGetValue(id.Value, out record))
            record = AdditionalRecord.None;
        comboBox.SelectedItem = record;
        FillComboBox(otherComboBox, record);
    }

    /// <summary>
    /// Reselects the previous item; None is added first so it can always be found again.
    /// </summary>
    private void FillComboBox(ComboBox comboBox, AdditionalRecord target)
    {
        ComboFillContext context = new ComboFillContext();
        context.Target = target;
        object selected = comboBox.SelectedItem;
        comboBox.Items.Clear();
        comboBox.Items.Add(AdditionalRecord.None);
        AdditionalRecord[] available = records.Values.Where(context.IsOffered).ToArray();
        comboBox.Items.AddRange(available);
        comboBox.SelectedItem = selected;
    }

    /// <summary>
    /// Runs only on user picks and narrows the other box to fit the new choice.
    /// </summary>
    private void FirstComboBox_SelectionChangeCommitted(object sender, EventArgs e)
    {
        FillComboBox(secondComboBox, firstComboBox.SelectedItem as AdditionalRecord);
    }

    private void SecondComboBox_SelectionChangeCommitted(object sender, EventArgs e)
    {
        FillComboBox(firstComboBox, secondComboBox.SelectedItem as AdditionalRecord);
    }

    /// <summary>
    /// Fires for programmatic changes as well, so the dates follow SelectRecord and FillComboBox
    /// too.
    /// </summary>
    private void FirstComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        ShowPeriod(firstComboBox.SelectedItem as AdditionalRecord, firstStartTextBox, firstEndTextBox);
    }

    private void SecondComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        ShowPeriod(secondComboBox.SelectedItem as AdditionalRecord, secondStartTextBox, secondEndTextBox);
    }

    /// <summary>
    /// No record, or an id of 0 or less, clears both boxes; otherwise the dates are shown as local
    /// long dates.
    /// </summary>
    private static void ShowPeriod(AdditionalRecord record, TextBox startTextBox, TextBox endTextBox)
    {
        if (record == null || record.GetId() <= 0)
        {
            startTextBox.Text = null;
            endTextBox.Text = null;
            return;
        }
        startTextBox.Text = record.GetFirstDay().ToLocalTime().ToLongDateString();
        endTextBox.Text = record.GetLastDay().ToLocalTime().ToLongDateString();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// DropDownList boxes allow only listed items, and the date boxes are read-only.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(PeriodSelectDialog));
        firstLabel = new Label();
        firstComboBox = new ComboBox();
        secondLabel = new Label();
        secondComboBox = new ComboBox();
        startLabel = new Label();
        endLabel = new Label();
        okButton = new Button();
        firstStartTextBox = new TextBox();
        firstEndTextBox = new TextBox();
        secondStartTextBox = new TextBox();
        secondEndTextBox = new TextBox();
        SuspendLayout();
        // 
        // firstLabel
        // 
        resources.ApplyResources(firstLabel, StringTable.bdb(-1942078746));
        firstLabel.Name = StringTable.bdb(-1942078746);
        // 
        // firstComboBox
        // 
        firstComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        firstComboBox.FormattingEnabled = true;
        resources.ApplyResources(firstComboBox, StringTable.bdb(-1942078755));
        firstComboBox.Name = StringTable.bdb(-1942078755);
        firstComboBox.SelectedIndexChanged += new EventHandler(FirstComboBox_SelectedIndexChanged);
        firstComboBox.SelectionChangeCommitted += new EventHandler(FirstComboBox_SelectionChangeCommitted);
        // 
        // secondLabel
        // 
        resources.ApplyResources(secondLabel, StringTable.bdb(-1942078795));
        secondLabel.Name = StringTable.bdb(-1942078795);
        // 
        // secondComboBox
        // 
        secondComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        secondComboBox.FormattingEnabled = true;
        resources.ApplyResources(secondComboBox, StringTable.bdb(-1942078808));
        secondComboBox.Name = StringTable.bdb(-1942078808);
        secondComboBox.SelectedIndexChanged += new EventHandler(SecondComboBox_SelectedIndexChanged);
        secondComboBox.SelectionChangeCommitted += new EventHandler(SecondComboBox_SelectionChangeCommitted);
        // 
        // startLabel
        // 
        resources.ApplyResources(startLabel, StringTable.bdb(-1942078848));
        startLabel.Name = StringTable.bdb(-1942078848);
        // 
        // endLabel
        // 
        resources.ApplyResources(endLabel, StringTable.bdb(-1942078857));
        endLabel.Name = StringTable.bdb(-1942078857);
        // 
        // okButton
        // 
        okButton.DialogResult = DialogResult.OK;
        resources.ApplyResources(okButton, StringTable.bdb(-1942040313));
        okButton.Name = StringTable.bdb(-1942040313);
        okButton.UseVisualStyleBackColor = true;
        // 
        // firstStartTextBox
        // 
        resources.ApplyResources(firstStartTextBox, StringTable.bdb(-1942078872));
        firstStartTextBox.Name = StringTable.bdb(-1942078872);
        firstStartTextBox.ReadOnly = true;
        // 
        // firstEndTextBox
        // 
        resources.ApplyResources(firstEndTextBox, StringTable.bdb(-1942078884));
        firstEndTextBox.Name = StringTable.bdb(-1942078884);
        firstEndTextBox.ReadOnly = true;
        // 
        // secondStartTextBox
        // 
        resources.ApplyResources(secondStartTextBox, StringTable.bdb(-1942078927));
        secondStartTextBox.Name = StringTable.bdb(-1942078927);
        secondStartTextBox.ReadOnly = true;
        // 
        // secondEndTextBox
        // 
        resources.ApplyResources(secondEndTextBox, StringTable.bdb(-1942078939));
        secondEndTextBox.Name = StringTable.bdb(-1942078939);
        secondEndTextBox.ReadOnly = true;
        // 
        // PeriodSelectDialog
        // 
        resources.ApplyResources(this, StringTable.bdb(-1942057782));
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(secondEndTextBox);
        Controls.Add(secondStartTextBox);
        Controls.Add(firstEndTextBox);
        Controls.Add(firstStartTextBox);
        Controls.Add(okButton);
        Controls.Add(endLabel);
        Controls.Add(startLabel);
        Controls.Add(secondComboBox);
        Controls.Add(secondLabel);
        Controls.Add(firstComboBox);
        Controls.Add(firstLabel);
        Name = StringTable.bdb(-1942078954);
        ResumeLayout(false);
        PerformLayout();
    }

    private sealed partial class ComboFillContext
    {
        /// <summary>
        /// Selection of the other box, or null, set before filtering.
        /// </summary>
        public AdditionalRecord Target;
    }
}
