using System.Windows.Forms;
using ZalvaRel.Configuration;

/// <summary>
/// Dialog that edits the buffered bus addresses of one device in a property grid. A changed value
/// is passed on with the edit context given to SetProperties as sender, so the owner can write it.
/// </summary>
internal sealed class BusAddressForm : Form
{
    private readonly PropertyGrid propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
    private object editContext;

    internal event PropertyValueChangedEventHandler PropertyValueChanged;

    internal BusAddressForm(string propertyId)
    {
        Name = propertyId;
        Text = propertyId;
        StartPosition = FormStartPosition.CenterParent;
        MinimizeBox = false;
        MaximizeBox = false;
        ClientSize = new System.Drawing.Size(420, 360);
        Controls.Add(propertyGrid);
        propertyGrid.PropertyValueChanged += (sender, e) => PropertyValueChanged?.Invoke(editContext, e);
    }

    internal void SetProperties(PropertyBuilder builder, object context)
    {
        editContext = context;
        propertyGrid.SelectedObject = builder.GetPropertyBag();
    }
}
