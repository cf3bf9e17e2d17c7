using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ZalvaRel.Configuration;

/// <summary>
/// Use an UITypeEditor to edit the propertyspec Editor value. Because the PropertyEditorControl
/// does not know how to display our spec's value (DeviceDataCollection) we cannot just derive
/// from UITypeEditor, because we did not have access to the PropertyEditorControl which data to
/// display. So we derive from UITypeEditorDisplay which has a Virtual method for returning the Data
/// to Display and in the EditValue we get a List of that data which we then return.
/// </summary>
public class UIDropDownDeviceSelector : UITypeEditorDisplay
{
    /// <summary>
    /// Set by the check and menu handlers; EditValue only replaces the value when this is true, and
    /// clears it after every drop-down.
    /// </summary>
    private bool selected;

    /// <summary>
    /// Delegate to get text from the localized repository
    /// </summary>
    private GetTextDelegate gtfe;

    /// <summary>
    /// Constructor
    /// </summary>
    public UIDropDownDeviceSelector()
    {

    }

    /// <summary>
    /// Paint the Value 
    /// </summary>
    /// <param name="e"></param>
    public override void PaintValue(PaintValueEventArgs e)
    {
        //nothing to do here.
    }

    /// <summary>
    /// Returns true if value painting is supported
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        // PaintValue draws nothing, so painting is reported as unsupported.
        return false;
    }

    /// <summary>
    /// Specify if the dropdown control can be resized
    /// </summary>
    public override bool IsDropDownResizable
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Return the edit style of the dialog
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // Without a descriptor context there is no PropBag or PropertySpecDescriptor to read, so
        // no drop-down is offered.
        if (context != null)
            return UITypeEditorEditStyle.DropDown;
        return UITypeEditorEditStyle.None;
    }

    /// <summary>
    /// Overide the Method to edit the value property 
    /// </summary>
    /// <param name="context">Context of the Editor which currently holds our value</param>
    /// <param name="provider">service provider</param>
    /// <param name="value">Current value</param>
    /// <returns>The
    /// new value</returns>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        IWindowsFormsEditorService svc =
            (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

        // The edited object must be a PropBag; its text delegate is kept for the limit message
        // shown from the ItemCheck handler.
        PropBag pb = (PropBag)context.Instance;
        gtfe = pb.GetTextFun;

        PropertySpecDescriptor pspecDesc = (PropertySpecDescriptor)context.PropertyDescriptor;

        // Use a IWindowsFormsEditorService to get a CheckedListBox 
        // to use as the editor UI. 
        if (svc != null)
        {
            CheckedListBox checkedListBox = new CheckedListBox();
            // Set the Height to accommodate all UIDeviceData objects
            checkedListBox.Height = 200;

            //if Single Select discard all other selects on first select
            checkedListBox.SelectedValueChanged += this.selectedListBoxOnSelectedValueChanged;

            //if Select Count Are given the CheckedListbox max nuber of selects
            //(if exceeded discard all existing selects and select new)
            if (pspecDesc.pSpec.ExtEditorData.SelectCount > 0)
            {
                // The Tag holds the selection limit read by the ItemCheck handler; a value of 1
                // means single select.
                checkedListBox.Tag = pspecDesc.pSpec.ExtEditorData.SelectCount;
            }
            else
            {
                // With no limit, short.MaxValue acts as a cap that a list will in practice never
                // reach.
                checkedListBox.Tag = short.MaxValue;
            }

            //context menue
            checkedListBox.ContextMenuStrip = new ContextMenuStrip();

            //select all is only valid for multiselect
            if (pspecDesc.pSpec.ExtEditorData.SelectCount == 0)
            {
                // Select All is only offered when SelectCount is exactly 0, since checking every
                // item would break any limit.
                ToolStripMenuItem tsmiSelectAll = new ToolStripMenuItem(pb.GetTextFun("Select All"));
                tsmiSelectAll.Click += selectAllToolStripEventHandler;
                // The menu handlers find the list box through the item's Tag.
                tsmiSelectAll.Tag = checkedListBox;
                checkedListBox.ContextMenuStrip.Items.Add(tsmiSelectAll);
            }
            
            ToolStripMenuItem tsmiDeselectAll = new ToolStripMenuItem(pb.GetTextFun("Deselect all"));
            tsmiDeselectAll.Click += deselectAllToolStripEventHandler;
            tsmiDeselectAll.Tag = checkedListBox;
            checkedListBox.ContextMenuStrip.Items.Add(tsmiDeselectAll);

            
            // Use a CheckedListBox as a container to display the 
            // list of available inputs.
            checkedListBox.CheckOnClick = true;
            // Subscribed after the extra menu setup but before the items are filled, so the
            // initial SetItemCheckState calls also run the limit check and set the selected flag.
            checkedListBox.ItemCheck += selectedListBoxOnSelectedValueChanged;


            // Anything other than a DeviceDataCollection, including null, leaves every item
            // unchecked.
            DeviceDataCollection DevDataInput = value as DeviceDataCollection;

            // Fill the item container of the checked-list box.
            foreach (UIDeviceData dd in pspecDesc.pSpec.AllValues)
            {
                int i = checkedListBox.Items.Add(dd);

                //check the item in the control
                if (DevDataInput != null)
                {
                    for (int j = 0; j < DevDataInput.Count; j++)
                    {
                        // Items are matched to the current value by Index, not by reference; a
                        // duplicate Index in the value just checks the same item again.
                        if (DevDataInput[j].Index == dd.Index)
                        {
                            checkedListBox.SetItemCheckState(i, CheckState.Checked);
                        }
                    }
                }
            }

            // Blocks until the drop-down closes; the checked state is read only afterwards.
            svc.DropDownControl(checkedListBox);

            DeviceDataCollection DevData = new DeviceDataCollection();

            for (int i = 0; i < checkedListBox.Items.Count; i++)
            {
                if (checkedListBox.GetItemCheckState(i) == CheckState.Checked)
                {
                    UIDeviceData DDA = checkedListBox.Items[i] as UIDeviceData;
                    DevData.Add(DDA);
                }
            }
            // If nothing was touched the original value object is returned unchanged, so an
            // unedited drop-down does not replace it with a new collection.
            if (selected)
            {
                value = DevData;
            }

            selected = false;
        }
        return value;
    }

    private void selectedListBoxOnSelectedValueChanged(object sender, EventArgs e)
    {
        selected = true;
    }

    private void selectAllToolStripEventHandler(object sender, EventArgs e)
    {
        // The sender is the menu item, whose Tag was set to the list box when the menu was built.
        CheckedListBox checkedListBox = (sender as ToolStripMenuItem).Tag as CheckedListBox;
        selected = true;
        for (int i = 0; i < checkedListBox.Items.Count; i++)
        {
            if (checkedListBox.GetItemCheckState(i) == CheckState.Unchecked)
            {
                checkedListBox.SetItemCheckState(i, CheckState.Checked);
            }
        }
    }

    private void deselectAllToolStripEventHandler(object sender, EventArgs e)
    {
        CheckedListBox checkedListBox = (sender as ToolStripMenuItem).Tag as CheckedListBox;
        selected = true;
        for (int i = 0; i < checkedListBox.Items.Count; i++)
        {
            if (checkedListBox.GetItemCheckState(i) == CheckState.Checked)
            {
                checkedListBox.SetItemCheckState(i, CheckState.Unchecked);
            }
        }       
    }

    /// <summary>
    /// Runs before the check state changes, so CheckedItems still counts the old state. With a
    /// limit of 1, checking an item unchecks every other one first, which keeps the count below the
    /// limit.
    /// </summary>
    private void selectedListBoxOnSelectedValueChanged(object sender, ItemCheckEventArgs e)
    {
        CheckedListBox clb = (sender as CheckedListBox);
        if (Convert.ToInt32(clb.Tag) == 1)
        {
            if (e.NewValue == CheckState.Checked)
            {
                for (int i = 0; i < clb.Items.Count; i++)
                {
                    if (e.Index != i)
                    {
                        clb.SetItemChecked(i, false);
                    }
                }
            }
        }
        // At or over the limit the new state is forced to unchecked; the message is shown only
        // when a check was attempted. Example: limit 3 with 3 checked blocks a fourth.
        if (clb.CheckedItems.Count >= Convert.ToInt32(clb.Tag))
        {
            if (e.NewValue == CheckState.Checked)
            {
                MessageBox.Show(string.Format(gtfe("You can only select a maximum of {0} devices."), Convert.ToInt32(clb.Tag)));
            }
            e.NewValue = CheckState.Unchecked;
        }
    }

    /// <summary>
    /// Each row is read as [0] device index, [1] first constructor argument, [2] text; the first
    /// row with DBNull in column 0 ends the list.
    /// </summary>
    public override object ToDisplayValue(List<object[]> data, TypeMaker typeMaker)
    {
        DeviceDataCollection dCol = new DeviceDataCollection();
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i][0] is DBNull)
                break;

            dCol.Add(new UIDeviceData(Convert.ToInt32(data[i][1]), Convert.ToInt32(data[i][0]), data[i][2].ToString()));
        }
        return dCol;
    }
}
