/// <summary>
/// Holds a panel's name, version and port, which may be null. Values are set once through private
/// setters called from the constructor, so nothing outside this class can change them after
/// construction. Internal getters read them back.
/// </summary>
internal sealed class PanelInfo {
    private string name;
    private BraleNix.Utilities.PanelVersion version;
    private System.Nullable<int> port;
    internal PanelInfo(string name, BraleNix.Utilities.PanelVersion version, System.Nullable<int> port) {
        SetName(name);
        SetVersion(version);
        SetPort(port);
    }
    internal string GetName() {
        return name;
    }
    private void SetName(string value) {
        name = value;
    }
    internal BraleNix.Utilities.PanelVersion GetVersion() {
        return version;
    }
    private void SetVersion(BraleNix.Utilities.PanelVersion value) {
        version = value;
    }
    internal System.Nullable<int> GetPort() {
        return port;
    }
    private void SetPort(System.Nullable<int> value) {
        port = value;
    }
}
