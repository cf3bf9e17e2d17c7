/*
 * Holds a 16-bit signed integer as value kind 5 and converts other boxed numbers and value kinds
 * into it.
 */
using System;
using System.Xml.Serialization;
using ProtoBuf;

internal sealed class Int16Value : ValueBase
{
	public Int16Value() : base(5)
	{
	}

	public short GetValue()
	{
		return this.value;
	}

	public void SetValue(short value)
	{
		this.value = value;
	}

	public override object GetBoxedValue()
	{
		return this.GetValue();
	}

	public override void SetBoxedValue(object value)
	{
		// Common numeric types are narrowed with explicit casts, which in an unchecked context
		// keep the low 16 bits of integers instead of throwing; for example, an int 70000 becomes
		// 4464. Anything else, including a boxed short, goes through Convert.ToInt16, which throws
		// OverflowException when out of range.
		if (value is int)
		{
			this.SetValue((short)((int)value));
			return;
		}
		if (value is long)
		{
			this.SetValue((short)((long)value));
			return;
		}
		if (value is ushort)
		{
			this.SetValue((short)((ushort)value));
			return;
		}
		if (value is uint)
		{
			this.SetValue((short)((uint)value));
			return;
		}
		if (value is ulong)
		{
			this.SetValue((short)((ulong)value));
			return;
		}
		if (value is float)
		{
			this.SetValue((short)((float)value));
			return;
		}
		if (value is double)
		{
			this.SetValue((short)((double)value));
			return;
		}
		this.SetValue(Convert.ToInt16(value));
	}

	public override ValueBase Clone()
	{
		Int16Value copy = new Int16Value();
		copy.SetValue(this.value);
		copy.SetTag(this.GetTag());
		return copy;
	}

	public override ValueBase AssignFrom(ValueBase source)
	{
		this.SetTag(source.GetTag());
		// Each supported kind code is matched to its wrapper type and narrowed the same way;
		// object cells and enum wrappers use Convert.ToInt16 and so are range-checked, and
		// unlisted kinds throw ArgumentOutOfRangeException after the tag was copied.
		int kind = source.GetKind();
		switch (kind)
		{
		case 1:
			this.SetValue((short)((SByteValue)source).Value);
			break;
		case 5:
			this.SetValue(((Int16Value)source).GetValue());
			break;
		case 7:
			this.SetValue((short)((ByteValue)source).Value);
			break;
		case 10:
			this.SetValue((short)((DecimalValue)source).GetValue());
			break;
		case 11:
			this.SetValue(Convert.ToInt16(((ObjectCell)source).GetValue()));
			break;
		case 14:
			this.SetValue((short)((UInt64Value)source).GetValue());
			break;
		case 15:
			this.SetValue((short)((DecimalValue2)source).GetValue());
			break;
		case 16:
			this.SetValue((short)((FloatValue)source).GetValue());
			break;
		case 17:
			this.SetValue((short)((DoubleValue)source).Value);
			break;
		case 19:
			// The boolean variant's value goes through Convert.ToByte before widening to short.
			this.SetValue((short)Convert.ToByte(((BooleanVariant)source).GetValue()));
			break;
		case 21:
			this.SetValue(Convert.ToInt16(((EnumValueWrapper)source).GetValue()));
			break;
		case 22:
			this.SetValue((short)((LongValue)source).Value);
			break;
		case 24:
			this.SetValue((short)((UIntValue)source).Value);
			break;
		case 26:
			this.SetValue((short)(int)((IntPtrCell)source).GetValue());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	private short value;
}
