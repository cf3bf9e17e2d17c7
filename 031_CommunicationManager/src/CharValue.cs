/*
 * Holds one char as a value cell built with base code 8. It fills itself from other value cells by
 * switching on their rl() result and casting to the matching concrete cell type. Clone makes a new
 * cell with the same char and passes it this cell's cxr() result.
 */
using System;

internal sealed class CharValue : ValueBase
{
	private char storedValue;

	public CharValue()
		: base(8)
	{
	}

	public char Value()
	{
		return storedValue;
	}

	public void Value(char value)
	{
		storedValue = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object ReadValue()
	{
		return Value();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void WriteValue(object value)
	{
		Value(Convert.ToChar(value));
	}

	public override ValueBase CopyFrom(ValueBase other)
	{
		rl(other.cxr());
		// Integer sources are cast with (char), which in the default unchecked context keeps only
		// the low 16 bits. For example, a LongValue of 65601 becomes 'A' (65). Boolean, object and
		// enum sources go through Convert.ToChar, which throws for values it cannot convert.
		switch (other.rl())
		{
		case 19:
			Value(Convert.ToChar(((BooleanVariant)other).GetValue()));
			break;
		case 10:
			Value((char)((DecimalValue)other).cid());
			break;
		case 22:
			Value((char)((LongValue)other).Value());
			break;
		case 5:
			Value((char)((Int16Value)other).GetValue());
			break;
		case 24:
			Value((char)((UIntValue)other).Value());
			break;
		case 14:
			Value((char)((UInt64Value)other).GetValue());
			break;
		case 15:
			Value((char)((DecimalValue2)other).ciu());
			break;
		case 26:
			// Native-size integers are narrowed to int or uint first, then to char.
			Value((char)(int)((IntPtrCell)other).GetValue());
			break;
		case 3:
			Value((char)(uint)((UnsignedNativeValue)other).GetValue());
			break;
		case 11:
			Value(Convert.ToChar(((ObjectCell)other).GetValue()));
			break;
		case 1:
			Value((char)((SByteValue)other).Value());
			break;
		case 7:
			Value((char)((ByteValue)other).Value());
			break;
		case 8:
			Value(((CharValue)other).Value());
			break;
		case 21:
			Value(Convert.ToChar(((EnumValueWrapper)other).GetValue()));
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override ValueBase Clone()
	{
		CharValue copy = new CharValue();
		copy.Value(storedValue);
		copy.rl(cxr());
		return copy;
	}
}
