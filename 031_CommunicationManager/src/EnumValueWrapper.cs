/*
 * Value holder of kind 21 that wraps an Enum. AssignFrom and SetBoxedValue convert incoming values
 * into the enum type currently held, so a value must be set first: the parameterless constructor
 * leaves it null. Clone copies both the value and the tag.
 */
using System;

internal sealed class EnumValueWrapper : ValueBase
{
	private Enum _value;

	public EnumValueWrapper() : base(21)
	{
	}

	public EnumValueWrapper(Enum value) : this()
	{
		// A null argument falls back to the private zero-valued enum.
		_value = value ?? DefaultEnumHolder.Value;
	}

	public Enum GetValue()
	{
		return _value;
	}

	public void SetValue(Enum value)
	{
		if (value == null)
			throw new ArgumentException();
		_value = value;
	}

	public override object GetBoxedValue()
	{
		return GetValue();
	}

	public override void SetBoxedValue(object value)
	{
		// Parses the string form, by name or by number, into the held type; with DayOfWeek held,
		// "2" and "Tuesday" both give Tuesday.
		SetValue((Enum)Enum.Parse(GetValue().GetType(), value.ToString()));
	}

	public override ValueBase AssignFrom(ValueBase other)
	{
		// The tag is copied before conversion, so it changes even if the conversion below throws.
		SetTag(other.GetTag());
		switch (other.GetKind())
		{
			case 21:
				Type enumType = _value.GetType();
				Enum otherValue = ((EnumValueWrapper)other).GetValue();
				// A value of the same enum type is stored as is; a value of another enum type is
				// converted through Enum.ToObject into the held type.
				if (otherValue.GetType() == enumType)
					SetValue(otherValue);
				else
					SetValue((Enum)Enum.ToObject(enumType, otherValue));
				break;
			case 5:
				SetValue((Enum)Enum.ToObject(_value.GetType(), ((Int16Value)other).GetValue()));
				break;
			case 10:
				SetValue((Enum)Enum.ToObject(_value.GetType(), ((DecimalValue)other).GetValue()));
				break;
			case 22:
				SetValue((Enum)Enum.ToObject(_value.GetType(), ((LongValue)other).Value()));
				break;
			case 15:
				SetValue((Enum)Enum.ToObject(_value.GetType(), ((DecimalValue2)other).GetValue()));
				break;
			case 24:
				SetValue((Enum)Enum.ToObject(_value.GetType(), ((UIntValue)other).Value()));
				break;
			case 14:
				SetValue((Enum)Enum.ToObject(_value.GetType(), ((UInt64Value)other).GetValue()));
				break;
			case 1:
				SetValue((Enum)Enum.ToObject(_value.GetType(), ((SByteValue)other).Value()));
				break;
			case 7:
				SetValue((Enum)Enum.ToObject(_value.GetType(), ((ByteValue)other).Value()));
				break;
			case 11:
				SetValue((Enum)Enum.ToObject(_value.GetType(), ((ObjectCell)other).GetValue()));
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override ValueBase Clone()
	{
		var clone = new EnumValueWrapper(_value);
		clone.SetTag(GetTag());
		return clone;
	}

	private enum DefaultEnumHolder
	{
		Value = 0,
	}
}
