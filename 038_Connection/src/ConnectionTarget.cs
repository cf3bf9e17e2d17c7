/// <summary>
/// Holds a BatchOptions value, a name and a key, each set once by the constructor and read back
/// through getters.
/// </summary>
internal sealed class ConnectionTarget
{
	private readonly BatchOptions target;

	private readonly string name;

	private readonly string key;

	internal ConnectionTarget(BatchOptions target, string name, string key)
	{
		this.target = target;
		this.name = name;
		this.key = key;
	}

	internal BatchOptions GetTarget()
	{
		return target;
	}

	internal string GetName()
	{
		return name;
	}

	internal string GetKey()
	{
		return key;
	}
}
