/*
 * Immutable pair with value equality: it equals only another ValuePair of the same type arguments
 * whose items match under the default comparers, which accept null. The hash combines both items'
 * hashes so equal pairs hash alike, and ToString prints both items inside braces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ValuePair<T0, T1>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 Item1;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T1 Item2;

	[DebuggerHidden]
	public ValuePair(T0 Item1, T1 Item2)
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
		var other = value as ValuePair<T0, T1>;
		return other != null
			&& EqualityComparer<T0>.Default.Equals(Item1, other.Item1)
			&& EqualityComparer<T1>.Default.Equals(Item2, other.Item2);
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		return (1183889757 + EqualityComparer<T0>.Default.GetHashCode(Item1)) * -1521134295
			+ EqualityComparer<T1>.Default.GetHashCode(Item2);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		return string.Format(null, "{{ PowerScheme = {0}, PowerScheme = {1} }}", Item1, Item2);
	}
}
