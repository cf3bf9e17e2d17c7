using RalroLin.Api;

// Describes a panel opened by another panel.
internal sealed class PanelInfo : IOwnerPanel
{
    // the panel that created this panel
    private readonly string cOwner;

    // the name of the panel
    private readonly string cPanelName;

    // Creates the object.
    internal PanelInfo(string inOwner, string inPanelName)
    {
        // remember
        cOwner = inOwner;
        // Both names are kept as given, including null.
        cPanelName = inPanelName;
    }

    // The panel that created this panel.
    string IOwnerPanel.Owner
    {
        // access
        get { return cOwner; }
    }

    // The name of the panel.
    string IOwnerPanel.PanelName
    {
        // access
        get { return cPanelName; }
    }
}
