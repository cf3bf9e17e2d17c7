/*
 * Returns bytes from LoadFile and a string from bytes through GetPCB.
 */
namespace UdPluginApi.Utilities
{
    public interface IUdCdcCipher
    {
        byte[] LoadFile(string fl);

        string GetPCB(byte[] uf);
    }
}
