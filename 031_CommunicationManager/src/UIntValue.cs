/*
 * Stores a 32-bit unsigned integer in the ValueBase family. It is filled from a boxed .NET value
 * by SetBoxedValue, or from another ValueBase by AssignFrom, which picks a cast by the number
 * source.rl() returns. Clone copies the value and passes its cxr() result to rl on the copy.
 */
using System;

internal sealed class UIntValue : ValueBase
{
	private uint _value;

	public UIntValue()
		: base(24)
	{
	}

	public uint Value()
	{
		return _value;
	}

	public void Value(uint value)
	{
		_value = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object GetBoxedValue()
	{
		return Value();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void SetBoxedValue(object value)
	{
		// Signed and wider types are cast and wrap instead of failing. A short or int of -1 stores
		// 4294967295, and a long of 4294967296 stores 0.
		if (value is short shortValue)
		{
			Value((uint)shortValue);
		}
		else if (value is int intValue)
		{
			Value((uint)intValue);
		}
		else if (value is long longValue)
		{
			Value((uint)longValue);
		}
		else if (value is ulong ulongValue)
		{
			Value((uint)ulongValue);
		}
		else if (value is float floatValue)
		{
			Value((uint)floatValue);
		}
		else if (value is double doubleValue)
		{
			Value((uint)doubleValue);
		}
		else
		{
			// The remaining types reach Convert.ToUInt32, which checks range. A negative sbyte
			// therefore throws OverflowException, while a negative short above wraps.
			Value(Convert.ToUInt32(value));
		}
	}

	public override ValueBase Clone()
	{
		UIntValue copy = new UIntValue();
		copy.Value(_value);
		copy.rl(base.cxr());
		return copy;
	}

	public override ValueBase AssignFrom(ValueBase source)
	{
		this.rl(source.cxr());
		switch (source.rl())
		{
		case 19:
			Value(Convert.ToByte(((BooleanVariant)source).GetValue()));
			break;
		case 7:
			Value((uint)((ByteValue)source).Value());
			break;
		case 5:
			Value((uint)((Int16Value)source).GetValue());
			break;
		case 10:
			Value((uint)((DecimalValue)source).cid());
			break;
		case 1:
			Value((uint)((SByteValue)source).Value());
			break;
		case 15:
			Value((uint)((DecimalValue2)source).ciu());
			break;
		case 24:
			Value(((UIntValue)source).Value());
			break;
		case 22:
			// Like the casts in SetBoxedValue, this keeps only the low 32 bits, so a LongValue of
			// -1 gives 4294967295.
			Value((uint)((LongValue)source).Value());
			break;
		case 14:
			Value((uint)((UInt64Value)source).GetValue());
			break;
		case 21:
			Value(Convert.ToUInt32((object)((EnumValueWrapper)source).GetValue()));
			break;
		case 11:
			Value(Convert.ToUInt32(((ObjectCell)source).GetValue()));
			break;
		case 26:
			Value((uint)(int)((IntPtrCell)source).GetValue());
			break;
		case 3:
			Value((uint)(UIntPtr)((UnsignedNativeValue)source).GetValue());
			break;
		case 16:
			Value((uint)((FloatValue)source).GetValue());
			break;
		case 17:
			Value((uint)((DoubleValue)source).Value());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
