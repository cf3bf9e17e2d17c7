/*
 * Wraps a System.Array as value kind 13, with boxed get and set, cloning, and assignment from
 * another value.
 */
using System;
using System.Xml.Serialization;
using ProtoBuf;

internal sealed class ArrayValue : ValueBase
{
	public ArrayValue() : base(13)
	{
	}

	public Array GetValue()
	{
		return this.value;
	}

	public void SetValue(Array value)
	{
		this.value = value;
	}

	public override object GetBoxedValue()
	{
		return this.GetValue();
	}

	public override void SetBoxedValue(object value)
	{
		this.SetValue((Array)value);
	}

	public override ValueBase Clone()
	{
		// The clone shares the same array instance rather than a copy of its elements, and takes
		// over the tag.
		ArrayValue copy = new ArrayValue();
		copy.SetValue(this.value);
		copy.SetTag(this.GetTag());
		return copy;
	}

	public override ValueBase AssignFrom(ValueBase source)
	{
		this.SetTag(source.GetTag());
		// Only an object cell (kind 11), whose content is cast to Array, or another array value is
		// accepted; any other kind throws ArgumentOutOfRangeException after the tag has already
		// been copied.
		switch (source.GetKind())
		{
		case 11:
			this.SetValue((Array)((ObjectCell)source).GetValue());
			break;
		case 13:
			this.SetValue(((ArrayValue)source).GetValue());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	private Array value;
}
