using System.Windows.Forms;

/// <summary>
/// Keeps the sensor list view of the device list window.
/// </summary>
internal sealed class ListViewController
{
    private readonly ListView listView;

    internal ListViewController(ListView listView)
    {
        this.listView = listView;
    }
}
