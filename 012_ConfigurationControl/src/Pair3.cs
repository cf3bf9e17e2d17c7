/*
 * Holds two values of independent types, fixed at construction, with value equality: pairs are
 * equal when both parts match under their types' default comparers, and the hash code mixes both
 * parts so equal pairs hash alike.
 */
using System;
using System.Collections.Generic;

internal sealed class Pair3<T0, T1>
{
	private readonly T0 first;

	private readonly T1 second;

	public Pair3(T0 first, T1 second)
	{
		this.first = first;
		this.second = second;
	}

	public T0 GetFirst()
	{
		return first;
	}

	public T1 GetSecond()
	{
		return second;
	}

	public override bool Equals(object obj)
	{
		Pair3<T0, T1> val = obj as Pair3<T0, T1>;
		// A null argument or a pair with other type arguments fails the `as` cast and yields
		// false.
		if (val != null && EqualityComparer<T0>.Default.Equals(first, val.first))
		{
			return EqualityComparer<T1>.Default.Equals(second, val.second);
		}
		return false;
	}

	public override int GetHashCode()
	{
		return (-1381124481 + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
	}

	public override string ToString()
	{
		return string.Format(StringLookup.Lookup(653568895), first?.ToString(), second?.ToString());
	}
}
