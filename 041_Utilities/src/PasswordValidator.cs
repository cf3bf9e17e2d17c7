/*
 * Accepts a password only if it round-trips through ASCII unchanged, is at least eight bytes long,
 * has every byte passing IsAsciiPrintable and has no surrounding whitespace.
 */
using System;
using System.Text;

internal sealed partial class PasswordValidator
{
    internal bool IsValid(string password)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(password);
        if (StringComparer.Ordinal.Equals(password, Encoding.ASCII.GetString(bytes)) && bytes.Length >= 8 && password.Length == bytes.Length)
        {
            if (Array.TrueForAll(bytes, IsAsciiPrintable))
            {
                return StringComparer.Ordinal.Equals(password, password.Trim());
            }
        }
        return false;
    }
}
