/// <summary>
/// Attribute for properties that holds a column index, fixed when the attribute is constructed and
/// read back through GetIndex.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Property)]
internal sealed class ColumnIndexAttribute : System.Attribute {
    private readonly int index;

    public ColumnIndexAttribute(int index) {
        this.index = index;
    }

    public int GetIndex() {
        return this.index;
    }
}
