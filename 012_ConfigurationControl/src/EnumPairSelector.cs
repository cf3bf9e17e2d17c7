/*
 * Edits one SpecialDayRecord through a row of four drop-down lists (id, month, day, kind), an
 * active check box and two buttons. The id list is bound to the values of idType, and the position
 * of the chosen id picks the month enum type from monthTypes and the day list from dayLists, so
 * both arrays must follow the order of Enum.GetValues(idType). SetSelection pushes a record into
 * the controls and GetSelection builds a new record from them, while value changes and button
 * clicks are reported through the three public delegates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class EnumPairSelector : UserControl
{
    public delegate void ControlSelectionHandler(Control p0);

    /// <summary>
    /// Receives this control when the id changes and null when the month, day, kind or active value
    /// changes.
    /// </summary>
    public ControlSelectionHandler selectionChanging;

    public ControlSelectionHandler firstActionRequested;

    public ControlSelectionHandler secondActionRequested;

    private Type idType;

    /// <summary>
    /// Indexed by the id's position; a null entry means that id has no month, so the month box is
    /// disabled and Month reads back as -1.
    /// </summary>
    private Type[] monthTypes;

    private Type kindType;

    /// <summary>
    /// Set last in the type-taking constructor: binding DataSource there fires
    /// SelectedIndexChanged, and the handlers return early while this is false, so no delegate runs
    /// during setup. The parameterless constructor never sets it, so such an instance raises no
    /// selectionChanging.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// Parallel to monthTypes; a null entry disables the day box and gives Day -1, otherwise the
    /// list is bound to the day box and Day comes from the chosen item's index field.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.Generic.List<ItemData>> dayLists;

    /// <summary>
    /// Holds the last record set or read; ReadSelection replaces it with a fresh record on every
    /// call.
    /// </summary>
    private SpecialDayRecord selection;

    private IContainer components;

    private ComboBox idComboBox;

    private ComboBox monthComboBox;

    private ComboBox dayComboBox;

    private ComboBox kindComboBox;

    private Button firstButton;

    private Button secondButton;

    private CheckBox activeCheckBox;

    public EnumPairSelector()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Either idType or kindType may be null, which disables that box; month, day and the check box
    /// start disabled until an id is chosen.
    /// </summary>
    public EnumPairSelector(Type idType, Type[] monthTypes, System.Collections.Generic.List<System.Collections.Generic.List<ItemData>> dayLists, Type kindType)
    {
        this.InitializeComponent();
        this.idType = idType;
        this.monthTypes = monthTypes;
        this.kindType = kindType;
        this.dayLists = dayLists;
        if (idType != null)
        {
            this.idComboBox.DataSource = Enum.GetValues(idType);
            // Clearing the selection after binding leaves the id box empty, so ReadSelection
            // returns the all -1 record until an id is picked.
            this.idComboBox.SelectedItem = null;
        }
        else
        {
            this.idComboBox.Enabled = false;
        }
        this.monthComboBox.Enabled = false;
        this.dayComboBox.Enabled = false;
        if (kindType != null)
        {
            this.kindComboBox.DataSource = Enum.GetValues(kindType);
            this.kindComboBox.SelectedItem = null;
        }
        else
        {
            this.kindComboBox.Enabled = false;
        }
        this.activeCheckBox.Enabled = false;
        this.initialized = true;
    }

    public void SetSelection(SpecialDayRecord record)
    {
        this.selection = record;
        this.ApplySelection(this.selection);
    }

    public SpecialDayRecord GetSelection()
    {
        return this.ReadSelection();
    }

    /// <summary>
    /// The id is selected first because changing SelectedIndex fires OnIdSelectedIndexChanged,
    /// which binds that id's month and day lists, so the indexes set below point into the right
    /// items. A null record changes nothing.
    /// </summary>
    private void ApplySelection(SpecialDayRecord record)
    {
        if (record != null)
        {
            int idIndex = -1;
            // If the id is not found, idIndex stays -1, the id box is cleared and the rest of the
            // record is not applied.
            idIndex = this.IndexOfValue(this.idType, record.Id);
            if (idIndex > -1)
            {
                this.idComboBox.SelectedIndex = idIndex;
            }
            else
            {
                this.idComboBox.SelectedIndex = -1;
                return;
            }
            // Example: with record.Id at the third position of idType, idIndex is 2 and Month is
            // looked up in monthTypes[2]; a null type or a missing value leaves the month box
            // empty.
            int index = this.monthTypes[idIndex] != null ? this.IndexOfValue(this.monthTypes[idIndex], record.Month) : -1;
            if (index > -1)
            {
                this.monthComboBox.SelectedIndex = index;
            }
            else
            {
                this.monthComboBox.SelectedIndex = -1;
            }
            if (this.dayLists[idIndex] == null)
            {
                this.dayComboBox.SelectedIndex = -1;
                this.dayComboBox.Enabled = false;
            }
            else
            {
                index = this.IndexOfItem(this.dayLists[idIndex], record.Day);
                if (index > -1)
                {
                    this.dayComboBox.SelectedIndex = index;
                }
                else
                {
                    this.dayComboBox.SelectedIndex = -1;
                }
            }
            // The kind box is enabled only when the kind is found; when it is not, its enabled
            // state stays as it was.
            index = this.kindType != null ? this.IndexOfValue(this.kindType, record.Kind) : -1;
            if (index > -1)
            {
                this.kindComboBox.Enabled = true;
                this.kindComboBox.SelectedIndex = index;
            }
            else
            {
                this.kindComboBox.SelectedIndex = -1;
            }
            this.activeCheckBox.Checked = Convert.ToBoolean(record.IsActive);
        }
    }

    /// <summary>
    /// Returns the position of value in Enum.GetValues(enumType), the same order the bound boxes
    /// show, or -1. Each value is unboxed to int, so enumType needs int as its underlying type.
    /// Example: for values A=5 and B=9, value 9 gives 1.
    /// </summary>
    private int IndexOfValue(Type enumType, int value)
    {
        int index = -1;
        Array values = Enum.GetValues(enumType);
        foreach (int enumValue in values)
        {
            index++;
            if (enumValue == value)
            {
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// Matches on each item's index field and returns the item's list position; an empty list or no
    /// match gives -1.
    /// </summary>
    private int IndexOfItem(System.Collections.Generic.List<ItemData> items, int value)
    {
        int index = -1;
        foreach (ItemData itemData in items)
        {
            index++;
            if (itemData.index == value)
            {
                return index;
            }
        }
        return -1;
    }

    private Type GetMonthType(int index)
    {
        return this.monthTypes[index];
    }

    /// <summary>
    /// With no id chosen, every numeric field is -1 and IsActive keeps the new record's default.
    /// Otherwise month and kind are parsed back from the text of the selected enum value, and day
    /// is the index field of the selected item in that id's day list.
    /// </summary>
    private SpecialDayRecord ReadSelection()
    {
        this.selection = new SpecialDayRecord();
        if (this.idComboBox.SelectedItem == null)
        {
            this.selection.Id = -1;
            this.selection.Month = -1;
            this.selection.Day = -1;
            this.selection.Kind = -1;
            return this.selection;
        }
        if (this.idType == null)
        {
            this.selection.Id = -1;
        }
        else
        {
            // Enum.Parse on the trimmed display text turns the shown name back into its value.
            this.selection.Id = (int)Enum.Parse(this.idType, this.idComboBox.SelectedItem.ToString().Trim());
        }
        this.selection.Month = this.monthTypes[this.idComboBox.SelectedIndex] == null ? -1 : (int)Enum.Parse(this.monthTypes[this.idComboBox.SelectedIndex], this.monthComboBox.SelectedItem.ToString().Trim());
        if (this.dayLists[this.idComboBox.SelectedIndex] == null)
        {
            this.selection.Day = -1;
        }
        else
        {
            // Example: if the day box shows its second item, SelectedIndex is 1 and Day is that
            // item's index field, whatever number it holds.
            this.selection.Day = this.dayLists[this.idComboBox.SelectedIndex][this.dayComboBox.SelectedIndex].index;
        }
        // Kind is read only while its box is enabled, so disabling it through SetControlEnabled or
        // ResetSelection makes Kind -1.
        if (this.kindType != null && this.kindComboBox.Enabled)
        {
            this.selection.Kind = (int)Enum.Parse(this.kindType, this.kindComboBox.SelectedItem.ToString().Trim());
        }
        else
        {
            this.selection.Kind = -1;
        }
        this.selection.IsActive = this.activeCheckBox.Checked;
        return this.selection;
    }

    /// <summary>
    /// Both buttons only forward the click with this control as argument; with no handler attached
    /// a click does nothing.
    /// </summary>
    private void OnFirstButtonClick(object sender, EventArgs e)
    {
        if (this.firstActionRequested != null)
        {
            this.firstActionRequested(this);
        }
    }

    private void OnSecondButtonClick(object sender, EventArgs e)
    {
        if (this.secondActionRequested != null)
        {
            this.secondActionRequested(this);
        }
    }

    /// <summary>
    /// Codes 1, 2, 3 and 5 pick the id, month, day and kind boxes and 4 the check box; any other
    /// code is ignored. A true disable clears and disables the control, while false selects the
    /// first item, which needs at least one item in the box, and enables it.
    /// </summary>
    public void SetControlEnabled(int control, bool disable)
    {
        switch (control)
        {
            case 1:
                if (disable)
                {
                    this.idComboBox.SelectedItem = null;
                }
                else
                {
                    // When the index changes this fires the id handler, which rebinds month and
                    // day for the first id.
                    this.idComboBox.SelectedIndex = 0;
                }
                this.idComboBox.Enabled = !disable;
                break;
            case 2:
                if (disable)
                {
                    this.monthComboBox.SelectedItem = null;
                }
                else
                {
                    this.monthComboBox.SelectedIndex = 0;
                }
                this.monthComboBox.Enabled = !disable;
                break;
            case 3:
                if (disable)
                {
                    this.dayComboBox.SelectedItem = null;
                }
                else
                {
                    this.dayComboBox.SelectedIndex = 0;
                }
                this.dayComboBox.Enabled = !disable;
                break;
            case 5:
                if (disable)
                {
                    this.kindComboBox.SelectedItem = null;
                }
                else
                {
                    this.kindComboBox.SelectedIndex = 0;
                }
                this.kindComboBox.Enabled = !disable;
                break;
            case 4:
                if (disable)
                {
                    this.activeCheckBox.Checked = false;
                }
                this.activeCheckBox.Enabled = !disable;
                break;
        }
    }

    /// <summary>
    /// Clearing the id raises its change handler, which notifies selectionChanging but leaves the
    /// other boxes alone because no id is selected.
    /// </summary>
    internal void ResetSelection()
    {
        this.idComboBox.SelectedItem = null;
        this.monthComboBox.SelectedItem = null;
        this.monthComboBox.Enabled = false;
        this.dayComboBox.SelectedItem = null;
        this.dayComboBox.Enabled = false;
        this.kindComboBox.SelectedItem = null;
        this.kindComboBox.Enabled = false;
        this.activeCheckBox.Checked = false;
        this.activeCheckBox.Enabled = false;
    }

    /// <summary>
    /// selectionChanging runs before rebinding, so a handler still sees the previous id's month and
    /// day values. An empty id leaves month and day as they are.
    /// </summary>
    private void OnIdSelectedIndexChanged(object sender, EventArgs e)
    {
        if (!this.initialized)
        {
            return;
        }
        if (this.selectionChanging != null)
        {
            this.selectionChanging(this);
        }
        int selectedIndex = ((ComboBox)sender).SelectedIndex;
        if (this.idComboBox.SelectedItem != null)
        {
            if (this.monthTypes[selectedIndex] != null)
            {
                this.monthComboBox.DataSource = Enum.GetValues(this.GetMonthType(selectedIndex));
                this.monthComboBox.SelectedItem = 0;
                this.monthComboBox.Enabled = true;
            }
            else
            {
                this.monthComboBox.Enabled = false;
                this.monthComboBox.SelectedItem = null;
            }
            if (this.dayLists[selectedIndex] != null)
            {
                // Clearing the DataSource first drops the previous binding before the new day list
                // is bound.
                this.dayComboBox.DataSource = null;
                this.dayComboBox.DataSource = this.dayLists[selectedIndex];
                this.dayComboBox.SelectedItem = 0;
                this.dayComboBox.Enabled = true;
            }
            else
            {
                this.dayComboBox.Enabled = false;
                this.dayComboBox.SelectedItem = null;
            }
            // The check box becomes usable as soon as any id is chosen.
            this.activeCheckBox.Enabled = true;
        }
    }

    private void OnMonthDropDown(object sender, EventArgs e)
    {
        this.AdjustDropDownWidth(sender);
    }

    private void OnDayDropDown(object sender, EventArgs e)
    {
        this.AdjustDropDownWidth(sender);
    }

    /// <summary>
    /// Widens the drop-down to the widest measured item text, adding the scroll bar width when the
    /// list has more items than MaxDropDownItems; it never narrows it. Example: with 10 items,
    /// MaxDropDownItems 8 and a widest text measuring 180.7 pixels, the candidate is 180 plus the
    /// scroll bar width, used only if larger than the current width.
    /// </summary>
    private void AdjustDropDownWidth(object sender)
    {
        ComboBox comboBox;
        comboBox = (ComboBox)sender;
        int itemWidth = 0;
        int i;
        int width = comboBox.DropDownWidth;
        System.Drawing.Graphics graphics = comboBox.CreateGraphics();
        Font font = comboBox.Font;
        int scrollBarWidth = (comboBox.Items.Count > comboBox.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;
        for (i = 0; i < comboBox.Items.Count; i++)
        {
            string text = comboBox.Items[i].ToString();
            itemWidth = (int)graphics.MeasureString(text, font).Width + scrollBarWidth;
            if (width < itemWidth)
            {
                width = itemWidth;
            }
        }
        comboBox.DropDownWidth = width;
    }

    /// <summary>
    /// Passes null, so handlers get null for month, day, kind and check box changes and this
    /// control only for id changes.
    /// </summary>
    private void RaiseSelectionChanging()
    {
        if (!this.initialized)
        {
            return;
        }
        if (this.selectionChanging != null)
        {
            this.selectionChanging(null);
        }
    }

    private void OnMonthSelectedIndexChanged(object sender, EventArgs e)
    {
        this.RaiseSelectionChanging();
    }

    private void OnDaySelectedIndexChanged(object sender, EventArgs e)
    {
        this.RaiseSelectionChanging();
    }

    private void OnKindSelectedIndexChanged(object sender, EventArgs e)
    {
        this.RaiseSelectionChanging();
    }

    private void OnActiveCheckedChanged(object sender, EventArgs e)
    {
        this.RaiseSelectionChanging();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Places id at the left, then day, month, the check box, kind and the two buttons by x
    /// position, with tab order id, month, day, kind, buttons, check box. Control names and button
    /// captions come from StringLookup.
    /// </summary>
    private void InitializeComponent()
    {
        this.idComboBox = new ComboBox();
        this.monthComboBox = new ComboBox();
        this.dayComboBox = new ComboBox();
        this.kindComboBox = new ComboBox();
        this.firstButton = new Button();
        this.secondButton = new Button();
        this.activeCheckBox = new CheckBox();
        base.SuspendLayout();
        this.idComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.idComboBox.FormattingEnabled = true;
        this.idComboBox.Location = new Point(11, 4);
        this.idComboBox.Margin = new Padding(4);
        this.idComboBox.Name = StringLookup.Lookup(653570335);
        this.idComboBox.Size = new Size(139, 24);
        this.idComboBox.TabIndex = 4;
        this.idComboBox.SelectedIndexChanged += OnIdSelectedIndexChanged;
        this.monthComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.monthComboBox.FormattingEnabled = true;
        this.monthComboBox.Location = new Point(340, 3);
        this.monthComboBox.Margin = new Padding(4);
        this.monthComboBox.Name = StringLookup.Lookup(653570415);
        this.monthComboBox.Size = new Size(219, 24);
        this.monthComboBox.TabIndex = 5;
        this.monthComboBox.SelectedIndexChanged += OnMonthSelectedIndexChanged;
        this.monthComboBox.DropDown += OnMonthDropDown;
        this.dayComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.dayComboBox.FormattingEnabled = true;
        this.dayComboBox.Location = new Point(158, 3);
        this.dayComboBox.Margin = new Padding(4);
        this.dayComboBox.Name = StringLookup.Lookup(653570431);
        this.dayComboBox.Size = new Size(175, 24);
        this.dayComboBox.TabIndex = 6;
        this.dayComboBox.SelectedIndexChanged += OnDaySelectedIndexChanged;
        this.dayComboBox.DropDown += OnDayDropDown;
        this.kindComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.kindComboBox.FormattingEnabled = true;
        this.kindComboBox.Location = new Point(632, 4);
        this.kindComboBox.Margin = new Padding(4);
        this.kindComboBox.Name = StringLookup.Lookup(653570383);
        this.kindComboBox.Size = new Size(88, 24);
        this.kindComboBox.TabIndex = 7;
        this.kindComboBox.SelectedIndexChanged += OnKindSelectedIndexChanged;
        this.firstButton.Location = new Point(729, 4);
        this.firstButton.Margin = new Padding(4);
        this.firstButton.Name = StringLookup.Lookup(653570399);
        this.firstButton.Size = new Size(27, 25);
        this.firstButton.TabIndex = 9;
        this.firstButton.Text = StringLookup.Lookup(653570387);
        this.firstButton.UseVisualStyleBackColor = true;
        this.firstButton.Click += OnFirstButtonClick;
        this.secondButton.Location = new Point(757, 4);
        this.secondButton.Margin = new Padding(4);
        this.secondButton.Name = StringLookup.Lookup(653570475);
        this.secondButton.Size = new Size(25, 25);
        this.secondButton.TabIndex = 10;
        this.secondButton.Text = StringLookup.Lookup(653570494);
        this.secondButton.UseVisualStyleBackColor = true;
        this.secondButton.Click += OnSecondButtonClick;
        this.activeCheckBox.AutoSize = true;
        this.activeCheckBox.Location = new Point(576, 7);
        this.activeCheckBox.Margin = new Padding(4);
        this.activeCheckBox.Name = StringLookup.Lookup(653570486);
        this.activeCheckBox.Size = new Size(18, 17);
        this.activeCheckBox.TabIndex = 11;
        this.activeCheckBox.UseVisualStyleBackColor = true;
        this.activeCheckBox.CheckedChanged += OnActiveCheckedChanged;
        base.AutoScaleDimensions = new SizeF(8f, 16f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(this.activeCheckBox);
        base.Controls.Add(this.secondButton);
        base.Controls.Add(this.firstButton);
        base.Controls.Add(this.kindComboBox);
        base.Controls.Add(this.dayComboBox);
        base.Controls.Add(this.monthComboBox);
        base.Controls.Add(this.idComboBox);
        base.Margin = new Padding(0);
        base.Name = StringLookup.Lookup(653570438);
        base.Size = new Size(792, 33);
        base.ResumeLayout(false);
        base.PerformLayout();
    }
}
