/*
 * Holds a char and converts boxed objects or other stack values into it. Assignment from a
 * StackValue switches on source.ks(); the case numbers match the codes that subclasses pass to
 * their base constructor, e.g. 8 for CharValue and 15 for UShortValue.
 */
using System;

internal sealed class CharValue : StackValue
{
	private char value;

	public CharValue()
		: base(8)
	{
	}

	public char GetValue()
	{
		return value;
	}

	public void SetValue(char newValue)
	{
		value = newValue;
	}

	public override object __nb99cabde31f53889f84920fa()
	{
		return GetValue();
	}

	public override void __nb99cabde31f53889f84920fa(object source)
	{
		SetValue(Convert.ToChar(source));
	}

	/// <summary>
	/// ks is set from source before the switch, so it has already changed when an unlisted code
	/// throws. Integer sources are cast and keep the low 16 bits in an unchecked context, e.g. an
	/// Int32 of 65601 gives 'A' (65).
	/// </summary>
	public override StackValue __nb99cabde31f53889f84920fa(StackValue source)
	{
		ks(source.bmz());
		switch (source.ks())
		{
		case 19:
			SetValue(Convert.ToChar(((BooleanOperand)source).aqb()));
			break;
		case 10:
			SetValue((char)((Int32Node)source).Value());
			break;
		case 22:
			SetValue((char)((Int64Value)source).mg());
			break;
		case 5:
			SetValue((char)((Int16Value)source).Value());
			break;
		case 24:
			SetValue((char)((UInt32Operand)source).mm());
			break;
		case 14:
			SetValue((char)((UInt64Value)source).Value());
			break;
		case 15:
			SetValue((char)((UShortValue)source).GetValue());
			break;
		case 26:
			SetValue((char)(int)((IntPtrValue)source).Handle());
			break;
		case 3:
			SetValue((char)(uint)((UIntPtrValue)source).Value());
			break;
		case 11:
			SetValue(Convert.ToChar(((ObjectValue2)source).Value()));
			break;
		case 1:
			SetValue((char)((SByteValue)source).GetValue());
			break;
		case 7:
			SetValue((char)((IndexOperand)source).me());
			break;
		case 8:
			SetValue(((CharValue)source).GetValue());
			break;
		case 21:
			SetValue(Convert.ToChar(((EnumOperand)source).yx()));
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override StackValue Clone()
	{
		CharValue copy = new CharValue();
		copy.SetValue(value);
		copy.ks(bmz());
		return copy;
	}
}
