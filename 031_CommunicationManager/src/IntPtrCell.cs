/*
 * Holds a native-sized integer as a ValueBase of kind 26 and converts other kinds into it. Clone
 * copies both the value and the version. AssignFrom copies the source's version first and then
 * converts by the source's kind, so the version changes even when the conversion throws.
 */
using System;

internal sealed class IntPtrCell : ValueBase
{
    private IntPtr value;

    public IntPtrCell() : base(26)
    {
    }

    public IntPtr GetValue() {
        return this.value;
    }

    public void SetValue(IntPtr value) {
        this.value = value;
    }

    public override ValueBase Clone() {
        var clone = new IntPtrCell();
        clone.SetValue(this.value);
        clone.SetVersion(this.GetVersion());
        return clone;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetBoxedValue() {
        return this.GetValue();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetBoxedValue(object value) {
        this.SetValue((IntPtr)value);
    }

    /// <summary>
    /// Small integer kinds widen through int, and wider or unsigned kinds go through long; in a
    /// 32-bit process the IntPtr conversion from long throws OverflowException for values outside
    /// the int range.
    /// </summary>
    public override ValueBase AssignFrom(ValueBase source) {
        this.SetVersion(source.GetVersion());
        int kind = source.GetKind();
        switch (kind)
        {
            case 26:
                this.SetValue(((IntPtrCell)source).GetValue());
                break;
            case 7:
                this.SetValue((IntPtr)(int)((ByteValue)source).Value());
                break;
            case 5:
                this.SetValue((IntPtr)(int)((Int16Value)source).GetValue());
                break;
            case 10:
                this.SetValue((IntPtr)((DecimalValue)source).GetValue());
                break;
            case 1:
                this.SetValue((IntPtr)(int)((SByteValue)source).Value());
                break;
            case 15:
                this.SetValue((IntPtr)(int)((DecimalValue2)source).GetValue());
                break;
            case 24:
                this.SetValue((IntPtr)(long)((UIntValue)source).Value());
                break;
            case 22:
                this.SetValue((IntPtr)((LongValue)source).Value());
                break;
            case 14:
                this.SetValue((IntPtr)(long)((UInt64Value)source).GetValue());
                break;
            case 11:
                // An IntPtr inside the object is taken as it is. Anything else goes through
                // Convert.ToInt64, so a null object gives zero and a value that cannot be
                // converted throws.
                var cell = ((ObjectCell)source).GetValue();
                this.SetValue(cell is IntPtr p ? p : new IntPtr(System.Convert.ToInt64(cell)));
                break;
            case 16:
                // Floating values are truncated toward zero, so for example 3.9 becomes 3.
                this.SetValue((IntPtr)(long)((FloatValue)source).GetValue());
                break;
            case 21:
                this.SetValue(new IntPtr(System.Convert.ToInt64((object)((EnumValueWrapper)source).GetValue())));
                break;
            case 17:
                this.SetValue((IntPtr)(long)((DoubleValue)source).Value());
                break;
            case 2:
            {
                var nativeValue = (NativeIntValue) source;
                this.SetValue(nativeValue.GetValue());
                break;
            }
            // Any kind not listed throws, after the version has already been copied.
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}
