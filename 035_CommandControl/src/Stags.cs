// Written from its caller (KeyGenerationDialog): the names of the family's definition types the
// command and control asks the type maker for; the tree gives no values, so each is its own name (as
// IXRIREL 045's ConfigNames).
internal static class Stags
{
    internal const string EncryptionScheme = "EncryptionScheme";
}
