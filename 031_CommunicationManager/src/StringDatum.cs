/*
 * A ValueBase holding a string, created with kind 6. CopyFrom accepts another kind-6 value or a
 * kind-11 object cell, and Clone produces a separate instance with the same string and flags.
 */
using System;

internal sealed class StringDatum : ValueBase
{
    private string _value;

    public StringDatum()
        : base(6)
    {
    }

    public string GetStringValue()
    {
        return _value;
    }

    public void SetStringValue(string value)
    {
        _value = value;
    }

    public override object GetObjectValue()
    {
        return this.GetStringValue();
    }

    public override void SetObjectValue(object value)
    {
        // The cast accepts null but throws InvalidCastException for any non-string value.
        this.SetStringValue((string) value);
    }

    public override ValueBase CopyFrom(ValueBase from)
    {
        // Flags are copied before the kind check, so a source of an unsupported kind leaves this
        // value with the new flags when the exception is thrown.
        this.SetFlags(from.GetFlags());
        switch (from.GetKind())
        {
            case 6:
            {
                this.SetStringValue(((StringDatum)from).GetStringValue());
                break;
            }
            case 11:
            {
                // The cell's value is cast directly, so a kind-11 cell holding a non-string object
                // throws InvalidCastException.
                this.SetStringValue((string)((ObjectCell)from).GetValue());
                break;
            }
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override ValueBase Clone()
    {
        StringDatum varCreated = new StringDatum();
        varCreated.SetStringValue(this._value);
        varCreated.SetFlags(this.GetFlags());
        return varCreated;
    }
}
