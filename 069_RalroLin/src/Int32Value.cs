/*
 * Holds an int under code 23 and accepts assignment only from another Int32Value, copying its
 * value and its bmz() result.
 */
using System;

internal sealed class Int32Value : UnsupportedValue
{
	private int value;

	public Int32Value()
		: base(23)
	{
	}

	public int GetValue()
	{
		return value;
	}

	public void SetValue(int newValue)
	{
		value = newValue;
	}

	public override StackValue __nb99cabde31f53889f84920fa(StackValue source)
	{
		ks(source.bmz());
		uint num = (uint)source.ks();
		// Any other code throws ArgumentOutOfRangeException, and by then ks has already been set
		// from source.
		if (num != 23)
		{
			throw new ArgumentOutOfRangeException();
		}
		SetValue(((Int32Value)source).GetValue());
		return this;
	}

	public override StackValue Clone()
	{
		Int32Value copy = new Int32Value();
		copy.SetValue(value);
		copy.ks(bmz());
		return copy;
	}
}
