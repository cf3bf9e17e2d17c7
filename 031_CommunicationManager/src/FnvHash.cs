/// <summary>
/// Hashes each UTF-16 unit of a string, FNV-1a style, into 32 bits; null gives 0.
/// </summary>
internal sealed class FnvHash
{
	internal static uint ComputeHash(string value)
	{
		uint hash = default(uint);
		if (value != null)
		{
			hash = 2166136261U;
			for (int i = 0; i < value.Length; i++)
				hash = (value[i] ^ hash) * 16777619;
		}
		return hash;
	}
}
