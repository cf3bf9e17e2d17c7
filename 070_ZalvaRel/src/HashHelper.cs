/// <summary>
/// Computes an FNV-1a style 32-bit hash over each UTF-16 char; null hashes to zero.
/// </summary>
internal sealed class HashHelper {
	internal static uint ComputeHash(string value) {
		uint hash = default(uint);
		if (value != null) {
			hash = 2166136261u;
			for (int index = 0; index < value.Length; index++)
				hash = (value[index] ^ hash) * 16777619u;
		}
		return hash;
	}
}
