// Joined from EvteTix 014 (FnvHasher.cs) into the BraleNix family.
internal sealed class FnvHasher {
    /// <summary>
    /// 32-bit FNV-1a over UTF-16 code units; null hashes to 0, while an empty string gives the
    /// offset basis.
    /// </summary>
    internal static uint Fnv1aHash(string text) {
        uint hash = 0u;
        if (text != null) {
            hash = 2166136261u;
            for (int i = 0; i < text.Length; i++) hash = (text[i] ^ hash) * 16777619u;
        }

        return hash;
    }
}
