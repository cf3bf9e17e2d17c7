using System.Security.Cryptography;
using System.Text;
using UdPluginApi.Utilities;

/// <summary>
/// The host's pocket cipher, which the plug-ins' devices and editors resolve from their context to keep
/// panel data encrypted in the database (no part holds it; written from its callers): the platform's data
/// protection for this machine, so the programs on it read what another of them wrote.
/// </summary>
internal sealed class PocketCipher : IUdPocketCipher
{
    byte[] IUdPocketCipher.EncryptData(string plaintext) =>
        ProtectedData.Protect(Encoding.UTF8.GetBytes(plaintext), null, DataProtectionScope.LocalMachine);

    string IUdPocketCipher.DecryptData(byte[] encryptedData) =>
        Encoding.UTF8.GetString(ProtectedData.Unprotect(encryptedData, null, DataProtectionScope.LocalMachine));
}
