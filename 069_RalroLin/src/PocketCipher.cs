using System.Security.Cryptography;
using System.Text;
using UdPluginApi.Utilities;

/// <summary>
/// The host's pocket cipher, which the plug-ins' devices and editors resolve from their context to keep
/// panel data encrypted in the database (no part holds it; written from its callers): AES in 16-byte blocks
/// padded with NULs and without IV, so a value gives the same bytes every time (a code's duplicate is found by
/// comparing them) and every program on the database reads it, with the AES key the first commit's Classic
/// plug-in settings (027 PluginSettingsData) keep their password in the database with.
/// </summary>
internal sealed class PocketCipher : IUdPocketCipher
{
    private static readonly byte[] Key = Encoding.ASCII.GetBytes("qejwr487jee34dfi");

    byte[] IUdPocketCipher.EncryptData(string plaintext) => Transform(Encoding.UTF8.GetBytes(plaintext), true);

    string IUdPocketCipher.DecryptData(byte[] encryptedData) => Encoding.UTF8.GetString(Transform(encryptedData, false)).TrimEnd('\0');

    private static byte[] Transform(byte[] data, bool encrypt)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.Zeros;
            aes.Key = Key;
            using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
