/*
 * Holds a ushort under code 15 and converts boxed objects or other stack values into it.
 */
using System;

internal sealed class UShortValue : StackValue
{
	private ushort value;

	public UShortValue()
		: base(15)
	{
	}

	public ushort GetValue()
	{
		return value;
	}

	public void SetValue(ushort newValue)
	{
		value = newValue;
	}

	public override object __nb99cabde31f53889f84920fa()
	{
		return GetValue();
	}

	public override void __nb99cabde31f53889f84920fa(object source)
	{
		// Listed types use a plain cast that wraps, so in an unchecked context int -1 becomes
		// 65535 and float 3.9 becomes 3. Any other type goes through Convert.ToUInt16, which
		// throws OverflowException when out of range, so decimal -1 throws instead.
		if (source is short)
		{
			SetValue((ushort)(short)source);
		}
		else if (source is int)
		{
			SetValue((ushort)(int)source);
		}
		else if (source is long)
		{
			SetValue((ushort)(long)source);
		}
		else if (source is uint)
		{
			SetValue((ushort)(uint)source);
		}
		else if (source is ulong)
		{
			SetValue((ushort)(ulong)source);
		}
		else if (source is float)
		{
			SetValue((ushort)(float)source);
		}
		else if (source is double)
		{
			SetValue((ushort)(double)source);
		}
		else
		{
			SetValue(Convert.ToUInt16(source));
		}
	}

	public override StackValue Clone()
	{
		UShortValue copy = new UShortValue();
		copy.SetValue(value);
		// The copy also carries this value's bmz() result through ks.
		copy.ks(bmz());
		return copy;
	}

	public override StackValue __nb99cabde31f53889f84920fa(StackValue source)
	{
		// ks is set from source before the switch. Unlike CharValue, this switch accepts codes 16
		// and 17 (SingleNode and DoubleValue). The boolean operand's value passes through
		// Convert.ToByte, and enum and object values go through range-checked Convert.ToUInt16
		// rather than a cast.
		ks(source.bmz());
		switch (source.ks())
		{
		case 19:
			SetValue((ushort)Convert.ToByte(((BooleanOperand)source).aqb()));
			break;
		case 7:
			SetValue((ushort)((IndexOperand)source).me());
			break;
		case 5:
			SetValue((ushort)((Int16Value)source).Value());
			break;
		case 10:
			SetValue((ushort)((Int32Node)source).Value());
			break;
		case 1:
			SetValue((ushort)((SByteValue)source).GetValue());
			break;
		case 15:
			SetValue(((UShortValue)source).GetValue());
			break;
		case 24:
			SetValue((ushort)((UInt32Operand)source).mm());
			break;
		case 22:
			SetValue((ushort)((Int64Value)source).mg());
			break;
		case 14:
			SetValue((ushort)((UInt64Value)source).Value());
			break;
		case 21:
			SetValue(Convert.ToUInt16(((EnumOperand)source).yx()));
			break;
		case 11:
			SetValue(Convert.ToUInt16(((ObjectValue2)source).Value()));
			break;
		case 26:
			SetValue((ushort)(int)((IntPtrValue)source).Handle());
			break;
		case 3:
			SetValue((ushort)(uint)((UIntPtrValue)source).Value());
			break;
		case 16:
			SetValue((ushort)((SingleNode)source).Value());
			break;
		case 17:
			SetValue((ushort)((DoubleValue)source).GetValue());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
