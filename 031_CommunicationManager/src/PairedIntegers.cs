/// <summary>
/// A ByteGenerator with TypeId 1 that carries two integers, each read and written through a paired
/// getter and setter method; both start at zero.
/// </summary>
internal sealed class PairedIntegers : ByteGenerator {
    int first;
    int second;
    public PairedIntegers() {
    }
    public int First() {
        return this.first;
    }
    public void First(int value) {
        this.first = value;
    }
    public int Second() {
        return this.second;
    }
    public void Second(int value) {
        this.second = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override byte TypeId() {
        return ((byte)(1));
    }
}
