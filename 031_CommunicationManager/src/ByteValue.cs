/*
 * Holds one byte in the ValueBase family and converts other values into it. SetBoxedValue takes a
 * boxed .NET number. AssignFrom takes another ValueBase and picks a cast by the number source.rl()
 * returns. Both end in the Value(byte) setter. Clone and AssignFrom both pass a cxr() result to rl
 * on the receiving object.
 */
using System;

internal sealed class ByteValue : ValueBase
{
	private byte _value;

	public ByteValue()
		: base(7)
	{
	}

	public byte Value()
	{
		return _value;
	}

	public void Value(byte value)
	{
		_value = value;
	}

	public override ValueBase Clone()
	{
		ByteValue copy = new ByteValue();
		copy.Value(_value);
		copy.rl(base.cxr());
		return copy;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object GetBoxedValue()
	{
		return Value();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void SetBoxedValue(object value)
	{
		// Casts from wider types run unchecked and wrap instead of failing: an int of 300 stores
		// 44 (300 - 256), and -1 stores 255. Float and double drop their fraction, so 3.9 stores
		// 3.
		if (value is short shortValue)
		{
			Value((byte)shortValue);
		}
		else if (value is int intValue)
		{
			Value((byte)intValue);
		}
		else if (value is long longValue)
		{
			Value((byte)longValue);
		}
		else if (value is ushort ushortValue)
		{
			Value((byte)ushortValue);
		}
		else if (value is uint uintValue)
		{
			Value((byte)uintValue);
		}
		else if (value is ulong ulongValue)
		{
			Value((byte)ulongValue);
		}
		else if (value is float floatValue)
		{
			Value((byte)floatValue);
		}
		else if (value is double doubleValue)
		{
			Value((byte)doubleValue);
		}
		else
		{
			// Other types, such as byte, sbyte, decimal and string, go through Convert.ToByte. It
			// throws OverflowException for out-of-range numbers instead of wrapping.
			Value(Convert.ToByte(value));
		}
	}

	public override ValueBase AssignFrom(ValueBase source)
	{
		// This runs before the switch, so it has already taken effect when an unmatched number
		// reaches the default case and throws.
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
			Value((byte)((Int16Value)source).GetValue());
			break;
		case 10:
			Value((byte)((DecimalValue)source).cid());
			break;
		case 22:
			Value((byte)((LongValue)source).Value());
			break;
		case 1:
			Value((byte)((SByteValue)source).Value());
			break;
		case 21:
			Value(Convert.ToByte((object)((EnumValueWrapper)source).GetValue()));
			break;
		case 17:
			Value((byte)((DoubleValue)source).Value());
			break;
		case 16:
			Value((byte)((FloatValue)source).GetValue());
			break;
		case 26:
			Value((byte)(int)((IntPtrCell)source).GetValue());
			break;
		case 3:
			Value((byte)(uint)(UIntPtr)((UnsignedNativeValue)source).GetValue());
			break;
		case 15:
			Value((byte)((DecimalValue2)source).ciu());
			break;
		case 24:
			Value((byte)((UIntValue)source).Value());
			break;
		case 14:
			Value((byte)((UInt64Value)source).GetValue());
			break;
		case 11:
			Value(Convert.ToByte(((ObjectCell)source).GetValue()));
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
