/*
 * Holds one float as a ValueBase created with code 16 and converts other value classes into it
 * according to the code they report.
 */
using System;

sealed class FloatValue : ValueBase
{
	private float floatValue;

	public FloatValue()
		: base(16) { }

	public float GetValue()
	{
		return floatValue;
	}

	public void SetValue(float value)
	{
		floatValue = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object GetValueObject()
	{
		return GetValue();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void SetValueObject(object value)
	{
		SetValue(Convert.ToSingle(value));
	}

	public override ValueBase Clone()
	{
		// The copy gets both the float and this value's cxr().
		FloatValue copy = new FloatValue();
		copy.SetValue(floatValue);
		copy.rl(cxr());
		return copy;
	}

	public override ValueBase CopyFrom(ValueBase other)
	{
		this.rl(other.cxr());
		// Case 16 matches this class's own base(16). Long and 64-bit sources round to float, so
		// 16777217 becomes 16777216, and decimal and double are narrowed by a cast. An unmatched
		// code throws after this.rl has already run.
		switch (other.rl())
		{
			case 16:
				SetValue(((FloatValue)other).GetValue());
				break;
			case 7:
				SetValue(((ByteValue)other).Value());
				break;
			case 5:
				SetValue(((Int16Value)other).GetValue());
				break;
			case 10:
				SetValue((float)((DecimalValue)other).cid());
				break;
			case 22:
				SetValue(((LongValue)other).Value());
				break;
			case 1:
				SetValue(((SByteValue)other).Value());
				break;
			case 15:
				SetValue((float)((DecimalValue2)other).ciu());
				break;
			case 24:
				SetValue(((UIntValue)other).Value());
				break;
			case 14:
				SetValue(((UInt64Value)other).GetValue());
				break;
			case 17:
				SetValue((float)((DoubleValue)other).Value());
				break;
			case 21:
				SetValue(Convert.ToSingle(((EnumValueWrapper)other).GetValue()));
				break;
			case 11:
				// Convert.ToSingle throws when the wrapped object cannot be converted.
				SetValue(Convert.ToSingle(((ObjectCell)other).GetValue()));
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
