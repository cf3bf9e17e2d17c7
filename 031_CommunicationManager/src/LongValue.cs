/*
 * Stores a 64-bit signed integer in the ValueBase family. Boxed .NET values arrive through
 * SetBoxedValue, and other ValueBase objects arrive through AssignFrom, which picks a conversion
 * by the number source.rl() returns. Both finish in Value(long). Clone and AssignFrom pass a cxr()
 * result to rl on the receiving object.
 */
using System;

internal sealed class LongValue : ValueBase
{
	private long _value;

	public LongValue()
		: base(22)
	{
	}

	public LongValue(long value)
		: this()
	{
		_value = value;
	}

	public long Value()
	{
		return _value;
	}

	public void Value(long value)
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
		// Only ulong, float and double need a cast. A ulong above long.MaxValue wraps, so
		// ulong.MaxValue stores -1. Fractions are dropped, so -2.7 stores -2.
		if (value is ulong ulongValue)
		{
			Value((long)ulongValue);
		}
		else if (value is float floatValue)
		{
			Value((long)floatValue);
		}
		else if (value is double doubleValue)
		{
			Value((long)doubleValue);
		}
		else
		{
			// Every other integer type widens exactly through Convert.ToInt64. Strings are parsed
			// and decimals are rounded.
			Value(Convert.ToInt64(value));
		}
	}

	public override ValueBase Clone()
	{
		LongValue copy = new LongValue();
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
			Value(((ByteValue)source).Value());
			break;
		case 5:
			Value(((Int16Value)source).GetValue());
			break;
		case 10:
			Value((long)((DecimalValue)source).cid());
			break;
		case 1:
			Value(((SByteValue)source).Value());
			break;
		case 15:
			Value((long)((DecimalValue2)source).ciu());
			break;
		case 24:
			Value(((UIntValue)source).Value());
			break;
		case 22:
			Value(((LongValue)source).Value());
			break;
		case 14:
			// A UInt64Value above long.MaxValue wraps to a negative number here, just as it does
			// in SetBoxedValue.
			Value((long)((UInt64Value)source).GetValue());
			break;
		case 21:
			Value(Convert.ToInt64((object)((EnumValueWrapper)source).GetValue()));
			break;
		case 11:
			Value(Convert.ToInt64(((ObjectCell)source).GetValue()));
			break;
		case 26:
			Value((long)((IntPtrCell)source).GetValue());
			break;
		case 3:
			Value((long)(ulong)((UnsignedNativeValue)source).GetValue());
			break;
		case 16:
			Value((long)((FloatValue)source).GetValue());
			break;
		case 17:
			Value((long)((DoubleValue)source).Value());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
