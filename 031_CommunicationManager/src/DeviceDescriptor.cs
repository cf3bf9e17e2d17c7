/// <summary>
/// Holds a device's external data, sessions, a text value, processed and total request counts, and
/// a flag byte whose bits three helper methods read.
/// </summary>
internal sealed class DeviceDescriptor {
    string hashIssue;
    ExternalDataEntry[] externalData;
    int processedRequestCount;
    int totalRequestCount;
    /// <summary>
    /// Only the bits with values 2, 4 and 8 are read here; other bits are stored but ignored by
    /// this class.
    /// </summary>
    byte flags;
    SessionState[] sessions;
    public DeviceDescriptor() {
    }
    public ExternalDataEntry[] ExternalData() {
        return this.externalData;
    }
    public void ExternalData(ExternalDataEntry[] value) {
        this.externalData = value;
    }
    public SessionState[] Sessions() {
        return this.sessions;
    }
    public void Sessions(SessionState[] value) {
        this.sessions = value;
    }
    public string HashIssue() {
        return this.hashIssue;
    }
    public void HashIssue(string value) {
        this.hashIssue = value;
    }
    public int ProcessedRequestCount() {
        return this.processedRequestCount;
    }
    public void ProcessedRequestCount(int value) {
        this.processedRequestCount = value;
    }
    public int TotalRequestCount() {
        return this.totalRequestCount;
    }
    public void TotalRequestCount(int value) {
        this.totalRequestCount = value;
    }
    public byte Flags() {
        return this.flags;
    }
    public void Flags(byte value) {
        this.flags = value;
    }
    /// <summary>
    /// Each test masks a single bit. For example, flags 6 (binary 110) gives compressed true,
    /// encrypted true and hidden false, because 6 &amp; 8 is 0.
    /// </summary>
    public bool IsCompressed() {
        return ((this.Flags() & 4)==4);
    }
    public bool IsEncrypted() {
        return ((this.Flags() & 2)==2);
    }
    public bool IsHidden() {
        return ((this.Flags() & 8)==8);
    }
}
