/*
 * Edits the two connection sources of a sensor in a dialog, each a type and number pair. AddFields
 * registers four keys in mFieldsData, and FillControls binds the type combos and restores the
 * saved values. Changing a type combo refills its number combo through PrepareItems, either from
 * database rows or from a fixed 1 to 255 range. On OK, CheckNumbers checks any typed numbers
 * before ReadControlsData writes the combos back into mFieldsData, and AppendNameDetails builds a
 * text summary from those values. mIsCmbEventsCatching gates both type-combo handlers, so
 * FillControls must set it before it restores any selection.
 */
using System.Windows.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;

using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

using EvteTix.Config;
using EvteTix.ConfigurationControl.DGP;

internal class DgpSensorControl : DGPSensor
{
    /// <summary>PANEL or OUTPUT o UNUSED</summary>
    private enum SourceKind : int
    {
       /// <summary>
       /// The handlers treat a type combo's SelectedIndex as a SourceKind, so these values must
       /// follow the order of the items bound from mTypeDef. Any index below Unused has a number
       /// list.
       /// </summary>
       PanelUsers = 0,
       Outputs = 1,
       Unused = 2,

    }

    /// <summary>Type of panel / output selection</summary>
    private Type mTypeDef;

    /// <summary>Items of first number combobox</summary>
    private ArrayList mComboItemsPanel;

    /// <summary>Items of second number combobox</summary>
    private ArrayList mComboItemsOutput;

    /// <summary>Events catching in SelectedIndexChanged is started</summary>
    private bool mIsCmbEventsCatching;

    /// <summary>Local components</summary>
    private IContainer components;

    /// <summary>
    /// By the field comments in FillControls, the first type and value combos hold the panel pair
    /// and the second ones hold the output pair.
    /// </summary>
    private Label firstTypeLabel;
    private ComboBox firstTypeCombo;
    protected Label secondTypeLabel;
    protected ComboBox secondTypeCombo;
    private Label firstValueLabel;
    private Label secondValueLabel;
    protected ComboBox firstValueCombo;
    protected ComboBox secondValueCombo;

    /// <summary>Creates form to edit sensor connections</summary>
    /// <param name="failureLog">Project failure log</param>
    /// <param name="configuration">Initial project configuration data</param>
    /// <param name="typeName">Type to be edited properly</param>
    /// <param name="command">Project database command</param>
    /// <param name="typeMaker">Project type maker</param>
    /// <param name="refreshItemGrid">Configured reresh fun</param>
    public DgpSensorControl(IUdFailureLog failureLog, Dictionary<string, int> configuration, string typeName, IDbCommand command, TypeMaker typeMaker, System.Action refreshItemGrid)
        : base(failureLog, command, typeMaker, configuration, typeName)
    {   
        InitializeComponent();
        mRefreshItemGrid = refreshItemGrid;
    }

    /// <summary>Initialize controls of form</summary>
    protected internal void HideControls()
    {
        // Disables and hides all eight source controls, so the dialog edits only the base fields.
        firstTypeLabel.Enabled = false;
        secondTypeLabel.Enabled = false;
        firstValueLabel.Enabled = false;
        secondValueLabel.Enabled = false;
        firstTypeCombo.Enabled = false;
        secondTypeCombo.Enabled = false;
        firstValueCombo.Enabled = false;
        secondValueCombo.Enabled = false;

        firstTypeLabel.Visible = false;
        secondTypeLabel.Visible = false;
        firstValueLabel.Visible = false;
        secondValueLabel.Visible = false;
        firstTypeCombo.Visible = false;
        secondTypeCombo.Visible = false;
        firstValueCombo.Visible = false;
        secondValueCombo.Visible = false;

        // The form shrinks by the vertical span from the top of the first label to the bottom of
        // the second type combo. For example, a label at Y=20 and a combo at Y=80 with height 21
        // remove 81 pixels.
        int FirstControl = firstTypeLabel.Location.Y;
        int LastControl = secondTypeCombo.Location.Y + secondTypeCombo.Size.Height;
        this.Height -= (LastControl - FirstControl);
    }

