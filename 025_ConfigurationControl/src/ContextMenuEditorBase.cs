using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;

/// <summary>
/// Check-list drop-down editor of a property's values (as 070's UIDropDownDeviceSelector) whose context menu a
/// subclass extends: ConfigureContextMenu gets the list, its menu and the property's id. A subclass that changes the
/// checks sets checksChanged, so the new checks are taken as the value.
/// </summary>
internal class ContextMenuEditorBase : UITypeEditorDisplay
{
    protected bool checksChanged;

    protected virtual void ConfigureContextMenu(CheckedListBox listBox, ContextMenuStrip menu, string key)
    {
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override bool IsDropDownResizable => true;

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return context != null ? UITypeEditorEditStyle.DropDown : UITypeEditorEditStyle.None;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        var service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        if (service == null || !(context.PropertyDescriptor is PropertySpecDescriptor descriptor))
            return value;

        var list = new CheckedListBox { CheckOnClick = true, Height = 200, ContextMenuStrip = new ContextMenuStrip() };
        var current = value as DeviceDataCollection;
        foreach (UIDeviceData data in descriptor.pSpec.AllValues)
        {
            int index = list.Items.Add(data);
            if (current != null)
            {
                for (int i = 0; i < current.Count; i++)
                {
                    if (current[i].Index == data.Index)
                        list.SetItemChecked(index, true);
                }
            }
        }

        list.ItemCheck += (sender, e) => checksChanged = true;
        ConfigureContextMenu(list, list.ContextMenuStrip, descriptor.pSpec.Id);
        checksChanged = false;
        service.DropDownControl(list);

        if (checksChanged)
        {
            var checkedData = new DeviceDataCollection();
            foreach (UIDeviceData data in list.CheckedItems)
                checkedData.Add(data);
            value = checkedData;
        }

        checksChanged = false;
        return value;
    }
}
