/*
 * Wraps a native-sized unsigned integer in the ValueBase kind scheme under kind code 3. AssignFrom
 * converts other kinds into it by switching on their kind code and casting to the matching class.
 * AbstractDataValue is a base for values whose boxed accessors always throw.
 */
using System;

internal sealed class UnsignedNativeValue : ValueBase
{
    private nuint value;

    public UnsignedNativeValue()
        : base(3)
    {
    }

    public nuint GetValue()
    {
        return this.value;
    }

    public void SetValue(nuint value)
    {
        this.value = value;
    }

    /// <inherit/>
    public override ValueBase Clone()
    {
        var obj = new UnsignedNativeValue();
        obj.SetValue(this.value);
        obj.SetTag(this.GetTag());
        return obj;
    }

    /// <inherit/>
    public override Object GetValueObject()
    {
        return this.GetValue();
    }

    /// <inherit/>
    public override void SetValueObject(Object value)
    {
        // Unboxing needs a boxed nuint exactly; a boxed UInt64 or Int32 throws
        // InvalidCastException.
        this.SetValue((nuint)value);
    }

    /// <inherit/>
    public override ValueBase AssignFrom(ValueBase converter)
    {
        // The tag is copied before the switch, so it has already changed when an unsupported kind
        // throws.
        this.SetTag(converter.GetTag());
        // Each kind code picks the class to cast to with as. A converter whose class does not
        // match its code becomes null and throws NullReferenceException on the call.
        switch (converter.GetKind())
        {
        case 3: this.SetValue((converter as UnsignedNativeValue).GetValue()); break;
        case 7: this.SetValue((converter as ByteValue).Value()); break;
        // Decimal to UInt64 drops the fraction (3.9m becomes 3) and throws OverflowException for
        // negative or too-large values.
        case 10: this.SetValue((nuint)(UInt64)(converter as DecimalValue).GetValue()); break;
        case 15: this.SetValue((nuint)(UInt32)(converter as DecimalValue2).GetValue()); break;
        case 24: this.SetValue((converter as UIntValue).Value()); break;
        case 22: this.SetValue((nuint)(UInt64)(converter as LongValue).Value()); break;
        case 14: this.SetValue((nuint)(converter as UInt64Value).GetValue()); break;
        // A cell that already holds a nuint is used directly. Anything else goes through
        // Convert.ToUInt64, which returns 0 for null and throws for negative numbers.
        case 11: { var cell = (converter as ObjectCell).GetValue(); this.SetValue(cell is nuint n ? n : (nuint)Convert.ToUInt64(cell)); } break;
        case 16: this.SetValue((nuint)(UInt64)(converter as FloatValue).GetValue()); break;
        case 21: this.SetValue(new UIntPtr(Convert.ToUInt64((converter as EnumValueWrapper).GetValue()))); break;
        case 17: this.SetValue((nuint)(UInt64)(converter as DoubleValue).Value()); break;
        default: throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}

internal abstract class AbstractDataValue : ValueBase
{
    public AbstractDataValue(Int32 kind)
        : base(kind)
    {
    }

    /// <inherit/>
    public override Object GetValueObject()
    {
        // Subclasses that do not override these accessors have no boxed form, and both accessors
        // throw.
        throw new InvalidOperationException();
    }

    /// <inherit/>
    public override void SetValueObject(Object value)
    {
        throw new InvalidOperationException();
    }
}
