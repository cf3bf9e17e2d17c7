/*
 * Encrypts a string into bytes and decrypts bytes back into a string.
 */
namespace UdPluginApi.Utilities
{
    public interface IUdPocketCipher
    {
        byte[] EncryptData(string plaintext);
        string DecryptData(byte[] encryptedData);
    }
}