    /// <summary>Initialize stuff</summary>
    protected override void AddFields()
    {
        // A null value marks a key as unset. FillControls then leaves the matching number combo
        // without a selection.
        mFieldsData.Add(StringLookup.Lookup(653589624), null);     // Panel Type
        mFieldsData.Add(StringLookup.Lookup(653589583), null);     // Panel Number
        mFieldsData.Add(StringLookup.Lookup(653589599), null);     // Output Type
        mFieldsData.Add(StringLookup.Lookup(653589678), null);     // Output Number
        base.AddFields();
    }

    /// <summary>Initializes combobox list of ids with perfectly defined values</summary>
    private void PrepareItems(SourceKind kind, ref ArrayList items)
    {
        items.Clear();
        // The first query is formatted with a key field value. Its first cell of the first row is
        // used only by the PanelUsers branch.
        string Command = string.Format(StringLookup.Lookup(653589694), mKeyFields[StringLookup.Lookup(653590308)]);
        List<object[]> Res = DBMgr.GetArray(mDbCommand, Command);
        int i;

        if (kind == SourceKind.Outputs)
        {
            // Output numbers come from no table. Ids 1 to 255 are each labeled with their own
            // number.
            for (i = 1; i <= 255; ++i)
            {
                LabeledId Entry = new LabeledId(i, i.ToString());
                items.Add(Entry);
            }
            return;
        }

        if (kind == SourceKind.PanelUsers)
        {
            // For PanelUsers the second query takes the kind name and the first cell of the first
            // query. For any other kind, the first query runs again unchanged.
            Command = string.Format(StringLookup.Lookup(653589737), kind.ToString(), Res[0][0]);
        }
        Res = DBMgr.GetArray(mDbCommand, Command);

        foreach (object[] item in Res)
        {
            // Each row gives an id from column 0 and a label of the id, a separator and column 1.
            LabeledId Entry = new LabeledId((int)item[0], item[0].ToString() + StringLookup.Lookup(653587240) + item[1].ToString());
            items.Add(Entry);
        }           
    }

    /// <summary>Local Panel Type</summary>
    private void FirstTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
        // While catching is off, as during data binding before FillControls sets the flag, any
        // index change is forced back to Unused and the number combo is emptied and disabled.
        if(!mIsCmbEventsCatching)
        {
            ((ComboBox)sender).SelectedIndex = (int)SourceKind.Unused;
            firstValueCombo.SelectedIndex = -1;
            firstValueCombo.Enabled = false;
            return;
        }

