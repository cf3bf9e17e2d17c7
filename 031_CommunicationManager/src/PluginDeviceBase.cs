using System;
using RalroLin.Api;

/// <summary>Base data value with an associated target type.</summary>
internal abstract class PluginDeviceBase : AbstractDataValue
{
	/// <summary>Target type.</summary>
	private Type targetType;

	/// <summary>Initializes a new instance of the <see cref="PluginDeviceBase" /> class.</summary>
	/// <param name="taskIntervalHours">Value passed to the base class.</param>
	public PluginDeviceBase(int taskIntervalHours) : base(taskIntervalHours)
	{
	}

	/// <summary>Returns the target type.</summary>
	/// <returns>Target type.</returns>
	public Type GetTargetType()
	{
		// Null until SetTargetType is called; no default type is assigned.
		return targetType;
	}

	/// <summary>Sets the target type.</summary>
	/// <param name="value">Target type.</param>
	public void SetTargetType(Type value)
	{
		// Any value, including null, is stored as given and replaces the previous one.
		targetType = value;
	}

	/// <summary>Return task for sunchronization data.</summary>
	/// <returns>Task.</returns>
	public abstract object GetTask();

	/// <summary>Determines whether the specified object is equal to the current object.</summary>
	/// <param name="obj">The object to compare with the current object.</param>
	/// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
	public abstract bool Equals(PluginDeviceBase obj);

	/// <summary>Sets a task for synchronize data.</summary>
	/// <param name="task">Task for set.</param>
	public abstract void SetTask(object task);
}
