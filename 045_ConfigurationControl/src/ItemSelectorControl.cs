/*
 * Edits one RangeSettings as a row of drop-downs and a checkbox. The chosen category's position in
 * its enum picks which subtype enum fills the type list and which ItemData list fills the
 * controller list, so the subtype array and controller lists need an entry for each category
 * value, in enum order; the qualifier enum and the checkbox stand alone. SetSelection pushes a
 * value into the controls and GetSelection builds a new one from them, with -1 for unset parts.
 * Category changes raise SelectionChanged with this control, other edits with null; the + and −
 * buttons raise AddRequested and RemoveRequested.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IXRIREL.Config;
using ZalvaRel.Configuration;

internal sealed class ItemSelectorControl : UserControl
{
	/// <summary>
	/// Callback shape for the three hooks below; the argument is this control, except that
	/// SelectionChanged gets null for edits other than a category change.
	/// </summary>
	public delegate void SelectionHandler(Control control);
    /// <summary>
    /// These are public delegate fields rather than events, so assigning with = replaces any
    /// earlier handler and outside code can invoke them directly.
    /// </summary>
    public SelectionHandler SelectionChanged;
    public SelectionHandler AddRequested;
    public SelectionHandler RemoveRequested;
    private Type categoryType;
    /// <summary>
    /// Subtype enum per category position; a null entry means that category has no type choice and
    /// the type drop-down is disabled.
    /// </summary>
    private Type[] subTypes;
    private Type qualifierType;
    /// <summary>
    /// False until the typed constructor finishes; the change handlers do nothing while it is
    /// false, which also holds for a control built with the parameterless constructor.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// ItemData list per category position for the controller drop-down; a null entry disables the
    /// controller choice, and EndHour stores the chosen item's index field rather than its list
    /// position.
    /// </summary>
    private List<List<ItemData>> controllerLists;
    /// <summary>
    /// Last value passed to SetSelection or built by GetSelection; each GetSelection call replaces
    /// it.
    /// </summary>
    private RangeSettings settings;
    private System.ComponentModel.IContainer components;
    private ComboBox connectorDropDown;
    private ComboBox typeDropDown;
    private ComboBox controllerDropDown;
    private ComboBox qualifierDropDown;
    private Button plusButton;
    private Button minusButton;
    private CheckBox isAdvCheckBox;

    public ItemSelectorControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Binding a DataSource selects its first item, so the category and qualifier lists are cleared
    /// right after binding to start the row empty; a null enum type disables that drop-down
    /// instead. Type, controller and checkbox stay disabled until a category is chosen.
    /// </summary>
    public ItemSelectorControl(Type transactionTypeA, Type[] transactionTypeB, List<List<ItemData>> transactionTypeC, Type transactionTypeD) : this()
    {
        this.categoryType = transactionTypeA;
        this.subTypes = transactionTypeB;
        this.qualifierType = transactionTypeD;
        this.controllerLists = transactionTypeC;
        if (transactionTypeA != null)
        {
            this.connectorDropDown.DataSource = Enum.GetValues(transactionTypeA);
            this.connectorDropDown.SelectedItem = null;
        }
        else
        {
            this.connectorDropDown.Enabled = false;
        }
        this.typeDropDown.Enabled = false;
        this.controllerDropDown.Enabled = false;
        if (transactionTypeD != null)
        {
            this.qualifierDropDown.DataSource = Enum.GetValues(transactionTypeD);
            this.qualifierDropDown.SelectedItem = null;
        }
        else
        {
            this.qualifierDropDown.Enabled = false;
        }
        this.isAdvCheckBox.Enabled = false;
        // Set last so the bindings above reach the change handlers while they still return early.
        this.initialized = true;
    }

    public void SetSelection(RangeSettings value)
    {
        this.settings = value;
        // Because initialized is already true, each selection set here can raise SelectionChanged
        // through the change handlers.
        this.ApplySelection(this.settings);
    }

    public RangeSettings GetSelection() => this.ReadSelection();

    /// <summary>
    /// A null value leaves the row unchanged. The category index is used to index the subtype and
    /// controller lists, so a category value absent from its enum clears the row instead.
    /// </summary>
    private void ApplySelection(RangeSettings value)
    {
        if (value == null)
        {
            return;
        }
        int categoryIndex = -1;
        categoryIndex = this.FindEnumIndex(this.categoryType, value.StartHour);
        if (categoryIndex > -1)
        {
            // Must come before the type and controller indices below: a new category index runs
            // ConnectorDropDownSelectedIndexChanged, which rebinds those two lists to this
            // category's subtype enum and controller list.
            this.connectorDropDown.SelectedIndex = categoryIndex;
        }
        else
        {
            this.Reset();
            return;
        }
        int index = this.FindEnumIndex(this.subTypes[categoryIndex], value.StartMinute);
        if (index > -1)
        {
            this.typeDropDown.SelectedIndex = index;
        }
        else
        {
            this.typeDropDown.SelectedIndex = -1;
        }
        if (this.controllerLists[categoryIndex] == null)
        {
            this.controllerDropDown.SelectedIndex = -1;
            this.controllerDropDown.Enabled = false;
        }
        else
        {
            // Matched on ItemData.index, the same field ReadSelection writes to EndHour, and
            // turned back into a list position.
            index = this.FindItemIndex(this.controllerLists[categoryIndex], value.EndHour);
            if (index > -1)
            {
                this.controllerDropDown.SelectedIndex = index;
            }
            else
            {
                this.controllerDropDown.SelectedIndex = -1;
            }
        }
        // Only a found qualifier re-enables its drop-down; when it is not found the selection is
        // cleared but the enabled state is kept.
        index = this.FindEnumIndex(this.qualifierType, value.EndMinute);
        if (index > -1)
        {
            this.qualifierDropDown.Enabled = true;
            this.qualifierDropDown.SelectedIndex = index;
        }
        else
        {
            this.qualifierDropDown.SelectedIndex = -1;
        }
        this.isAdvCheckBox.Checked = Convert.ToBoolean(value.IsEnabled);
    }

    /// <summary>
    /// Returns value's zero-based position in Enum.GetValues order, the same order the drop-downs
    /// are bound in, so the result works as a SelectedIndex; -1 when absent. Each value is unboxed
    /// as int, so the enum's underlying type must be int. Example: values A=0, B=5, C=9 with value
    /// 9 give 2.
    /// </summary>
    private int FindEnumIndex(Type enumType, int value)
    {
        int position = -1;
        foreach (int enumValue in Enum.GetValues(enumType))
        {
            position++;
            if (enumValue == value)
            {
                return position;
            }
        }
        return -1;
    }

    /// <summary>
    /// Same search over a controller list, comparing each item's index field; returns the list
    /// position, or -1.
    /// </summary>
    private int FindItemIndex(List<ItemData> items, int value)
    {
        int position = -1;
        foreach (ItemData itemData in items)
        {
            position++;
            if (itemData.index == value)
            {
                return position;
            }
        }
        return -1;
    }

    private Type GetSubType(int index)
    {
        return this.subTypes[index];
    }

    private RangeSettings ReadSelection()
    {
        // A fresh object on each call, so an instance returned earlier is not changed by later
        // reads.
        this.settings = new RangeSettings();
        // Without a category nothing else counts: all four parts become -1 and IsEnabled is not
        // set.
        if (this.connectorDropDown.SelectedItem == null)
        {
            this.settings.StartHour = -1;
            this.settings.StartMinute = -1;
            this.settings.EndHour = -1;
            this.settings.EndMinute = -1;
            return this.settings;
        }
        if (this.categoryType == null)
        {
            this.settings.StartHour = -1;
        }
        else
        {
            // Enum.Parse on the shown name turns the bound enum value back into its number.
            this.settings.StartHour = (int)Enum.Parse(this.categoryType, this.connectorDropDown.SelectedItem.ToString().Trim());
        }
        // A category without a subtype, or with no type selected, stores -1 for the type.
        if (this.subTypes[this.connectorDropDown.SelectedIndex] == null || this.typeDropDown.SelectedItem == null)
        {
            this.settings.StartMinute = -1;
        }
        else
        {
            this.settings.StartMinute = (int)Enum.Parse(this.subTypes[this.connectorDropDown.SelectedIndex], this.typeDropDown.SelectedItem.ToString().Trim());
        }
        // For example, picking the first item of a list whose entries carry index 15 and 22 gives
        // EndHour 15, not 0.
        if (this.controllerLists[this.connectorDropDown.SelectedIndex] == null || this.controllerDropDown.SelectedIndex < 0)
        {
            this.settings.EndHour = -1;
        }
        else
        {
            this.settings.EndHour = this.controllerLists[this.connectorDropDown.SelectedIndex][this.controllerDropDown.SelectedIndex].index;
        }
        // A disabled qualifier counts as unset even when it still shows an item.
        if (this.qualifierType == null || !this.qualifierDropDown.Enabled || this.qualifierDropDown.SelectedItem == null)
        {
            this.settings.EndMinute = -1;
        }
        else
        {
            this.settings.EndMinute = (int)Enum.Parse(this.qualifierType, this.qualifierDropDown.SelectedItem.ToString().Trim());
        }
        this.settings.IsEnabled = this.isAdvCheckBox.Checked;
        return this.settings;
    }

    private void PlusButtonClick(object sender, EventArgs args)
    {
        if (this.AddRequested != null)
        {
            this.AddRequested(this);
        }
    }

    private void MinusButtonClick(object sender, EventArgs args)
    {
        if (this.RemoveRequested != null)
        {
            this.RemoveRequested(this);
        }
    }

    /// <summary>
    /// control selects 1 category, 2 type, 3 controller, 4 checkbox, 5 qualifier; other numbers do
    /// nothing. Disabling clears the choice; enabling selects the first item, which throws
    /// ArgumentOutOfRangeException on an empty list, and for the category can run its change
    /// handler to rebind the type and controller lists.
    /// </summary>
    public void SetControlEnabled(int control, bool disable)
    {
        switch (control)
        {
            case 1:
                {
                    if (disable)
                    {
                        this.connectorDropDown.SelectedItem = null;
                    }
                    else
                    {
                        this.connectorDropDown.SelectedIndex = 0;
                    }
                    this.connectorDropDown.Enabled = !disable;
                    break;
                }
            case 2:
                {
                    if (disable)
                    {
                        this.typeDropDown.SelectedItem = null;
                    }
                    else
                    {
                        this.typeDropDown.SelectedIndex = 0;
                    }
                    this.typeDropDown.Enabled = !disable;
                    break;
                }
            case 3:
                {
                    if (disable)
                    {
                        this.controllerDropDown.SelectedItem = null;
                    }
                    else
                    {
                        this.controllerDropDown.SelectedIndex = 0;
                    }
                    this.controllerDropDown.Enabled = !disable;
                    break;
                }
            case 4:
                {
                    if (disable)
                    {
                        this.isAdvCheckBox.Checked = false;
                    }
                    this.isAdvCheckBox.Enabled = !disable;
                    break;
                }
            case 5:
                {
                    if (disable)
                    {
                        this.qualifierDropDown.SelectedItem = null;
                    }
                    else
                    {
                        this.qualifierDropDown.SelectedIndex = 0;
                    }
                    this.qualifierDropDown.Enabled = !disable;
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Clears every choice and disables all but the category drop-down, whose enabled state is
    /// kept; clearing the category raises SelectionChanged once initialized.
    /// </summary>
    internal void Reset()
    {
        this.connectorDropDown.SelectedItem = null;
        this.typeDropDown.SelectedItem = null;
        this.typeDropDown.Enabled = false;
        this.controllerDropDown.SelectedItem = null;
        this.controllerDropDown.Enabled = false;
        this.qualifierDropDown.SelectedItem = null;
        this.qualifierDropDown.Enabled = false;
        this.isAdvCheckBox.Checked = false;
        this.isAdvCheckBox.Enabled = false;
    }

    private void ConnectorDropDownSelectedIndexChanged(object sender, EventArgs args)
    {
        // Returns early during construction, so binding the category list neither notifies
        // listeners nor fills the dependent lists.
        if (!this.initialized)
        {
            return;
        }
        // Listeners are told before the dependent lists are rebound, with this control as the
        // argument to mark a category change.
        if (this.SelectionChanged != null)
        {
            this.SelectionChanged(this);
        }
        int selectedIndex = ((ComboBox)sender).SelectedIndex;
        // A cleared category, at index -1, leaves the dependent drop-downs as they are.
        if (this.connectorDropDown.SelectedItem != null)
        {
            if (this.subTypes[selectedIndex] != null)
            {
                this.typeDropDown.DataSource = Enum.GetValues(this.GetSubType(selectedIndex));
                this.typeDropDown.SelectedItem = 0;
                this.typeDropDown.Enabled = true;
            }
            else
            {
                this.typeDropDown.Enabled = false;
                this.typeDropDown.SelectedItem = null;
            }
            if (this.controllerLists[selectedIndex] != null)
            {
                // Cleared first so the assignment rebinds even when the same list object is
                // already bound.
                this.controllerDropDown.DataSource = null;
                this.controllerDropDown.DataSource = this.controllerLists[selectedIndex];
                this.controllerDropDown.SelectedItem = 0;
                this.controllerDropDown.Enabled = true;
            }
            else
            {
                this.controllerDropDown.Enabled = false;
                this.controllerDropDown.SelectedItem = null;
            }
            this.isAdvCheckBox.Enabled = true;
        }
    }

    private void TypeDropDownDropDown(object sender, EventArgs args)
    {
        this.AdjustDropDownWidth(sender);
    }

    private void ControllerDropDownDropDown(object sender, EventArgs args)
    {
        this.AdjustDropDownWidth(sender);
    }

    /// <summary>
    /// Widens the open list to fit its longest item text in the control's font, plus the scrollbar
    /// width when there are more items than MaxDropDownItems; it starts from the current
    /// DropDownWidth, so it only grows. Example: width 175, widest text 240 px, 12 items over a
    /// limit of 8, scrollbar 17 gives 257.
    /// </summary>
    private void AdjustDropDownWidth(object sender)
    {
        ComboBox comboBox = (ComboBox)sender;
        int width = comboBox.DropDownWidth;
        int itemWidth;
        Graphics graphic = comboBox.CreateGraphics();
        Font font = comboBox.Font;
        int scrollBarWidth = (comboBox.Items.Count > comboBox.MaxDropDownItems ? SystemInformation.VerticalScrollBarWidth : 0);
        for (int i = 0; i < comboBox.Items.Count; i++)
        {
            string str = comboBox.Items[i].ToString();
            itemWidth = (int)graphic.MeasureString(str, font).Width + scrollBarWidth;
            if (width < itemWidth)
            {
                width = itemWidth;
            }
        }
        comboBox.DropDownWidth = width;
    }

    /// <summary>
    /// Used for every edit except a category change, and only after construction.
    /// </summary>
    private void RaiseSelectionChanged()
    {
        if (!this.initialized)
        {
            return;
        }
        if (this.SelectionChanged != null)
        {
            this.SelectionChanged(null);
        }
    }

    private void TypeDropDownSelectedIndexChanged(object sender, EventArgs args)
    {
        this.RaiseSelectionChanged();
    }

    private void ControllerDropDownSelectedIndexChanged(object sender, EventArgs args)
    {
        this.RaiseSelectionChanged();
    }

    private void QualifierDropDownSelectedIndexChanged(object sender, EventArgs args)
    {
        this.RaiseSelectionChanged();
    }

    private void IsAdvCheckBoxCheckedChanged(object sender, EventArgs args)
    {
        this.RaiseSelectionChanged();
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
    /// Lays out one row, left to right by X position: category, controller, type, checkbox,
    /// qualifier, then + and −; the tab order runs category, type, controller, qualifier, +, −,
    /// checkbox.
    /// </summary>
    private void InitializeComponent()
    {
        this.connectorDropDown = new ComboBox();
        this.typeDropDown = new ComboBox();
        this.controllerDropDown = new ComboBox();
        this.qualifierDropDown = new ComboBox();
        this.plusButton = new Button();
        this.minusButton = new Button();
        this.isAdvCheckBox = new CheckBox();
        this.SuspendLayout();
        this.connectorDropDown.DropDownStyle = ComboBoxStyle.DropDownList;
        this.connectorDropDown.FormattingEnabled = true;
        this.connectorDropDown.Location = new System.Drawing.Point(11, 4);
        this.connectorDropDown.Margin = new System.Windows.Forms.Padding(4);
        this.connectorDropDown.Name = "connectorDropDown";
        this.connectorDropDown.Size = new System.Drawing.Size(139, 24);
        this.connectorDropDown.TabIndex = 4;
        this.connectorDropDown.SelectedIndexChanged += new EventHandler(this.ConnectorDropDownSelectedIndexChanged);
        this.typeDropDown.DropDownStyle = ComboBoxStyle.DropDownList;
        this.typeDropDown.FormattingEnabled = true;
        this.typeDropDown.Location = new System.Drawing.Point(340, 3);
        this.typeDropDown.Margin = new System.Windows.Forms.Padding(4);
        this.typeDropDown.Name = "typeDropDown";
        this.typeDropDown.Size = new System.Drawing.Size(219, 24);
        this.typeDropDown.TabIndex = 5;
        this.typeDropDown.SelectedIndexChanged += new EventHandler(this.TypeDropDownSelectedIndexChanged);
        this.typeDropDown.DropDown += new EventHandler(this.TypeDropDownDropDown);
        this.controllerDropDown.DropDownStyle = ComboBoxStyle.DropDownList;
        this.controllerDropDown.FormattingEnabled = true;
        this.controllerDropDown.Location = new System.Drawing.Point(158, 3);
        this.controllerDropDown.Margin = new System.Windows.Forms.Padding(4);
        this.controllerDropDown.Name = "controllerDropDown";
        this.controllerDropDown.Size = new System.Drawing.Size(175, 24);
        this.controllerDropDown.TabIndex = 6;
        this.controllerDropDown.SelectedIndexChanged += new EventHandler(this.ControllerDropDownSelectedIndexChanged);
        this.controllerDropDown.DropDown += new EventHandler(this.ControllerDropDownDropDown);
        this.qualifierDropDown.DropDownStyle = ComboBoxStyle.DropDownList;
        this.qualifierDropDown.FormattingEnabled = true;
        this.qualifierDropDown.Location = new System.Drawing.Point(632, 4);
        this.qualifierDropDown.Margin = new System.Windows.Forms.Padding(4);
        this.qualifierDropDown.Name = "qualifierDropDown";
        this.qualifierDropDown.Size = new System.Drawing.Size(88, 24);
        this.qualifierDropDown.TabIndex = 7;
        this.qualifierDropDown.SelectedIndexChanged += new EventHandler(this.QualifierDropDownSelectedIndexChanged);
        this.plusButton.Location = new System.Drawing.Point(729, 4);
        this.plusButton.Margin = new System.Windows.Forms.Padding(4);
        this.plusButton.Name = "plusButton";
        this.plusButton.Size = new System.Drawing.Size(27, 25);
        this.plusButton.TabIndex = 9;
        this.plusButton.Text = "+";
        this.plusButton.UseVisualStyleBackColor = true;
        this.plusButton.Click += new EventHandler(this.PlusButtonClick);
        this.minusButton.Location = new System.Drawing.Point(757, 4);
        this.minusButton.Margin = new System.Windows.Forms.Padding(4);
        this.minusButton.Name = "minusButton";
        this.minusButton.Size = new System.Drawing.Size(25, 25);
        this.minusButton.TabIndex = 10;
        this.minusButton.Text = "-";
        this.minusButton.UseVisualStyleBackColor = true;
        this.minusButton.Click += new EventHandler(this.MinusButtonClick);
        this.isAdvCheckBox.AutoSize = true;
        this.isAdvCheckBox.Location = new System.Drawing.Point(576, 7);
        this.isAdvCheckBox.Margin = new System.Windows.Forms.Padding(4);
        this.isAdvCheckBox.Name = "isAdvCheckBox";
        this.isAdvCheckBox.Size = new System.Drawing.Size(18, 17);
        this.isAdvCheckBox.TabIndex = 11;
        this.isAdvCheckBox.UseVisualStyleBackColor = true;
        this.isAdvCheckBox.CheckedChanged += new EventHandler(this.IsAdvCheckBoxCheckedChanged);
        this.AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.isAdvCheckBox);
        this.Controls.Add(this.minusButton);
        this.Controls.Add(this.plusButton);
        this.Controls.Add(this.qualifierDropDown);
        this.Controls.Add(this.controllerDropDown);
        this.Controls.Add(this.typeDropDown);
        this.Controls.Add(this.connectorDropDown);
        this.Margin = new System.Windows.Forms.Padding(0);
        this.Name = "CFEditLine";
        this.Size = new System.Drawing.Size(792, 33);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