        int Member = ((ComboBox)sender).SelectedIndex;
        // Only PanelUsers and Outputs reach PrepareItems. Unused clears the number combo instead.
        if(Member < (int)SourceKind.Unused)
        {
            firstValueCombo.Enabled = true;
            PrepareItems((SourceKind)Member, ref mComboItemsPanel);
            // The list is refilled in the same ArrayList instance, so DataSource is cleared first
            // to make the combo bind to it again.
            firstValueCombo.DataSource = null;
            firstValueCombo.DataSource = mComboItemsPanel;
            firstValueCombo.SelectedIndex = -1;
            return;
        }
        else
        {
            firstValueCombo.Text = string.Empty;
            firstValueCombo.SelectedIndex = -1;
            firstValueCombo.Enabled = false;
        }

    }

    /// <summary>Local Output Type</summary>
    private void SecondTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Works like the first handler, but for the second pair and mComboItemsOutput.
        if (!mIsCmbEventsCatching)
        {
            ((ComboBox)sender).SelectedIndex = (int)SourceKind.Unused;
            secondValueCombo.SelectedIndex = -1;
            secondValueCombo.Enabled = false;
            return;
        }

        int Member = ((ComboBox)sender).SelectedIndex;
        if (Member < (int)SourceKind.Unused)
        {
            secondValueCombo.Enabled = true;
            PrepareItems((SourceKind)Member, ref mComboItemsOutput);
            secondValueCombo.DataSource = null;
            secondValueCombo.DataSource = mComboItemsOutput;
            secondValueCombo.SelectedIndex = -1;
            return;
        }
        else
        {
            secondValueCombo.Text = string.Empty;
            secondValueCombo.SelectedIndex = -1;
            secondValueCombo.Enabled = false;
        }

    }

    /// <summary>Initialize control data</summary>
    protected override void ReadControlsData()
    {
        // The type index is always stored. A number is stored only while its combo is enabled, so
        // a disabled combo leaves the earlier number in place.
        mFieldsData[StringLookup.Lookup(653589624)] = firstTypeCombo.SelectedIndex;

        if (firstValueCombo.Enabled)
        {
            if (firstValueCombo.SelectedItem != null)
            {
                LabeledId SelectedNode = (LabeledId)firstValueCombo.SelectedItem;
                mFieldsData[StringLookup.Lookup(653589583)] = SelectedNode.GetId();
            }
            else
            {
                // Free text is parsed only after OnOKClick has passed CheckNumbers, which has
                // already checked that this text parses.
                int Val = int.Parse(firstValueCombo.Text);
                mFieldsData[StringLookup.Lookup(653589583)] = Val;
            }
        }

        mFieldsData[StringLookup.Lookup(653589599)] = secondTypeCombo.SelectedIndex;

        if (secondValueCombo.Enabled)
        {
            if (secondValueCombo.SelectedItem != null)
            {
                LabeledId SelectedNode = (LabeledId)secondValueCombo.SelectedItem;
                mFieldsData[StringLookup.Lookup(653589678)] = SelectedNode.GetId();
            }
            else
            {
                int Val = int.Parse(secondValueCombo.Text);
                mFieldsData[StringLookup.Lookup(653589678)] = Val;
            }
        }

        base.ReadControlsData();
    }

    /// <summary>Finds index of given combobox element for specified value, otherwise -1 if not found</summary>
    private int FindComboItem(int id, ArrayList items)
    {
        // Returns the position of the item in the list, not its id. For example, with output ids 1
        // to 255, id 7 gives index 6.
        int Index = 0;

        foreach (LabeledId Item in items)
        {
            if (Item.GetId() == id)
            {
                return Index;
            }
            ++Index;
        }
        return -1;
    }

    /// <summary>Initialize controls data</summary>
    protected override void FillControls()
    {
        base.FillControls();

        mTypeDef = mTypeMaker.GetDefType(StringLookup.Lookup(653587233));
        // Both type combos list the values of the same enum type.
        firstTypeCombo.DataSource = System.Enum.GetValues(mTypeDef);
        secondTypeCombo.DataSource = System.Enum.GetValues(mTypeDef);

        mDGPTypeMin = 15;
        mDGPTypeMax = 15;

        mComboItemsPanel = new ArrayList();
        mComboItemsOutput = new ArrayList();
        // The lists must exist and catching must be on before the selections below are set.
        // Otherwise the handlers would force Unused and fill no lists.
        mIsCmbEventsCatching = true;                                        // Start events catching in SelectedIndexChanged

        // Panel Type
        if (mFieldsData[StringLookup.Lookup(653589624)] != null)
        {
            // Setting the index raises the handler, which fills mComboItemsPanel. FindComboItem
            // below relies on that list.
            firstTypeCombo.SelectedIndex = (int)mFieldsData[StringLookup.Lookup(653589624)];
        }

        // Panel Number
        if (mFieldsData[StringLookup.Lookup(653589583)] != null)
        {
            // This reads the stored type as an int. It assumes the type key is set whenever the
            // number key is set.
            if ((int)mFieldsData[StringLookup.Lookup(653589624)] == (int)SourceKind.Unused)
            {
                firstValueCombo.SelectedIndex = -1;
            }
            else
            {
                int Index = FindComboItem((int)mFieldsData[StringLookup.Lookup(653589583)], mComboItemsPanel);
                if (Index != -1)
                {
                    firstValueCombo.SelectedIndex = Index;
                }
                else
                {
                    // A number that is not in the list is shown as free text in the editable
                    // combo.
                    firstValueCombo.Text = mFieldsData[StringLookup.Lookup(653589583)].ToString();
                }      
            }
        }
        else
        {
            firstValueCombo.SelectedIndex = -1;
        }

        // Output Type
        if (mFieldsData[StringLookup.Lookup(653589599)] != null)
        {
            secondTypeCombo.SelectedIndex = (int)mFieldsData[StringLookup.Lookup(653589599)];
        }

        // Output Number
        if (mFieldsData[StringLookup.Lookup(653589678)] != null)
        {
            // Same restore order as for the first pair, against mComboItemsOutput.
            if ((int)mFieldsData[StringLookup.Lookup(653589599)] == (int)SourceKind.Unused)
            {
                secondValueCombo.SelectedIndex = -1;
            }
            else
            {
                int Index = FindComboItem((int)mFieldsData[StringLookup.Lookup(653589678)], mComboItemsOutput);
                if (Index != -1)
                {
                    secondValueCombo.SelectedIndex = Index;
                }
                else

                {
                    secondValueCombo.Text = mFieldsData[StringLookup.Lookup(653589678)].ToString();
                }
            }
        }
        else
        {
            secondValueCombo.SelectedIndex = -1;
        }
    }

    /// <summary>Check if numbers in text have been correctly selected</summary>
    protected override void OnOKClick()
    {
        // Validation runs before ReadControlsData, so int.Parse there does not meet unparsable
        // text.
        if (!CheckNumbers())
        {
            MessageBox.Show(this, CultureResources.GetString(StringLookup.Lookup(653587212)), CultureResources.GetString(StringLookup.Lookup(653570549)), MessageBoxButtons.OK, 
                            MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            // DialogResult.None keeps the dialog open after the error message.
            this.DialogResult = DialogResult.None;
            return;
        }

        ReadControlsData();
        base.OnOKClick();
    }

    /// <summary>More name details</summary>
    protected override void AppendNameDetails(StringBuilder Info)
    {
        // Only pairs whose type is not Unused are appended. Each adds the enum name for the stored
        // index and its number through the same format.
        if ((int)mFieldsData[StringLookup.Lookup(653589624)] != (int)SourceKind.Unused)
        {
            string Name = System.Enum.GetName(mTypeMaker.GetDefType(StringLookup.Lookup(653587233)), mFieldsData[StringLookup.Lookup(653589624)]);

            Info.AppendFormat(StringLookup.Lookup(653587231), Name, mFieldsData[StringLookup.Lookup(653589583)]);
        }
        
        if ((int)mFieldsData[StringLookup.Lookup(653589599)] != (int)SourceKind.Unused)
        {
            string Name = System.Enum.GetName(mTypeMaker.GetDefType(StringLookup.Lookup(653587233)), mFieldsData[StringLookup.Lookup(653589599)]);

            Info.AppendFormat(StringLookup.Lookup(653587231), Name, mFieldsData[StringLookup.Lookup(653589678)]);
        }
    }

    /// <summary>Check if PANL / Output type is selected and is Number written </summary>
    private bool CheckNumbers()
    {
        // A number typed by hand is needed only when the type is in use and no list item is
        // selected. Empty or non-numeric text makes int.Parse throw, which returns false.
        if (firstTypeCombo.SelectedIndex != (int)SourceKind.Unused)
        {
            if (firstValueCombo.SelectedIndex == -1)
            {
                try
                {
                    int.Parse(firstValueCombo.Text);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        
        if (secondTypeCombo.SelectedIndex != (int)SourceKind.Unused)
        {
            if (secondValueCombo.SelectedIndex == -1)
            {
                try
                {
                    int.Parse(secondValueCombo.Text);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>Restrictive key press for numbers</summary>
    private void CmbNumberText_KeyPress(object sender, KeyPressEventArgs e)
    {
        string CombIn = ((ComboBox)sender).Text;
        // Blocks every key except digits and backspace, and blocks a leading zero. For example,
        // typing 0 into an empty combo is ignored, while 10 is accepted.
        if ((!Char.IsDigit(e.KeyChar) && e.KeyChar != '\b') || (e.KeyChar == '0' && CombIn.Length == 0))
        {
            e.Handled = true;
        }
    }

    /// <summary>Dispose of local components</summary>
    protected override void Dispose(bool disposing)
    {
        // Only a call with disposing true releases the designer components. The base class then
        // disposes its own resources.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }         

    /// <summary>Creates and lays out local controls</summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(DgpSensorControl));
        firstTypeLabel = new Label();
        firstTypeCombo = new ComboBox();
        secondTypeLabel = new Label();
        secondTypeCombo = new ComboBox();
        firstValueLabel = new Label();
        secondValueLabel = new Label();
        firstValueCombo = new ComboBox();
        secondValueCombo = new ComboBox();
        this.SuspendLayout();

        resources.ApplyResources(sensorLabel, StringLookup.Lookup(653589565));
        resources.ApplyResources(sensorType, StringLookup.Lookup(653589519));

        resources.ApplyResources(firstTypeLabel, StringLookup.Lookup(653570087));
        firstTypeLabel.Name = StringLookup.Lookup(653570087);

        firstTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        firstTypeCombo.FormattingEnabled = true;
        resources.ApplyResources(firstTypeCombo, StringLookup.Lookup(653587304));
        firstTypeCombo.Name = StringLookup.Lookup(653587304);
        firstTypeCombo.SelectedIndexChanged += new EventHandler(FirstTypeCombo_SelectedIndexChanged);

        resources.ApplyResources(secondTypeLabel, StringLookup.Lookup(653570514));
        secondTypeLabel.Name = StringLookup.Lookup(653570514);

        secondTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        secondTypeCombo.FormattingEnabled = true;
        resources.ApplyResources(secondTypeCombo, StringLookup.Lookup(653587321));
        secondTypeCombo.Name = StringLookup.Lookup(653587321);
        secondTypeCombo.SelectedIndexChanged += new EventHandler(SecondTypeCombo_SelectedIndexChanged);

        resources.ApplyResources(firstValueLabel, StringLookup.Lookup(653587274));
        firstValueLabel.Name = StringLookup.Lookup(653587274);

        resources.ApplyResources(secondValueLabel, StringLookup.Lookup(653587295));
        secondValueLabel.Name = StringLookup.Lookup(653587295);

        firstValueCombo.FormattingEnabled = true;
        resources.ApplyResources(firstValueCombo, StringLookup.Lookup(653587372));
        firstValueCombo.Name = StringLookup.Lookup(653587372);
        firstValueCombo.KeyPress += new KeyPressEventHandler(CmbNumberText_KeyPress);

        secondValueCombo.FormattingEnabled = true;
        resources.ApplyResources(secondValueCombo, StringLookup.Lookup(653587388));
        secondValueCombo.Name = StringLookup.Lookup(653587388);
        secondValueCombo.KeyPress += new KeyPressEventHandler(CmbNumberText_KeyPress);

        resources.ApplyResources(this, StringLookup.Lookup(653568535));
        this.Controls.Add(secondValueCombo);
        this.Controls.Add(firstValueCombo);
        this.Controls.Add(firstTypeLabel);
        this.Controls.Add(firstTypeCombo);
        this.Controls.Add(secondTypeLabel);
        this.Controls.Add(secondTypeCombo);
        this.Controls.Add(firstValueLabel);
        this.Controls.Add(secondValueLabel);
        this.Name = StringLookup.Lookup(653587340);
        this.Controls.SetChildIndex(Clear, 0);
        this.Controls.SetChildIndex(OKBtn, 0);
        this.Controls.SetChildIndex(sensorLabel, 0);
        this.Controls.SetChildIndex(sensorType, 0);
        this.Controls.SetChildIndex(secondValueLabel, 0);
        this.Controls.SetChildIndex(firstValueLabel, 0);
        this.Controls.SetChildIndex(secondTypeCombo, 0);
        this.Controls.SetChildIndex(secondTypeLabel, 0);
        this.Controls.SetChildIndex(firstTypeCombo, 0);
        this.Controls.SetChildIndex(firstTypeLabel, 0);
        this.Controls.SetChildIndex(firstValueCombo, 0);
        this.Controls.SetChildIndex(secondValueCombo, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
