/// <summary>
/// Computes the 32-bit FNV-1a hash over a string's UTF-16 chars, wrapping on overflow; null gives
/// 0.
/// </summary>
internal sealed class StringHasher
	{
		internal static uint ComputeHash(string text)
		{
			uint hash = 0U;
			if (text != null)
			{
				hash = 2166136261U;
				for (int i = 0; i < text.Length; i++)
				{
					hash = ((uint)text[i] ^ hash) * 16777619U;
				}
			}
			return hash;
		}
	}
