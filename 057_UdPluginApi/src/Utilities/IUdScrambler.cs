/*
 * Supplies encryptor and decryptor ICryptoTransform objects, usable with CryptoStream.
 */
using System.Security.Cryptography;

namespace UdPluginApi.Utilities
{
    public interface IUdScrambler
    {
        ICryptoTransform CreateDecryptor();

        ICryptoTransform CreateEncryptor();
    }
}
