// Written: the values FunctionDisplayEditor hands to ConfigEditorForm, in the order it adds them (the form reads them by position).
using System.Collections.Generic;

/// <summary>
/// An ordered list of the edit's values; ConfigEditorForm reads each by its position.
/// </summary>
internal sealed class ParameterBag
{
	private readonly List<object> values = new List<object>();

	/// <summary>
	/// Adds a value after the ones already added.
	/// </summary>
	internal void Add(object value)
	{
		values.Add(value);
	}

	internal int Count
	{
		get { return values.Count; }
	}

	/// <summary>
	/// The value at a position; throws when the bag holds fewer values or one of another type.
	/// </summary>
	internal T Get<T>(int index)
	{
		return (T)values[index];
	}
}
