internal static partial class StringResolver
{
	// The string table is not in the tree: the number stands for the hidden text.
	static string Decode(int id, bool cache)
	{
		return "#" + id;
	}
}
