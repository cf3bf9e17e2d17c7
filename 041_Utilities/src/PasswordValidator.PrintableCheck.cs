internal sealed partial class PasswordValidator
{
    /// <summary>
    /// Printable ASCII: space (0x20) up to tilde (0x7E).
    /// </summary>
    private static bool IsAsciiPrintable(byte value)
    {
        return value >= 0x20 && value <= 0x7E;
    }
}
