/// <summary>
/// Holds one configuration record as a ByteGenerator whose TypeId is 3. It keeps a path,
/// application and Crit8-device flags, an array of registered connection states, a device index and
/// a data-unit count, each read and written through a paired getter and setter method.
/// </summary>
internal sealed class ConfigurationEntry : ByteGenerator {
    private string path;
    private bool isApplication;
    private bool isCrit8Device;
    private ConnectionState[] clientsRegistered;
    /// <summary>
    /// The index and count both start at -1, so a value that was never set reads as -1 rather than
    /// 0.
    /// </summary>
    private int deviceIndex = -1;
    private int dataUnitCount = -1;
    public string Path() {
        return this.path;
    }
    public void Path(string value) {
        this.path = value;
    }
    public bool IsApplication() {
        return this.isApplication;
    }
    public void IsApplication(bool value) {
        this.isApplication = value;
    }
    public bool IsCrit8Device() {
        return this.isCrit8Device;
    }
    public void IsCrit8Device(bool value) {
        this.isCrit8Device = value;
    }
    public ConnectionState[] ClientsRegistered() {
        return this.clientsRegistered;
    }
    /// <summary>
    /// The setter stores the given array reference, and the getter returns that same reference.
    /// </summary>
    public void ClientsRegistered(ConnectionState[] value) {
        this.clientsRegistered = value;
    }
    public int DeviceIndex() {
        return this.deviceIndex;
    }
    public void DeviceIndex(int value) {
        this.deviceIndex = value;
    }
    public int DataUnitCount() {
        return this.dataUnitCount;
    }
    public void DataUnitCount(int value) {
        this.dataUnitCount = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override byte TypeId() {
        return ((byte)(3));
    }
}
