/// <summary>
/// The application's string table. The table and its decoder are not part of the sources; every
/// lookup yields the number itself.
/// </summary>
internal static class StringLookup
{
	internal static string Get(int id)
	{
		return "#" + id;
	}

	internal static string ResolveString(int id)
	{
		return "#" + id;
	}

	internal static string yq(int id)
	{
		return "#" + id;
	}
}
