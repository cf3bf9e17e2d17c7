/*
 * Immutable pair with value equality: two pairs are equal when both items match under their types'
 * default comparers, which accept null. The hash combines both items' hashes so equal pairs hash
 * alike, and ToString prints "{ Item1 = a, Item2 = b }".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair<T0, T1>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 Item1;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T1 Item2;

	[DebuggerHidden]
	public Pair(T0 Item1, T1 Item2)
	{
		this.Item1 = Item1;
		this.Item2 = Item2;
	}

	public T0 GetFirst()
	{
		return Item1;
	}

	public T1 GetSecond()
	{
		return Item2;
	}

	[DebuggerHidden]
	public override bool Equals(object value)
	{
		var other = value as Pair<T0, T1>;
		return other != null
			&& EqualityComparer<T0>.Default.Equals(Item1, other.Item1)
			&& EqualityComparer<T1>.Default.Equals(Item2, other.Item2);
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		return (1115651647 + EqualityComparer<T0>.Default.GetHashCode(Item1)) * -1521134295
			+ EqualityComparer<T1>.Default.GetHashCode(Item2);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		return string.Format(null, "{{ Item1 = {0}, Item2 = {1} }}", Item1, Item2);
	}
}
