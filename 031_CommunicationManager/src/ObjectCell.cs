/// <summary>
/// Holds any object as a ValueBase of kind 11. AssignFrom accepts every kind by taking the source's
/// boxed value and its version, and Clone copies the version and the same object reference, not a
/// copy of the object.
/// </summary>
internal sealed class ObjectCell : ValueBase
{
    private object value;

    public ObjectCell() : base(11)
    {
    }

    public object GetValue() {
        return this.value;
    }

    public void SetValue(object value) {
        this.value = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetBoxedValue() {
        return this.GetValue();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetBoxedValue(object value) {
        this.SetValue(value);
    }

    public override ValueBase AssignFrom(ValueBase source) {
        this.SetVersion(source.GetVersion());
        this.SetValue(source.GetBoxedValue());
        return this;
    }

    public override ValueBase Clone() {
        var clone = new ObjectCell();
        clone.SetValue(this.value);
        clone.SetVersion(this.GetVersion());
        return clone;
    }
}
